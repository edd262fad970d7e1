/*
 * Polls the static ad-ready flag once per real-time second while this object is active, and
 * enables the attached button only when a rewarded ad can be shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdButton : MonoBehaviour
{
    private Button button;

    private void OnEnable()
    {
        button = GetComponent<Button>();
        StartCoroutine(CheckReady());
    }

    private IEnumerator CheckReady()
    {
        while (gameObject.activeSelf)
        {
            button.interactable = AdsManager.adReady;

            yield return new WaitForSecondsRealtime(1);
        }
    }
}
