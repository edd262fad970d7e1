/*
 * Switches the scene to an indoor look while the player is inside this volume. It disables the
 * object named Directional Light and swaps the ambient gradient for a preset chosen by colorType.
 * It also stops the Snow particle system if one exists and drops the camera's far clip plane to
 * renderDistance. Leaving undoes each step: it restores the ambient colors captured in Start and a
 * far plane of 300. Volumes do not track each other, so any exit restores the outdoor state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UndergroundFX : MonoBehaviour {

    /// <summary>
    /// Ambient sky, equator and ground colors as they are when this object starts.
    /// </summary>
    Color[] startColors = new Color[3];
    Color[] undergroundColors = new Color[3];

    /// <summary>
    /// Far clip plane set on exit, shared by every volume.
    /// </summary>
    static int defaultDistance = 300;
    public int renderDistance = 100;

    public ColorType colorType;
    public enum ColorType { None, Cave, Boss, TurtleHouse, WoodHouse, Igloo }

	void Start ()
    {
        startColors[0] = RenderSettings.ambientSkyColor;
        startColors[1] = RenderSettings.ambientEquatorColor;
        startColors[2] = RenderSettings.ambientGroundColor;
        
        // For None the array keeps three default colors, and both trigger handlers skip the
        // gradient change.
        switch (colorType)
        {
            case ColorType.Cave:
                undergroundColors = new Color[3] { new Color(0.55f, 0.6f, 0.7f), new Color(0.55f, 0.65f, 0.6f), new Color(0.3f, 0.4f, 0.45f) };
                break;

            case ColorType.Boss:
                undergroundColors = new Color[3] { new Color(0.6f, 0.6f, 0.7f), new Color(0.55f, 0.55f, 0.7f), new Color(0.45f, 0.45f, 0.6f) };
                break;

            case ColorType.TurtleHouse:
                undergroundColors = new Color[3] { new Color(0.75f, 0.85f, 0.8f), new Color(0.9f, 1, 1), new Color(0.6f, 0.4f, 0.4f) };
                break;

            case ColorType.WoodHouse:
                undergroundColors = new Color[3] { new Color(0.5f, 0.4f, 0.3f), new Color(0.7f, 0.6f, 0.5f), new Color(0.4f, 0.3f, 0.2f) };
                break;

            case ColorType.Igloo:
                undergroundColors = new Color[3] { new Color(0.5f, 0.6f, 0.6f), new Color(0.6f, 0.7f, 0.7f), new Color(0.4f, 0.5f, 0.5f) };
                break;
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameObject.Find("Directional Light").GetComponent<Light>().enabled = false;

            if (colorType != ColorType.None)
            {
                SetGradient(undergroundColors);
            }

            if (GameObject.Find("Snow") != null)
            {
                GameObject.Find("Snow").GetComponent<ParticleSystem>().Stop();
            }

            Camera.main.farClipPlane = renderDistance;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameObject.Find("Directional Light").GetComponent<Light>().enabled = true;

            if (colorType != ColorType.None)
            {
                SetGradient(startColors);
            }

            if (GameObject.Find("Snow") != null)
            {
                GameObject.Find("Snow").GetComponent<ParticleSystem>().Play();
            }

            Camera.main.farClipPlane = defaultDistance;
        }
    }

    /// <summary>
    /// Expects three entries, in sky, equator and ground order.
    /// </summary>
    void SetGradient (Color[] colors)
    {
        RenderSettings.ambientSkyColor = colors[0];
        RenderSettings.ambientEquatorColor = colors[1];
        RenderSettings.ambientGroundColor = colors[2];
    }

    void OnDrawGizmos()
    {
        // Shows the volume in the editor as a translucent blue box sized by the local scale.
        Gizmos.color = new Color(0, 0.2f, 0.5f, 0.4f);
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
