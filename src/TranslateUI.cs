/*
 * Fills the attached Text with the LanguageManager string for key on enable, retrying every 0.1
 * seconds until that manager exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateUI : MonoBehaviour
{
	public string key;

	void OnEnable()
	{
		UpdateText ();
	}

	public void UpdateText()
	{
		if(LanguageManager.instance != null)
		{
			GetComponent< Text > ().text = LanguageManager.instance.GetText (key);
		}
		else
		{
			Invoke ("UpdateText",0.1f);	
		}
	}
}
