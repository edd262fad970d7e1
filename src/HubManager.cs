/*
 * Runs the hub scene: on load it either sends the player to the intro or sets up the tutorial
 * start, hides bears not yet found, builds the best-time table and places a trophy for each gold
 * time. Bear records are kept in PlayerPrefs under keys ending in a bear id, which is the level
 * index times bearCount plus the bear index; the same id indexes goldTimes and bearNames.
 * LaunchPlateform calls InitLevelUI and stores itself in lastPlatform, so StartLevel can launch
 * that pad later. The tutorial key goes from 0 to 1 when the intro ends and to 2 when
 * HubIntroCinematic plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class HubManager : MonoBehaviour
{
    /// <summary>
    /// Gold target in seconds for each bear id. A bear earns gold when its saved best time is
    /// nonzero and no greater than this value: for id 1, a best of 20 against 25 earns gold.
    /// </summary>
    public static int[] goldTimes = new int[] { 90, 25, 35, 540, 30, 25, 70, 40, 110, 35, 30, 300, 35, 15, 25, 40 };
    [HideInInspector] public static string[] bearNames = new string[] { "Théo", "Rémy", "Raphi", "Fanou", "Hugo", "Pierre", "Robin", "Lisa", "Nathan", "Mahu", "Maxime", "Frosty", "Charles", "Vladimir", "Skia", "Jon" };
    public Sprite normalRow, goldRow;

    /// <summary>
    /// Set by the pad the player last stepped on; StartLevel needs it to be set before the Start
    /// Level panel's button is used.
    /// </summary>
    [HideInInspector] public static LaunchPlateform lastPlatform;
    public Sprite[] levelPreview;
    /// <summary>
    /// One-based index into the Respawn Points children; 0 keeps the scene's own player position.
    /// </summary>
    public static byte respawnPoint = 0;
    public GameObject trophy;
    public Transform[] trophies;
    byte bearCount = 8;

    void Awake()
    {
        // Tutorial 0 is the default before the intro has set anything, so the hub is left at once.
        // Tutorial 1 places the player, the camera and the helper prompt at the tutorial start.
        if (PlayerPrefs.GetInt("tutorial", 0) == 0)
        {
            SceneManager.LoadScene("intro");
        }
        else if (PlayerPrefs.GetInt("tutorial") == 1)
        {
            GameObject.Find("Player").transform.position = new Vector3(65f, 0f, -50f);
            GameObject.Find("Player").transform.rotation = Quaternion.identity;
            Camera.main.transform.position = new Vector3(65f, 2f, -54f);
            GameObject.Find("Player/bear/body/shicka").SetActive(false);
            GameObject.Find("Hub UI").transform.Find("Holding Helper").gameObject.SetActive(true);

        }

        // Bears must hold bearCount * 2 children, one per bear id; a bear whose key is missing or
        // 0 is hidden.
        for (int i = 0; i < bearCount * 2; i++)
            if (PlayerPrefs.GetInt("bear" + i, 0) == 0)
                GameObject.Find("Bears").transform.GetChild(i).gameObject.SetActive(false);

        // Child 0 is the row template, and eight copies are stacked below it at -40 to -320.
        // InitLevelUI reads these copies as children 1 to bearCount, so the template keeps index
        // 0.
        Transform info = transform.Find("Start Level/BearInfo Table");
        GameObject model = info.GetChild(0).gameObject;

        for (int i = 0; i < bearCount; i++)
        {
            GameObject row = Instantiate(model, info);
            row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-40) * (i + 1));
        }

        // A sixteenth of a full turn is 22.5 degrees. The eight trophies of one stand therefore
        // fill half a circle of radius 3, from 11.25 to 168.75 degrees, turned by the stand's
        // rotation and facing outward.
        float space = 360 * Mathf.Deg2Rad / 16;

        // Stand i holds the bears of level i+1, so goldTimes must have trophies.Length * bearCount
        // entries.
        for (int i = 0; i < trophies.Length; i++)
        {
            for (int j = 0; j < bearCount; j++)
            {
                int id = i * bearCount + j;

                if (goldTimes[id] >= PlayerPrefs.GetInt("bestTime" + id) && PlayerPrefs.GetInt("bestTime" + id) != 0)
                {
                    Vector3 pos = trophies[i].rotation * new Vector3((Mathf.Cos(space / 2 + j * space) * 3), 0, Mathf.Sin(space / 2 + j * space) * 3) + trophies[i].position;
                    Instantiate(trophy, pos, Quaternion.LookRotation(pos - trophies[i].position, Vector3.up), trophies[i]);
                }
            }
        }

        // Whenever the bestCoins or bestCoin1 key holds a larger value, it is copied into
        // bestCoins1; bestCoin2 is copied into bestCoins2 the same way. InitLevelUI reads these
        // bestCoins-numbered keys.
        if (PlayerPrefs.GetInt("bestCoins", 0) > PlayerPrefs.GetInt("bestCoins1", 0))
            PlayerPrefs.SetInt("bestCoins1", PlayerPrefs.GetInt("bestCoins"));

        if (PlayerPrefs.GetInt("bestCoin1", 0) > PlayerPrefs.GetInt("bestCoins1", 0))
            PlayerPrefs.SetInt("bestCoins1", PlayerPrefs.GetInt("bestCoin1"));

        if (PlayerPrefs.GetInt("bestCoin2", 0) > PlayerPrefs.GetInt("bestCoins2", 0))
            PlayerPrefs.SetInt("bestCoins2", PlayerPrefs.GetInt("bestCoin2"));

        // A saved cosmetic is copied to cosmeticHead only while cosmeticHead is still unset.
        if (PlayerPrefs.GetInt("cosmetic", 0) != 0 && PlayerPrefs.GetInt("cosmeticHead", 0) == 0)
            PlayerPrefs.SetInt("cosmeticHead", PlayerPrefs.GetInt("cosmetic"));
    }

    /// <summary>
    /// levelID is one-based, so level 2 fills the rows with ids 8 to 15. A name shows as ??? until
    /// that bear's key is 1, and a row gets goldRow under the same rule as the trophies.
    /// </summary>
    public void InitLevelUI(int levelID)
    {
        transform.Find("Start Level/Preview").GetComponent<Image>().sprite = levelPreview[levelID - 1];
        transform.Find("Start Level/Title").GetComponent<TranslateUI>().key = "ui_level" + levelID;
        Transform info = transform.Find("Start Level/BearInfo Table");

        for (int i = 0; i < bearCount; i++)
        {
            Transform entry = info.GetChild(i + 1);
            int id = (levelID - 1) * bearCount + i;
            entry.GetChild(0).GetComponent<Text>().text = (PlayerPrefs.GetInt("bear" + id) == 1) ? bearNames[id] : "???";
            entry.GetChild(1).GetComponent<Text>().text = GameManager.SecondToTime(PlayerPrefs.GetInt("bestTime" + id, 0));
            entry.GetChild(2).GetComponent<Text>().text = GameManager.SecondToTime(goldTimes[id]);
            entry.GetComponent<Image>().color = i % 2 == 0 ? new Color(0.97f, 0.97f, 0.86f) : Color.white;
            entry.GetComponent<Image>().sprite = goldTimes[id] >= PlayerPrefs.GetInt("bestTime" + id) && PlayerPrefs.GetInt("bestTime" + id) != 0 ? goldRow : normalRow;
        }

        // Shows the coin record out of 150 after the localized label. Opening the panel hides the
        // player HUD until CancelLevelStart turns it back on.
        transform.Find("Start Level/Info").GetComponent<Text>().text = LanguageManager.instance.GetText("ui_bestcoins") + PlayerPrefs.GetInt("bestCoins" + levelID, 0) + "/150";
        GameObject.Find("Hub UI").transform.Find("Start Level").gameObject.SetActive(true);
        GameObject.Find("GameManager/Canvas/Player UI").SetActive(false);
    }

    void Start()
    {
        // Shows the saved money total on the HUD that sits under GameManager.
        GameManager.instance.transform.Find("Canvas/Player UI/Coins UI/Text").GetComponent<Text>().text = "x" + PlayerPrefs.GetInt("money", 0);

        // Repawn point
        if (respawnPoint != 0)
        {
            // Moves the player to the chosen point and sets the camera 2 up and 6 behind in that
            // point's frame. It then starts a dash back and up, also in that frame.
            PlayerController.playerT.position = GameObject.Find("Respawn Points").transform.GetChild(respawnPoint - 1).position;
            PlayerController.playerT.rotation = GameObject.Find("Respawn Points").transform.GetChild(respawnPoint - 1).rotation;
            Camera.main.transform.position = PlayerController.playerT.position + PlayerController.playerT.rotation * new Vector3(0, 2, -6);
            PlayerController.playerT.GetComponent<PlayerController>().SetDash(PlayerController.playerT.rotation * new Vector3(0, 8, -6));
        }
    }

    void Update()
    {
        // GameObject.Find only returns active objects, so once the helper is hidden this check
        // stays false.
        if (Input.GetButtonDown("Jump") && GameObject.Find("Holding Helper") != null)
            GameObject.Find("Holding Helper").SetActive(false);
    }

    public void CancelLevelStart()
    {
        GameObject.Find("Hub UI/Start Level").SetActive(false);
        GameObject.Find("GameManager/Canvas/Player UI").SetActive(true);
    }

    public void CancelShop()
    {
        GameObject.Find("Hub UI/Shop").SetActive(false);
        GameObject.Find("GameManager/Canvas/Player UI").SetActive(true);
    }

    public void StartLevel()
    {
        // Hands off to the pad that opened the panel.
        lastPlatform.StartPlateform();
    }

    /// <summary>
    /// Tutorial is set to 2 so that later hub loads skip the tutorial setup. The 8-second wait
    /// cinematic lasts as long as the camera travel in IntroCinematic.
    /// </summary>
    public void HubIntroCinematic()
    {
        GameObject.Find("tutorial_shicka").SetActive(false);
        GameObject.Find("Player/bear/body/shicka").SetActive(true);
        PlayerPrefs.SetInt("tutorial", 2);
        GameObject.Find("Intro Camera Travelling").GetComponent<Animation>().enabled = true;
        CinematicManager.instance.StartCinematic(new Cinematic(string.Empty, Vector3.zero, Vector3.zero, CameraController.CameraMode.Wait, 8f, string.Empty));
        transform.Find("Logo").gameObject.SetActive(true);
        PlayerController.playerT.transform.position = new Vector3(30, 15, -14.5f);
        PlayerController.playerT.transform.eulerAngles = new Vector3(0, -90, 0);
        StartCoroutine(IntroCinematic());
    }

    /// <summary>
    /// Copies the animated travelling target onto the main camera every frame for eight seconds. It
    /// then hides the logo and puts the camera 6 units along x from the player.
    /// </summary>
    IEnumerator IntroCinematic()
    {
        Transform camTarget = GameObject.Find("Intro Camera Travelling").transform;
        camTarget.GetComponent<Animation>().Play();
        float endTime = Time.time + 8;
        while (Time.time < endTime)
        {
            Camera.main.transform.position = camTarget.position;
            Camera.main.transform.rotation = camTarget.rotation;
            yield return new WaitForEndOfFrame();
        }
        transform.Find("Logo").gameObject.SetActive(false);
        Camera.main.transform.position = PlayerController.playerT.position + new Vector3(6, 2, 0);
    }

    public void AskReplayIntro()
    {
        GameObject.Find("Hub UI").transform.Find("Replay Dialog").gameObject.SetActive(true);
        GameObject.Find("GameManager/Canvas/Player UI").SetActive(false);
    }

    public void CancelReplayIntro()
    {
        GameObject.Find("Hub UI").transform.Find("Replay Dialog").gameObject.SetActive(false);
        GameObject.Find("GameManager/Canvas/Player UI").SetActive(true);
    }

    /// <summary>
    /// With 1 stored instead of 0, the next hub load sets up the tutorial start rather than sending
    /// the player back to the intro.
    /// </summary>
    public void ReplayIntro()
    {
        PlayerPrefs.SetInt("tutorial", 1);
        SceneManager.LoadScene("intro");
    }
}
