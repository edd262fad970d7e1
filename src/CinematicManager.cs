/*
 * Plays queues of camera shots with optional typed dialogue. Each entry moves the main camera,
 * sets its mode and types its localized text at one character per 0.01 s, with a voice sound on
 * every other character. Timed entries advance on their own. Untimed ones wait for a tap or Jump
 * after 0.1 s: the first press completes the typing and the next advances. The camera position and
 * mode saved before the first entry are restored at the end, then the method named by endInvoke is
 * invoked by name. Intro mode leaves the camera and player UI alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One shot: duration 0 waits for input, empty text hides the dialogue box, and text and
/// characterName are localization keys.
/// </summary>
[System.Serializable]
public struct Cinematic
{
    public string text;
    public Vector3 position;
    public Vector3 rotation;
    public CameraController.CameraMode cameraMode;
    public float duration;
    public string characterName;

    /// <summary>
    /// Unspecified shots default to Wait mode, no duration and no character name.
    /// </summary>
    public Cinematic(string text, Vector3 position, Vector3 rotation, CameraController.CameraMode cameraMode = CameraController.CameraMode.Wait, float duration = 0, string characterName = "")
    {
        this.text = text;
        this.position = position;
        this.rotation = rotation;
        this.cameraMode = cameraMode;
        this.duration = duration;
        this.characterName = characterName;
    }
}

public class CinematicManager : MonoBehaviour
{
    public static CinematicManager instance;

    [HideInInspector] public bool isRunning;
    public GameObject cinematicUI;
    Text cinematicText;
    Text characterText;

    byte currentCinematic;
    Cinematic[] cinematicQueue = new Cinematic[0];
    Vector3 lastCameraPos;
    CameraController.CameraMode lastCameraMode;

    public GameObject voice;
    bool canSkip;

    bool animationRunning;
    public bool intro;

    /// <summary>
    /// Names a method on this component, such as "OpenShop" or "EndTutorial", that EndCinematic
    /// invokes by name and then clears.
    /// </summary>
    [HideInInspector] public string endInvoke;

    private void Start()
    {
        instance = this;
        cinematicText = cinematicUI.transform.Find("Text").GetComponent<Text>();

        if (!intro)
        {
            characterText = cinematicUI.transform.Find("Text Background/Character Text").GetComponent<Text>();
        }
    }

    /// <summary>
    /// The array needs at least one entry. CancelInvoke drops pending NextCinematic and CanSkip
    /// timers from any earlier queue.
    /// </summary>
    public void StartCinematicQueue(Cinematic[] cinematics)
    {
        cinematicQueue = cinematics;
        CancelInvoke();
        currentCinematic = 0;
        StopCoroutine("TextAnimation");
        ShowCinematic(cinematicQueue[0]);
    }

    public void StartCinematic(Cinematic cinematic)
    {
        // Wraps the single shot in a one-entry queue so Update and NextCinematic handle it like
        // any queue.
        cinematicQueue = new Cinematic[1];
        cinematicQueue[0] = cinematic;
        CancelInvoke();
        currentCinematic = 0;
        StopCoroutine("TextAnimation");
        ShowCinematic(cinematicQueue[0]);
    }

    void ShowCinematic(Cinematic cinematic)
    {
        // Saving only when nothing is running keeps the camera state from before the first entry
        // across chained or restarted queues.
        if (!isRunning && !intro)
        {
            lastCameraPos = Camera.main.transform.position;
            lastCameraMode = Camera.main.GetComponent<CameraController>().mode;
        }

        isRunning = true;

        if (!intro)
        {
            GameManager.instance.playerUI.SetActive(false);
        }

        cinematicUI.SetActive(true);
        cinematicUI.transform.Find("Text Background").gameObject.SetActive(cinematic.text != string.Empty);
        // Cleared because TextAnimation appends to it character by character.
        cinematicText.text = string.Empty;

        if (!intro)
        {
            characterText.text = LanguageManager.instance.GetText(cinematic.characterName);
            Camera.main.GetComponent<CameraController>().mode = cinematic.cameraMode;

            Camera.main.transform.position = cinematic.position;
            Camera.main.transform.eulerAngles = cinematic.rotation;
        }

        if (cinematic.text != string.Empty)
        {
            StartCoroutine("TextAnimation");
        }

        if (cinematic.duration != 0)
        {
            // Timed entries advance here; Update ignores input for them.
            Invoke("NextCinematic", cinematic.duration);
        }

        canSkip = false;
        // Input is ignored for the first 0.1 s of every entry.
        Invoke("CanSkip", 0.1f);

        // Set while the entry is shown, so a caller that assigns endInvoke afterwards replaces it.
        if (cinematic.characterName == "Capitalus")
        {
            endInvoke = "OpenShop";
        }
    }

    public void EndCinematic()
    {
        isRunning = false;

        if (GameManager.instance)
        {
            GameManager.instance.playerUI.SetActive(true);
            cinematicUI.SetActive(false);
            Camera.main.GetComponent<CameraController>().mode = lastCameraMode;
            Camera.main.transform.position = lastCameraPos;
        }

        cinematicQueue = new Cinematic[0];
        currentCinematic = 0;

        // The name is cleared after scheduling, so each queue end runs at most one such call.
        if (endInvoke != string.Empty)
        {
            Invoke(endInvoke, 0);
            endInvoke = string.Empty;
        }
    }

    private void Update()
    {
        if (isRunning)
        {
            // Only untimed entries react to input.
            if (cinematicQueue[currentCinematic].duration == 0)
            {
                // && binds tighter than ||: a single touch just beginning, or the Jump button
                // pressed this frame.
                if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began || Input.GetButtonDown("Jump"))
                {
                    if (canSkip)
                    {
                        if (animationRunning)
                        {
                            SkipAnimation();
                        }
                        else
                        {
                            NextCinematic();
                        }
                    }
                }
            }
        }
    }

    void NextCinematic()
    {
        // Moving past the last entry ends the cinematic and restores the camera.
        currentCinematic++;
        StopCoroutine("TextAnimation");

        if (currentCinematic < cinematicQueue.Length)
        {
            ShowCinematic(cinematicQueue[currentCinematic]);
        }
        else
        {
            EndCinematic();
        }
    }

    void CanSkip()
    {
        canSkip = true;
    }

    void SkipAnimation()
    {
        StopCoroutine("TextAnimation");
        // Shows the whole localized line at once.
        cinematicText.text = LanguageManager.instance.GetText(cinematicQueue[currentCinematic].text);
        animationRunning = false;
    }

    IEnumerator TextAnimation()
    {
        animationRunning = true;
        string text = LanguageManager.instance.GetText(cinematicQueue[currentCinematic].text);
        // Voice sounds fall on even indices, so "Hello" plays three, at characters 0, 2 and 4.
        // Random.Range with ints picks a start of 0–4 s into the clip.
        for (int i = 0; i < text.Length; i++)
        {
            cinematicText.text += text[i];
            if (i % 2 == 0)
            {
                GameObject sound = Instantiate(voice, Camera.main.transform.position, Quaternion.identity);
                sound.GetComponent<AudioSource>().time = Random.Range(0, 5);
                sound.GetComponent<AutoDestroy>().SoundFX(120, 160);
            }
            // Scaled-time wait, so a timeScale of 0 stops the typing.
            yield return new WaitForSeconds(0.01f);
        }
        animationRunning = false;
    }

    /// <summary>
    /// Nothing in this class calls this directly; it is reached through endInvoke.
    /// </summary>
    void EndTutorial()
    {
        GameObject.Find("Hub UI").GetComponent<HubManager>().HubIntroCinematic();
    }

    void OpenShop()
    {
        // Opens the shop panel and hides the player UI.
        GameObject.Find("Hub UI").transform.Find("Shop").gameObject.SetActive(true);
        GameObject.Find("GameManager/Canvas/Player UI").SetActive(false);
    }
}
