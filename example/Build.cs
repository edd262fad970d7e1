// Builds, in code, the objects that the scripts look up in every game scene (hub and levels):
// the scene files themselves are not written. Plain positions, no art.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Static helpers that make bare GameObjects, colliders, UI widgets and the shared scene skeleton;
/// Hub, Intro and Levels call them and then add the pieces each scene needs.
/// </summary>
public static class Build
{
    /// <summary>
    /// Layer indices used in bit masks: the player and its paw trigger sit on layer 8, so 1
    /// &lt;&lt; PlayerLayer is 256, and the player's ground check leaves that bit out; the moving
    /// platform in the levels goes on layer 9.
    /// </summary>
    public const int PlayerLayer = 8, PlatformLayer = 9;

    /// <summary>
    /// Parenting happens first with worldPositionStays false, and only then is the world position
    /// set, so a given position is in world space even under a moved parent: a Sign at (30, -1,
    /// -22) gets its Camera Point at (30, 1, -18). Without a position the object keeps local
    /// origin, which under a parent means the parent's spot.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, Vector3? position = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (position.HasValue) go.transform.position = position.Value;
        return go;
    }

    /// <summary>
    /// Returns the new component rather than the object, so callers can chain field assignments and
    /// reach the object through its gameObject.
    /// </summary>
    public static T Add<T>(string name, Transform parent = null, Vector3? position = null) where T : Component
    {
        return Obj(name, parent, position).AddComponent<T>();
    }

    /// <summary>
    /// Returns the same object so the call can wrap a creation call inline; components can still be
    /// added afterwards, as the Start Level and Options panels show.
    /// </summary>
    public static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

    /// <summary>
    /// With no center the box is centred on the object's origin and reaches size / 2 below it;
    /// callers that want a box standing on the position pass half its height as center.
    /// </summary>
    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, Vector3? center = null)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        if (center.HasValue) box.center = center.Value;
        return box;
    }

    /// <summary>A sound or effect template: not live until a script copies it.</summary>
    public static GameObject Sound(string name)
    {
        // Host.Template supplies the object; the AudioSource and an AutoDestroy with time 1 go on
        // it here, so every sound, particle burst and effect template built through this method
        // carries the same pair of components.
        GameObject go = Host.Template(name);
        go.AddComponent<AudioSource>();
        go.AddComponent<AutoDestroy>().time = 1f;
        return go;
    }

    // UI

    public static GameObject UI(string name, Transform parent, Vector2? position = null)
    {
        GameObject go = Obj(name, parent);
        // The RectTransform replaces the plain Transform that Obj made, after parenting;
        // anchoredPosition is set only once it exists, so it is fetched with GetComponent.
        go.AddComponent<RectTransform>();
        if (position.HasValue) go.GetComponent<RectTransform>().anchoredPosition = position.Value;
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        // The text defaults to empty; Translated relies on that and gives the key to a TranslateUI
        // instead.
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Text Translated(string name, Transform parent, string key)
    {
        Text t = Label(name, parent);
        t.gameObject.AddComponent<TranslateUI>().key = key;
        return t;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick, string key = null)
    {
        GameObject go = UI(name, parent);
        // The Image goes on before the Button so the button has a graphic on the same object;
        // ItemDisplay later finds this Image and adds no second one.
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        // A null onClick leaves the button with no listener, as the studio's item buttons are.
        if (onClick != null) b.onClick.AddListener(onClick);
        // Only buttons given a key get a child named Text with that key; the language buttons pass
        // none and so carry no text object.
        if (key != null) Translated("Text", go.transform, key);
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, UnityAction<bool> onChange)
    {
        Toggle t = UI(name, parent).AddComponent<Toggle>();
        // Unlike Button and Slider there is no null check here: the listener is always added, and
        // every caller passes one.
        t.onValueChanged.AddListener(onChange);
        return t;
    }

    public static Slider Slider(string name, Transform parent, float min, float max, UnityAction<float> onChange)
    {
        Slider s = UI(name, parent).AddComponent<Slider>();
        s.minValue = min;
        s.maxValue = max;
        // A null listener is allowed so a caller can set the starting value first without raising
        // onValueChanged, as Intro's graphics slider does before it adds SetGraphics.
        if (onChange != null) s.onValueChanged.AddListener(onChange);
        return s;
    }

    public static void CinematicUI(Transform canvas, GameObject cinematicUI, bool characterText)
    {
        // Builds the text, its background Image and, when characterText is true, a Character Text
        // label inside the background; the game scenes ask for that label and the intro does not.
        Label("Text", cinematicUI.transform);
        GameObject background = UI("Text Background", cinematicUI.transform);
        background.AddComponent<Image>();
        if (characterText) Label("Character Text", background.transform);
    }

    public static Cinematic Caption(string key, Vector3 cameraPosition, Vector3 cameraRotation, string character = "", float duration = 0)
    {
        // Caption takes the character before the duration while the Cinematic constructor takes
        // the duration first, so the call swaps them; every caption uses CameraMode.Wait, and
        // callers that give no duration pass 0.
        return new Cinematic(key, cameraPosition, cameraRotation, CameraController.CameraMode.Wait, duration, character);
    }

    /// <summary>
    /// What Game hands back so scene builders can reach the pieces they extend: Hub uses manager,
    /// Levels.Common uses canvas for its End Game panel, and the level methods set
    /// cameraController.focusTarget.
    /// </summary>
    public class GameScene
    {
        public GameManager manager;
        public Transform canvas, playerUI;
        public GameObject player;
        public CameraController cameraController;
    }

    /// <summary>
    /// The skeleton that every game scene holds: GameManager and its canvas, the player, the main
    /// camera, the light, the managers, and a wide ground box whose top is at y = -1.
    /// </summary>
    public static GameScene Game(Vector3 playerStart, Vector3 groundCenter, Vector3 groundSize)
    {
        var scene = new GameScene();
        GameObject gm = Obj("GameManager");
        GameManager manager = scene.manager = gm.AddComponent<GameManager>();
        gm.AddComponent<AdsManager>();
        // musics[0] is the level music that the camera's AudioSource starts below; index 1 is the
        // boss music.
        manager.normalAudio = new AudioMixerSnapshot();
        manager.underwaterAudio = new AudioMixerSnapshot();
        manager.musics = new[] { new AudioClip { name = "level music" }, new AudioClip { name = "boss music" } };

        // The canvas hangs under GameManager, and every menu below is built beneath it or beneath
        // Player UI.
        Transform canvas = scene.canvas = UI("Canvas", gm.transform).transform;
        Image transition = UI("Transition", canvas).AddComponent<Image>();
        transition.fillAmount = 0f;

        Transform ui = scene.playerUI = UI("Player UI", canvas).transform;
        manager.playerUI = ui.gameObject;
        Label("Text", UI("Coins UI", ui).transform, "x0");
        GameObject health = UI("Health", ui);
        UI("Bar", health.transform).AddComponent<Image>();
        Label("Count", health.transform, "3");
        Slider("Oxygen", ui, 0, 20, null);
        manager.timerDisplay = Label("Text", UI("Timer", ui).transform, "00:00");
        manager.fpsDisplay = Label("FPS", ui);
        Button("Pause", ui, manager.Pause);

        // The pause menu lives under Player UI and starts inactive; its Resume button calls the
        // same manager.Pause as the Pause button.
        GameObject pause = manager.pauseMenu = Inactive(UI("Pause Menu", ui));
        GameObject container = UI("Container", pause.transform);
        Button("Resume", container.transform, manager.Pause, "ui_resume");
        Button("Options", container.transform, () => manager.ShowOptions(true), "ui_options");
        Button("Restart", container.transform, manager.RestartLevel, "ui_restart");
        Button("Hub", container.transform, manager.GoToHub, "ui_hub");
        // The exit dialog is made before the Exit button because that button's lambda captures
        // exitDialog; the dialog's only button, Yes, calls manager.ExitGame.
        GameObject exitDialog = Inactive(UI("Exit Dialog", pause.transform));
        Button("Exit", container.transform, () => exitDialog.SetActive(true), "ui_exit");
        Button("Yes", exitDialog.transform, manager.ExitGame, "ui_yes");

        // The options panel sits inside the pause menu, inactive, and is shown and hidden through
        // ShowOptions(true) and ShowOptions(false).
        GameObject options = Inactive(UI("Options", pause.transform));
        // Four quality steps, 0 to 3, each passed to ChangeShadowQuality.
        Slider quality = Slider("Quality", options.transform, 0, 3, manager.ChangeShadowQuality);
        Translated("Label", quality.transform, "ui_quality1");
        Toggle("Flowers", options.transform, manager.ToggleFlowers);
        Toggle("Birds", options.transform, manager.ToggleBirds);
        Toggle("Music", options.transform, manager.MuteMusic);
        Toggle("Timer", options.transform, manager.ShowTimer);
        Toggle("Key Help", options.transform, manager.ToggleKeyHelp);
        // Language indices 0, 1 and 2 follow the same order as the intro's StartIntro buttons.
        Button("English", options.transform, () => manager.ChangeLanguage(0));
        Button("Francais", options.transform, () => manager.ChangeLanguage(1));
        Button("Espanol", options.transform, () => manager.ChangeLanguage(2));
        Button("Back", options.transform, () => manager.ShowOptions(false), "ui_back");

        GameObject inputs = manager.inputs = UI("Inputs", canvas);
        // Knob is created as a child of Joystick and transform.parent climbs back to Joystick, so
        // the Joystick component lands on the outer object at (200, 200), not on the knob.
        UI("Knob", UI("Joystick", inputs.transform, new Vector2(200, 200)).transform).transform.parent.gameObject.AddComponent<Joystick>();
        // Each touch area carries its own TouchButton type; all four share the Inputs parent that
        // manager.inputs points to.
        UI("Jump", inputs.transform).AddComponent<TouchButton>().type = TouchButton.ButtonType.Jump;
        UI("Attack", inputs.transform).AddComponent<TouchButton>().type = TouchButton.ButtonType.Attack;
        UI("Camera", inputs.transform).AddComponent<TouchButton>().type = TouchButton.ButtonType.Camera;
        UI("CameraDrag", inputs.transform).AddComponent<TouchButton>().type = TouchButton.ButtonType.CameraDrag;

        manager.waterFilter = Inactive(UI("Water Filter", canvas));
        GameObject gameOver = Inactive(UI("Game Over", canvas));
        // Revive launches the ad keyed revive and carries an AdButton, like the ad buttons in the
        // hub shop and on the level end screen.
        Button("Revive", gameOver.transform, () => manager.LaunchAd("revive"), "ui_revive").gameObject.AddComponent<AdButton>();
        Button("Restart", gameOver.transform, manager.RestartLevel, "ui_restart");
        Button("Hub", gameOver.transform, manager.GoToHub, "ui_hub");
        GameObject cinematicUI = Inactive(UI("Cinematic UI", canvas));
        CinematicUI(canvas, cinematicUI, true);

        // Camera, light and the scenery that the options switch.
        GameObject cam = Obj("Main Camera", null, playerStart + new Vector3(0, 2, -6));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        AudioSource music = cam.AddComponent<AudioSource>();
        music.clip = manager.musics[0];
        music.Play();
        scene.cameraController = cam.AddComponent<CameraController>();
        // Mask 1 is layer 0 alone, the Default layer, so only colliders there count for the
        // camera's wall check.
        scene.cameraController.wallCheckLayers = 1;
        // The camera starts 2 up and 6 behind the start and turns toward it: from the hub start
        // (30, 6, -14.5) it sits at (30, 8, -20.5) looking north and slightly down.
        cam.transform.LookAt(playerStart);
        Obj("Directional Light").AddComponent<Light>();
        Obj("HD Water Reflection").tag = "HD_FX";
        Obj("Flower Bed").tag = "Flowers";
        Obj("Bird Flock").tag = "Birds";
        Obj("Blob Shadow").AddComponent<Projector>();

        // The player is built after the camera so its transform can be handed to the camera
        // controller.
        scene.player = Player(playerStart);
        scene.cameraController.player = scene.player.transform;

        var cinematics = Obj("Cinematic Manager").AddComponent<CinematicManager>();
        cinematics.cinematicUI = cinematicUI;
        cinematics.voice = Sound("Voice");
        Obj("Cosmetics Manager").AddComponent<CosmeticsManager>();
        Obj("Language Manager").AddComponent<LanguageManager>();
        Obj("FPS Counter").AddComponent<FPSCounter>();

        // The box is centred on groundCenter with groundSize, so its top is groundCenter.y +
        // groundSize.y / 2: the hub and the levels both pass y -1.5 and height 1, which puts the
        // top at y -1.
        Box(Obj("Ground", null, groundCenter), groundSize);
        return scene;
    }

    public static GameObject Player(Vector3 start)
    {
        GameObject player = Obj("Player", null, start);
        player.tag = "Player";
        // Layer 8 is what the ground check mask below leaves out, so the player's own capsule
        // never counts as ground.
        player.layer = PlayerLayer;
        Rigidbody body = player.AddComponent<Rigidbody>();
        body.useGravity = false;
        CapsuleCollider capsule = player.AddComponent<CapsuleCollider>();
        capsule.radius = 0.4f;
        capsule.height = 1.8f;

        // Model hierarchy: bear holds the Animator, body and head each get an inactive cosmetic
        // slot, and body also holds the shicka parts and a key scaled to zero.
        GameObject bear = Obj("bear", player.transform);
        bear.AddComponent<Animator>();
        GameObject bodyMesh = Obj("body", bear.transform);
        bodyMesh.AddComponent<MeshRenderer>();
        GameObject shicka = Obj("shicka", bodyMesh.transform);
        Obj("shicka_body", shicka.transform).AddComponent<MeshRenderer>();
        Obj("shicka_wings", shicka.transform).AddComponent<MeshRenderer>();
        Cosmetic(bodyMesh.transform);
        Obj("key", bodyMesh.transform).transform.localScale = Vector3.zero;
        GameObject head = Obj("head", bear.transform);
        head.AddComponent<MeshRenderer>();
        Cosmetic(head.transform);

        // The paw trigger starts inactive, shares the player's layer, and its 1.2 box is centred
        // 0.8 in front of the player along local +z.
        GameObject attack = Inactive(Obj("Paw Trigger", player.transform));
        attack.tag = "PlayerAttack";
        attack.layer = PlayerLayer;
        Box(attack, new Vector3(1.2f, 1.2f, 1.2f), true, new Vector3(0, 0, 0.8f));
        Obj("Shadow", player.transform);
        Inactive(Obj("Underwater FX", player.transform));

        PlayerController controller = player.AddComponent<PlayerController>();
        controller.attackTrigger = attack;
        // << binds tighter than |, so this is ~(256 | 4) = ~260: every layer except the player's
        // layer 8 and the built-in Ignore Raycast layer 2.
        controller.groundCheckLayers = ~(1 << PlayerLayer | 1 << 2);
        controller.playerMaterial = new Material { name = "Player" };
        controller.doubleLifeSprite = new Sprite();
        controller.waterSplashFX = Sound("Water Splash");
        controller.jumpSound = Sound("Jump Sound");
        controller.attackSound = Sound("Attack Sound");
        controller.damageSound = Sound("Damage Sound");
        controller.footstepSound = Sound("Footstep Sound");
        controller.landingSound = Sound("Landing Sound");
        controller.swimSound = Sound("Swim Sound");
        return player;
    }

    private static void Cosmetic(Transform parent)
    {
        GameObject cosmetic = Inactive(Obj("cosmetic", parent));
        cosmetic.AddComponent<MeshFilter>();
        cosmetic.AddComponent<MeshRenderer>();
    }

    public static Animation Animated(GameObject go, string clip, float length)
    {
        // An existing Animation is reused, so several calls on one object stack clips, as Intro
        // does with four camera clips; callers disable the returned component where the clip must
        // wait, as the hub pads and the level cages do.
        Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        anim.AddClip(clip, length);
        return anim;
    }
}
