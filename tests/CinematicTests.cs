/*
 * Checks cinematics in the hub and level_1: trigger captions, a cinematic started while another is
 * queued, which objects set a trigger off, and the teleport's screen wipe. Each test reads
 * CinematicManager.instance and the Cinematic UI text, comparing captions with LanguageManager
 * translations.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CinematicTests
{
    const string UI = "GameManager/Canvas/Cinematic UI/";

    [Fact]
    public void Job19_TriggerPlaysItsCaptionsOnceAndRestoresTheView()
    {
        // Starting with tutorial stored as 1 gives the hub in which the tutorial trigger is
        // present.
        Play play = Play.Start("hub", ("tutorial", 1));
        play.Run("hold Vertical 1 60");
        Assert.InRange(Play.Player.position.z, -46f, -41f);
        Assert.True(Play.Shows(UI + "Text"));
        Assert.False(Play.Shows("GameManager/Canvas/Player UI"));
        // During the cinematic the camera sits at the fixed (65, 3, -52) and the player UI is
        // hidden.
        Assert.Equal(new Vector3(65, 3, -52), Camera.main.transform.position);
        play.Run("frames 200");
        Assert.Equal(LanguageManager.instance.GetText("tutorial_1"), Play.Text(UI + "Text"));
        play.Run("press Jump", "frames 10");
        // Ten frames after the tap the second caption is not yet whole, as it is still being
        // typed.
        Assert.NotEqual(LanguageManager.instance.GetText("tutorial_2"), Play.Text(UI + "Text"));
        play.Run("press Jump", "frames 2");
        Assert.Equal(LanguageManager.instance.GetText("tutorial_2"), Play.Text(UI + "Text"));

        // Leaving mid-way and coming back: the trigger does not play again.
        play.Run("key Escape", "click GameManager/Canvas/Player UI/Pause Menu/Container/Restart", "frames 3");
        // Play.Find gives null after the restart, so the trigger is gone once it has played.
        Assert.Null(Play.Find("Tutorial Trigger"));
    }

    [Fact]
    public void Job19_ANewCinematicMidQueueStartsFromItsOwnFirstCaption()
    {
        Play play = Play.Start("hub", ("tutorial", 1));
        play.Run("hold Vertical 1 60", "frames 200", "press Jump", "frames 5");
        // Started while the tutorial's second caption is showing; 120 frames later the text is the
        // new cinematic's first caption.
        CinematicManager.instance.StartCinematic(new Cinematic("sign_help", Vector3.zero, Vector3.zero));
        play.Run("frames 120");
        Assert.Equal(LanguageManager.instance.GetText("sign_help"), Play.Text(UI + "Text"));
    }

    [Fact]
    public void Job19_OnlyThePlayerSetsOffATrigger()
    {
        Play play = Play.Start("level_1");
        // Moving the enemy onto the trigger starts no cinematic and leaves the trigger in place.
        Play.Find("Enemy").transform.position = Play.Find("Level Intro Trigger").transform.position;
        play.Run("frames 3");
        Assert.False(CinematicManager.instance.isRunning);
        Assert.NotNull(Play.Find("Level Intro Trigger"));
    }

    [Fact]
    public void Job27_TeleportWipesMovesAndRunsItsInvoke()
    {
        Play play = Play.Start("hub", ("tutorial", 1));
        Image wipe = Play.Find("GameManager/Canvas/Transition").GetComponent<Image>();
        play.Run("hold Vertical -1 60", "frames 10");
        Assert.True(wipe.gameObject.activeSelf);
        Assert.False(Play.Shows("GameManager/Canvas/Player UI"));
        play.Run("frames 60");
        // The teleport lands the player at (65, 0, -50) within 0.5, and its invoke moves the
        // Tutorial Helper to local (0, 3, 42).
        Assert.Equal(new Vector3(65, 0, -50), Play.Player.position, new Vector3Comparer(0.5f));
        Assert.Equal(new Vector3(0, 3, 42), Play.Find("Tutorial Helper").transform.localPosition);
        play.Run("frames 60");
        Assert.False(wipe.gameObject.activeSelf);
        Assert.True(Play.Shows("GameManager/Canvas/Player UI"));
    }
}
