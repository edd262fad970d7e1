// The level scenes (placeholder until their builders land).
using UnityEngine;

public static class Levels
{
    public static void Level1() { Build.Game(new Vector3(0, 0, 0), new Vector3(0, -1.5f, 0), new Vector3(200, 1, 200)); }
    public static void Level2() { Build.Game(new Vector3(0, 0, 0), new Vector3(0, -1.5f, 0), new Vector3(200, 1, 200)); }
}
