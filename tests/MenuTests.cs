/*
 * Exercises the hub's pause menu, options, language, music and frame counter, then the shop, the
 * intro replay dialog, the old studio scene and the studio panel. Each test starts a scene through
 * Play with its own prefs, mostly tutorial 2, drives it with clicks, keys, drags and frame waits,
 * and checks timeScale, components, UI text and PlayerPrefs. Some steps call game methods
 * directly, such as SwitchMusic and AskReplayIntro, or reactivate the shop, to reach a state
 * without walking to it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// With no trailing slash, every use adds "/" before the child.
    /// </summary>
    const string Menu = "GameManager/Canvas/Player UI/Pause Menu";

    [Fact]
    public void Job16_PauseAndOptionsAreAppliedAndKept()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        // Escape pauses by setting timeScale to 0, shows the menu and hides the touch Inputs.
        play.Run("key Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Play.Shows(Menu));
        Assert.False(Play.Shows("GameManager/Canvas/Inputs"));

        // Quality 3 gives soft shadows, a 50 unit shadow distance and the HD water, and turns the
        // Projector off; Single also fails unless the scene holds exactly one Projector.
        play.Run("click " + Menu + "/Container/Options", "slide " + Menu + "/Options/Quality 3");
        Assert.Equal(LightShadows.Soft, Play.Find("Directional Light").GetComponent<Light>().shadows);
        Assert.Equal(50f, QualitySettings.shadowDistance);
        Assert.True(Play.Find("HD Water Reflection").activeSelf);
        Assert.False(Object.FindObjectsOfType<Projector>().Single().enabled);
        // The label keeps its translation key and shows the text LanguageManager returns for it.
        Assert.Equal("ui_quality3", Play.Find(Menu + "/Options/Quality/Label").GetComponent<TranslateUI>().key);
        Assert.Equal(LanguageManager.instance.GetText("ui_quality3"), Play.Text(Menu + "/Options/Quality/Label"));

        GameObject flowers = Play.Find("Flower Bed");
        // Each click toggles one option: music mute on the camera's AudioSource, the flower bed
        // and the timer display.
        play.Run("click " + Menu + "/Options/Music", "click " + Menu + "/Options/Flowers", "click " + Menu + "/Options/Timer");
        Assert.True(Camera.main.GetComponent<AudioSource>().mute);
        Assert.Equal(0, PlayerPrefs.GetInt("muteMusic"));
        Assert.False(flowers.activeSelf);
        Assert.True(Play.Shows("GameManager/Canvas/Player UI/Timer"));

        // Back then Escape resumes at timeScale 1 and brings the Inputs back.
        play.Run("click " + Menu + "/Options/Back", "key Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Play.Shows(Menu));
        Assert.True(Play.Shows("GameManager/Canvas/Inputs"));

        // The next start applies what was kept.
        play.Run("key Escape", "click " + Menu + "/Container/Restart", "frames 3");
        Assert.Equal(LightShadows.Soft, Play.Find("Directional Light").GetComponent<Light>().shadows);
        Assert.True(Camera.main.GetComponent<AudioSource>().mute);
        Assert.Null(Play.Find("Flower Bed"));
        Assert.True(Play.Shows("GameManager/Canvas/Player UI/Timer"));
    }

    [Fact]
    public void Job17_LanguageChangesEveryLabelAndFallsBackToEnglish()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        play.Run("key Escape", "click " + Menu + "/Container/Options", "click " + Menu + "/Options/Francais");
        // Choosing French saves "french" under lang and relabels Back as "Retour".
        Assert.Equal("french", PlayerPrefs.GetString("lang"));
        Assert.Equal("Retour", Play.Text(Menu + "/Options/Back/Text"));
        // A key with no French text falls back to English, an unknown key comes back as itself,
        // and the empty key gives an empty string.
        Assert.Equal("Attack to read", LanguageManager.instance.GetText("sign_help"));
        Assert.Equal("no_such_key", LanguageManager.instance.GetText("no_such_key"));
        Assert.Equal("", LanguageManager.instance.GetText(""));
        play.Run("click " + Menu + "/Options/English");
        Assert.Equal("Back", Play.Text(Menu + "/Options/Back/Text"));
    }

    [Fact]
    public void Job18_MusicFadesToTheChosenClipOrSilence()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        AudioSource music = Camera.main.GetComponent<AudioSource>();
        // The hub starts with the level music playing.
        Assert.True(music.isPlaying && music.clip.name == "level music");
        GameManager.instance.SwitchMusic(2);
        // 150 frames cover the fade to the boss music, which then plays at full volume; 90 frames
        // after SwitchMusic(0) the music has stopped.
        play.Run("frames 150");
        Assert.Equal("boss music", music.clip.name);
        Assert.True(music.isPlaying);
        Assert.Equal(1f, music.volume);
        GameManager.instance.SwitchMusic(0);
        play.Run("frames 90");
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void Job34_FrameRateIsShown()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        // 180 frames give the counter time to settle on 60 FPS.
        play.Run("frames 180");
        Assert.Equal("60 FPS", Play.Text("GameManager/Canvas/Player UI/FPS"));
        // Shown clears the captured output and has the session draw, so lines starting with
        // "label: " are this frame's labels.
        Assert.Contains("label: 60 FPS", play.Shown());
        Assert.Single(Object.FindObjectsOfType<FPSCounter>());
        // The new scene's counter destroys itself in Awake and draws nothing.
        play.Run("key Escape", "click GameManager/Canvas/Player UI/Pause Menu/Container/Restart", "frames 1");
        Assert.Single(play.Shown().Split('\n'), line => line.StartsWith("label: "));
    }
}

public class ShopAndStudioTests
{
    [Fact]
    public void Job29_CapitalusOpensTheShopAndAdsGiveTheirRewards()
    {
        Play play = Play.Start("hub", ("tutorial", 2), ("money", 10));
        // Holding Vertical at -1 walks the player back to the Capitalus sign, whose second child
        // shows the sign help.
        play.Run("hold Vertical -1 60", "frames 30");
        Assert.Equal(LanguageManager.instance.GetText("sign_help"), Play.Find("Sign Capitalus").transform.GetChild(1).GetComponent<TextMesh>().text);
        // Attack starts a dialog spoken by Capitalus; after 200 frames and a tap the shop opens
        // and the player UI hides.
        play.Run("press Attack", "frames 5");
        Assert.Equal("Capitalus", Play.Text("GameManager/Canvas/Cinematic UI/Text Background/Character Text"));
        play.Run("frames 200", "tap", "frames 5");
        Assert.True(Play.Shows("Hub UI/Shop"));
        Assert.False(Play.Shows("GameManager/Canvas/Player UI"));

        // After 70 frames the 100 Coins button adds 100 to the 10 money and closes the shop.
        play.Run("frames 70", "click Hub UI/Shop/100 Coins", "frames 10");
        Assert.Equal(110, PlayerPrefs.GetInt("money"));
        Assert.Equal("x110", Play.Text("GameManager/Canvas/Player UI/Coins UI/Text"));
        Assert.False(Play.Shows("Hub UI/Shop"));

        // The reopened shop's buttons wait for the next ad to be ready.
        GameObject.Find("Hub UI").transform.Find("Shop").gameObject.SetActive(true);
        play.Run("frames 1");
        Assert.False(Play.Find("Hub UI/Shop/Double Life").GetComponent<Button>().interactable);
        // After 130 frames the button works; Double Life sets the static and shows 6 health.
        play.Run("frames 130", "click Hub UI/Shop/Double Life", "frames 10");
        Assert.True(PlayerController.doubleLife);
        Assert.Equal("6", Play.Text("GameManager/Canvas/Player UI/Health/Count"));
    }

    [Fact]
    public void Job30_ReplayIntroAsksFirst()
    {
        Play play = Play.Start("hub", ("tutorial", 2));
        // A 480 pixel drag is a quarter turn of the camera (see Job20), and 100 frames of walking
        // then open the replay dialog.
        play.Run("drag 480 0", "frames 30", "hold Vertical 1 100", "frames 80");
        Assert.True(Play.Shows("Hub UI/Replay Dialog"));
        play.Run("click Hub UI/Replay Dialog/No");
        Assert.False(Play.Shows("Hub UI/Replay Dialog"));
        Assert.True(Play.Shows("GameManager/Canvas/Player UI"));

        HubManager hub = Play.Find("Hub UI").GetComponent<HubManager>();
        // AskReplayIntro reopens the dialog directly; Yes sets tutorial to 1 and loads the intro
        // scene.
        hub.AskReplayIntro();
        play.Run("click Hub UI/Replay Dialog/Yes", "frames 1");
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
        Assert.Equal("intro", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void Job32_OldStudioSellsAndWearsHats()
    {
        Play play = Play.Start("studio", ("money", 100), ("tutorial", 2));
        Assert.Equal("No hat", Play.Text("Canvas/Name"));
        // Next steps from No hat to Fez, which costs 50 to unlock.
        play.Run("click Canvas/Next");
        Assert.Equal("Fez", Play.Text("Canvas/Name"));
        Assert.Equal("Unlock\n50x", Play.Text("Canvas/Equip/Text"));
        // Buying leaves 100 - 50 = 50 money, saves unlockCosmetic1 and equips the fez as cosmetic
        // 1.
        play.Run("click Canvas/Equip");
        Assert.Equal(50, PlayerPrefs.GetInt("money"));
        Assert.Equal(1, PlayerPrefs.GetInt("unlockCosmetic1"));
        Assert.Equal(1, PlayerPrefs.GetInt("cosmetic"));
        Assert.Equal("Equiped", Play.Text("Canvas/Equip/Text"));
        play.Run("click Canvas/Next");
        Assert.False(Play.Find("Canvas/Equip").GetComponent<Button>().interactable);
        // From the item after Fez, two Previous clicks reach No hat and the third goes past the
        // start to Red cap.
        play.Run("click Canvas/Previous", "click Canvas/Previous", "click Canvas/Previous");
        Assert.Equal("Red cap", Play.Text("Canvas/Name"));
        play.Run("click Canvas/Exit");
        Assert.Equal("hub", SceneManager.GetActiveScene().name);
    }
}

public class StudioTests
{
    const string Studio = "Studio UI/Main/Panel/Viewport/";

    [Fact]
    public void Job28_StudioWearsUnlockedCosmeticsAndOpensCases()
    {
        // unlockCosmetic6 unlocks one hat before the studio opens.
        Play play = Play.Start("hub", ("tutorial", 2), ("money", 100), ("unlockCosmetic6", 1));
        Assert.False(Play.Shows("Studio UI"));
        // This drag is the opposite quarter turn to Job30's, so the walk ends at the studio
        // instead of the replay dialog.
        play.Run("drag -480 0", "frames 30", "hold Vertical 1 100", "frames 10");
        Assert.True(Play.Shows("Studio UI"));
        Assert.False(Play.Shows("GameManager/Canvas/Player UI"));
        Assert.Equal("x100", Play.Text("Studio UI/Main/Money"));

        // GetFromUnlockId turns unlock ids 6 and 7 into the names of their hat buttons; only 6 is
        // unlocked.
        int fez = CosmeticsManager.GetFromUnlockId(6), locked = CosmeticsManager.GetFromUnlockId(7);
        GameObject hat = Play.Player.Find("bear/head/cosmetic").gameObject;
        // Clicking the locked hat leaves the cosmetic hidden; the fez shows with its mesh and
        // saves 6 as cosmeticHead.
        play.Run("click " + Studio + "Hats/" + locked);
        Assert.False(hat.activeSelf);
        play.Run("click " + Studio + "Hats/" + fez);
        Assert.Equal(6, PlayerPrefs.GetInt("cosmeticHead"));
        Assert.True(hat.activeSelf);
        Assert.Equal("fez", hat.GetComponent<MeshFilter>().sharedMesh.name);
        // The Item button clears the hat: cosmeticHead 0 and the cosmetic hidden.
        play.Run("click " + Studio + "Hats/Item");
        Assert.Equal(0, PlayerPrefs.GetInt("cosmeticHead"));
        Assert.False(hat.activeSelf);

        play.Run("click Studio UI/Main/Panel/Tab Selection/Skins");
        Assert.True(Play.Shows(Studio + "Skins"));
        Assert.False(Play.Shows(Studio + "Hats"));

        // 600 frames let the opening finish; money ends at 25 after a new item and at 50
        // otherwise.
        play.Run("click Studio UI/Main/Open Case", "frames 600");
        Assert.True(Play.Shows("Studio UI/Case Opening/Win"));
        string won = Play.Text("Studio UI/Case Opening/Win/Text");
        Assert.Equal(won.StartsWith("You won a new item") ? 25 : 50, PlayerPrefs.GetInt("money"));
        Assert.Equal("x" + PlayerPrefs.GetInt("money"), Play.Text("Studio UI/Main/Money"));
        play.Run("click Studio UI/Case Opening/Win/Close");
        // With the money that is left, Open Case is disabled.
        Assert.False(Play.Find("Studio UI/Main/Open Case").GetComponent<UnityEngine.UI.Button>().interactable);
        // Exit hides the studio, restores the player UI and puts the camera back in Free mode.
        play.Run("click Studio UI/Main/Exit");
        Assert.False(Play.Shows("Studio UI"));
        Assert.True(Play.Shows("GameManager/Canvas/Player UI"));
        Assert.Equal(CameraController.CameraMode.Free, Camera.main.GetComponent<CameraController>().mode);
    }
}
