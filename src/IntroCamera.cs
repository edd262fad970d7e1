/*
 * Drives the intro. The player picks a language, then each tap plays the next of sceneCount camera
 * shots behind a fade to black, followed by that scene's textPerScene captions through
 * CinematicManager. Taps are ignored while the shot's animation or a cinematic is still running.
 * After the last scene it sets tutorial to 1 and loads the hub one second later; it also applies
 * the shadow quality setting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntroCamera : MonoBehaviour
{
    /// <summary>
    /// Indexed by scene, then caption. Caption keys count up from intro_1, so with three per scene,
    /// scene 1 caption 0 is intro_4.
    /// </summary>
    private Cinematic[][] cinematics;
    public byte sceneCount = 4, textPerScene = 3;
    private byte currentScene;
    private Animation anim;
    public Image transition;
    private bool started;

    public string[] graphics;

    private void Start()
    {
        cinematics = new Cinematic[sceneCount][];

        for (int i = 0; i < sceneCount; i++)
        {
            cinematics[i] = new Cinematic[textPerScene];
            for (int j = 0; j < textPerScene; j++)
                cinematics[i][j] = new Cinematic("intro_" + ((i * textPerScene) + j + 1), Vector3.zero, Vector3.zero, CameraController.CameraMode.Wait, 0, string.Empty);
        }

        anim = GetComponent<Animation>();
        SetGraphics(1f);
    }

    /// <summary>
    /// Ids 0, 1 and 2 pick English, French and Spanish; any other id keeps the current language.
    /// </summary>
    public void StartIntro(int id)
    {
        if (id == 0) LanguageManager.instance.SetLanguage("english");
        else if (id == 1) LanguageManager.instance.SetLanguage("french");
        else if (id == 2) LanguageManager.instance.SetLanguage("spanish");

        GameObject.Find("Canvas/Language select").SetActive(false);
        Camera.main.GetComponent<AudioSource>().Play();
        StartCoroutine("Transition");
    }

    void Update()
    {
        // started stays false until the first Transition has finished, so taps on the language
        // screen do nothing. After that, a single new touch advances one scene.
        if (started && !anim.isPlaying && !CinematicManager.instance.isRunning && Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began)
        {
            currentScene++;
            if (currentScene >= cinematics.Length)
            {
                PlayerPrefs.SetInt("tutorial", 1);
                Invoke("LoadHub", 1);
            }
            else
                StartCoroutine("Transition");
        }
    }

    /// <summary>
    /// Fades the overlay to black over about a second, or skips the fade when it is already opaque.
    /// While the screen is black it swaps to the intro_cam clip for currentScene, then fades back
    /// out and queues that scene's captions. A two-second wait cinematic is started before the
    /// fades.
    /// </summary>
    IEnumerator Transition()
    {
        float transitionState = transition.color.a <= 0f ? 0 : 1;
        CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, Vector3.zero, Vector3.zero, CameraController.CameraMode.Wait, 2f, string.Empty));
        transition.gameObject.SetActive(true);
        while (transitionState <= 1)
        {
            yield return new WaitForEndOfFrame();
            transitionState += Time.deltaTime;
            transition.color = new Color(0, 0, 0, transitionState);
        }
        transitionState = 1;

        anim.Stop();
        anim.clip = anim.GetClip("intro_cam_" + currentScene);
        anim.Play();
        while (transitionState >= 0)
        {
            yield return new WaitForEndOfFrame();
            transitionState -= Time.deltaTime;
            transition.color = new Color(0, 0, 0, transitionState);
        }

        CinematicManager.instance.StartCinematicQueue(cinematics[currentScene]);
        started = true;
    }

    private void LoadHub()
    {
        SceneManager.LoadScene("hub");
    }

    /// <summary>
    /// newQuality is cast to an int from 0 to 3, which indexes graphics and is saved under shadows.
    /// Start calls this with 1, so each intro begins with shadows off and stores 1.
    /// </summary>
    public void SetGraphics(float newQuality)
    {
        PlayerPrefs.SetInt("shadows", (int)newQuality);
        GameObject.Find("Graphics Label").GetComponent<Text>().text = graphics[(int)newQuality];

        switch ((int)newQuality)
        {
            case 0:
                GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.None;
                break;
            case 1:
                GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.None;
                break;
            case 2:
                GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.Hard;
                GameObject.Find("Directional Light").GetComponent<Light>().shadowResolution = UnityEngine.Rendering.LightShadowResolution.Low;
                QualitySettings.shadowDistance = 30;
                break;
            case 3:
                GameObject.Find("Directional Light").GetComponent<Light>().shadows = LightShadows.Soft;
                GameObject.Find("Directional Light").GetComponent<Light>().shadowResolution = UnityEngine.Rendering.LightShadowResolution.High;
                QualitySettings.shadowDistance = 50;
                break;
        }
    }
}
