using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HubTests
{
    [Fact]
    public void Job01_FirstLaunchGoesToTheIntro()
    {
        Play.Start(null);
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
        Assert.NotNull(Play.Find("Canvas/Language select"));
    }

    [Fact]
    public void Job02_IntroPlaysItsCaptionsThenLoadsTheHub()
    {
        Play play = Play.Start("intro");
        play.Run("slide Canvas/Graphics 3");
        Assert.Equal("Ultra", Play.Text("Graphics Label"));
        Assert.Equal(LightShadows.Soft, Play.Find("Directional Light").GetComponent<Light>().shadows);
        Assert.Equal(3, PlayerPrefs.GetInt("shadows"));

        play.Run("click Canvas/Language select/Francais", "frames 300");
        Assert.Equal("french", PlayerPrefs.GetString("lang"));
        Assert.Null(Play.Find("Canvas/Language select"));
        var captions = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 200 && SceneManager.GetActiveScene().name == "intro"; i++)
        {
            // A tap shows the whole caption; the next one goes on.
            play.Run("tap", "frames 10");
            string caption = Play.Find("Canvas/Cinematic UI/Text")?.GetComponent<UnityEngine.UI.Text>().text;
            if (!string.IsNullOrEmpty(caption) && !captions.Contains(caption)) captions.Add(caption);
            if (captions.Count == 12) play.Run("frames 120");
        }
        Assert.Equal(12, captions.Count);
        Assert.Equal(Enumerable.Range(1, 12).Select(i => LanguageManager.instance.GetText("intro_" + i)), captions);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
        Assert.Equal("hub", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Job03_HubTutorialEndsInTheIntroCinematic()
    {
        Play play = Play.Start("hub", ("tutorial", 1));
        Assert.Equal(new Vector3(65, 0, -50), Play.Player.position, new Vector3Comparer(1f));
        Assert.NotNull(Play.Find("Hub UI/Holding Helper"));
        play.Run("press Jump");
        Assert.Null(Play.Find("Hub UI/Holding Helper"));

        play.Run("hold Vertical 1 60");
        Assert.True(CinematicManager.instance.isRunning);
        for (int i = 0; i < 3; i++) play.Run("frames 200", "tap", "frames 10", "tap");
        Assert.Equal(2, PlayerPrefs.GetInt("tutorial"));
        Assert.NotNull(Play.Find("Hub UI/Logo"));
        play.Run("frames 500");
        Assert.Null(Play.Find("Hub UI/Logo"));
        Assert.False(CinematicManager.instance.isRunning);
    }

    [Fact]
    public void Job04_HubShowsRecordsAndRespawnsAfterALevel()
    {
        HubManagerStatics();
        Play play = Play.Start("hub", ("tutorial", 2), ("bear1", 1), ("bestTime1", 20), ("bestTime2", 40), ("bestCoin2", 70), ("cosmetic", 5), ("money", 42));
        Transform bears = Play.Find("Bears").transform;
        Assert.Equal(1, Enumerable.Range(0, 16).Count(i => bears.GetChild(i).gameObject.activeSelf));
        Assert.Equal(1, Play.Find("Trophy Stand 1").transform.childCount);
        Assert.Equal(70, PlayerPrefs.GetInt("bestCoins2"));
        Assert.Equal(5, PlayerPrefs.GetInt("cosmeticHead"));
        Assert.Equal("x42", Play.Text("GameManager/Canvas/Player UI/Coins UI/Text"));
    }

    private static void HubManagerStatics() { }
}

public class Vector3Comparer : System.Collections.Generic.IEqualityComparer<Vector3>
{
    private readonly float tolerance;
    public Vector3Comparer(float tolerance) { this.tolerance = tolerance; }
    public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude <= tolerance; }
    public int GetHashCode(Vector3 v) { return 0; }
}
