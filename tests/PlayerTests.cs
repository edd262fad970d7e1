/*
 * Checks walking, jumping, respawning, attacking and the camera in the hub. Each test starts the
 * hub past the tutorial, drives the stick, axes and buttons, and compares positions, angles and
 * the paw's active state.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    static float Y { get { return Play.Player.position.y; } }

    [Fact]
    public void Job06_WalksJumpsOnceMoreInTheAirAndLands()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        play.Run("frames 30");
        float ground = Y, z = Play.Player.position.z;
        // Within a tenth of the stick's radius (192 pixels) the knob snaps back: nothing moves.
        play.Run("stick 15 10 20", "frames 10");
        Assert.Equal(z, Play.Player.position.z);
        // A 150 pixel push moves the player more than 1 unit north and turns them to yaw 0.
        play.Run("stick 0 150 20");
        Assert.True(Play.Player.position.z > z + 1);
        Assert.Equal(0f, Play.Player.eulerAngles.y, 1);

        // The first jump rises over 1 unit, the air jump goes higher, and a third lifts less than
        // 0.5; after 120 frames the player is back on the ground.
        play.Run("press Jump", "frames 15");
        float first = Y;
        Assert.True(first > ground + 1);
        play.Run("press Jump", "frames 15");
        Assert.True(Y > first);
        float second = Y;
        play.Run("press Jump", "frames 10");
        Assert.True(Y < second + 0.5f);
        play.Run("frames 120");
        Assert.Equal(ground, Y, 1);

        // Dropped far below the level, the player is back at (30, 6, -14.5) within 2 frames.
        Play.Player.position = new Vector3(30, -150, -14.5f);
        play.Run("frames 2");
        Assert.Equal(new Vector3(30, 6, -14.5f), Play.Player.position, new Vector3Comparer(0.5f));
    }

    [Fact]
    public void Job07_AttackSwingsAndJumpWhileAttackingDashes()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        GameObject paw = Play.Player.GetChild(1).gameObject;
        // The paw shows only partway through the swing: hidden at 5 frames, shown at 15 and hidden
        // again at 35.
        play.Run("frames 30", "press Attack", "frames 5");
        Assert.False(paw.activeSelf);
        play.Run("frames 10");
        Assert.True(paw.activeSelf);
        play.Run("frames 20");
        Assert.False(paw.activeSelf);

        play.Run("frames 30");
        // HoldAxis keeps Vertical at 1 across the Run calls until it is set back to 0.
        Host.HoldAxis("Vertical", 1);
        play.Run("frames 20", "press Attack", "frames 15");
        Assert.True(paw.activeSelf);
        float z = Play.Player.position.z;
        // Jumping during the attack ends it and carries the player more than 3 units forward in 10
        // frames.
        play.Run("press Jump", "frames 2");
        Assert.False(paw.activeSelf);
        play.Run("frames 8");
        Host.HoldAxis("Vertical", 0);
        Assert.True(Play.Player.position.z - z > 3f);
    }

    [Fact]
    public void Job20_CameraFollowsOrbitsCentresAndShakes()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        Transform cam = Camera.main.transform;
        play.Run("frames 30", "hold Vertical 1 60");
        // While walking, the camera follows 4 to 8.5 units away.
        Assert.InRange((cam.position - Play.Player.position).magnitude, 4f, 8.5f);

        // A 480 pixel drag orbits the camera to yaw 90 in 2 frames; pressing Camera then brings it
        // 2 up and 6 behind the player.
        play.Run("drag 480 0", "frames 2");
        Assert.Equal(90f, cam.eulerAngles.y, 5);
        play.Run("frames 150", "press Camera", "frames 70");
        Vector3 behind = Play.Player.position + Play.Player.rotation * new Vector3(0, 2, -6);
        Assert.Equal(behind, cam.position, new Vector3Comparer(0.5f));

        CameraController controller = cam.GetComponent<CameraController>();
        // In Fixed mode the camera stays where it is placed and turns toward the player, so from
        // 10 along x it faces yaw 270.
        controller.mode = CameraController.CameraMode.Fixed;
        cam.position = Play.Player.position + new Vector3(10, 3, 0);
        play.Run("frames 1");
        Assert.Equal(270f, cam.eulerAngles.y, 5);
        Vector3 still = cam.position;
        controller.mode = CameraController.CameraMode.Wait;
        // Even in Wait mode, ShakeScreen moves the camera within one frame.
        controller.ShakeScreen();
        play.Run("frames 1");
        Assert.NotEqual(still, cam.position);
    }
}
