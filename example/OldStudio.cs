// The old studio scene ("studio", started by name): three hats to cycle, buy and wear.
// Typed: "click Canvas/Next", "click Canvas/Equip", "click Canvas/Exit".
using System.Linq;
using UnityEngine;

public static class OldStudio
{
    /// <summary>
    /// Builds the whole scene in code: a camera, a canvas, a hat object handed to the studio as
    /// cosmeticDisplay, and labels and buttons wired to the studio's Equip, Next, Previous and
    /// Exit.
    /// </summary>
    public static void Scene()
    {
        GameObject cam = Build.Obj("Main Camera", null, new Vector3(0, 1, -3));
        // Camera.main only returns an enabled camera tagged MainCamera, so without this tag it
        // gives null.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        Transform canvas = Build.UI("Canvas", null).transform;

        GameObject hat = Build.Obj("Hat", null, new Vector3(0, 1.5f, 0));
        hat.AddComponent<MeshFilter>();
        hat.AddComponent<MeshRenderer>();
        StudioManagerOld studio = Build.Obj("Studio").AddComponent<StudioManagerOld>();
        studio.cosmeticDisplay = hat;
        studio.cosmeticNames = new[] { "Fez", "Crown", "Red cap" };
        studio.prices = new[] { 50, 150, 300 };
        // There is one mesh and one material per name, in the same order, so each index matches a
        // name and a price: index 1 is Crown at 150.
        studio.cosmeticMeshes = studio.cosmeticNames.Select(n => new Mesh { name = n }).ToArray();
        studio.cosmeticMaterials = studio.cosmeticNames.Select(n => new Material { name = n }).ToArray();
        studio.nameDisplay = Build.Label("Name", canvas);
        studio.moneyDisplay = Build.Label("Money", canvas);
        Transform equip = Build.Button("Equip", canvas, studio.Equip).transform;
        studio.equipDisplay = Build.Label("Text", equip);
        Build.UI("Coin Icon", studio.equipDisplay.transform);
        Build.Button("Next", canvas, studio.Next);
        Build.Button("Previous", canvas, studio.Previous);
        Build.Button("Exit", canvas, studio.Exit);
    }
}
