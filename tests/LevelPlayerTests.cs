/*
 * Drives the player through level_1 and level_2 hazards: swimming and oxygen, climbing, the jump
 * pad, spikes and healing coins, death and revive, enemies, levers and double life. Progress is
 * read from the health counter text, the player's position and animator flags. Until steps one
 * frame at a time until a condition holds, and HitSpikes builds on it, holding the Vertical axis
 * through Host so walking continues across those single frames.
 */
using System;
using UnityEngine;
using Xunit;

public class LevelPlayerTests
{
    const string UI = "GameManager/Canvas/Player UI/";
    static string Hp { get { return Play.Text(UI + "Health/Count"); } }
    static float Y { get { return Play.Player.position.y; } }
    static Transform Bear { get { return Play.Player.GetChild(0); } }
    /// <summary>
    /// Looked up by name on every use, so once the enemy is destroyed this throws; tests that
    /// outlive the enemy keep their own Transform.
    /// </summary>
    static Transform Foe { get { return Play.Find("Enemy").transform; } }
    static float Near(Transform t) { return Vector3.Distance(t.position, Play.Player.position); }
    static float Piece(int i) { return Play.Find("Puzzle Plane").transform.GetChild(i).localPosition.y; }

    /// <summary>
    /// Runs single frames until done holds or frames runs out, then checks done once more, so a
    /// condition met on the last frame still counts; nothing runs when done already holds.
    /// </summary>
    static bool Until(Play play, int frames, Func<bool> done)
    {
        for (int i = 0; i < frames && !done(); i++) play.Run("frames 1");
        return done();
    }

    /// <summary>
    /// The axis stays held through Until's one-frame steps and walking stops on the first lost
    /// heart; 3 and 6 are the full counts for normal and double life, so either start works, and
    /// releasing the axis keeps later commands from walking.
    /// </summary>
    static void HitSpikes(Play play)
    {
        play.Run("frames 60", "drag 1200 0");
        Host.HoldAxis("Vertical", 1);
        Until(play, 200, () => Hp != "3" && Hp != "6");
        Host.HoldAxis("Vertical", 0);
    }

    [Fact]
    public void Job08_SwimsDivesRunsOutOfOxygenSurfacesAndLeaves()
    {
        Play play = Play.Start("level_1");
        GameObject underwater = Play.Player.GetChild(3).gameObject;
        play.Run("frames 60", "drag 720 0", "hold Vertical 1 70", "frames 30");
        Assert.True(Play.Shows(UI + "Oxygen"));
        // Y -0.5 to two decimals is the surface swimming height; -0.07 later is standing on the
        // ground.
        Assert.Equal(-0.5f, Y, 2);
        Assert.False(underwater.activeSelf);
        // The pool's flow carries the swimmer along.
        float x = Play.Player.position.x;
        play.Run("frames 60");
        // 60 frames with no input move the player more than 0.2 along x.
        Assert.True(Play.Player.position.x > x + 0.2f);

        play.Run("press Attack", "frames 90");
        Assert.True(underwater.activeSelf);
        Assert.True(Y < -2);
        Assert.True(Play.Shows("GameManager/Canvas/Water Filter"));
        Assert.Same(GameManager.instance.underwaterAudio, UnityEngine.Audio.AudioMixerSnapshot.Current);
        // Swimming a little against the flow each second keeps the player in the pool.
        for (int i = 0; i < 18; i++) play.Run("hold Vertical -1 8", "frames 52");
        Assert.Equal("3", Hp);
        play.Run("hold Vertical -1 8", "frames 52");
        Assert.Equal("2", Hp);

        // Three jumps, 20 frames apart, bring the player back to the surface height.
        for (int i = 0; i < 3; i++) play.Run("press Jump", "frames 20");
        Assert.False(underwater.activeSelf);
        Assert.Equal(-0.5f, Y, 2);
        Assert.False(Play.Shows("GameManager/Canvas/Water Filter"));
        play.Run("hold Vertical 1 120", "frames 30");
        Assert.False(Play.Shows(UI + "Oxygen"));
        Assert.Equal(-0.07f, Y, 1);
    }

    [Fact]
    public void Job09_ClimbsFacingTheWallJumpsOffAndLeavesAtTheTop()
    {
        Play play = Play.Start("level_1");
        Animator bear = Bear.GetComponent<Animator>();
        // Walks at the wall from 22.5 degrees off its facing.
        play.Run("frames 60", "drag 960 0", "hold Vertical 1 80", "drag 120 0", "hold Vertical 1 30");
        Assert.True(bear.GetBool("climbing"));
        // While climbing the player's yaw is 180 to one decimal, though the approach came in 22.5
        // degrees off.
        Assert.Equal(180f, Play.Player.eulerAngles.y, 1);
        float y = Y;
        play.Run("hold Vertical 1 30");
        Assert.True(Y > y + 1.5f);

        float z = Play.Player.position.z;
        play.Run("press Jump", "frames 60");
        Assert.False(bear.GetBool("climbing"));
        // Jumping off moves the player more than 3 along z and back to ground height within 60
        // frames.
        Assert.True(Play.Player.position.z > z + 3);
        Assert.Equal(-0.07f, Y, 1);

        play.Run("hold Vertical 1 160");
        Assert.False(bear.GetBool("climbing"));
        // Holding forward for 160 frames takes the player over the top, past z -17.5, no longer
        // climbing.
        Assert.True(Play.Player.position.z < -17.5f);
    }

    [Fact]
    public void Job10_JumpPadLaunchesThePlayerHighAndPlaysItsSound()
    {
        Play play = Play.Start("level_1");
        play.Run("frames 60", "drag 840 0", "hold Vertical 1 60", "frames 20");
        Assert.True(Y > 10);
        Assert.True(Play.Find("Jump Pad").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void Job11_SpikesHurtFlashRedAndBlinkAndCoinsHealOneEachUpToThree()
    {
        Play play = Play.Start("level_1");
        Material skin = Play.Field<Material>(Play.Player.GetComponent<PlayerController>(), "playerMaterial");
        HitSpikes(play);
        Assert.Equal("2", Hp);
        Assert.Equal(Color.red, skin.color);
        // Within 30 frames the bear model is scaled to zero, the blink; 90 frames later it is back
        // at one and the skin white.
        Assert.True(Until(play, 30, () => Bear.localScale == Vector3.zero));
        play.Run("frames 90");
        Assert.Equal(Color.white, skin.color);
        Assert.Equal(Vector3.one, Bear.localScale);

        // Standing 0.93 above the spikes costs a second heart; the spots at z 2 and 4.5 each hold
        // a coin that heals one.
        play.Walk(Play.Find("Spikes").transform.position + Vector3.up * 0.93f);
        Assert.Equal("1", Hp);
        play.Run("frames 30").Walk(new Vector3(0, -0.07f, 2));
        Assert.Equal("2", Hp);
        play.Walk(new Vector3(0, -0.07f, 4.5f));
        Assert.Equal("3", Hp);
    }

    [Fact]
    public void Job11_DeathShowsGameOverPausesTheBossAndReviveRestoresThree()
    {
        Play play = Play.Start("level_2");
        play.Run("frames 60", "drag 1080 0", "frames 120", "hold Vertical 1 70", "hold Vertical 1 60", "frames 90", "press Jump", "frames 2", "press Jump", "frames 5");
        YetiBoss yeti = Play.Find("Yeti Boss").GetComponent<YetiBoss>();
        Assert.True(yeti.activated);
        // Standing still, the yeti's attacks take the three hearts.
        Vector3 died = Vector3.zero;
        // Records the last position above y -50, so a fall below that does not overwrite where the
        // player died, and waits up to 1500 frames for the Game Over screen.
        Assert.True(Until(play, 1500, () => { if (Play.Player.position.y > -50) died = Play.Player.position; return Play.Shows("GameManager/Canvas/Game Over"); }));
        Assert.Equal("0", Hp);
        Assert.True(CinematicManager.instance.isRunning);
        Assert.Equal(new Vector3(0, -97, -4.5f), Camera.main.transform.position);
        Assert.True(Play.Field<bool>(yeti, "paused"));

        var revive = Play.Find("GameManager/Canvas/Game Over/Revive").GetComponent<UnityEngine.UI.Button>();
        // The revive button becomes interactable within 120 frames; reviving restores 3 hearts at
        // the recorded spot, within 0.5, and unpauses the yeti.
        Assert.True(Until(play, 120, () => revive.interactable));
        play.Run("click GameManager/Canvas/Game Over/Revive", "frames 5");
        Assert.False(Play.Shows("GameManager/Canvas/Game Over"));
        Assert.Equal("3", Hp);
        Assert.Equal(died, Play.Player.position, new Vector3Comparer(0.5f));
        Assert.False(Play.Field<bool>(yeti, "paused"));
    }

    [Fact]
    public void Job21_EnemyChasesHurtsAndDiesToTheAttack()
    {
        Play play = Play.Start("level_1");
        Vector3 start = Foe.position;
        play.Run("frames 60", "drag 240 0", "hold Vertical 1 60");
        Assert.True(Until(play, 120, () => Hp == "2"));
        Assert.True(Vector3.Distance(start, Foe.position) > 2);

        Transform enemy = Foe;
        play.Run("frames 20");
        Assert.True(Until(play, 120, () => Near(enemy) < 1.8f));
        play.Run("press Attack", "frames 30");
        // The Enemy component is disabled first; the object itself is gone 60 frames later.
        Assert.False(enemy.GetComponent<Enemy>().enabled);
        play.Run("frames 60");
        Assert.Null(Play.Find("Enemy"));
    }

    [Fact]
    public void Job21_StompOnAnEnemyKillsItAndBouncesThePlayer()
    {
        Play play = Play.Start("level_1");
        Transform enemy = Foe;
        play.Run("frames 60", "drag 240 0", "hold Vertical 1 60");
        Until(play, 120, () => Near(enemy) < 2.8f);
        play.Run("press Jump", "frames 12", "press Jump");
        // The stomp disables the enemy; the player then rises more than 0.5 in 5 frames and keeps
        // 3 hearts.
        Assert.True(Until(play, 60, () => !enemy.GetComponent<Enemy>().enabled));
        float y = Y;
        play.Run("frames 5");
        Assert.True(Y > y + 0.5f);
        Assert.Equal("3", Hp);
    }

    [Fact]
    public void Job21_AnEnemyChasingIntoTheWaterDies()
    {
        Play play = Play.Start("level_1");
        Transform enemy = Foe;
        play.Run("frames 60", "drag 240 0", "hold Vertical 1 60", "frames 30", "drag 720 0");
        // Leads it south to the pool, a step ahead.
        for (int i = 0; i < 60 && enemy.GetComponent<Enemy>().enabled; i++) play.Run(Near(enemy) < 3 ? "hold Vertical 1 8" : "frames 5");
        Assert.False(enemy.GetComponent<Enemy>().enabled);
    }

    [Fact]
    public void Job21_TeleportPutsEnemiesBack()
    {
        Play play = Play.Start("level_1");
        Vector3 start = Foe.position;
        play.Run("frames 60", "drag 240 0", "hold Vertical 1 60", "frames 60");
        Assert.True(Vector3.Distance(start, Foe.position) > 1);
        play.Walk(new Vector3(-3.06f, -0.07f, -7.39f)).Run("frames 40");
        // After the teleport the enemy is back within 0.01 of its start.
        Assert.Equal(start, Foe.position, new Vector3Comparer(0.01f));
    }

    [Fact]
    public void Job21_UndergroundEnemyFollowsThePlayerInItsAreaAndLunges()
    {
        Play play = Play.Start("level_1");
        Transform mole = Play.Find("Underground Enemy").transform;
        Animation lunge = mole.GetChild(0).GetComponent<Animation>();
        Vector3 start = mole.position;
        // A second one, with an area of its own far away, stays where it is.
        Vector3 far = new Vector3(40, -1, 40);
        // The clone copies the mole, then gets an area cloned from Sand Area at its own spot, so
        // only the area differs.
        UndergroundEnemy other = UnityEngine.Object.Instantiate(mole.gameObject, far, Quaternion.identity).GetComponent<UndergroundEnemy>();
        other.areaCollider = UnityEngine.Object.Instantiate(Play.Find("Sand Area"), far, Quaternion.identity).GetComponent<Collider>();
        play.Run("frames 60", "drag -240 0", "hold Vertical 1 100");
        Assert.True(lunge.isPlaying);
        // Exact equality: the far mole has not moved at all.
        Assert.Equal(far, other.transform.position);
        play.Run("frames 90");
        Assert.False(lunge.isPlaying);
        Assert.True(Until(play, 120, () => lunge.isPlaying));
        // The lunge stops within 90 frames and starts again within 120, with the mole then within
        // 5.5 of the player.
        Assert.True(Near(mole) < 5.5f);

        play.Run("hold Vertical 1 60");
        // Once the player has walked on, the mole is back exactly at its start.
        Assert.Equal(start, mole.position);
    }

    [Fact]
    public void Job24_LeversMovePuzzlePiecesTheLiftAndTheStairs()
    {
        Play play = Play.Start("level_2");
        play.Run("frames 60", "drag -480 0", "hold Vertical 1 140");
        Assert.True(Play.Find("Lever PuzzleLever1").GetComponent<Animator>().GetBool("enabled"));
        // Once the lever is on, pieces 3 and 4 sit at -0.48 and the others at 0.5.
        Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, -0.48f, -0.48f, 0.5f }, new[] { Piece(0), Piece(1), Piece(2), Piece(3), Piece(4), Piece(5) });
        Assert.Equal(1f, Play.Find("level_2_lift").GetComponent<Animator>().GetFloat("speed"));
        Assert.True(CinematicManager.instance.isRunning);
        // The lift runs at speed 1 and the camera is placed at (-11, 16, 18) for a cinematic that
        // is over within 130 frames.
        Assert.Equal(new Vector3(-11, 16, 18), Camera.main.transform.position);
        Assert.True(Play.Find("Stone Blocks").GetComponent<Animator>().GetBool("enabled"));
        play.Run("frames 130");
        Assert.False(CinematicManager.instance.isRunning);
    }

    [Fact]
    public void ALeverFlippedAgainUndoesItsAction()
    {
        Play play = Play.Start("level_1");
        play.Run("frames 60", "drag -480 0", "hold Vertical 1 45", "frames 40");
        Assert.Equal(0.5f, Piece(1));
        Assert.Equal(-0.48f, Piece(4));
        // Going back to the lever switches it off: pieces 1 and 4 trade heights back and the
        // animator's enabled flag clears.
        play.Run("drag 960 0", "hold Vertical 1 40", "frames 40");
        Assert.Equal(-0.48f, Piece(1));
        Assert.Equal(0.5f, Piece(4));
        Assert.False(Play.Find("Lever PuzzleLever1").GetComponent<Animator>().GetBool("enabled"));
    }

    [Fact]
    public void DamageIsIgnoredWhileBlinking()
    {
        Play play = Play.Start("level_1");
        HitSpikes(play);
        play.Run("frames 10", "hold Vertical 1 45");
        // Walking on for 45 frames right after the hit takes the player past x -11 with hearts
        // still at 2.
        Assert.True(Play.Player.position.x < -11);
        Assert.Equal("2", Hp);
    }

    [Fact]
    public void DoubleLifeStartsWithSixAndHealsUpToSix()
    {
        Play play = Play.Start("level_1");
        PlayerController.doubleLife = true;
        // The static flag takes effect on the restart, giving 6 hearts; HitSpikes then stops at 5,
        // since 6 is a full count too.
        play.Run("key Escape", "click " + UI + "Pause Menu/Container/Restart", "frames 3");
        Assert.Equal("6", Hp);
        HitSpikes(play);
        Assert.Equal("5", Hp);
        // The first coin brings 5 to 6 and the second adds nothing, so healing stops at 6.
        play.Walk(new Vector3(0, -0.07f, 2)).Walk(new Vector3(0, -0.07f, 4.5f));
        Assert.Equal("6", Hp);
    }

    [Fact]
    public void AJumpingEnemyHopsWhileItChases()
    {
        Play play = Play.Start("level_2");
        play.Run("frames 60", "drag 240 0", "hold Vertical 1 60");
        // The chasing enemy rises above y 0.5 within 60 frames.
        Assert.True(Until(play, 60, () => Foe.position.y > 0.5f));
    }
}
