// Replacement for the Language localization library: the members this game calls, written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The languages the game names; each has a strings table Languages/&lt;CODE&gt;.txt.
/// </summary>
public enum LanguageCode
{
    EN,
    FR,
    DE,
    IT,
    ES,
    PT,
    JA,
    KO,
    ZH_CN,
    ZH_TW,
    RU
}

/// <summary>
/// Reads the strings tables shipped beside the program (lines "key=text"). EN is loaded on first
/// use; a key missing from the current language falls back to EN, and an unknown key comes back
/// as "#!#key#!#". The library remembers the choice across starts in PlayerPrefs.
/// </summary>
public static class Language
{
    const LanguageCode DefaultLanguage = LanguageCode.EN;
    const string ChoiceKey = "Language.Choice";

    static Dictionary<string, string> defaultStrings;
    static Dictionary<string, string> currentStrings;
    static LanguageCode currentLanguage = DefaultLanguage;

    public static string Get(string id)
    {
        LoadDefault();
        string text;
        if (currentStrings.TryGetValue(id, out text) || defaultStrings.TryGetValue(id, out text))
        {
            return text;
        }
        return "#!#" + id + "#!#";
    }

    public static string Get(string id, bool unused)
    {
        return Get(id);
    }

    public static LanguageCode CurrentLanguage()
    {
        LoadDefault();
        return currentLanguage;
    }

    /// <summary>
    /// Returns false, keeping the current language, when the language has no strings table.
    /// </summary>
    public static bool SwitchLanguage(LanguageCode code)
    {
        LoadDefault();
        Dictionary<string, string> strings = Read(code);
        if (strings == null)
        {
            return false;
        }
        currentStrings = strings;
        currentLanguage = code;
        PlayerPrefs.SetString(ChoiceKey, code.ToString());
        return true;
    }

    static void LoadDefault()
    {
        if (defaultStrings == null)
        {
            defaultStrings = Read(DefaultLanguage) ?? new Dictionary<string, string>();
            currentStrings = defaultStrings;
            LanguageCode saved;
            if (Enum.TryParse(PlayerPrefs.GetString(ChoiceKey, ""), out saved))
            {
                SwitchLanguage(saved);
            }
        }
    }

    static Dictionary<string, string> Read(LanguageCode code)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Languages", code + ".txt");
        if (!File.Exists(path))
        {
            return null;
        }
        Dictionary<string, string> strings = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(path))
        {
            int split = line.IndexOf('=');
            if (split > 0)
            {
                strings[line.Substring(0, split)] = line.Substring(split + 1);
            }
        }
        return strings;
    }
}
