// level_2: the shared layout (Levels.cs), with snow ("Snow" kept above the player), the snow lift's
// lever at (-13, -1, 0) (lane W: "drag -480 0", "hold Vertical 1 110") and "level_2_lift" at
// (-13, -1, 3), the sliding puzzle (centre (-16.6, -1, -6.9), 9 wide, its reset on the way in; lane
// WSW: "drag -600 0", "hold Vertical 1 120"; inside, its camera looks down and south), and the yeti
// where its code fights: "Yeti Boss" at (50, -1, -75), its "Enable Trigger" at z -56, "Boss
// Entrance Collider" z -57.5, "Yeti Protection" (50, -7, -75). The teleport (lane SSW: "drag 1080 0",
// "frames 120", "hold Vertical 1 70") puts the player at (50, 0, -50) looking south; then "hold
// Vertical 1 60" walks into the trigger.
using UnityEngine;

public static partial class Levels
{
    public static void Level2()
    {
        Build.GameScene scene = Common(2, new Vector3(50, 0, -50), new Vector3(50, 2, -44));
        GameObject snow = At("Snow", new Vector3(0, 10, 0));
        snow.AddComponent<ParticleSystem>();
        snow.AddComponent<SnowParticles>();
        MakeLever("ToogleSnowLift", new Vector3(-13, -1, 0));
        At("level_2_lift", new Vector3(-13, -1, 3)).AddComponent<Animator>();

        // The sliding puzzle, its tiles laid as its reset lays them, the empty cell at (2, 2).
        Vector3 centre = Lane(-112.5f, 18);
        GameObject puzzle = Trigger(At("Sliding Puzzle", centre), new Vector3(9, 3, 9));
        int[] cells = { 0, 0, 2, 0, 0, 1, 0, 2, 1, 2, 1, 0, 1, 1, 2, 1 };
        for (int i = 0; i < 8; i++)
        {
            GameObject piece = At("Tile " + i, centre + new Vector3(3 - 3 * cells[2 * i], 0, -3 + 3 * cells[2 * i + 1]), puzzle.transform);
            Build.Box(piece, new Vector3(2.8f, 1, 2.8f), true, new Vector3(0, 0.5f, 0));
            piece.AddComponent<SlidingPuzzlePiece>();
        }
        Trigger(At("Reset", centre + new Vector3(6, 0, 2), puzzle.transform), new Vector3(2, 2, 2)).AddComponent<SlidingPuzzleReset>();
        puzzle.AddComponent<SlidingPuzzle>().keyPrefab = Key(Host.Template("Puzzle Key"), 0);

        Vector3 p = new Vector3(50, -1, -75);
        GameObject yeti = At("Yeti Boss", p);
        Body(yeti, true);
        GameObject model = At("Model", p, yeti.transform);
        model.AddComponent<Animator>();
        Model("Fur", model.transform);
        At("hand_r", p + new Vector3(1.5f, 3, 0), model.transform);
        GameObject snowball = At("Snowball", p + new Vector3(1.5f, 3, 0), model.transform);
        snowball.tag = "Damage";
        Build.Box(snowball, Vector3.one, true);
        Build.Box(At("Body Collider", p, yeti.transform), new Vector3(3, 4, 3), false, new Vector3(0, 2, 0)).enabled = false;
        Trigger(At("Enable Trigger", new Vector3(50, -1, -56), yeti.transform), new Vector3(20, 3, 2));
        Transform focus = At("Focus Point", new Vector3(50, 4, -56), yeti.transform).transform;
        GameObject spikes = At("Yeti Protection", new Vector3(50, -7, -75));
        spikes.tag = "Damage";
        Build.Box(spikes, new Vector3(8, 5, 8), true);
        Build.Box(At("Boss Entrance Collider", new Vector3(50, -1, -57.5f)), new Vector3(20, 4, 1), false, new Vector3(0, 2, 0)).enabled = false;

        YetiBoss boss = yeti.AddComponent<YetiBoss>();
        boss.snowBallTarget = snowball.transform;
        boss.keyPrefab = Key(Host.Template("Yeti Key"), 0);
        GameObject wave = Host.Template("Ground Attack");
        wave.tag = "Damage";
        Build.Box(wave, new Vector3(4, 5, 5), true);
        boss.groundAttackPrefab = wave;
        boss.penguinPrefab = MakeEnemy(Host.Template("Penguin"), 40);
        boss.startCinematics = new[] { Build.Caption("yeti_1", new Vector3(50, 2, -62), new Vector3(5, 180, 0)) };
        boss.deathCinematic = Build.Caption("yeti_death", new Vector3(50, 2, -65), new Vector3(5, 180, 0));
        scene.cameraController.focusTarget = focus;
    }
}
