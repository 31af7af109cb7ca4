/*
 * Loads semicolon-separated localization tables from streaming assets into token-to-text
 * dictionaries and looks up translated strings. English is loaded once and kept as the fallback
 * table. The current language's table is swapped in by GetAllText, ChangeLanguage or LoadLanguage,
 * and each of these can read a file. GetText searches the current table, then English, and finally
 * returns the token itself. The token substitution helpers, the language-name lookup and the two
 * TimeSpan formatters all go through GetText, so they read whichever language is current.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using System.Linq;

public static class eTinyLocLanguageExtensions
{
    /// <summary>
    /// The token suffix is the enum's integer value, so a language whose value is 3 reads
    /// ui_common_language_token_3 from the current table.
    /// </summary>
    public static string GetLocalizedLanguageName(this eTinyLocLanguage l)
    {
        return TinyLoc.GetText("ui_common_language_token_" + (int) l);
    }
}

/// <summary>
/// Compares languages by value and hashes their integer value, for use as a dictionary or set
/// comparer.
/// </summary>
public class TinyLocLanguageComparer : IEqualityComparer<eTinyLocLanguage>
{
    public bool Equals(eTinyLocLanguage x, eTinyLocLanguage y)
    {
        return x == y;
    }

    public int GetHashCode(eTinyLocLanguage obj)
    {
        return ((int) obj).GetHashCode();
    }
}

public class TinyLocSubStringToken
{
    public string token;
    public string value;

    public TinyLocSubStringToken(string t, string v)
    {
        token = t;
        value = v;
    }

    /// <summary>
    /// Every occurrence of token in the line is replaced with value; a line without the token comes
    /// back unchanged.
    /// </summary>
    public string Replace(string localizedLine)
    {
        return localizedLine.Replace(token, value);
    }

    /// <summary>
    /// Takes multiple string pairs for token[0] value[1] token[2] value[3] etc 
    /// and returns an array of TinyLocSubStringTokens
    /// </summary>
    public static TinyLocSubStringToken[] CreateFromStringPairs(params string[] strings)
    {
        // An odd count would leave a token without a value, so nothing is built: the error is
        // logged and an empty array returned. Example: ("{A}", "1", "{B}", "2") yields two tokens.
        if (strings.Length%2 == 1)
        {
            Debug.LogError("Uneven number of arguments passed to substring token creator");
            return new TinyLocSubStringToken[0];
        }

        List<TinyLocSubStringToken> finalList = new List<TinyLocSubStringToken>();

        for (int i = 0; i < strings.Length; i += 2)
        {
            string token = strings[i];
            string val = strings[i + 1];

            finalList.Add(new TinyLocSubStringToken(token, val));
        }

        return finalList.ToArray();
    }
}

public static class TinyLoc
{
    public const char DELIMITER = ';';
    
    // English is our default language. All other .csv files fallback to the translations defined here
    private static Dictionary<string, string> _englishLocalizedText;
    /// <summary>
    /// For English this is the same instance as the English table, so both fields point to one
    /// dictionary.
    /// </summary>
    private static Dictionary<string, string> _currentLocalizedText;

    /// <summary>
    /// Updated in GetAllText.
    /// </summary>
    public static eTinyLocLanguage currentLanguage;
    
    //returns the tiny localization data path
    public static string DataPath
    {
        get { return Application.streamingAssetsPath; }
    }

    public static bool UsesDynamicFont
    {
        get
        {
            // These three are the only languages reported as needing the dynamic font.
            return currentLanguage == eTinyLocLanguage.Chinese ||
                   currentLanguage == eTinyLocLanguage.Korean ||
                   currentLanguage == eTinyLocLanguage.Japanese;
        }
    }

    //Get all the text/keys from our current language text
    public static Dictionary<string, string> GetAllText(eTinyLocLanguage language)
    {
        // Reloads when either table is missing or the requested language differs from the current
        // one, then makes it current. So passing another language here switches the language for
        // every later lookup.
        if (_englishLocalizedText == null || _currentLocalizedText == null || currentLanguage != language)
        {
            LoadLanguage(language);
            currentLanguage = language;
        }

        return _currentLocalizedText;
    }

    //Loads the new localization file before switching to it
    public static void ChangeLanguage(eTinyLocLanguage newLanguage)
    {
        // Loads only on a real change. If nothing is loaded yet and the language is already
        // current, GetAllText still loads on first use because the tables are null.
        if (currentLanguage != newLanguage)
            LoadLanguage(newLanguage);

        currentLanguage = newLanguage;
    }

    public static List<string> GetTokensBeginningWith(string prefix)
    {
        List<string> finalList = new List<string>();
        // Only keys of the current language's table are returned; tokens that exist only in
        // English are not listed.
        var allTexts = GetAllText(currentLanguage);
        foreach (string key in allTexts.Keys)
        {
            if (key.StartsWith(prefix))
            {
                finalList.Add(key);
            }
        }

        return finalList;
    }

    //Get the translated text for a specific key, SLOW, DO NOT CALL EVERY FRAME (but don't worry about calls in Start2/OnEnable)
    public static string GetText(string token, eTinyLocLanguage language, string owner = null)
    {
        var localizedText = string.Empty;
        
        // Do a LoadLanguage to make sure we are defaulting to English and not 
        // if a Faction load from another class did GetAllText.
        var fullText = GetAllText(language);

        if (fullText == null)
        {
            return token;
        }

        if (string.IsNullOrEmpty(token))
        {
            return string.Empty;
        }

        // Lookup order is the current table, then the English table, then the token itself, so a
        // missing translation shows the raw token rather than an empty string.
        if (!fullText.TryGetValue(token, out localizedText))
        {
            if (!_englishLocalizedText.TryGetValue(token, out localizedText))
            {
                return token;
            }
        }

        // Every {DNT} marker is stripped before the text is returned.
        localizedText = localizedText.Replace("{DNT}", string.Empty);
        return localizedText;
    }

    public static string GetText(string token)
    {
        return GetText(token, currentLanguage);
    }

    //The actual function that does the importing/caching of languages; may be async in future 
    public static void LoadLanguage(eTinyLocLanguage language, bool reloadFromEditor = false)
    {
        // The English table is read from disk only once unless reloadFromEditor forces it; other
        // languages are read again on each call.
        if (_englishLocalizedText == null || reloadFromEditor)
            _englishLocalizedText = LoadLanguageFile(eTinyLocLanguage.English);
        
        if (language == eTinyLocLanguage.English)
            _currentLocalizedText = _englishLocalizedText;
        else
            _currentLocalizedText = LoadLanguageFile(language);
    }

    private static Dictionary<string, string> LoadLanguageFile(eTinyLocLanguage language)
    {
        Dictionary<string, string> localizedTexts = new Dictionary<string, string>();

        var path = GetLanguagePath(language);

        //On Android streaming assets are packed and must be read through WWW
        if (Application.platform == RuntimePlatform.Android)
        {
            // The loop spins until the request completes, so this call blocks the calling thread
            // until the file is read.
            WWW request = new WWW(path);
            while (!request.isDone)
            {
                //wait 
            }

            localizedTexts = ParseSingleCSV(request.text, language);
        }
        else if (File.Exists(path))
        {
            string fileText = File.ReadAllText(path);

            localizedTexts = ParseSingleCSV(fileText, language);
        }
        else
        {
            // An empty table is returned here, so lookups fall back to English or, for English
            // itself, to the token.
            Debug.LogError(String.Format("[TinyLoc] Language file not found {0}", language));
        }

        return localizedTexts;
    }

    public static string GetLanguagePath(eTinyLocLanguage language)
    {
        // The file name is the enum's name, e.g. English gives English.csv under the
        // streaming-assets path.
        string langPath = Path.Combine(DataPath, language + ".csv");
        return langPath;
    }

    public static Dictionary<string, string> ParseSingleCSV(string CSVString, eTinyLocLanguage language, bool unescape = true)
    {
        // Empty input or a header-only file yields an empty dictionary, since parsing starts at
        // the second entry.
        Dictionary<string, string> locMappings = new Dictionary<string, string>();
        // Lines split on any of "\r\n", "\n" or "\r", whatever platform saved the file; blank lines
        // are dropped.
        string[] delimeter = { "\r\n", "\n", "\r" };
        string[] entries = CSVString.Split(delimeter, StringSplitOptions.RemoveEmptyEntries);

        // Skip header line
        for (int i = 1; i < entries.Length; i++)
        {
            // CSV parsing doc specified a 1 indexing not a 0 indexing
            int lineNum = i + 1;
            var entry = entries[i];
            // Each entry must split into exactly two parts, so a value containing the delimiter is
            // logged and rejected rather than truncated.
            var tokenValue = entry.Split(DELIMITER);
            if (tokenValue.Length != 2)
            {
                Debug.LogError(String.Format("[TinyLoc] Error parsing language {0}, line {1} is not split correctly for delimiter {2}", language, lineNum, DELIMITER));
                continue;
            }

            string token = tokenValue[0];
            string value = tokenValue[1];

            // Allow new lines even though we are csv (but no ' ')
            if (unescape)
                value = value.Replace("\\n", "\n");

            // The first definition of a token wins; later duplicates are logged and skipped.
            if (locMappings.ContainsKey(token))
            {
                Debug.LogError(String.Format("[TinyLoc] Error parsing language {0}, duplicate token {1} on line {2}", language, token, lineNum));
                continue;
            }

            locMappings[token] = value;
        }

        return locMappings;
    }

    public static string ToCondensedHMSLeftString(this TimeSpan ts)
    {
        // Hours come from TotalHours, so spans over a day still print as hours, e.g. 1 day 3 hours
        // gives 27.
        int hours = (int) ts.TotalHours;
        int minutes = ts.Minutes;
        int seconds = ts.Seconds;

        string timeLeft = string.Empty;
        if (hours > 0)
        {
            timeLeft += GetText("date_time_hours_short").Replace("{HOURS}", hours.ToString());
            // Leftover seconds round the minutes up because seconds are not shown beside hours:
            // 2:05:30 gives 2 hours and minutes "06", padded to two digits.
            if (seconds > 0)
            {
                minutes += 1;
            }
            
            if (minutes > 0)
            {
                timeLeft += " ";
                timeLeft += GetText("date_time_minutes_short").Replace("{MINUTES}", minutes.ToString().PadLeft(2, '0'));
            }
        }
        else if (minutes > 0)
        {
            // Below an hour, minutes are unpadded and seconds are shown instead of being rounded,
            // e.g. 0:05:30 gives 5 minutes and 30 seconds.
            timeLeft += GetText("date_time_minutes_short").Replace("{MINUTES}", minutes.ToString());
            if (seconds > 0)
            {
                timeLeft += " ";
                timeLeft += GetText("date_time_seconds").Replace("{TIME}", seconds.ToString());
            }
        }
        else
        {
            // Under a minute only seconds are shown, so a zero span prints 0 seconds.
            timeLeft += GetText("date_time_seconds").Replace("{TIME}", seconds.ToString());
        }

        return timeLeft;
    }

    public static string LocalizedFormattedSpan(this TimeSpan span)
    {
        string formatedText = string.Empty;
        try
        {
            // Only the largest unit is shown, and counts are truncated; only years can carry
            // leftover days. Example: 400 days gives extra 35 and years (400-35)/365 = 1, so 1
            // year and 35 days, while 365.5 days leaves extra 0.5, too small to print. Exactly 365
            // days falls to the days branch.
            if (span.TotalDays > 365)
            {
                //years
                double extra = span.TotalDays % 365;
                int years = (int)((span.TotalDays - extra) / 365);
                formatedText = GetText("date_time_years_short").Replace("{YEARS}", years.ToString());
                if(extra > 1)
                {
                    formatedText += " " + GetText("date_time_days_short").Replace("{DAYS}", ((int)extra).ToString());
                }
            }
            else if (span.TotalDays >= 1)
            {
                //days
                formatedText = GetText("date_time_days_short").Replace("{DAYS}", ((int)span.TotalDays).ToString());
            }
            else if (span.TotalHours >= 1)
            {
                //hours
                formatedText = GetText("date_time_hours_short").Replace("{HOURS}", ((int)span.TotalHours).ToString());
            }
            else if (span.TotalMinutes >= 1)
            {
                //minutes
                formatedText = GetText("date_time_minutes_short").Replace("{MINUTES}", ((int)span.TotalMinutes).ToString());
            }
            else
            {
                //less than a minute seconds
                formatedText = GetText("date_time_less_than_aminute");
            }
        }
        catch (Exception ex)
        {

            // Any exception is logged and the text built so far, possibly empty, is returned.
            Debug.LogError(ex.Message);
        }

        return formatedText;
    }

    //
    //Mapping of Unity's SystemLanguage to our available languages
    //
    public static readonly Dictionary<SystemLanguage, eTinyLocLanguage> availableLanguages = new Dictionary<SystemLanguage, eTinyLocLanguage>()
    {
        { SystemLanguage.English, eTinyLocLanguage.English },
        { SystemLanguage.French, eTinyLocLanguage.French },
        { SystemLanguage.Italian, eTinyLocLanguage.Italian },
        { SystemLanguage.German, eTinyLocLanguage.German },
        { SystemLanguage.Spanish, eTinyLocLanguage.Spanish },
        { SystemLanguage.ChineseSimplified, eTinyLocLanguage.Chinese },
        { SystemLanguage.Korean, eTinyLocLanguage.Korean },
        { SystemLanguage.Japanese, eTinyLocLanguage.Japanese },
    };
}
