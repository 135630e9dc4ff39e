/*
 * Loads UI strings from a CSV table in which each column is a language and the column headed "Key"
 * holds the lookup keys. GetDictionary chooses a language column, fills a key-to-text dictionary
 * and raises OnLanguageChange so subscribers such as LocalizedText can refresh. GetString reads
 * from that dictionary. The first instance becomes the shared singleton and loads the table in
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}


public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    private Dictionary<string, string> localizedText;
    private bool isReady = false;
    private string defaultLanguage = "English";
    private string defaultKey = "Key";
    public List<string> supportedList;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        GetDictionary(FileDownloader.LoadLanguageData());
    }

    /// <summary>
    /// With no table loaded, the key is returned unchanged. With a table, a missing key comes back
    /// with underscores turned into spaces, so "Play_Again" becomes "Play Again".
    /// </summary>
    public string GetString(string key)
    {
        string result = key;
        if (localizedText != null)
        {
            if (localizedText.ContainsKey(key))
            {
                result = localizedText[key];
            }
            else
            {
                result = key.Replace("_", " ");
            }
        }

        return result;
    }

    public bool GetIsReady()
    {
        return isReady;
    }

    public delegate void LanguageChangeHandler();

    public event LanguageChangeHandler OnLanguageChange;

    /// <summary>
    /// The language is chosen in this order: the langID argument, then the player's saved language,
    /// then the device language (with plain Chinese mapped to ChineseSimplified), and finally
    /// English if the chosen name has no column.
    /// </summary>
    public void GetDictionary(string csvText, string langID = "")
    {
        if (langID == string.Empty)
        {
            langID = PlayerData.Instance.Language.ToString();
        }

        if (langID == string.Empty)
        {
            if (Application.systemLanguage == SystemLanguage.Chinese)
                langID = SystemLanguage.ChineseSimplified.ToString();
            else
                langID = Application.systemLanguage.ToString();
        }

        string strKey = defaultKey;
        localizedText = new Dictionary<string, string>();
        supportedList = new List<string>();

        string[,] grid = CSVReader.SplitCsvGrid(csvText, true);
        int keyIndex = 0;
        int langIndex = 0;
        // Walks the first cell of each column, which is the header row. It records the "Key"
        // column and adds every non-empty header as a supported language.
        for (int j = 0; j < grid.GetUpperBound(0); j++)
        {
            string str = grid[j, 0].Trim();
            if (str != string.Empty)
            {
                if (str == strKey)
                {
                    keyIndex = j;
                }

                supportedList.Add(str);
            }
        }

        langIndex = supportedList.IndexOf(langID);
        if (langIndex < 0)
        {
            langIndex = supportedList.IndexOf(defaultLanguage);
        }

        if (keyIndex >= 0 && langIndex >= 0)
        {
            for (int j = 0; j < grid.GetUpperBound(1); j++)
            {
                // Rows with an empty key are skipped, and a literal backslash-n in the text
                // becomes a real newline. A key repeated in two rows makes Dictionary.Add throw.
                if (grid[keyIndex, j] != string.Empty)
                    localizedText.Add(grid[keyIndex, j], grid[langIndex, j].Replace("\\n", "\n"));
            }
        }

        if (OnLanguageChange != null)
        {
            OnLanguageChange();
        }
    }
}
