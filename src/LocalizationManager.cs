using System.Collections.Generic;
using Config;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

/// <summary>
/// Translates text IDs into the current language. Each locale is a JSON object of ID and text
/// pairs in Resources/Locales/&lt;locale&gt;.json; an ID the locale lacks shows as the ID itself.
/// </summary>
public class LocalizationManager
{
    private static LocalizationManager _instance;

    private string _locale = Languages.English.ToString();
    private Dictionary<string, string> _texts = new Dictionary<string, string>();

    public static LocalizationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalizationManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// A locale with no file leaves every ID untranslated.
    /// </summary>
    public void SetLocale(string locale)
    {
        _locale = locale;
        _texts = new Dictionary<string, string>();

        var file = Resources.Load<TextAsset>("Locales/" + locale);
        if (file == null)
        {
            Debug.LogError("No locale file for " + locale);
            return;
        }

        _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text);
    }

    public string GetLanguage()
    {
        return _locale;
    }

    public string Translate(string id)
    {
        string text;
        if (id == null || !_texts.TryGetValue(id, out text))
        {
            return id;
        }
        return text;
    }

    /// <summary>
    /// Chinese text needs font settings of its own. No Chinese locale ships, so every text keeps the
    /// settings it has.
    /// </summary>
    public void MaybeSetChineseFontSettings(TextMeshProUGUI text)
    {
    }
}
