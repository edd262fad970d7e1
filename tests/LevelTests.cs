/*
 * Plays level scenes through Play and checks coins, the coin door, cages, the timer, sharing and
 * saving. Each test starts a scene with fresh prefs and statics and feeds it input commands such
 * as frames, hold, drag, press and click. It then asserts on scene objects, UI text, GameManager
 * statics and PlayerPrefs. Trail builds the scripted walk that FirstRun and LaterRun reuse.
 * FreeFirstCage sets GameManager.coinCount directly instead of walking for the coins, and
 * BackToTheStart teleports the player and recentres the camera.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Menu and End are built from UI, so End reads "GameManager/Canvas/End Game" and Menu gets a
    /// child name appended.
    /// </summary>
    const string UI = "GameManager/Canvas/", Menu = UI + "Player UI/Pause Menu/", End = UI + "End Game";
    /// <summary>
    /// Both cages share height and depth and differ by 4 along x; Walk places the player exactly
    /// there.
    /// </summary>
    static readonly Vector3 FirstCage = new Vector3(-4, -0.07f, 12.5f), Cage1 = new Vector3(0, -0.07f, 12.5f);

    // The walks of Levels.cs: the 4 coins north, then west along the coin trail (76 coins; 70 more
    // past it once the door is open) and back; the first run ends at the door, a later one at the
    // first cage.
    static string[] Trail(int outward, int back, params string[] end)
    {
        // The frame counts go in as text, so Trail(270, 270, ...) yields ten commands with "hold
        // Vertical 1 270" twice, then the end commands. Job20 shows a 480 pixel drag is a quarter
        // turn, so -480, 960 and -480 turn a quarter, half around and a quarter again.
        return new[] { "frames 60", "hold Vertical 1 45", "frames 30", "drag -480 0", "hold Vertical 1 " + outward, "frames 30",
            "drag 960 0", "hold Vertical 1 " + back, "frames 30", "drag -480 0" }.Concat(end).ToArray();
    }
    /// <summary>
    /// Job13 expects exactly 80 coins after this walk, enough to open the door.
    /// </summary>
    static readonly string[] FirstRun = Trail(270, 270, "hold Vertical 1 30", "frames 60");
    /// <summary>
    /// The longer holds reach the trail past the open door, and Attack at the end frees the first
    /// cage; Job14 expects at least 140 coins and the bear3 pref.
    /// </summary>
    static readonly string[] LaterRun = Trail(505, 474, "hold Vertical 1 45", "frames 30", "press Attack", "frames 20");

    /// <summary>
    /// PlayerPrefs.GetInt gives 0 for a key never set.
    /// </summary>
    static int Pref(string key) { return PlayerPrefs.GetInt(key); }
    /// <summary>
    /// Play.Find returns null while the end screen is hidden, so calling this before it shows
    /// throws.
    /// </summary>
    static string Line(int i) { return Play.Find(End).transform.GetChild(i).GetComponent<UnityEngine.UI.Text>().text; }

    // The 140 coins cage, with the coins set as if collected.
    static Play FreeFirstCage(Play play, byte coins)
    {
        // The parameter is a byte, so callers pass 0 to 255; the tests below free the cage with
        // 140 and are refused with 139.
        GameManager.coinCount = coins;
        // Walk's default three frames let the physics register the player at the cage before
        // Attack.
        return play.Walk(FirstCage).Run("press Attack", "frames 20");
    }

    /// <summary>
    /// Job20 shows that 70 frames after pressing Camera the view sits behind the player.
    /// </summary>
    static Play BackToTheStart(Play play) { return play.Walk(new Vector3(0, -0.07f, 0)).Run("press Camera", "frames 70"); }

    [Fact]
    public void Job12_CoinsFlyToThePlayerCountHealAndAreSavedOnLeaving()
    {
        // Money 10 is the base for the 14 saved at the end: 10 plus the 4 coins.
        Play play = Play.Start("level_1", ("money", 10), ("tutorial", 2));
        // The Transform is kept so the test can watch this coin move and then be destroyed.
        Transform coin = Play.Find("Coins").transform.GetChild(0);
        // Right on the spikes, the knockback leaves the player facing north.
        play.Walk(Play.Find("Spikes").transform.position + Vector3.up * 0.93f);
        // One hit on the spikes takes health to 2, which the coins later heal back to 3.
        Assert.Equal("2", Play.Text(UI + "Player UI/Health/Count"));
        BackToTheStart(play.Run("frames 30"));

        play.Run("hold Vertical 1 20", "frames 5");
        // After 20 frames the coin has risen above -0.4 yet the count reads x0: it flies to the
        // player and counts only on arrival.
        Assert.True(coin.position.y > -0.4f);
        Assert.Equal("x0", Play.Text(UI + "Player UI/Coins UI/Text"));
        play.Run("hold Vertical 1 25", "frames 40");
        // Unity's overloaded == makes a destroyed object equal null, so this checks the coin was
        // destroyed.
        Assert.True(coin == null);
        Assert.Equal("x4", Play.Text(UI + "Player UI/Coins UI/Text"));
        Assert.Equal("4/80", Play.Find("Coin Door/Counter").GetComponent<TextMesh>().text);
        Assert.Equal("3", Play.Text(UI + "Player UI/Health/Count"));

        // Leaving through the Hub button saves 10 + 4 = 14 money and the 4 coins as bestCoins1.
        play.Run("key Escape", "click " + Menu + "Container/Hub", "frames 2");
        Assert.Equal("hub", SceneManager.GetActiveScene().name);
        Assert.Equal(14, Pref("money"));
        Assert.Equal(4, Pref("bestCoins1"));
    }

    [Fact]
    public void Job13_CoinDoorOpensFor80CoinsAndStaysOpen()
    {
        Play play = Play.Start("level_1");
        Assert.False(Play.Shows("Cages/Cage 1/Bear"));
        Assert.False(Play.Shows("Cages/Cage Coins"));
        // Walking 80 frames north ends at the closed door, which stays at -1 to two decimals.
        play.Run("hold Vertical 1 80", "frames 30");
        Assert.Equal(-1f, Play.Find("Coin Door/Door").transform.position.y, 2);

        play = Play.Start("level_1");
        Transform door = Play.Find("Coin Door/Door").transform;
        play.Run(FirstRun);
        Assert.Equal(80, GameManager.coinCount);
        // Reaching 80 saves CoinDoor1 and removes the counter; the door sinks below -2 and is
        // destroyed within 150 more frames.
        Assert.Equal(1, Pref("CoinDoor1"));
        Assert.Null(Play.Find("Coin Door/Counter"));
        Assert.True(door.position.y < -2f);
        play.Run("frames 150");
        Assert.True(door == null);

        // With CoinDoor1 saved, the bear and coin cage show on load and the door is gone within
        // 190 frames without any coins.
        play = Play.Start("level_1", ("CoinDoor1", 1));
        Assert.True(Play.Shows("Cages/Cage 1/Bear"));
        Assert.True(Play.Shows("Cages/Cage Coins"));
        play.Run("frames 190");
        Assert.Null(Play.Find("Coin Door/Door"));
    }

    [Fact]
    public void Job14_TheKeyOpensItsCageAndShowsTheEndScreen()
    {
        Play play = Play.Start("level_1", ("CoinDoor1", 1));
        // Attacking the keyed cage without the key does nothing: no end screen and bear1 stays 0.
        play.Run("frames 200").Walk(Cage1).Run("press Attack", "frames 30");
        Assert.False(Play.Shows(End));
        Assert.Equal(0, Pref("bear1"));

        // The key lies 100 frames north of the start; once taken it shows at full scale on the
        // bear and the Key Helper line is drawn.
        BackToTheStart(play).Run("hold Vertical 1 100", "frames 30");
        Assert.Equal(Vector3.one, Play.Player.Find("bear/body/key").localScale);
        Assert.True(Play.Find("Key Helper").GetComponent<LineRenderer>().enabled);
        play.Run("press Attack", "frames 20");
        // The timer stops when the bear is freed, as the check after 120 more frames shows.
        int time = GameManager.timer;
        Assert.True(Play.Shows(End));
        Assert.Equal(1, Pref("bear1"));
        Assert.Equal(time, Pref("bestTime1"));
        Assert.Equal("You freed Rémy !", Line(0));
        Assert.Equal("Time : " + GameManager.SecondToTime(time) + " (new best !)", Line(1));
        // With the 25 second gold time, a 10 second run would show "(-" + SecondToTime(15) + ")".
        Assert.Equal("Gold Time : 00:25 (-" + GameManager.SecondToTime(25 - time) + ")", Line(2));
        Assert.Equal("Coin collected : 4 (new best !)", Line(3));
        play.Run("frames 120");
        Assert.Equal(time, GameManager.timer);

        // In a first run the keyed cages are empty and say so nearby.
        play = Play.Start("level_1");
        Assert.False(Play.Shows("Cages/Cage 1/Help"));
        play.Walk(FirstCage);
        Assert.Equal("Find the key to open this cage", Play.Find("Cages/Cage 1/Help").GetComponent<TextMesh>().text);
        Assert.True(Play.Shows("Cages/Cage 1/Help"));

        // On a later load the first cage opens for the 140 coins of the walk.
        play = Play.Start("level_1", ("CoinDoor1", 1));
        play.Run(LaterRun);
        Assert.True(GameManager.coinCount >= 140);
        Assert.Equal(1, Pref("bear3"));
        Assert.True(Play.Shows(End));
    }

    [Fact]
    public void Job15_TimerStartsOnTheFirstMoveOutsideCinematics()
    {
        Play play = Play.Start("level_1");
        Assert.False(Play.Shows(UI + "Player UI/Timer"));
        // -1 marks a timer that has not started.
        play.Run("hold Vertical 1 20", "frames 40");
        Assert.Equal(-1, GameManager.timer);
        // The level's intro trigger starts a cinematic; moving in it does not start the timer.
        play.Walk(new Vector3(3.4f, -0.07f, 8.3f)).Run("hold Vertical 1 90", "frames 30");
        Assert.True(CinematicManager.instance.isRunning);
        Assert.Equal(-1, GameManager.timer);
        // Two taps end the cinematic, and the timer still waits for a move.
        play.Run("tap", "frames 10", "tap", "frames 60");
        Assert.False(CinematicManager.instance.isRunning);
        Assert.Equal(-1, GameManager.timer);

        // The 10 frames of movement start the timer; 195 frames at the 60 FPS of Job34 come to
        // 3.25 seconds, shown as "00:03".
        play.Run("hold Vertical 1 10", "frames 185");
        Assert.Equal("00:03", Play.Text(UI + "Player UI/Timer/Text"));
        // The first click on Options/Timer shows the timer and the second hides it.
        play.Run("key Escape", "click " + Menu + "Container/Options", "click " + Menu + "Options/Timer");
        Assert.True(Play.Shows(UI + "Player UI/Timer"));
        play.Run("click " + Menu + "Options/Timer");
        Assert.False(Play.Shows(UI + "Player UI/Timer"));
    }

    [Fact]
    public void Job31_ShareHidesTheButtonsSavesAndSharesAScreenshot()
    {
        Play play = FreeFirstCage(Play.Start("level_1"), 140);
        string file = Path.Combine(Application.persistentDataPath, "screenshot.png");
        // Deleting any old screenshot makes the existence check below prove a new write.
        File.Delete(file);
        // The share request is checked as printed text, and finally restores the console even when
        // an assert fails.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            play.Run("click " + End + "/Share", "frames 1");
            // Both buttons are hidden while the screenshot is taken and are back after 100 frames.
            Assert.False(Play.Shows(End + "/Share"));
            Assert.False(Play.Shows(End + "/Hub"));
            play.Run("frames 100");
        }
        finally { Console.SetOut(console); }
        Assert.True(File.Exists(file));
        Assert.Contains("Share: text=Can you beat my scores in ", output.ToString());
        Assert.Contains(" ? type=image/png file=file://" + file, output.ToString());
        Assert.True(Play.Shows(End + "/Share"));
        Assert.True(Play.Shows(End + "/Hub"));
    }

    [Fact]
    public void Job35_RestartExitAndQuitSaveTheCoins()
    {
        Play play = Play.Start("level_1", ("money", 5));
        // The 45 frames north collect the 4 starting coins before Restart.
        play.Run("hold Vertical 1 45", "frames 40", "key Escape", "click " + Menu + "Container/Restart", "frames 2");
        // Restart saves 5 + 4 = 9, reloads level_1 and resets the coin display.
        Assert.Equal(9, Pref("money"));
        Assert.Equal("level_1", SceneManager.GetActiveScene().name);
        Assert.Equal("x0", Play.Text(UI + "Player UI/Coins UI/Text"));

        // Exit and Yes save 4 more coins (13 in all) and make the host quit.
        play.Run("hold Vertical 1 45", "frames 40", "key Escape", "click " + Menu + "Container/Exit", "click " + Menu + "Exit Dialog/Yes");
        Assert.True(Host.Quitting);
        Assert.Equal(13, Pref("money"));

        // Quitting from level_2 saves too: 5 + 4 = 9 money, with bestCoins2 at 4.
        play = Play.Start("level_2", ("money", 5));
        play.Run("hold Vertical 1 45", "frames 40", "quit");
        Assert.True(Host.Quitting);
        Assert.Equal(9, Pref("money"));
        Assert.Equal(4, Pref("bestCoins2"));
    }

    [Fact]
    public void CoinDoor1OpensOnlyLevel1AndTheFirstCageRefuses139Coins()
    {
        // CoinDoor1 belongs to level 1, so level_2 keeps its door and hides its coin cage.
        Play play = Play.Start("level_2", ("CoinDoor1", 1));
        play.Run("frames 200");
        Assert.NotNull(Play.Find("Coin Door/Door"));
        Assert.False(Play.Shows("Cages/Cage Coins"));
        FreeFirstCage(play, 139);
        Assert.False(Play.Shows(End));
        Assert.Equal(0, Pref("bear11"));
    }

    [Fact]
    public void BestCoinsKeepsTheHigherCountAndIgnoresTheAdDouble()
    {
        // bestCoins1 starts at 150, above the 140 collected, so the line has no "(new best !)".
        Play play = FreeFirstCage(Play.Start("level_1", ("bestCoins1", 150), ("tutorial", 2)), 140);
        Assert.Equal("Coin collected : 140", Line(3));
        // After a 130 frame wait, 2x Coins doubles the payout to 280 while bestCoins1 keeps 150.
        play.Run("frames 130", "click " + End + "/2x Coins", "frames 10", "click " + End + "/Hub", "frames 2");
        Assert.Equal("hub", SceneManager.GetActiveScene().name);
        Assert.Equal(280, Pref("money"));
        Assert.Equal(150, Pref("bestCoins1"));
    }
}
