// The hub scene. The ground's top is at y = -1. The player walks where the camera looks: the
// camera starts behind the player looking north (+z), "hold Vertical 1 N" walks that way and
// "hold Vertical -1 N" back; "drag 480 0" turns the camera a quarter right, "drag -480 0" left.
// The player starts on a hill (top y = 5, x 26..34, z -18.5..-10.5) at (30, 6, -14.5), where the
// intro cinematic also drops it. From there: north, the level 1 pad (30, -6) and past it the
// respawn points (z = 4); north-east ("drag 240 0"), the level 2 pad (40, -4.5); east, the
// "Intro" teleport (44, -14.5); west, the studio (16, -14.5); south, Capitalus' sign (30, -22).
// The tutorial start is (65, 0, -50), with the tutorial trigger 4 north of it and the helper's
// teleport 6 south.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the hub on top of Build.Game: the hill, the hub manager and its panels, the launch pads,
/// the tutorial, the teleports, Capitalus' sign and the cosmetics studio.
/// </summary>
public static class Hub
{
    public static void Scene()
    {
        // The ground box is centred at (40, -1.5, -30) and is 140 by 100, so it spans x -30..110
        // and z -80..20 with its top at y -1, which takes in the tutorial area around (65, -50).
        Build.GameScene scene = Build.Game(new Vector3(30, 6, -14.5f), new Vector3(40, -1.5f, -30), new Vector3(140, 1, 100));
        // The hill is 6 high about y 2, so its bottom meets the ground top at -1, and the player's
        // start at y 6 is one unit above the hill's top.
        Build.Box(Build.Obj("Hill", null, new Vector3(30, 2, -14.5f)), new Vector3(8, 6, 8));
        GameManager manager = scene.manager;

        // Hub UI has no parent, so it stands apart from the GameManager's canvas.
        GameObject hubUI = Build.UI("Hub UI", null);
        HubManager hub = hubUI.AddComponent<HubManager>();
        hub.normalRow = new Sprite { name = "normal row" };
        hub.goldRow = new Sprite { name = "gold row" };
        // Two previews and two trophy stands, one for each launch pad; the stands sit on the
        // ground at y -1, near the hill's south-west and south-east corners.
        hub.levelPreview = new[] { new Sprite { name = "level 1" }, new Sprite { name = "level 2" } };
        hub.trophy = Host.Template("Trophy");
        hub.trophies = new[] { Build.Obj("Trophy Stand 1", null, new Vector3(26, -1, -18)).transform, Build.Obj("Trophy Stand 2", null, new Vector3(34, -1, -18)).transform };

        // The level start panel starts inactive; its table holds a single row with Name, Best Time
        // and Gold Time labels.
        GameObject start = Build.Inactive(Build.UI("Start Level", hubUI.transform));
        Build.UI("Preview", start.transform).AddComponent<Image>();
        Build.Translated("Title", start.transform, "ui_level1");
        GameObject row = Build.UI("Row", Build.UI("BearInfo Table", start.transform).transform);
        row.AddComponent<Image>();
        Build.Label("Name", row.transform);
        Build.Label("Best Time", row.transform);
        Build.Label("Gold Time", row.transform);
        Build.Label("Info", start.transform);
        Build.Button("Start", start.transform, hub.StartLevel, "ui_start");
        Build.Button("Cancel", start.transform, hub.CancelLevelStart, "ui_cancel");

        GameObject shop = Build.Inactive(Build.UI("Shop", hubUI.transform));
        // Both shop items are ads, keyed 6hp and 100coins, and carry AdButton; Close goes back
        // through hub.CancelShop.
        Build.Button("Double Life", shop.transform, () => manager.LaunchAd("6hp")).gameObject.AddComponent<AdButton>();
        Build.Button("100 Coins", shop.transform, () => manager.LaunchAd("100coins")).gameObject.AddComponent<AdButton>();
        Build.Button("Close", shop.transform, hub.CancelShop, "ui_close");

        GameObject replay = Build.Inactive(Build.UI("Replay Dialog", hubUI.transform));
        Build.Button("Yes", replay.transform, hub.ReplayIntro, "ui_yes");
        Build.Button("No", replay.transform, hub.CancelReplayIntro, "ui_no");
        Build.Inactive(Build.UI("Holding Helper", hubUI.transform));
        Build.Inactive(Build.UI("Logo", hubUI.transform));

        Transform bears = Build.Obj("Bears").transform;
        // Sixteen bears stand in a row at z 0, x 10 to 40, two units apart, matching the bear IDs
        // 0 to 15 that Levels.Bear gives the two levels' cages, eight per level.
        for (int i = 0; i < 16; i++) Build.Obj("Bear " + i, bears, new Vector3(10 + i * 2, -0.5f, 0));
        Transform respawns = Build.Obj("Respawn Points").transform;
        // Children in level order: Level 1 Return at z 4, north of the level 1 pad, then Level 2
        // Return at (44, 2).
        Build.Obj("Level 1 Return", respawns, new Vector3(30, 0, 4));
        Build.Obj("Level 2 Return", respawns, new Vector3(44, 0, 2));
        Build.Animated(Build.Obj("Intro Camera Travelling", null, new Vector3(30, 10, -30)), "travelling", 8f).enabled = false;
        Build.Obj("tutorial_shicka", null, new Vector3(66, 0, -49));
        // The helper starts at y -100, far under the ground box, whose bottom is at y -2.
        Build.Obj("Tutorial Helper", null, new Vector3(65, -100, -50));

        for (int level = 1; level <= 2; level++)
        {
            // Each pad sits on the ground top at y -1, and its 3 by 1 by 3 trigger is raised by
            // half its height so it stands on the pad; levelID runs 1 then 2.
            GameObject pad = Build.Obj("Launch Pad " + level, null, level == 1 ? new Vector3(30, -1, -6) : new Vector3(40, -1, -4.5f));
            Build.Box(pad, new Vector3(3, 1, 3), true, new Vector3(0, 0.5f, 0));
            pad.AddComponent<LaunchPlateform>().levelID = level;
            Build.Animated(pad, "launch", 4f).enabled = false;
            pad.AddComponent<AudioSource>();
        }

        // The tutorial: its trigger plays three captions, then EndTutorial starts the hub intro.
        GameObject tutorial = Build.Obj("Tutorial Trigger", null, new Vector3(65, 0, -46));
        // With no center offset the 6 by 3 by 1 box spans x 62..68 and y -1.5..1.5 around z -46,
        // four units north of the tutorial start, so walking north from (65, 0, -50) enters it.
        Build.Box(tutorial, new Vector3(6, 3, 1), true);
        CinematicTrigger trigger = tutorial.AddComponent<CinematicTrigger>();
        // All three captions share one camera at (65, 3, -52), pitched 15 degrees downward and
        // facing north, and give no duration.
        trigger.cinematics = new[]
        {
            Build.Caption("tutorial_1", new Vector3(65, 3, -52), new Vector3(15, 0, 0)),
            Build.Caption("tutorial_2", new Vector3(65, 3, -52), new Vector3(15, 0, 0)),
            Build.Caption("tutorial_3", new Vector3(65, 3, -52), new Vector3(15, 0, 0)),
        };
        trigger.newPlayerPosition = new Vector3(65, 0, -46);
        trigger.endInvoke = "EndTutorial";
        trigger.dontPlayAgain = true;

        // Capitalus' sign: reading it ends in the shop.
        Sign(new Vector3(30, -1, -22), "shop_1", "Capitalus");

        // The Intro teleport east of the hill moves the player 4 units west to (40, 0, -14.5) and
        // the camera further west to (34, 2, -14.5).
        Teleport intro = Build.Obj("Intro Teleport", null, new Vector3(44, 0, -14.5f)).AddComponent<Teleport>();
        Build.Box(intro.gameObject, new Vector3(2, 3, 4), true);
        intro.playerPos = new Vector3(40, 0, -14.5f);
        intro.cameraPos = new Vector3(34, 2, -14.5f);
        intro.invoke = "Intro";
        // The help teleport 6 units south of the tutorial start returns the player to that start,
        // puts the camera 2 above the teleport's own x and z, and carries invoke
        // SpawnTutorialHelp.
        Teleport help = Build.Obj("Tutorial Help Teleport", null, new Vector3(65, -0.5f, -56)).AddComponent<Teleport>();
        Build.Box(help.gameObject, new Vector3(2, 2, 2), true);
        help.playerPos = new Vector3(65, 0, -50);
        help.cameraPos = new Vector3(65, 2, -56);
        help.invoke = "SpawnTutorialHelp";

        // Studio builds the booth west of the hill, along with the studio's own UI and camera.
        Studio(scene);
    }

    public static GameObject Sign(Vector3 position, string text, string character)
    {
        GameObject go = Build.Obj("Sign " + character, null, position);
        // The 3-unit cube is centred 1 above the sign's position: for Capitalus at y -1 it spans y
        // -1.5..1.5.
        Build.Box(go, new Vector3(3, 3, 3), true, new Vector3(0, 1, 0));
        // Camera Point is placed in world space by Build.Obj, 2 up and 4 north of the sign, then
        // turned to look at it: for Capitalus it sits at (30, 1, -18) looking south and down.
        Build.Obj("Camera Point", go.transform, position + new Vector3(0, 2, 4)).transform.LookAt(position);
        // The prompt is an inactive TextMesh 2 units above the sign.
        Build.Inactive(Build.Obj("Prompt", go.transform, position + Vector3.up * 2)).AddComponent<TextMesh>();
        Sign sign = go.AddComponent<Sign>();
        sign.text = text;
        sign.name = character;
        return go;
    }

    private static void Studio(Build.GameScene scene)
    {
        // The booth trigger at (16, 0, -14.5) is 2 by 3 by 4, west of the hill.
        GameObject booth = Build.Obj("Studio", null, new Vector3(16, 0, -14.5f));
        Build.Box(booth, new Vector3(2, 3, 4), true);
        StudioManager studio = booth.AddComponent<StudioManager>();
        studio.rarityColors = new[] { Color.white, Color.blue, Color.yellow };
        studio.head = new Mesh { name = "head" };
        studio.body = new Mesh { name = "body" };
        studio.shicka = new Mesh { name = "shicka" };

        // Studio UI, like Hub UI, has no parent canvas.
        GameObject ui = Build.UI("Studio UI", null);
        GameObject main = Build.UI("Main", ui.transform);
        studio.moneyDisplay = Build.Label("Money", main.transform);
        GameObject panel = Build.UI("Panel", main.transform);
        GameObject viewport = Build.UI("Viewport", panel.transform);
        GameObject tabs = Build.UI("Tab Selection", panel.transform);
        string[] names = { "Hats", "Bodies", "Skins", "Shickas" };
        // Tab 0, Hats, is the only page left active; each page gets one locked item button with no
        // click listener.
        for (int tab = 0; tab < 4; tab++)
        {
            GameObject page = Build.UI(names[tab], viewport.transform);
            if (tab != 0) page.SetActive(false);
            ItemDisplay(Build.Button("Item", page.transform, null).gameObject, true);
            // A fresh copy is needed on each pass because a C# for loop shares one tab variable
            // across iterations; capturing tab directly would make every tab button call
            // SwitchTab(4).
            int index = tab;
            Build.Button(names[tab], tabs.transform, () => studio.SwitchTab(index));
        }
        Build.Button("Open Case", main.transform, studio.OpenCase, "ui_open_case");
        Build.Button("Exit", main.transform, studio.Exit, "ui_exit");

        // The case opening shows one unlocked item in Items, plus an inactive Win panel with
        // another item, a text and a Close button.
        GameObject opening = Build.UI("Case Opening", ui.transform);
        GameObject items = Build.UI("Items", opening.transform);
        ItemDisplay(Build.UI("Item", items.transform), false);
        GameObject win = Build.Inactive(Build.UI("Win", opening.transform));
        ItemDisplay(Build.UI("Item", win.transform), false);
        Build.Label("Text", win.transform);
        Build.Button("Close", win.transform, studio.CloseWinTab, "ui_close");
        // The studio camera stands 3.5 units north of the booth, at height 1.
        Build.Obj("Studio UI Camera", null, new Vector3(16, 1, -11)).AddComponent<Camera>();
    }

    private static void ItemDisplay(GameObject item, bool locked)
    {
        // Items made by Build.Button already carry an Image, so one is added only for plain UI
        // items such as the case-opening ones.
        if (item.GetComponent<Image>() == null) item.AddComponent<Image>();
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
        for (int i = 0; i < 2; i++)
        {
            // Two 3D children, Model then Cosmetic, each with its own MeshFilter and MeshRenderer,
            // sit inside the 120 by 120 item.
            GameObject model = Build.Obj(i == 0 ? "Model" : "Cosmetic", item.transform);
            model.AddComponent<MeshFilter>();
            model.AddComponent<MeshRenderer>();
        }
        // Only the tab items get the Lock image; the case-opening items pass false.
        if (locked) Build.UI("Lock", item.transform).AddComponent<Image>();
    }
}
