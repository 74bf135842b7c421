using UnityEngine;
using System;

/// <summary>
/// This class holds localization settings. This Scriptable Object must be placed in an Resources folder inside of the Assets folder
/// The naming of the Scriptable Object must match the the Variable at the bottom of the Localization.cs file
/// </summary>
[Serializable]
public class LocalizationSettings : ScriptableObject
{
    public string[] sheetTitles; // The google sheets workbook "Page" titles in order 
    public bool useSystemLanguagePerDefault = true; // Bool to determine if the localization system should use you system language
    public string defaultLangCode = "EN"; // If you don't use system language, and the game doesn't the default language should be this

    /// <summary>
    /// Returns the language code as an Enum. E.g if your current language is set to spanish, it would return "LanguageCode.ES"
    /// </summary>
    /// <param name="langCode">Ex: "EN"</param>
    /// <returns>The language code as an Enum. Ex: Language.EN</returns>
    public static LanguageCode GetLanguageEnum(string langCode)
    {
        // A null langCode throws here. ToUpper follows the current culture.
        langCode = langCode.ToUpper(); //Make sure the langCode is upper case

        // Loop all the LanguageCodes and return the one that matches with the param
        foreach (LanguageCode code in Enum.GetValues(typeof(LanguageCode)))
        {
            // Compares the enum member's name as text, so "es" matches LanguageCode.ES after
            // upper-casing.
            if (code + "" == langCode)
            {
                return code;
            }
        }

        // If there is no match log an error and fall back to English
        Debug.LogError("ERORR: There is no language: [" + langCode + "]");
        // An unknown code never throws. It logs an error and resolves to English.
        return LanguageCode.EN;
    }
}
