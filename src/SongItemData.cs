/*
 * Loads, saves and queries the shared song list GSetting.ListSong through a songconfig.csv file in
 * the persistent path. When that file is absent, LoadData copies it from the streaming path and
 * calls itself again half a second later through the _LoadData coroutine. When the file exists,
 * LoadData parses each row after the header into a Song and flags InitController as loaded. A read
 * or parse failure deletes the file, copies it again and retries the same way. SaveData writes the
 * list back as CSV and _SaveData writes it as a JSON array under the same file name; the other
 * methods search or order the list by Level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SongItemData : MonoBehaviour
{
    /// <summary>
    /// Singleton set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    public static SongItemData Instance;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void LoadData()
    {
        string filePath = string.Empty;
        if (PlayerData.Instance.IsABTest)
        {
            filePath = UISupport.GetStreamingPath() + "songconfig.csv";
        } else
        {
            filePath = UISupport.GetStreamingPath() + "songconfig.csv";
        }
        // With no persistent copy yet, the streaming copy is placed there and the read is deferred
        // to the coroutine instead of happening now.
        if(!System.IO.File.Exists(UISupport.GetPersistentPath() + "songconfig.csv"))
        {
            UISupport.Instance.CopyFile(filePath, UISupport.GetPersistentPath() + "songconfig.csv");
            StartCoroutine(_LoadData());
        }
        else
        {
			try
			{
                Debug.Log("Path " + filePath);
				// The list is replaced before reading, so a failure partway through leaves it
				// partly filled until the retry rebuilds it.
				GSetting.ListSong = new List<Song>();
				using (System.IO.StreamReader sr = new System.IO.StreamReader(UISupport.GetPersistentPath() + "songconfig.csv"))
				{
				    string line;
				    // Reading stops at end of file or at the first empty line, so rows after a
				    // blank line are ignored; row 0 is the header and is skipped.
				    for (int i = 0; (line = sr.ReadLine()) != null && line != string.Empty; i++)
				    {
				        if (i != 0)
				        {
				            string[] strs = line.Split(',');
				            Song song = new Song(strs);
				            GSetting.ListSong.Add(song);
				        }
				    }
				    Debug.Log("Loaded " + GSetting.ListSong.Count + " songs");
				    if (InitController.Instance != null)
				    {
				        InitController.Instance.loadedSongData = true;
				    }
				}
			}
			catch (Exception e)
			{
                Debug.Log(e.Message);
                // If the streaming copy itself fails to parse, this delete, copy and retry cycle
                // repeats every half second.
                System.IO.File.Delete(UISupport.GetPersistentPath() + "songconfig.csv");
                UISupport.Instance.CopyFile(UISupport.GetStreamingPath() + "songconfig.csv", UISupport.GetPersistentPath() + "songconfig.csv");
                StartCoroutine(_LoadData());
			}
		}
    }

    /// <summary>
    /// Builds a fresh list from a JSON array, storing description into Path. Box percents, MaxBox,
    /// Theme and SongType keep the Song() defaults. Only description is guarded: any exception
    /// while reading it leaves Path empty, while errors on the other fields propagate.
    /// </summary>
    public List<Song> LoadDataFromJson(JSONObject data)
    {
        List<Song> listReturn = new List<Song>();
        for (int i = 0; i < data.Count; i++)
        {
            Song song = new Song();
            // Numbers are read as floats and truncated by the cast, e.g. 3.9 becomes 3.
            song.Level = (int)(data[i].GetField("level").f);
            song.Name = data[i].GetField("name").str;
            try
            {
                song.Path = data[i].GetField("description").str;
            } catch (Exception)
            {
                song.Path = string.Empty;
            }
            song.Velocity = data[i].GetField("velocity").f;
            song.PriceType = (Currency)Enum.Parse(typeof(Currency), data[i].GetField("price_type").str);
            song.Price = (int)(data[i].GetField("price").f);
            song.Version = (int)(data[i].GetField("version").f);
            listReturn.Add(song);
        }
        return listReturn;
    }

    /// <summary>
    /// Calls LoadData again after a 0.5 second wait; it runs as a coroutine on this MonoBehaviour.
    /// </summary>
    IEnumerator _LoadData()
    {
        yield return new WaitForSeconds(0.5f);
        LoadData();
    }

    public void SaveData()
    {
        // An empty list never overwrites the file.
        if (GSetting.ListSong.Count == 0) return;
        if (System.IO.File.Exists(UISupport.GetPersistentPath() + "songconfig.csv"))
        {
            System.IO.File.Delete(UISupport.GetPersistentPath() + "songconfig.csv");
        }
        string content = string.Empty;
        // Header and columns follow the order Song(string[]) parses. Velocity and SongType are not
        // written, so they come back as 1 and NORMAL on the next load.
        content += "Level,Path,Name,Price,PriceType,BoxPercent1,BoxPercent2,BoxPercent3,MaxBox,Theme,Version" + '\n';
		for (int i = 0; i < GSetting.ListSong.Count; i++)
		{
			string line = GSetting.ListSong[i].Level + "," + GSetting.ListSong[i].Path + "," + GSetting.ListSong[i].Name + ","
				+ GSetting.ListSong[i].Price + "," + GSetting.ListSong[i].PriceType.ToString() + "," + GSetting.ListSong[i].BoxPercent1 + "," + GSetting.ListSong[i].BoxPercent2 + "," + GSetting.ListSong[i].BoxPercent3 + "," + GSetting.ListSong[i].MaxBox + "," + GSetting.ListSong[i].Theme + "," + GSetting.ListSong[i].Version;
            content = content + line + '\n';
		}
        System.IO.File.WriteAllText(UISupport.GetPersistentPath() + "songconfig.csv", content);
    }

    /// <summary>
    /// Writes the list as a JSON array using the keys LoadDataFromJson reads, with Path under
    /// "description"; box, theme and type fields are not written.
    /// </summary>
    public void _SaveData()
    {
        if (GSetting.ListSong.Count == 0) return;
        if (System.IO.File.Exists(UISupport.GetPersistentPath() + "songconfig.csv"))
        {
            System.IO.File.Delete(UISupport.GetPersistentPath() + "songconfig.csv");
        }
        string content = string.Empty;
        content += "[" + '\n';
        for (int i = 0; i < GSetting.ListSong.Count; i++)
        {
            content += "  {" + '\n';
            content += "    \"level\" : " + GSetting.ListSong[i].Level + "," + '\n';
            content += "    \"name\" : \"" + GSetting.ListSong[i].Name + "\"," + '\n';
            content += "    \"description\" : \"" + GSetting.ListSong[i].Path + "\"," + '\n';
            content += "    \"velocity\" : " + GSetting.ListSong[i].Velocity + "," + '\n';
            content += "    \"price_type\" : \"" + GSetting.ListSong[i].PriceType + "\"," + '\n';
            content += "    \"price\" : " + GSetting.ListSong[i].Price + "," + '\n';
            content += "    \"version\" : " + GSetting.ListSong[i].Version + "" + '\n';
            // A comma follows every object except the last one.
            if (i != GSetting.ListSong.Count - 1)
            {
                content += "  }," + '\n';
            } else
            {
                content += "  }" + '\n';
            }
        }
        content += "]" + '\n';
        System.IO.File.WriteAllText(UISupport.GetPersistentPath() + "songconfig.csv", content);
    }

    /// <summary>
    /// Returns one more than the highest Level below 1000; levels of 1000 or more are skipped.
    /// Example: levels 3, 7 and 1005 give 8, and an empty list gives 1.
    /// </summary>
    public int GetNewAddId()
    {
        int currentMaxId = 0;
        for (int i = 0; i < GSetting.ListSong.Count; i++)
        {
            if (GSetting.ListSong[i].Level > currentMaxId && GSetting.ListSong[i].Level < 1000)
            {
                currentMaxId = GSetting.ListSong[i].Level;
            }
        }
        return currentMaxId + 1;
    }

    /// <summary>
    /// Linear search that returns the index of the first song with this Level, or -1 if there is
    /// none; callers store the result in GSetting.SelectedId.
    /// </summary>
    public int GetIndexByLevel(int level)
    {
        int returnValue = -1;
        for (int i = 0; i < GSetting.ListSong.Count; i++)
        {
            if (GSetting.ListSong[i].Level == level)
            {
                returnValue = i;
                break;
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Orders the list by ascending Level in place. List.Sort is not stable, so songs with equal
    /// Levels may swap, and indexes taken before sorting can point elsewhere afterwards.
    /// </summary>
    public void Sort()
    {
        GSetting.ListSong.Sort(delegate (Song s1, Song s2)
        {
            return s1.Level.CompareTo(s2.Level);
        }
        );
    }


}
