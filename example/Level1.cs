// level_1: the shared layout (Levels.cs) and the turtle's arena north of the cages, walls at
// x = ±30 and z = 60 and 120 round its centre (0, -1, 90), where the falling rocks' holder is. The
// sleeping "Turtle Boss" lies at (0, -0.9, 101) (the fight moves it to z 79); its "Enable Trigger"
// spans the arena at z 61..63. The teleport (lane SSW: "drag 1080 0", "frames 120" so that the
// camera no longer follows the drag, "hold Vertical 1 70") puts the player at (0, 0, 52) looking
// north; then "hold Vertical 1 70" walks into the trigger (from the start, "hold Vertical 1 520").
using UnityEngine;

public static partial class Levels
{
    public static void Level1()
    {
        Build.GameScene scene = Common(1, new Vector3(0, 0, 52), new Vector3(0, 2, 46));
        Vector3 centre = new Vector3(0, -1, 90);
        for (int i = 0; i < 4; i++)
        {
            bool alongX = i % 2 == 0;
            Vector3 side = alongX ? new Vector3(0, 2, i == 0 ? 30 : -30) : new Vector3(i == 1 ? 30 : -30, 2, 0);
            Build.Box(At("Arena Wall " + i, centre + side), alongX ? new Vector3(61, 4, 1) : new Vector3(1, 4, 61));
        }

        Vector3 p = new Vector3(0, -0.9f, 101);
        GameObject turtle = At("Turtle Boss", p);
        Body(turtle);
        GameObject model = At("Model", p, turtle.transform);
        model.AddComponent<Animator>();
        Model("Shell", model.transform);
        Build.Box(At("Shell Collider", p, turtle.transform), new Vector3(3, 1.4f, 3), false, new Vector3(0, 0.8f, 0));
        // What hurts the player, as on the enemies; the boss also wakes and takes hits through it.
        Build.Box(At("Attack Trigger", p, turtle.transform), new Vector3(3.4f, 1.6f, 3.4f), true, new Vector3(0, 0.8f, 0));
        Trigger(At("Enable Trigger", new Vector3(0, -1, 62), turtle.transform), new Vector3(59, 3, 2));

        TurtleBoss boss = turtle.AddComponent<TurtleBoss>();
        boss.fallingRocksHolder = At("Falling Rocks", centre).transform;
        GameObject rock = Host.Template("Falling Rock");
        Build.Obj("Rock", rock.transform);
        rock.AddComponent<FallingRock>().particles = Build.Sound("Rock Burst");
        boss.fallingRock = rock;
        boss.keyPrefab = Key(Host.Template("Turtle Key"), Bear(1, 3));
        boss.deadBody = Build.Inactive(At("Turtle Dead Body", centre));
        boss.startCinematics = new[] { Build.Caption("turtle_1", new Vector3(0, 3, 92), new Vector3(10, 0, 0)) };
        boss.deathCinematic = Build.Caption("turtle_death", new Vector3(0, 3, 80), new Vector3(10, 0, 0));
        scene.cameraController.focusTarget = turtle.transform;
    }
}
