/*
 * Checks the start-up path: the first launch reaching the intro, the intro's graphics slider,
 * language choice and captions, the hub tutorial, and the hub's records and level panel. The tests
 * seed PlayerPrefs through Play.Start's key and value pairs, then read prefs, the active scene
 * name and UI text back. Vector3Comparer supplies the tolerance for position checks across the
 * test classes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HubTests
{
    [Fact]
    public void Job01_FirstLaunchGoesToTheIntro()
    {
        // Started without a scene, the game goes to the intro, with the language selector present.
        Play.Start(null);
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.NotNull(Play.Find("Canvas/Language select"));
    }

    [Fact]
    public void Job02_IntroPlaysItsCaptionsThenLoadsTheHub()
    {
        Play play = Play.Start("intro");
        // The slider starts at Medium, as the intro sets it, so Low is a change.
        play.Run("slide Canvas/Graphics 0");
        // Slider value 0 shows Low and stores shadows as 0; value 3 gives the directional light
        // soft shadows.
        Assert.Equal("Low", Play.Text("Graphics Label"));
        Assert.Equal(0, PlayerPrefs.GetInt("shadows"));
        play.Run("slide Canvas/Graphics 3");
        Assert.Equal(LightShadows.Soft, Play.Find("Directional Light").GetComponent<Light>().shadows);

        // Choosing Francais stores lang as french and hides the selector.
        play.Run("click Canvas/Language select/Francais", "frames 125");
        Assert.Equal("french", PlayerPrefs.GetString("lang"));
        Assert.False(Play.Shows("Canvas/Language select"));
        // Each tap shows the whole caption being typed, the next tap goes on to the next one.
        var captions = new System.Collections.Generic.HashSet<string>();
        // Taps every 38 frames until the scene leaves intro or 150 rounds pass, keeping each
        // caption shown 8 frames after a tap; the set drops repeats.
        for (int i = 0; i < 150 && SceneManager.GetActiveScene().name == "intro"; i++)
        {
            play.Run("tap", "frames 8");
            if (Play.Shows("Canvas/Cinematic UI/Text")) captions.Add(Play.Text("Canvas/Cinematic UI/Text"));
            play.Run("frames 30");
        }
        // All 12 intro captions must have been seen, then tutorial is stored as 1 and the hub is
        // loaded.
        foreach (int i in Enumerable.Range(1, 12)) Assert.Contains(LanguageManager.instance.GetText("intro_" + i), captions);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
        Assert.Equal("hub", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Job03_HubTutorialEndsInTheIntroCinematic()
    {
        Play play = Play.Start("hub", ("tutorial", 1));
        Assert.Equal(new Vector3(65, 0, -50), Play.Player.position, new Vector3Comparer(1f));
        Assert.True(Play.Shows("Hub UI/Holding Helper"));
        // The first Jump press hides the holding helper.
        play.Run("press Jump");
        Assert.False(Play.Shows("Hub UI/Holding Helper"));

        play.Run("hold Vertical 1 60");
        Assert.True(CinematicManager.instance.isRunning);
        // Three rounds of waiting and two taps run through the captions; tutorial is then stored
        // as 2 and the logo shows until 500 frames later.
        for (int i = 0; i < 3; i++) play.Run("frames 200", "tap", "frames 10", "tap");
        Assert.Equal(2, PlayerPrefs.GetInt("tutorial"));
        Assert.True(Play.Shows("Hub UI/Logo"));
        play.Run("frames 500");
        Assert.False(Play.Shows("Hub UI/Logo"));
        Assert.False(CinematicManager.instance.isRunning);
    }

    [Fact]
    public void Job04_HubShowsRecordsAndRespawnsAfterALevel()
    {
        // Seeds a finished tutorial, one bear, two best times, a best coin score and a cosmetic;
        // the values under bestCoin2 and cosmetic must then be found under bestCoins2 and
        // cosmeticHead.
        Play play = Play.Start("hub", 1, ("tutorial", 2), ("bear1", 1), ("bestTime1", 20), ("bestTime2", 40), ("bestCoin2", 70), ("cosmetic", 5), ("money", 42));
        Transform bears = Play.Find("Bears").transform;
        // Of the 16 bears only one is shown, and stand 1 holds one trophy.
        Assert.Equal(1, Enumerable.Range(0, 16).Count(i => bears.GetChild(i).gameObject.activeSelf));
        Assert.Equal(1, Play.Find("Trophy Stand 1").transform.childCount);
        Assert.Equal(70, PlayerPrefs.GetInt("bestCoins2"));
        Assert.Equal(5, PlayerPrefs.GetInt("cosmeticHead"));
        Assert.Equal("x42", Play.Text("GameManager/Canvas/Player UI/Coins UI/Text"));
        play.Run("frames 120");
        // After 120 frames the player stands at x 30 with z between -2 and 4.
        Assert.Equal(30f, Play.Player.position.x, 1);
        Assert.InRange(Play.Player.position.z, -2f, 4f);
    }
}

/// <summary>
/// Treats vectors as equal when their distance is at most the tolerance, so this equality is not
/// transitive.
/// </summary>
public class Vector3Comparer : System.Collections.Generic.IEqualityComparer<Vector3>
{
    private readonly float tolerance;
    public Vector3Comparer(float tolerance) { this.tolerance = tolerance; }
    public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude <= tolerance; }
    /// <summary>
    /// Vectors within the tolerance must hash alike and no fixed bucketing ensures that, so every
    /// vector gets 0; Assert.Equal with a comparer only calls Equals.
    /// </summary>
    public int GetHashCode(Vector3 v) { return 0; }
}

public class LevelSelectTests
{
    [Fact]
    public void Job05_PadOpensTheLevelPanelAndStartLoadsTheLevel()
    {
        Play play = Play.Start("hub", ("tutorial", 2), ("bear1", 1), ("bestTime1", 20), ("bestCoins1", 12));
        play.Run("hold Vertical 1 70", "frames 30");
        Assert.True(Play.Shows("Hub UI/Start Level"));
        Assert.False(Play.Shows("GameManager/Canvas/Player UI"));
        Assert.Equal("ui_level1", Play.Find("Hub UI/Start Level/Title").GetComponent<TranslateUI>().key);
        Transform row = Play.Find("Hub UI/Start Level/BearInfo Table").transform.GetChild(2);
        // Row 2 of the bear table lists the name, the stored best time 20 as 00:20, and 00:25.
        Assert.Equal(new[] { "Rémy", "00:20", "00:25" }, Enumerable.Range(0, 3).Select(i => row.GetChild(i).GetComponent<UnityEngine.UI.Text>().text));
        Assert.Equal("gold row", row.GetComponent<UnityEngine.UI.Image>().sprite.name);
        // The info line joins the best-coins label with the stored 12 out of 150.
        Assert.Equal(LanguageManager.instance.GetText("ui_bestcoins") + "12/150", Play.Text("Hub UI/Start Level/Info"));

        play.Run("click Hub UI/Start Level/Cancel");
        Assert.True(Play.Shows("GameManager/Canvas/Player UI"));
        Assert.False(Play.Shows("Hub UI/Start Level"));

        // Stepping off and back on reopens the panel; after Start the hub stays loaded for 260
        // frames and level_1 follows within 20 more.
        play.Run("hold Vertical -1 30", "hold Vertical 1 30", "frames 10", "click Hub UI/Start Level/Start", "frames 260");
        Assert.Equal("hub", SceneManager.GetActiveScene().name);
        play.Run("frames 20");
        Assert.Equal("level_1", SceneManager.GetActiveScene().name);
    }
}
