using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;

// The translation manager reads the data from the Translations.txt file and provides the translation
// for a specified key
// Implemented as a singleton
public class TranslationManager
{
    // private constructor for singleton pattern
    private TranslationManager() { }

    // holds a map from entry ids to the translated text
    private Dictionary<string, string> idsToText = new Dictionary<string, string>();

    // singleton implementation
    private static TranslationManager instance = null;
    /// <summary>
    /// Instance uses double-checked locking: the outer check avoids taking the lock once the
    /// instance exists.
    /// </summary>
    private static object _lock = new object();
    public static TranslationManager Instance
    {
        get
        {
            // use a second null check to ensure thread safety
            if (instance == null)
            {
                lock (_lock) // make sure this code runs one thread at a time
                {
                    if (instance == null)
                    {
                        instance = new TranslationManager();
                    }
                }
            }
            return instance;
        }
    }

    // Reads the data from the Translations.txt file and stores it for fast lookup
    //
    // `systemLanguage` e.g. English, French, Italian, Spanish
    //  Language names are from http://msdn.microsoft.com/en-us/library/t8ddkfch.aspx
    public void LoadLanguage(SystemLanguage systemLanguage)
    {
        // get all the lines from the CSV file
        string[] lines = MiscUtilities.GetLinesFromTextResource("Translations");

        // get the header columns
        // find the column index that we should grab our translations from

        // default to the english column in case the desired language is not supported
        string[] columnHeaders = Regex.Split(lines[0], "\t");
        // Column 0 holds the ids. English is the fallback, and the requested language overrides it
        // and stops the search. The file must contain one of the two.
        int translationColumnIndex = -1;
        for (int i = 1; i < columnHeaders.Length; ++i)
        {
            if ((columnHeaders[i] == "English") && translationColumnIndex == -1)
            {
                translationColumnIndex = i;
            }
            if (columnHeaders[i] == systemLanguage.ToString())
            {
                translationColumnIndex = i;
                break;
            }
        }

        // Line 1 is skipped along with the header line.
        for (int i = 2; i < lines.Length; ++i)
        {
            // skip blank lines
            if (lines[i].Length == 0) continue;

            string[] columns = Regex.Split(lines[i], "\t");
            string id = columns[0];
            // "<br>" in the file becomes a line break.
            string translatedText = columns[translationColumnIndex].Replace("<br>", "\n");

            // A later duplicate replaces the earlier one. Loading another language overwrites
            // matching ids and keeps the rest.
            if (idsToText.ContainsKey(id))
            {
                Debug.LogWarning("Language " + systemLanguage.ToString() + " contains duplicate entry for " + id);
            }

            idsToText[id] = translatedText;
        }
    }

    // Returns the translation in the current language for the specified key
    public string GetText(string key)
    {
        // A missing key shows as "!" + key, so the gap is visible on screen. A null key gives "!".
        if (key != null && idsToText.ContainsKey(key))
        {
            return idsToText[key];
        }
        else
        {
            Debug.LogWarning("No entry for '" + key + "'");
            return "!" + key;
        }
    }
}
