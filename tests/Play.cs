// Starts the example's scenes on the engine stand-in for a test, with prefs in a folder of its own,
// and types commands into the example's session.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play
{
    public readonly StringWriter output = new StringWriter();
    private readonly Session session;

    private Play() { session = new Session(output); }

    /// <summary>Starts a scene as the program does, after a fresh start with these prefs set.</summary>
    public static Play Start(string scene, params (string key, int value)[] prefs) { return Start(scene, 0, prefs); }

    public static Play Start(string scene, byte respawnPoint, params (string key, int value)[] prefs)
    {
        Session.Register();
        Host.Reset(Path.Combine(Path.GetTempPath(), "game-tests"));
        PlayerPrefs.DeleteAll();
        foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
        // Statics that a running game keeps from an earlier session.
        HubManager.respawnPoint = respawnPoint;
        PlayerController.doubleLife = false;
        CinematicTrigger.alreadyPlayed.Clear();
        AdsManager.adReady = AdsManager.adRunning = AdsManager.coinsDoubled = false;
        StudioManager.isRunning = false;
        Joystick.input = Vector2.zero;
        TouchButton.jump = TouchButton.attack = false;
        Host.Start(scene);
        var play = new Play();
        play.Run("frames 2");
        return play;
    }

    public Play Run(params string[] commands)
    {
        foreach (string c in commands) session.Run(c);
        Assert.Empty(Host.Errors);
        return this;
    }

    public static GameObject Find(string path) { return GameObject.Find(path); }
    public static bool Shows(string path) { GameObject go = GameObject.Find(path); return go != null && go.activeInHierarchy; }
    public static string Text(string path) { return GameObject.Find(path).GetComponent<Text>().text; }
    public static Transform Player { get { return PlayerController.playerT; } }
    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(target);
    }

    /// <summary>Moves the player next to an object and lets the physics see it.</summary>
    public Play Walk(Vector3 to, int frames = 3)
    {
        Player.position = to;
        return Run("frames " + frames);
    }

    public string Shown() { output.GetStringBuilder().Clear(); session.Show(); return output.ToString(); }
}
