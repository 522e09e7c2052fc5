/*
 * Reads the texts of the system language on first use and maps the loaded language name to a
 * two-letter code. Fields and GetLanguage both call Load while _fields is null, so whichever is
 * used first sets _language and _fields together, and later calls reuse them.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Texts of the system language, read once from Languages/&lt;SystemLanguage&gt;.txt next to the
/// program ("id=text" per line, "\n" for a line break). English is used when there is no file.
/// </summary>
public static class I18n
{
    private static Dictionary<string, string> _fields;
    private static string _language;

    private static readonly Dictionary<string, string> IsoCodes = new Dictionary<string, string>
    {
        { "Afrikaans", "af" }, { "Arabic", "ar" }, { "Basque", "eu" }, { "Belarusian", "be" }, { "Bulgarian", "bg" },
        { "Catalan", "ca" }, { "Chinese", "zh" }, { "ChineseSimplified", "zh" }, { "ChineseTraditional", "zh" },
        { "Czech", "cs" }, { "Danish", "da" }, { "Dutch", "nl" }, { "English", "en" }, { "Estonian", "et" },
        { "Faroese", "fo" }, { "Finnish", "fi" }, { "French", "fr" }, { "German", "de" }, { "Greek", "el" },
        { "Hebrew", "he" }, { "Hungarian", "hu" }, { "Hugarian", "hu" }, { "Icelandic", "is" }, { "Indonesian", "id" },
        { "Italian", "it" }, { "Japanese", "ja" }, { "Korean", "ko" }, { "Latvian", "lv" }, { "Lithuanian", "lt" },
        { "Norwegian", "no" }, { "Polish", "pl" }, { "Portuguese", "pt" }, { "Romanian", "ro" }, { "Russian", "ru" },
        { "SerboCroatian", "sh" }, { "Slovak", "sk" }, { "Slovenian", "sl" }, { "Spanish", "es" }, { "Swedish", "sv" },
        { "Thai", "th" }, { "Turkish", "tr" }, { "Ukrainian", "uk" }, { "Vietnamese", "vi" }
    };

    public static Dictionary<string, string> Fields
    {
        get
        {
            if (_fields == null)
            {
                Load();
            }
            return _fields;
        }
    }

    /// <summary>
    /// ISO 639-1 code of the language in use, e.g. "en".
    /// </summary>
    public static string GetLanguage()
    {
        if (_fields == null)
        {
            Load();
        }
        string code;
        // The loaded language is looked up, not the system one, so after the fallback to English
        // this returns "en"; names missing from the table also give "en".
        return IsoCodes.TryGetValue(_language, out code) ? code : "en";
    }

    private static string FilePath(string language)
    {
        return Path.Combine(System.AppContext.BaseDirectory, "Languages", language + ".txt");
    }

    private static void Load()
    {
        _language = Application.systemLanguage.ToString();
        // When English.txt is missing too, ReadAllLines throws. _fields has already been set to an
        // empty dictionary by then, so later calls do not load again.
        if (!File.Exists(FilePath(_language)))
        {
            _language = "English";
        }

        _fields = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(FilePath(_language)))
        {
            int split = line.IndexOf('=');
            // split > 0 skips lines with no '=' and lines starting with '='. Only the first '='
            // splits, so "title=A = B" gives "A = B"; a repeated id keeps its last text.
            if (split > 0)
            {
                _fields[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
            }
        }
    }
}
