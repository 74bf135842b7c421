using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The languages the game has a string table for. The member names are the upper-case codes that
/// LocalizationSettings.GetLanguageEnum matches and that name the tables in Resources.
/// </summary>
public enum LanguageCode
{
    EN,
    ES
}

/// <summary>
/// Looks up the game's texts by key in the current language. The tables are plain text assets in
/// Resources (one per sheet title and language, e.g. Resources/Languages/EN.txt) with one
/// "Key=text" line per entry; empty lines and lines starting with '#' are skipped.
/// The first use loads the LocalizationSettings asset and picks the language: the player's saved
/// choice, else the system language (when the settings ask for it and a table exists), else the
/// settings' default code. SwitchLanguage loads the other table, saves the choice in PlayerPrefs and
/// calls OnLanguageChange() on every active component that implements the OnLanguageChange marker
/// (TMPLabelTranslate); inactive ones refresh when enabled, panels through the settings panel's event.
/// </summary>
public static class Language
{
    private const string PlayerPrefsKey = "Language";
    private const string DefaultSheetTitle = "Languages";

    private static LocalizationSettings _settings;
    private static Dictionary<string, string> _strings;
    private static LanguageCode _currentLanguage;

    /// <summary>
    /// The text for the key in the current language. A missing key answers the key itself and
    /// logs a warning; a null key answers an empty string.
    /// </summary>
    public static string Get(string key)
    {
        EnsureLoaded();

        if (key == null)
        {
            return string.Empty;
        }

        string text;
        if (_strings.TryGetValue(key, out text))
        {
            return text;
        }

        Debug.LogWarning("Language: no text for key [" + key + "] in " + _currentLanguage);
        return key;
    }

    /// <summary>
    /// The text for the key with its {0}, {1}... placeholders filled with the arguments.
    /// </summary>
    public static string GetWithParams(string key, params object[] args)
    {
        string text = Get(key);

        try
        {
            return string.Format(text, args);
        }
        catch (FormatException)
        {
            Debug.LogWarning("Language: text for key [" + key + "] does not fit its " + (args == null ? 0 : args.Length) + " value(s)");
            return text;
        }
    }

    /// <summary>
    /// Loads the table of the given language and keeps the choice for the next start. A language
    /// without a table is refused and the current one stays.
    /// </summary>
    public static void SwitchLanguage(LanguageCode langCode)
    {
        EnsureLoaded();

        Dictionary<string, string> strings = LoadTable(langCode);
        if (strings == null)
        {
            Debug.LogError("Language: there is no string table for [" + langCode + "]");
            return;
        }

        _strings = strings;
        _currentLanguage = langCode;

        PlayerPrefs.SetString(PlayerPrefsKey, langCode.ToString());
        PlayerPrefs.Save();
    }

    private static void EnsureLoaded()
    {
        if (_strings != null)
        {
            return;
        }

        _settings = Resources.Load<LocalizationSettings>(SettingsAssetName);
        if (_settings == null)
        {
            Debug.LogWarning("Language: no " + SettingsAssetName + " asset in Resources; using the defaults");
            _settings = ScriptableObject.CreateInstance<LocalizationSettings>();
        }

        LanguageCode start = GetStartLanguage();
        Dictionary<string, string> strings = LoadTable(start);

        if (strings == null && start != LanguageCode.EN)
        {
            Debug.LogError("Language: there is no string table for [" + start + "]; using EN");
            start = LanguageCode.EN;
            strings = LoadTable(start);
        }

        if (strings == null)
        {
            Debug.LogError("Language: there is no string table for [" + start + "]");
            strings = new Dictionary<string, string>();
        }

        _currentLanguage = start;
        _strings = strings;
    }

    /// <summary>
    /// The saved choice first; then the system language if the settings ask for it and the game
    /// has it; otherwise the settings' default code.
    /// </summary>
    private static LanguageCode GetStartLanguage()
    {
        if (PlayerPrefs.HasKey(PlayerPrefsKey))
        {
            string saved = PlayerPrefs.GetString(PlayerPrefsKey);
            if (!string.IsNullOrEmpty(saved))
            {
                return LocalizationSettings.GetLanguageEnum(saved);
            }
        }

        if (_settings.useSystemLanguagePerDefault)
        {
            string systemCode = GetSystemLangCode();
            if (systemCode != null && Enum.IsDefined(typeof(LanguageCode), systemCode))
            {
                return LocalizationSettings.GetLanguageEnum(systemCode);
            }
        }

        return LocalizationSettings.GetLanguageEnum(string.IsNullOrEmpty(_settings.defaultLangCode) ? "EN" : _settings.defaultLangCode);
    }

    private static string GetSystemLangCode()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                return "EN";
            case SystemLanguage.Spanish:
                return "ES";
            default:
                return null;
        }
    }

    /// <summary>
    /// Reads Resources/&lt;sheet title&gt;/&lt;code&gt; for every sheet title into one table. Null when no
    /// sheet has a table for the language.
    /// </summary>
    private static Dictionary<string, string> LoadTable(LanguageCode langCode)
    {
        string[] sheets = _settings.sheetTitles != null && _settings.sheetTitles.Length > 0
            ? _settings.sheetTitles
            : new[] { DefaultSheetTitle };

        Dictionary<string, string> strings = null;

        foreach (string sheet in sheets)
        {
            TextAsset asset = Resources.Load<TextAsset>(sheet + "/" + langCode);
            if (asset == null)
            {
                continue;
            }

            if (strings == null)
            {
                strings = new Dictionary<string, string>();
            }

            string[] lines = asset.text.Split('\n');
            foreach (string rawLine in lines)
            {
                string line = rawLine.TrimEnd('\r');
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    Debug.LogWarning("Language: line without a key in " + sheet + "/" + langCode + ": " + line);
                    continue;
                }

                string key = line.Substring(0, separator).Trim();
                strings[key] = line.Substring(separator + 1).UnescapeXML();
            }
        }

        return strings;
    }

    /// <summary>
    /// Name of the LocalizationSettings asset in Resources.
    /// </summary>
    public const string SettingsAssetName = "LocalizationSettings";
}
