/*
 * Level launch pad. Stepping on it holds the player on top and opens the level panel.
 * StartPlateform, reached through HubManager.StartLevel, plays the launch and loads the scene
 * named level_ plus levelID.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LaunchPlateform : MonoBehaviour
{
    public int levelID;
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameObject.Find("Player").transform.position = transform.position + Vector3.up;
            GameObject.Find("Player").GetComponent<PlayerController>().StopVelocity();
            GameObject.Find("Hub UI").GetComponent<HubManager>().InitLevelUI(levelID);
            // Stored so that HubManager.StartLevel knows which pad to launch.
            HubManager.lastPlatform = this;
        }
    }

    public void StartPlateform()
    {
        GameObject.Find("Hub UI/Start Level").SetActive(false);
        GetComponent<Animation>().enabled = true;
        GetComponent<Animation>().Play();
        GetComponent<AudioSource>().Play();
        // The camera is held fixed at 4, 3, 4 from the pad for ten seconds. The player is lifted
        // and dashed upward at 3.2 seconds, and the level loads at 4.5.
        CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, transform.position + new Vector3(4, 3, 4), Vector3.zero, CameraController.CameraMode.Fixed, 10, string.Empty));
        GameObject.Find("Player").transform.position = transform.position + Vector3.up;
        GameObject.Find("Player").GetComponent<PlayerController>().StopVelocity();
        GameManager.instance.SwitchMusic(0);
        Invoke("PropulsePlayer", 3.2f);
        Invoke("LoadLevel", 4.5f);
    }

    private void PropulsePlayer()
    {
        GameObject.Find("Player").transform.position += Vector3.up;
        GameObject.Find("Player").GetComponent<PlayerController>().SetDash(Vector3.up * 50);
    }

    private void LoadLevel()
    {
        SceneManager.LoadScene("level_" + levelID);
    }
}
