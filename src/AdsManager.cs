/*
 * Initializes Unity Ads, then polls every real-time second until the "rewardedVideo" placement is
 * ready, and exposes static flags that other scripts read. ShowAd stores a reward key and shows
 * the placement. The result callback clears adRunning, restarts polling and, only when the ad
 * finished, applies the reward that matches the stored key. ShowAd always clears adReady, so the
 * next ad needs the poll that the callback restarts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    string gameID = "YOUR_GAME_ID";
    string reward;
    /// <summary>
    /// Read by AdButton to enable its button; CheckAdReady sets it true and ShowAd clears it.
    /// </summary>
    public static bool adReady;
    public static bool coinsDoubled;
    public static bool adRunning;

    void Awake()
    {
        // The second argument is Unity Ads' test-mode switch; here ads are requested in normal
        // mode.
        Advertisement.Initialize(gameID, false);
    }

    void Start()
    {
        instance = this;
        StartCoroutine(CheckAdReady());
    }

    public void ShowAd(string _reward)
    {
        adRunning = true;
        // Stored because the callback receives only the ShowResult and must know which reward to
        // grant.
        reward = _reward;
        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallbackhandler;
        if (adReady)
        {
            Advertisement.Show("rewardedVideo", options);
        }
        // Cleared even when no ad was shown.
        adReady = false;
    }

    void AdCallbackhandler(ShowResult result)
    {
        adRunning = false;
        // Polling must restart here, because ShowAd left adReady false.
        StartCoroutine(CheckAdReady());

        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad finished. Reward : " + reward);

                // Keys are matched as exact strings; an unknown key grants nothing.
                switch (reward)
                {
                    case "6hp":
                        PlayerController.doubleLife = true;
                        PlayerController.playerT.GetComponent<PlayerController>().DisplayDoubleLife();
                        GameObject.Find("Hub UI").GetComponent<HubManager>().CancelShop();
                        break;

                    case "100coins":
                        // Adds to the persisted total and rewrites the coin label, e.g. 250
                        // becomes 350 shown as "x350".
                        PlayerPrefs.SetInt("money", PlayerPrefs.GetInt("money") + 100);
                        GameManager.instance.transform.Find("Canvas/Player UI/Coins UI/Text").GetComponent<Text>().text = "x" + PlayerPrefs.GetInt("money");
                        GameObject.Find("Hub UI").GetComponent<HubManager>().CancelShop();
                        break;

                    case "doubleCoins":
                        coinsDoubled = true;
                        Text text = GameObject.Find("Collected Coins").GetComponent<Text>();
                        // For example, a coinCount of 12 appends " (x2 = 24 coins)"; the "2x
                        // Coins" object offering the reward is then hidden.
                        text.text += " (x2 = " + GameManager.coinCount * 2 + " coins)";
                        GameObject.Find("2x Coins").SetActive(false);
                        break;

                    case "revive":
                        PlayerController.playerT.GetComponent<PlayerController>().Revive();
                        break;
                }

                break;

            case ShowResult.Skipped:
                Debug.Log("Ad skipped");
                break;

            case ShowResult.Failed:
                Debug.Log("Ad failed");
                break;
        }
    }

    IEnumerator WaitForAd()
    {
        // The current scale is saved so it can be restored after the ad; one frame passes before
        // isShowing is first checked.
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        yield return null;

        while (Advertisement.isShowing)
        {
            yield return null;
        }

        Time.timeScale = currentTimeScale;
    }

    IEnumerator CheckAdReady()
    {
        // Each check follows a one-second real-time wait, so a timeScale of 0 does not stall it;
        // the loop ends once the placement reports ready.
        while (!adReady)
        {
            yield return new WaitForSecondsRealtime(1);
            if (Advertisement.IsReady("rewardedVideo"))
            {
                adReady = true;
            }
        }
    }

}
