// The intro scene: a language choice, then four camera shots, each followed by three captions.
// Typed: "click Canvas/Language select/English", then "tap" (with "frames" between) through the
// captions; after the last one the hub loads.
using UnityEngine;
using UnityEngine.UI;

public static class Intro
{
    public static void Scene()
    {
        GameObject cam = Build.Obj("Main Camera", null, new Vector3(0, 2, -6));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioSource>();
        for (int i = 0; i < 4; i++) Build.Animated(cam, "intro_cam_" + i, 2f);
        IntroCamera intro = cam.AddComponent<IntroCamera>();
        intro.graphics = new[] { "Low", "Medium", "High", "Ultra" };

        Transform canvas = Build.UI("Canvas", null).transform;
        GameObject languages = Build.UI("Language select", canvas);
        Build.Button("English", languages.transform, () => intro.StartIntro(0));
        Build.Button("Francais", languages.transform, () => intro.StartIntro(1));
        Build.Button("Espanol", languages.transform, () => intro.StartIntro(2));
        Build.Label("Graphics Label", canvas);
        // Starts at Medium, the quality IntroCamera.Start sets, without a change event.
        Slider graphics = Build.Slider("Graphics", canvas, 0, 3, null);
        graphics.value = 1;
        graphics.onValueChanged.AddListener(intro.SetGraphics);
        intro.transition = Build.UI("Transition", canvas).AddComponent<Image>();
        intro.transition.color = new Color(0, 0, 0, 0);
        GameObject cinematicUI = Build.Inactive(Build.UI("Cinematic UI", canvas));
        Build.CinematicUI(canvas, cinematicUI, false);

        CinematicManager cinematics = Build.Obj("Cinematic Manager").AddComponent<CinematicManager>();
        cinematics.intro = true;
        cinematics.cinematicUI = cinematicUI;
        cinematics.voice = Build.Sound("Voice");
        Build.Obj("Directional Light").AddComponent<Light>();
        Build.Obj("Language Manager").AddComponent<LanguageManager>();
    }
}
