/*
 * Drives the level_1 and level_2 scenes through Play scripts of input commands and checks the
 * turtle and yeti bosses, the sliding and ball puzzles, the ball spawner and the moving scenery.
 * Each test starts its scene with Play.Start, then alternates play.Run or Walk calls with
 * assertions on positions, UI text, component fields and counts of named objects. The static
 * helpers look objects up by path on each call, so a restart that rebuilds the scene is followed
 * by fresh lookups. LastHealth sets the private byte field health by reflection so that a single
 * hit finishes a boss.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BossAndPuzzleTests
{
    /// <summary>
    /// Vectors count as equal within 0.1 units of each other, so positions reached by simulated
    /// movement need only be close.
    /// </summary>
    static readonly Vector3Comparer Near = new Vector3Comparer(0.1f);

    static T Get<T>(string path) => Play.Find(path).GetComponent<T>();
    /// <summary>
    /// The renderer on the boss's first grandchild holds the skin whose colour the tests expect to
    /// turn red when a hit lands.
    /// </summary>
    static Color Skin(Component boss) => boss.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().sharedMaterial.color;
    /// <summary>
    /// Throws if the object has no non-public instance field called health, since GetField then
    /// returns null; the value is boxed as a byte because SetValue rejects an int for a byte field.
    /// </summary>
    static void LastHealth(object boss) => boss.GetType().GetField("health", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(boss, (byte)1);
    static void Says(string key) => Assert.Equal(LanguageManager.instance.GetText(key), Play.Text("GameManager/Canvas/Cinematic UI/Text"));
    /// <summary>
    /// Maps cell 0 to 8 of the 3 by 3 puzzle to a local offset, cells 3 apart: column k % 3 gives x
    /// 3, 0, -3 and row k / 3 gives z -3, 0, 3, so Cell(4) is the centre (0,0,0) and Cell(8) is
    /// (-3,0,3).
    /// </summary>
    static Vector3 Cell(int k) => new Vector3(3 - 3 * (k % 3), 0, -3 + 3 * (k / 3));
    /// <summary>
    /// Counts scene objects by exact name, so clones are counted under names such as Rock
    /// Burst(Clone).
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    [Fact]
    public void Job22_TurtleChargesIsStunnedUnderRocksAndDiesOfStunnedHits()
    {
        // Its charges hurt: the player comes with the shop's double life (6 hearts), as from the hub.
        Play play = Play.Start("level_1");
        // With the flag set after the scene has started, DisplayDoubleLife applies it to the
        // player already in play; the count then reads 5 after the first charge.
        PlayerController.doubleLife = true;
        Play.Player.GetComponent<PlayerController>().DisplayDoubleLife();
        TurtleBoss turtle = Get<TurtleBoss>("Turtle Boss");
        Transform t = turtle.transform, rocks = turtle.fallingRocksHolder, player = Play.Player;
        // The route ends with a Jump press that brings up the turtle's first caption, which Says
        // checks.
        play.Run("frames 60", "drag 1080 0", "frames 120", "hold Vertical 1 70", "hold Vertical 1 70", "frames 30", "press Jump", "frames 2");
        Says("turtle_1");
        play.Run("press Jump", "frames 130");
        float z = t.position.z, spin = t.eulerAngles.y;
        play.Run("frames 10");
        // Moving 2.3 to 2.8 units along z in 10 frames while its yaw changes shows the turtle
        // rolling in a charge.
        Assert.True(t.position.z - z is > 2.3f and < 2.8f && t.eulerAngles.y != spin);

        // It rolls through the player, who loses a heart, then one bounce off the north wall:
        // stunned, rocks fall and burst.
        play.Run("frames 160");
        Assert.Equal("5", Play.Text("GameManager/Canvas/Player UI/Health/Count"));
        z = t.position.z;
        Transform rock = rocks.GetChild(0);
        float y = rock.position.y;
        play.Run("frames 10");
        // An unchanged z means the turtle has stopped, while a drop of more than 2 units in 10
        // frames shows the first rock falling.
        Assert.True(t.position.z == z && rock.position.y < y - 2);
        play.Run("frames 80");
        // A destroyed Unity object compares equal to null, so rock == null shows the rock was
        // destroyed after landing.
        Assert.True(rock == null && Count("Rock Burst(Clone)") > 0);

        // Attacking as it reaches the turtle, the player is immune to its "Attack Trigger".
        play.Run("hold Vertical 1 80", "press Attack", "frames 20");
        Assert.Equal(Color.red, Skin(turtle));
        z = player.position.z;
        play.Run("frames 10");
        // Losing more than 1 unit of z while above y 1 shows the player was knocked back and up.
        Assert.True(player.position.z < z - 1 && player.position.y > 1);
        play.Run("frames 150");
        z = t.position.z;
        play.Run("frames 10");
        // A z drop of 3.1 to 3.65 in 10 frames shows it charging again, now toward negative z.
        Assert.InRange(z - t.position.z, 3.1f, 3.65f);

        // Each charge is jumped over, taking off 8.5 away.
        LastHealth(turtle);
        // Starting above 8.5 lets the first frame within 8.5 trigger a jump; after that a jump
        // fires only on the frame the distance crosses 8.5 from outside, once per approach. The
        // loop ends when rocks appear, meaning the turtle is stunned again, or after 1500 frames.
        float last = 99;
        for (int i = 0; i < 1500 && rocks.childCount == 0; i++)
        {
            float near = Vector3.Distance(t.position, player.position);
            play.Run(near < 8.5f && last >= 8.5f ? "press Jump" : "frames 1");
            last = near;
        }
        // Frames to walk in are the remaining z gap less 3.5, times 8.5, truncated: a gap of 10
        // gives (10 - 3.5) * 8.5 = 55.25, so 55 frames.
        int walk = (int)((Mathf.Abs(t.position.z - player.position.z) - 3.5f) * 8.5f);
        play.Run("hold Vertical 1 " + walk);
        Vector3 at = player.position;
        // Attacked again before it goes, the dead turtle takes no more hits.
        play.Run("press Attack", "frames 90").Walk(at).Run("press Attack", "frames 20");
        // health is a byte, so subtracting 1 more would wrap to 255; reading 0 shows the second
        // attack was not counted.
        Assert.Equal(0, Play.Field<byte>(turtle, "health"));
        play.Run("frames 200", "press Jump", "frames 2");
        // t == null shows the turtle's object was destroyed while the deadBody it references is
        // left active.
        Assert.True(t == null && turtle.deadBody.activeSelf);
        Says("turtle_death");
        Assert.Equal(new Vector3(0, 0, 90), Play.Find("Turtle Key(Clone)").transform.position, Near);
    }

    static YetiBoss MeetYeti(Play play)
    {
        // The route into the yeti arena; Get then fetches the boss anew, which matters after a
        // restart has rebuilt the level.
        play.Run("frames 60", "drag 1080 0", "frames 120", "hold Vertical 1 70", "hold Vertical 1 60");
        return Get<YetiBoss>("Yeti Boss");
    }

    // Waits for the spikes to sink (stunned), walks up to the yeti and hits it from where it returns.
    static Vector3 HitYeti(Play play)
    {
        Transform spikes = Play.Find("Yeti Protection").transform;
        // Polls in 10-frame steps, up to 1500 frames, until the spikes are at y -6 or lower; if
        // they never sink the method goes on anyway.
        for (int i = 0; i < 150 && spikes.position.y > -6; i++) play.Run("frames 10");
        // Each 5-frame step first corrects x toward 50 when it is more than 0.8 off, and only then
        // walks forward, until z reaches -72.3 or 60 steps pass; Mathf.Sign gives 1 or -1, written
        // into the command as the axis value.
        for (int i = 0; i < 60 && Play.Player.position.z > -72.3f; i++)
        {
            float x = Play.Player.position.x - 50;
            play.Run(Mathf.Abs(x) > 0.8f ? "hold Horizontal " + Mathf.Sign(x) + " 5" : "hold Vertical 1 5");
        }
        // The position before the swing is returned so a caller can strike again from the same
        // spot.
        Vector3 at = Play.Player.position;
        play.Run("press Attack", "frames 20");
        return at;
    }

    [Fact]
    public void Job23_YetiAppearsAttacksInTurnAndDiesOfStunnedHits()
    {
        Play play = Play.Start("level_2");
        YetiBoss yeti = MeetYeti(play);
        // A local scale of one on the first child shows the yeti has fully appeared.
        Assert.Equal(Vector3.one, yeti.transform.GetChild(0).localScale);
        Vector3 shot = Camera.main.transform.position;
        play.Run("frames 102");
        // 102 frames after arriving, the main camera is no longer where it was.
        Assert.NotEqual(shot, Camera.main.transform.position);
        play.Run("press Jump", "frames 2");
        Says("yeti_1");
        play.Run("press Jump", "frames 5", "hold Horizontal 1 30", "frames 200");
        // Exactly one Ground Attack clone exists at this point, so its attacks come one at a time.
        Assert.Equal(1, Count("Ground Attack(Clone)"));
        play.Run("frames 150");
        // snowBallTarget has no parent here, so it is detached from the yeti's hierarchy.
        Assert.Null(yeti.snowBallTarget.parent);

        HitYeti(play);
        Assert.Equal(Color.red, Skin(yeti));
        // The stunned hit sends two Penguin clones.
        Assert.Equal(2, Count("Penguin(Clone)"));
        float z = Play.Player.position.z;
        play.Run("frames 10");
        // Knockback here goes toward positive z, the opposite of the turtle fight.
        Assert.True(Play.Player.position.z > z + 1 && Play.Player.position.y > 1);

        // Restarting from the pause menu reloads the level, so MeetYeti fetches the yeti again.
        play.Run("key Escape", "click GameManager/Canvas/Player UI/Pause Menu/Container/Restart", "frames 3");
        yeti = MeetYeti(play);
        LastHealth(yeti);
        play.Run("frames 102", "press Jump", "frames 2", "press Jump", "frames 5", "hold Horizontal 1 30");
        Vector3 at = HitYeti(play);
        // Attacked again before it goes, the dead yeti takes no more hits and sends no penguins.
        play.Run("frames 60").Walk(at).Run("press Attack", "frames 20");
        // Neither term can be negative, so a zero sum needs health 0 and no Penguin clones at
        // once.
        Assert.Equal(0, Play.Field<byte>(yeti, "health") + Count("Penguin(Clone)"));
        play.Run("frames 280", "press Jump", "frames 2");
        Assert.True(yeti == null);
        Says("yeti_death");
        Assert.Equal(8, Get<Collectible>("Yeti Key(Clone)").keyID);
    }

    [Fact]
    public void Job25_TileNextToTheGapSlidesTheResetScramblesTheCameraLooksDown()
    {
        Play play = Play.Start("level_2");
        Transform puzzle = Play.Find("Sliding Puzzle").transform, cam = Camera.main.transform;
        play.Run("frames 60", "drag -600 0", "hold Vertical 1 105", "frames 30");
        // The camera sits 12.5 above and 3 along z from the puzzle and is tilted down 80 degrees,
        // checked to one decimal.
        Assert.Equal(puzzle.position + new Vector3(0, 12.5f, 3), cam.position, Near);
        Assert.Equal(80f, cam.eulerAngles.x, 1);

        // West along the middle row: tile 6 is not next to the gap (cell 8), tile 7 is and slides into it.
        play.Run("hold Horizontal 1 53", "frames 60");
        // Cell(4) is the centre (0,0,0) and Cell(8), the gap, is (-3,0,3).
        Assert.Equal(Cell(4), puzzle.GetChild(6).localPosition, Near);
        Assert.Equal(Cell(8), puzzle.GetChild(7).localPosition, Near);

        play.Walk(puzzle.Find("Reset").position + Vector3.up, 60);
        // After the reset, tile 7 sits on Cell(5), (-3,0,0), no longer on the gap's cell.
        Assert.Equal(Cell(5), puzzle.GetChild(7).localPosition, Near);
    }

    [Fact]
    public void SlidingPuzzleGivesKey12OnlyWhenSolvedThenTakesNoMoves()
    {
        Play play = Play.Start("level_2");
        Transform puzzle = Play.Find("Sliding Puzzle").transform;
        foreach (bool solved in new[] { false, true })
        {
            // Tile i on cell i (tiles 0 and 1 swapped unless solved), but tile 7 one cell off, on the gap's.
            for (int i = 0; i < 8; i++) puzzle.GetChild(i).localPosition = Cell(i == 7 ? 8 : solved || i > 1 ? i : 1 - i);
            // (1, 2) is cell 7 in Cell's numbering, column 7 % 3 and row 7 / 3, the cell tile 7 is
            // then expected to slide into.
            puzzle.GetComponent<SlidingPuzzle>().SetEmpty(1, 2);
            // Stepping on tile 7's cell moves it to Cell(7); the key should appear only on the
            // pass where that completes the ordered layout.
            play.Walk(puzzle.position + Cell(8) + Vector3.up, 90);
            Assert.Equal(Cell(7), puzzle.GetChild(7).localPosition, Near);
            Assert.Equal(solved ? 1 : 0, Count("Puzzle Key(Clone)"));
            // Walking away to the origin ends the step before the next layout is set up.
            play.Walk(Vector3.zero);
        }
        Assert.Equal(12, Get<Collectible>("Puzzle Key(Clone)").keyID);
        // After the solve, stepping on tile 5 leaves it on Cell(5): the puzzle takes no more
        // moves.
        play.Walk(puzzle.position + Cell(5) + Vector3.up, 60);
        Assert.Equal(Cell(5), puzzle.GetChild(5).localPosition, Near);
    }

    [Fact]
    public void Job26_BallBringsTheKeyAndIsReplacedAttackAndWaterMoveBalls()
    {
        Play play = Play.Start("level_1");
        Rigidbody ball = Get<Rigidbody>("Ball");
        // Up to the ball from the north-east, so that the swing sends it south-west into the pool.
        play.Run("frames 60", "drag 480 0", "hold Vertical 1 97", "frames 20", "drag -480 0", "hold Vertical 1 11", "frames 20",
            "drag 1173 0", "hold Vertical 1 2", "frames 20", "press Attack", "frames 20");
        Vector3 push = ball.velocity;
        Assert.True(push.x < -1 && push.z < -1.5f);
        play.Run("frames 160");
        // 160 frames later the vertical velocity exceeds the push's by more than 0.5, so the water
        // is lifting the ball.
        Assert.True(ball.velocity.y > push.y + 0.5f);

        Transform key = Play.Find("Puzzle Key").transform;
        play.Walk(Play.Find("Ball Puzzle").transform.position + Vector3.up, 60);
        GameObject first = Play.Find("Puzzle Ball(Clone)");
        // The placed key object is destroyed and the key on the bear's body shows at full scale.
        Assert.True(key == null && Play.Player.Find("bear/body/key").localScale == Vector3.one);
        play.Run("press Jump", "frames 15", "press Jump", "frames 80");
        // Two jumps later the first Puzzle Ball clone is gone and exactly one clone remains, its
        // replacement.
        Assert.True(first == null && Count("Puzzle Ball(Clone)") == 1);
    }

    [Fact]
    public void BallSpawnerStopsAt31Balls()
    {
        Play play = Play.Start("level_1");
        Vector3 spawner = Play.Find("Ball Spawner").transform.position + Vector3.up;
        // 36 visits, each on the spawner then 3 units left of it, outnumber the cap, so the count
        // shows it holds at 31.
        for (int i = 0; i < 36; i++) play.Walk(spawner, 2).Walk(spawner + Vector3.left * 3, 2);
        Assert.Equal(31, Count("Ball(Clone)"));
    }

    [Fact]
    public void Job33_SceneryMovesAndReactsToThePlayer()
    {
        Play play = Play.Start("level_2");
        Transform npc = Play.Find("NPC").transform, nameTag = npc.Find("Name Tag"), birds = Play.Find("Birds").transform;
        Transform coin = Play.Find("Coins").transform.GetChild(0), fish = Play.Find("Fish").transform.GetChild(0), snow = Play.Find("Snow").transform;
        Animation bird = birds.GetChild(0).GetComponent<Animation>(), door = Get<Animation>("Spiral Door");
        Assert.Equal("bird_jump", bird.clip.name);
        // The NPC's idle clip starts half-way, at 0.5 to one decimal.
        Assert.Equal(0.5f, npc.GetComponent<Animation>()["npc_idle"].time, 1);
        Vector3 fishAt = fish.position;
        float coinAngle = coin.eulerAngles.y;
        play.Run("frames 40");
        Assert.True(npc.Find("Head").forward.x < -0.2f);
        // The name tag's forward points from the tag toward the camera, within 0.1 after
        // normalising.
        Assert.Equal((Camera.main.transform.position - nameTag.position).normalized, nameTag.forward, Near);
        Assert.NotEqual(coinAngle, coin.eulerAngles.y);
        Assert.True(fish.position != fishAt && fish.position.y <= -0.8f);
        // Each fish is steered once every half second.
        int turns = 0;
        // Counts, over 90 single frames, those in which the first fish's rotation changed.
        for (int i = 0; i < 90; i++) { Quaternion r = fish.rotation; play.Run("frames 1"); if (fish.rotation != r) turns++; }
        Assert.InRange(turns, 1, 3);

        Destructible crate = Get<Destructible>("Crate");
        // Hit is called directly, so no attack input is involved; the crate survives one hit and
        // is destroyed by the second, leaving one burst that is gone 70 frames later.
        crate.Hit();
        play.Run("frames 1");
        Assert.NotNull(Play.Find("Crate"));
        crate.Hit();
        play.Run("frames 1");
        Assert.True(Play.Find("Crate") == null && Count("Crate Burst(Clone)") == 1);
        play.Run("frames 70");
        Assert.Equal(0, Count("Crate Burst(Clone)"));

        Rigidbody dummy = Get<Rigidbody>("Dummy"), rope = Get<Rigidbody>("Rope");
        LineRenderer line = rope.GetComponent<LineRenderer>();
        Assert.Equal(new Vector3(9, 3, 0), line.GetPosition(1), Near);
        play.Run("drag 480 0", "hold Vertical 1 30");
        // The snow emitter sits 10 above the point the player would reach in one second at its
        // current velocity.
        Assert.Equal(Play.Player.position + Play.Player.GetComponent<Rigidbody>().velocity + Vector3.up * 10, snow.position, Near);
        play.Run("frames 20", "press Attack", "frames 20");
        Assert.True(dummy.GetComponent<Renderer>().material.color == Color.red && dummy.velocity.x > 0.5f);
        play.Run("hold Vertical 1 30", "frames 20", "press Attack", "frames 20");
        // The rope's line renderer starts at the rope body's position, so the drawn line follows
        // the swing.
        Assert.True(rope.velocity.x > 0.5f && line.GetPosition(0) == rope.position);

        play.Walk(door.transform.position + Vector3.up);
        Assert.True(door.IsPlaying("spiral_door_open"));
        Color sky = RenderSettings.ambientSkyColor;
        play.Walk(Play.Find("Cave").transform.position + Vector3.up);
        Assert.True(door.IsPlaying("spiral_door_close"));
        // Inside the cave the ambient sky colour is the fixed (0.55, 0.6, 0.7), the sun is off and
        // the snow stops; back at the origin the colour saved before returns.
        Assert.Equal(new Color(0.55f, 0.6f, 0.7f), RenderSettings.ambientSkyColor);
        Assert.False(Get<Light>("Directional Light").enabled || snow.GetComponent<ParticleSystem>().isPlaying);
        play.Walk(Vector3.zero);
        Assert.True(RenderSettings.ambientSkyColor == sky && snow.GetComponent<ParticleSystem>().isPlaying);

        play.Walk(birds.position + Vector3.up, 30);
        Assert.True(bird.clip.name == "bird_fly" && bird.transform.position.y > 1);
        play.Run("frames 160");
        // The whole Birds object is destroyed 160 frames after they take off.
        Assert.True(birds == null);

        // The moving platform goes back and forth and carries the player standing on it.
        MovingPlateform platform = Get<MovingPlateform>("Moving Platform");
        // Aimed 1.2 above the platform's centre so the player ends up standing on it.
        play.Walk(platform.transform.position + Vector3.up * 1.2f, 20);
        Vector3 onIt = Play.Player.position - platform.transform.position;
        play.Run("frames 30");
        Assert.NotEqual(Vector3.zero, platform.relativePosition);
        // The player is parented to the platform, which keeps the offset onIt constant within 0.1
        // while the platform moves.
        Assert.Same(platform.transform, Play.Player.parent);
        Assert.Equal(onIt, Play.Player.position - platform.transform.position, Near);
    }
}
