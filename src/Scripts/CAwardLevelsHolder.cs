/*
 * Loads award thresholds from the "AwardLevels" text resource into one static table shared by all
 * instances and answers level lookups by tag. Awake keeps a single persistent instance and fills
 * the table once. getLevelByName first tries the exact tag, then reads a "_b", "_s" or "_g" suffix
 * to pick the first, second or third of three stored levels.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class CAwardLevelsHolder  : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake. A later duplicate destroys its own GameObject before filling the
    /// table.
    /// </summary>
    public static CAwardLevelsHolder Instance = null;
    private string insrustionName = "AwardLevels";
    /// <summary>
    /// Maps each tag to either three levels or one level, depending on which pattern matched it.
    /// </summary>
    private static Dictionary<string, int[]> textDictionary = new Dictionary<string, int[]>();

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        fillDictionary();


    }

    /// <summary>
    /// Group 1 excludes names starting with '?', which skips an XML declaration. Group 2 is the tag
    /// and groups 3 to 5 are the levels. The single-level pattern needs a quote right after the
    /// digits, so an entry is never matched by both patterns. Dictionary.Add throws if the same tag
    /// appears twice.
    /// </summary>
    private void fillDictionary()
    {
        string res = Resources.Load<TextAsset>(insrustionName).text;
        string reg = "<([^?]\\w*)\\s+tag=\"([^\"]*)\" levels=\"(\\d*)\\|(\\d*)\\|(\\d*)\"";
        foreach (Match match in Regex.Matches(res, reg, RegexOptions.IgnoreCase))
        {
            if (match.Groups[2].Value != "")
            {
                int[] val = new int[3];
                for (int i = 0; i < val.Length; i++)
                {
                    val[i] = int.Parse(match.Groups[i + 3].Value);
                }
                textDictionary.Add(match.Groups[2].Value, val);
            }
        }

        reg = "<([^?]\\w*)\\s+tag=\"([^\"]*)\" levels=\"(\\d*)\"";
        foreach (Match match in Regex.Matches(res, reg, RegexOptions.IgnoreCase))
        {
            if (match.Groups[2].Value != "")
            {
                int[] val = new int[1];
                for (int i = 0; i < val.Length; i++)
                {
                    val[i] = int.Parse(match.Groups[i + 3].Value);
                }
                textDictionary.Add(match.Groups[2].Value, val);
            }
        }
    }

    /// <summary>
    /// For an entry tag="speed" levels="5|10|20", "speed" returns 5 and "speed_s" strips the suffix
    /// and returns 10. A base tag that is not found gives -1, and so does an unrecognised letter.
    /// </summary>
    public int getLevelByName(string key)
    {
        if (textDictionary.ContainsKey(key))
        {
            return getLevelsByShortName(key)[0];
        }

        int ind = key.LastIndexOf('_');
        char letter = key[ind + 1];
        key = key.Remove(ind, key.Length - ind);
        if (!textDictionary.ContainsKey(key))
        {
            return -1;
        }
        int[] levels = getLevelsByShortName(key);
        switch (letter)
        {
            case 'b': return levels[0];
            case 's': return levels[1];
            case 'g': return levels[2];
        }
        return -1;
    }

    /// <summary>
    /// Returns an empty array rather than null when the tag is absent.
    /// </summary>
    public int[] getLevelsByShortName(string key)
    {
        if (!textDictionary.ContainsKey(key))
        {
            return new int[0];
        }
        int[] res;
        textDictionary.TryGetValue(key, out res);
        return res;
    }
}
