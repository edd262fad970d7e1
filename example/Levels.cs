// What level_1 and level_2 share (Common), and the helpers of Level1.cs and Level2.cs. Plain
// positions: the ground's top is at y = -1; the player starts at (0, 0, 0) (it stands at y -0.07),
// the camera behind it looking north (+z). The pieces stand on 16 lanes out of the start, one every
// 22.5 degrees clockwise from north. To walk a lane from the start (after "frames 60"): "drag D 0"
// turns the camera D / 1920 * 360 degrees (120 a lane: NE 240, E 480, S 960, W -480), then "hold
// Vertical 1 F" walks about 0.15 F - 1.5 units (25 frames: 2.1), and the input's ease-out about
// 1 unit more after it.
//   N      (0) 4 coins z 2..5, the key of cage 1 z 7, "Coin Door" z 10, "Cages" at x -4, 0, 4 and
//              z 14, 18, 22 (child 0, the 140 coins cage, at (-4, 14); child 1 at (0, 14)),
//              "Stone Blocks" (2, 29), level_1's turtle arena from z 60. F 45: the coins; F 100,
//              "frames 30", "press Attack": cage 1 (empty until pref CoinDoor<N> is 1).
//   NNE  (120) CinematicTrigger r 9 (F 70)
//   NE   (240) Enemy (9, 9), range 5, speed 4, in level_2 a jumping one (F 60, "frames 40", "press Attack")
//   ENE  (360) SpawnPuzzleBall r 8 (F 60); its key (cage 2's) hangs at (10.2, 2, 4.2) under the ball
//   E    (480) Dummy x 5, Rope x 9, ball (BallPhysics) x 13: each F 30, "frames 20", "press Attack"
//   ESE  (600) BallSpawner r 8 (F 60)
//   SE   (720) water r 10 (7.1, -7.1), 5 wide, surface y -0.5, flowing 0.5 a second along the lane,
//              fish (F 70)
//   SSE  (840) JumpPad r 7 (F 60)
//   S    (960) Sign z -5 (F 40, "press Attack"), climbing wall z -16.5 (F 240 climbs over it)
//   SSW (1080) Teleport r 8 to the boss ("frames 120" first, the camera follows a drag for 2 s; F 70)
//   SW  (1200) ice r 6 (F 45), moving platform r 10 going 1.5 each way across the lane (F 80),
//              spikes (tag Damage) r 14 (F 120)
//   WSW (-600) level_2's sliding puzzle r 18, its reset r 12 (F 120)
//   W   (-480) levers x -4, -7, -10 (puzzle 1..3), -13 (level_2's snow lift), -16 (stairs, whose
//              2 s cinematic turns the camera): F 140; "Puzzle Plane" (-10, -3)
//   WNW (-360) birds r 9 (F 70)
//   NW  (-240) the underground enemy's sand area r 17 (-12, 12), 6 wide (F 110)
//   NNW (-120) SpiralDoor r 5, UndergroundFX cave r 9 (F 110 through both)
// 150 coins: the 4 north, the "Coin Trail" of 76 west along z 6 from x -1.5 to -39, and past it to
// x -74 the 70 "Cage Coins" of "Cages", shown once the door is open. A first run collects 80 and
// opens the door: "frames 60", "hold Vertical 1 45", "frames 30" (the 4), "drag -480 0", "hold
// Vertical 1 270", "frames 30" (the trail), "drag 960 0", "hold Vertical 1 270", "frames 30" (back),
// "drag -480 0", "hold Vertical 1 30". A later load collects 150 and opens the first cage: the same
// with "hold Vertical 1 505" out and 474 back (to x -4), then "drag -480 0", "hold Vertical 1 45",
// "frames 30", "press Attack".
// Off the lanes: an NPC (NPCLook, AnimationOffset, LookAtCamera) at (2, -2), a Destructible (6, -14),
// the death room's floor (top y -99.5) under (0, -90, 0).
// Cages hold bears (N-1)*8 + i, but child 0 (140 coins) and child 3 swap, so that the bosses' keys
// (0, 8) fit keyed cages: level_1 child 0 is bear 3, level_2's bear 11 (their long gold times).
using UnityEngine;
using UnityEngine.UI;

public static partial class Levels
{
    private static GameObject collectSound;

    private static int Bear(int level, int child) { return (level - 1) * 8 + (child == 0 ? 3 : child == 3 ? 0 : child); }

    private static Vector3 Lane(float degrees, float distance, float y = -1f)
    {
        float a = degrees * Mathf.Deg2Rad;
        return new Vector3(distance * Mathf.Sin(a), y, distance * Mathf.Cos(a));
    }

    private static GameObject At(string name, Vector3 position, Transform parent = null) { return Build.Obj(name, parent, position); }

    /// <summary>A trigger box standing on the object's position.</summary>
    private static GameObject Trigger(GameObject go, Vector3 size)
    {
        Build.Box(go, size, true, new Vector3(0, size.y / 2, 0));
        return go;
    }

    private static Rigidbody Body(GameObject go, bool kinematic = false, float mass = 1f)
    {
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.isKinematic = kinematic;
        body.mass = mass;
        return body;
    }

    private static GameObject Model(string name, Transform parent, Vector3 offset = default)
    {
        GameObject go = At(name, parent.position + offset, parent);
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
        return go;
    }

    private static Transform Coins(string name, Transform parent, Vector3 from, Vector3 step, int count)
    {
        CoinsAnimation coins = Build.Obj(name, parent).AddComponent<CoinsAnimation>();
        coins.coinMesh = new Mesh { name = "coin" };
        for (int i = 0; i < count; i++)
        {
            GameObject coin = At("Coin", from + step * i, coins.transform);
            coin.tag = "Coin";
            Build.Box(coin, Vector3.one * 0.6f, true);
            coin.AddComponent<Collectible>().collectFX = collectSound;
        }
        return coins.transform;
    }

    /// <summary>Makes a key of go (live, or a template).</summary>
    private static GameObject Key(GameObject go, int id)
    {
        go.tag = "Key";
        Build.Box(go, Vector3.one * 0.6f, true);
        Collectible key = go.AddComponent<Collectible>();
        key.collectFX = collectSound;
        key.keyID = (byte)id;
        return go;
    }

    private static GameObject Ball(GameObject go, bool gravity)
    {
        go.AddComponent<SphereCollider>().radius = 1f;
        Body(go).useGravity = gravity;
        go.AddComponent<BallPhysics>();
        return go;
    }

    /// <summary>An enemy on go, standing on its position.</summary>
    private static GameObject MakeEnemy(GameObject go, float range)
    {
        go.tag = "Enemy";
        Body(go);
        Build.Box(go, new Vector3(1, 2, 1), false, Vector3.up);
        Vector3 p = go.transform.position;
        At("Model", p, go.transform).AddComponent<Animator>();
        Build.Box(At("Death Trigger", p, go.transform), new Vector3(1, 0.4f, 1), true, new Vector3(0, 2.2f, 0));
        Build.Box(At("Attack Trigger", p, go.transform), new Vector3(1.4f, 1.6f, 1.4f), true, new Vector3(0, 0.8f, 0));
        Enemy enemy = go.AddComponent<Enemy>();
        enemy.range = range;
        enemy.speed = 4;
        enemy.groundCheckLayers = 1;
        enemy.deathSound = Build.Sound("Enemy Death Sound");
        enemy.attackSound = Build.Sound("Enemy Attack Sound");
        enemy.deathFX = Build.Sound("Enemy Death FX");
        return go;
    }

    private static void MakeLever(string action, Vector3 position)
    {
        GameObject lever = Trigger(At("Lever " + action, position), new Vector3(1.2f, 2, 1.2f));
        lever.tag = "Lever";
        lever.AddComponent<Animator>();
        lever.AddComponent<Lever>().action = action;
    }

    private static Build.GameScene Common(int level, Vector3 teleportPlayer, Vector3 teleportCamera)
    {
        Build.GameScene scene = Build.Game(Vector3.zero, new Vector3(20, -1.5f, 0), new Vector3(260, 1, 260));
        GameManager manager = scene.manager;
        collectSound = Build.Sound("Collect Sound");

        GameObject end = Build.Inactive(Build.UI("End Game", scene.canvas));
        foreach (string line in new[] { "Freed", "Time", "Gold Time", "Collected Coins" }) Build.Label(line, end.transform);
        Button doubleCoins = Build.Button("2x Coins", end.transform, () => manager.LaunchAd("doubleCoins"));
        doubleCoins.gameObject.AddComponent<AdButton>();
        ScreenShare share = end.AddComponent<ScreenShare>();
        GameObject shareButton = Build.Button("Share", end.transform, share.Share, "ui_share").gameObject;
        share.hideGameobjects = new[] { doubleCoins.gameObject, shareButton, Build.Button("Hub", end.transform, manager.GoToHub, "ui_hub").gameObject };

        // North: coins, the key, the coin door and the cages.
        Coins("Coins", null, new Vector3(0, -0.5f, 2), Vector3.forward, 4);
        Coins("Coin Trail", null, new Vector3(-1.5f, -0.5f, 6), Vector3.left * 0.5f, 76);
        Key(At("Key", new Vector3(0, -0.5f, 7)), Bear(level, 1));
        GameObject door = Trigger(At("Coin Door", new Vector3(0, -1, 10)), new Vector3(4, 3, 1));
        Build.Box(At("Door", door.transform.position, door.transform), new Vector3(4, 3, 0.5f), false, new Vector3(0, 1.5f, 0));
        At("Frame", door.transform.position, door.transform);
        At("Counter", new Vector3(0, 2.5f, 10), door.transform).AddComponent<TextMesh>().text = "0/80";
        door.AddComponent<CoinDoor>();

        Transform cages = Build.Obj("Cages").transform;
        Material glass = new Material { name = "Transparent Cage" };
        for (int i = 0; i < 8; i++)
        {
            GameObject cage = Trigger(At("Cage " + i, new Vector3(4 * (i % 3) - 4, -1, 14 + 4 * (i / 3)), cages), new Vector3(2, 2, 2));
            cage.tag = "Cage";
            GameObject model = At("Cage Model", cage.transform.position, cage.transform);
            Build.Animated(model, "cage_open", 1f).enabled = false;
            Model("Bars", model.transform);
            Model("Roof", model.transform, Vector3.up * 2);
            At("Bear", cage.transform.position, cage.transform).AddComponent<Animator>();
            Build.Inactive(At("Help", cage.transform.position + Vector3.up * 3, cage.transform)).AddComponent<TextMesh>();
            BearCage bear = cage.AddComponent<BearCage>();
            bear.bearID = (byte)Bear(level, i);
            bear.transparentCage = glass;
            bear.key = i != 0;
        }
        Coins("Cage Coins", cages, new Vector3(-39.5f, -0.5f, 6), Vector3.left * 0.5f, 70);
        Build.Obj("Key Helper").AddComponent<LineRenderer>().gameObject.AddComponent<KeyHelper>();
        At("Stone Blocks", new Vector3(2, -1, 29)).AddComponent<Animator>();

        CinematicTrigger intro = Trigger(At("Level Intro Trigger", Lane(22.5f, 9)), new Vector3(2, 2, 2)).AddComponent<CinematicTrigger>();
        intro.cinematics = new[] { Build.Caption("level_cinematic_1", Lane(22.5f, 3, 3), new Vector3(10, 22.5f, 0)) };
        intro.newPlayerPosition = Lane(22.5f, 7, 0);
        intro.newPlayerAngle = 22.5f;
        intro.dontPlayAgain = true;

        MakeEnemy(At("Enemy", Lane(45, 12.7f)), 5).GetComponent<Enemy>().movementType = level == 2 ? Enemy.MovementType.Jump : Enemy.MovementType.Walk;

        // East: the ball puzzle, things to hit, the ball spawner, the water.
        SpawnPuzzleBall puzzleBall = Trigger(At("Ball Puzzle", Lane(67.5f, 8)), new Vector3(2, 2, 2)).AddComponent<SpawnPuzzleBall>();
        puzzleBall.ball = Ball(Host.Template("Puzzle Ball"), true);
        puzzleBall.ball.transform.position = Lane(67.5f, 11, 6);
        puzzleBall.key = Key(At("Puzzle Key", Lane(67.5f, 11, 2)), Bear(level, 2)).transform;

        GameObject dummy = At("Dummy", Lane(90, 5, 0));
        Build.Box(dummy, new Vector3(1, 2, 1));
        dummy.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Dummy" };
        Body(dummy, false, 10);
        dummy.AddComponent<Dummy>();
        GameObject rope = At("Rope", Lane(90, 9, 0));
        Build.Box(rope, Vector3.one);
        Body(rope, false, 5);
        rope.AddComponent<LineRenderer>();
        rope.AddComponent<SpringJoint>();
        rope.AddComponent<Rope>().jointPos = new Vector3(0, 3, 0);
        Ball(At("Ball", Lane(90, 13, 0)), false);

        GameObject spawner = Trigger(At("Ball Spawner", Lane(112.5f, 8)), new Vector3(2, 2, 2));
        At("Pipe", spawner.transform.position, spawner.transform);
        At("Spawn Point", spawner.transform.position + Vector3.up * 3, spawner.transform);
        spawner.AddComponent<BallSpawner>().ballPrefab = Ball(Host.Template("Ball"), true);

        Vector3 pool = Lane(135, 10);
        GameObject water = At("Water", pool + Vector3.down * 2);
        water.tag = "Swim";
        Build.Box(water, Vector3.one * 5, true);
        water.AddComponent<MeshFilter>();
        water.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Water" };
        water.AddComponent<WaterController>().swimMovement = new Vector2(0.35f, -0.35f);
        FishAI fish = At("Fish", pool).AddComponent<FishAI>();
        fish.waterHeight = -0.8f;
        for (int i = 0; i < 3; i++) At("Fish " + i, pool + new Vector3(i - 1, -2.5f, 0), fish.transform);
        // The sides close the water in: they overlap at the corners and the floor meets its bottom.
        for (int i = 0; i < 5; i++)
        {
            Vector3 side = i < 4 ? Quaternion.Euler(0, 90 * i, 0) * Vector3.forward : Vector3.down;
            Build.Box(At("Pool Side " + i, pool + Vector3.down * 2 + side * 2.75f), Vector3.one * 6f - Vector3.Scale(side, side) * 5.5f);
        }

        // South: jump pad, sign, climbing wall, teleport.
        GameObject pad = Trigger(At("Jump Pad", Lane(157.5f, 7)), new Vector3(2, 1, 2));
        pad.AddComponent<AudioSource>();
        pad.AddComponent<JumpPad>();
        Hub.Sign(Lane(180, 5), "sign_1", "sign");
        Build.Box(At("Climb Wall", new Vector3(0, 2, -16.5f)), new Vector3(4, 6, 1));
        GameObject climb = Trigger(At("Climbable", new Vector3(0, -1, -16)), new Vector3(4, 6, 2.5f));
        climb.transform.eulerAngles = new Vector3(0, 180, 0);
        climb.AddComponent<Climbable>();
        Teleport teleport = Trigger(At("Boss Teleport", Lane(202.5f, 8)), new Vector3(2, 2, 2)).AddComponent<Teleport>();
        teleport.playerPos = teleportPlayer;
        teleport.cameraPos = teleportCamera;

        // South-west: ice, a moving platform, spikes.
        GameObject ice = At("Ice", Lane(225, 6, -0.95f));
        ice.tag = "Ice";
        Build.Box(ice, new Vector3(2, 0.1f, 2));
        GameObject platform = At("Moving Platform", Lane(225, 10, -0.8f));
        platform.layer = Build.PlatformLayer;
        Build.Box(platform, new Vector3(3, 0.4f, 3));
        platform.AddComponent<MovingPlateform>();
        platform.AddComponent<PlatformShuttle>().offset = Lane(135, 1.5f, 0);
        Trigger(At("Spikes", Lane(225, 14)), new Vector3(2, 1, 2)).tag = "Damage";

        // West: levers and what they move, birds.
        for (int i = 1; i <= 3; i++) MakeLever("PuzzleLever" + i, new Vector3(-1 - 3 * i, -1, 0));
        MakeLever("ToogleStairsCinematic", new Vector3(-16, -1, 0));
        Transform plane = At("Puzzle Plane", new Vector3(-10, -1, -3)).transform;
        for (int i = 0; i < 6; i++)
            At("Piece " + i, plane.position + new Vector3(2 * (i % 3) - 2, i == 3 || i == 4 ? 0.5f : -0.48f, -2 * (i / 3)), plane);
        GameObject birds = Trigger(At("Birds", Lane(-67.5f, 9)), new Vector3(3, 2, 3));
        birds.tag = "Birds";
        for (int i = 0; i < 3; i++)
        {
            Animation bird = Build.Animated(At("Bird " + i, birds.transform.position + Vector3.right * (i - 1), birds.transform), "bird_idle", 1f);
            bird.AddClip("bird_jump", 0.5f);
            bird.AddClip("bird_fly", 1f);
        }
        birds.AddComponent<BirdsAI>();

        // North-west: the underground enemy's sand, the spiral door and the cave.
        Vector3 sand = Lane(-45, 17);
        BoxCollider area = Build.Box(At("Sand Area", sand + Vector3.down * 0.2f), new Vector3(6, 0.5f, 6));
        GameObject mole = At("Underground Enemy", sand);
        Build.Animated(At("Model", sand, mole.transform), "lunge", 1f);
        At("Clods", sand, mole.transform).AddComponent<ParticleSystem>();
        Build.Box(At("Attack Trigger", sand, mole.transform), new Vector3(1.2f, 1.2f, 1.2f), true, new Vector3(0, 0.6f, 0));
        UndergroundEnemy underground = mole.AddComponent<UndergroundEnemy>();
        underground.areaCollider = area;
        underground.playerCheckLayer = 1;
        GameObject spiral = Trigger(At("Spiral Door", Lane(-22.5f, 5)), new Vector3(2, 3, 1));
        Build.Animated(spiral, "spiral_door_open", 1f).AddClip("spiral_door_close", 1f);
        spiral.AddComponent<SpiralDoor>();
        Trigger(At("Cave", Lane(-22.5f, 9)), new Vector3(3, 3, 3)).AddComponent<UndergroundFX>().colorType = UndergroundFX.ColorType.Cave;

        GameObject npc = At("NPC", new Vector3(2, -1, -2));
        Build.Animated(npc, "npc_idle", 2f);
        npc.AddComponent<AnimationOffset>().startTime = 0.5f;
        npc.AddComponent<NPCLook>().head = At("Head", new Vector3(2, 0.5f, -2), npc.transform).transform;
        Model("Name Tag", npc.transform, Vector3.up * 2.5f).AddComponent<LookAtCamera>();
        // A dead player is put at (0, -90, 0), where the death cinematic's camera looks down at a floor.
        Build.Box(At("Death Room", new Vector3(0, -100, 0)), new Vector3(10, 1, 10));
        GameObject crate = At("Crate", new Vector3(6, -1, -14));
        Build.Box(crate, Vector3.one, false, Vector3.up * 0.5f);
        Destructible destructible = crate.AddComponent<Destructible>();
        destructible.destroyParticles = Build.Sound("Crate Burst");
        destructible.hitPoints = 2;
        return scene;
    }
}

/// <summary>Moves the moving platform back and forth by offset, as its animation does in the game.</summary>
public class PlatformShuttle : MonoBehaviour
{
    public Vector3 offset;
    private Vector3 start;

    void Start() { start = transform.position; }
    void Update() { transform.position = start + offset * Mathf.Sin(Time.timeSinceLevelLoad); }
}
