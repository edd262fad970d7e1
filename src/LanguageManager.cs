/*
 * Keeps one persistent instance that maps text keys to strings from XML files under
 * Resources/Languages. Keys missing from the chosen language are filled from English, and the
 * choice is saved in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class LanguageManager : MonoBehaviour
{
    public static LanguageManager instance;
    private Dictionary<string, string> lang = new Dictionary<string, string>();

    private void Awake()
    {
        // A second copy that arrives with a new scene destroys itself, so the table already loaded
        // is kept.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            SetLanguage(PlayerPrefs.GetString("lang", "english"));
        }
        else
            Destroy(gameObject);
    }

    public void SetLanguage(string language)
    {
        XmlDocument doc = new XmlDocument();
        TextAsset textAsset = (TextAsset)Resources.Load("Languages/" + language);
        doc.LoadXml(textAsset.text);
        lang.Clear();

        XmlNode rootNode = doc.DocumentElement;
        if (rootNode != null)
        {
            // Each child element adds one entry from its key attribute, with /n turned into a line
            // break. A key repeated within one file makes Add throw.
            foreach (XmlElement element in rootNode)
                lang.Add(element.GetAttribute("key"), element.InnerText.Replace("/n", "\n"));
        }

        if (language != "english")
        {
            XmlDocument doc2 = new XmlDocument();
            TextAsset textAsset2 = (TextAsset)Resources.Load("Languages/english");
            doc2.LoadXml(textAsset2.text);

            XmlNode rootNode2 = doc2.DocumentElement;
            if (rootNode2 != null)
            {
                foreach (XmlElement element in rootNode2)
                {
                    if (!lang.ContainsKey(element.GetAttribute("key")))
                        lang.Add(element.GetAttribute("key"), element.InnerText.Replace("/n", "\n"));
                }
            }
        }

        PlayerPrefs.SetString("lang", language);
    }

    public string GetText(string key)
    {
        if (key == string.Empty) return string.Empty;

        string contain = string.Empty;

        // An unknown key is returned as the key itself, so a missing entry shows its key on
        // screen.
        if (lang.TryGetValue(key, out contain))
            return contain;
        else
            return key;
    }
}
