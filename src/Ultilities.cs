/*
 * Static helpers used across the game: random picks, conversions between song file names and board
 * ids, circular texture masking, the store link, Base64, titles made from file names, directory
 * checks and setters for single vector components. None of them keeps state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Ultilities : MonoBehaviour
{

    public static void Move(GameObject obj, Vector3 movement)
    {
        obj.transform.position += movement;
    }

    /// <summary>
    /// Random.Range on floats includes both ends, and the cast truncates, so results run from 0 to
    /// max but max gets half the weight. For max 2, 0 and 1 each come up about 40% of the time and
    /// 2 about 20%.
    /// </summary>
    public static int Rand(int max)
    {
        return (int)UnityEngine.Random.Range(0, max + 0.5f);
    }

    /// <summary>
    /// Fills an array with every value in [start, end) except exclude, then picks one at random.
    /// Start 0, end 5 and exclude 2 give {0,1,3,4}. exclude must lie inside the range, or the loop
    /// writes one value past the array.
    /// </summary>
    public static int RandomExclude(int start, int end, int exclude)
    {
        int[] numbers = new int[(end - start) - 1];
        int j = 0;
        for (int i = start; i < end; i++)
        {
            if (i != exclude)
            {
                numbers[j] = i;
                j++;
            }
        }

        return numbers[UnityEngine.Random.Range(0, numbers.Length)];
    }

    public static string SongToBoardId(string songId)
    {
        return songId.Replace(".mp3", string.Empty);
    }

    /// <summary>
    /// Reverses SongToBoardId, so "abc" becomes "abc.mp3", except that "Total" is left without an
    /// extension.
    /// </summary>
    public static string BoardToSongId(string boardId)
    {
        string id = boardId;
        if (id != "Total")
        {
            id += ".mp3";
        }

        return id;
    }

    /// <summary>
    /// Builds the Google Play details page address from the app's identifier.
    /// </summary>
    public static string GetAppUrl()
    {
        string urlTemplate = "http://play.google.com/store/apps/details?id={0}";
        return urlTemplate.Replace("{0}", Application.identifier);

    }

    /// <summary>
    /// Keeps a circle whose radius comes from half the height, clearing every pixel outside it. For
    /// a 64x64 texture the radius is 31 and the centre is (31,31), so corner (0,0), at squared
    /// distance 1922 (more than 961), becomes clear. The source must be readable for GetPixels.
    /// </summary>
    public static Texture2D RoundTexture(Texture2D sourceTex)
    {
        int h = sourceTex.height;
        int w = sourceTex.width;

        float squaredRadius = ((sourceTex.height / 2) - 1) * ((sourceTex.height / 2) - 1);
        float centerY = (sourceTex.height / 2) - 1;
        float centerX = (sourceTex.width / 2) - 1;
        Color[] pixels = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);
        Texture2D filteredTexture = new Texture2D(w, h);
        for (int i = 0; i < h * w; i++)
        {
            // GetPixels returns rows from the bottom up, so index i maps to row i / w and column i
            // - y*w.
            int y = Mathf.FloorToInt(i / w);
            int x = Mathf.FloorToInt((i) - (y * w));

            if (squaredRadius >= ((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY)))
            {
                filteredTexture.SetPixel(x, y, pixels[i]);
            }
            else
            {
                filteredTexture.SetPixel(x, y, Color.clear);
            }
        }

        filteredTexture.Apply();
        return filteredTexture;
    }

    public static void RateUs()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        string url = GetAppUrl();
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }

        // Stores 99 under "RateLater" after opening the store page.
        PlayerPrefs.SetInt("RateLater", 99);
    }

    public static string GetAndroidExternalStoragePath()
    {
        return SuperpoweredSDK.Instance.AndroidSdCardPath();
    }

    public static string Base64Encode(string plainText)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }

    public static string Base64Decode(string base64EncodedData)
    {
        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }

    /// <summary>
    /// Drops ".mp3" or ".MP3", turns hyphens, underscores and commas into spaces, and cuts the
    /// result to 22 characters plus "...". For example, "my-song_name.mp3" becomes "my song name".
    /// </summary>
    public static string FileNameToTitle(string name)
    {
        string newName = name.Replace(".mp3", string.Empty).Replace(".MP3", string.Empty).Replace("-", " ")
                     .Replace("_", " ").Replace(",", " ");

        if (newName.Length > 22)
            newName = newName.Remove(22) + "...";

        return newName;
    }

    /// <summary>
    /// Returns the full path of the parent directory, or null for a root.
    /// </summary>
    public static string GetParentFolder(string folder)
    {
        System.IO.DirectoryInfo parentFolder = new System.IO.DirectoryInfo(folder);
        if (parentFolder != null && parentFolder.Parent != null)
        {
            return parentFolder.Parent.FullName;
        }

        return null;
    }

    /// <summary>
    /// Listing the subdirectories proves read access. Any exception from that, or a missing
    /// directory, gives false.
    /// </summary>
    public static bool CanReadDirectory(string path)
    {
        if (System.IO.Directory.Exists(path))
        {
            try
            {
                System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(path);
                System.IO.DirectoryInfo[] di = directory.GetDirectories();
                return true;
            }
            catch
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Set position.y of a vector
    /// </summary>
    public static Vector3 SetPositionY(Vector3 position, float y)
    {
        // Vector3 is a struct, so only the local copy changes and callers must use the returned
        // value.
        position.y = y;
        return position;
    }

    /// <summary>
    /// Set position.x of a vector
    /// </summary>
    public static Vector3 SetPositionX(Vector3 position, float x)
    {
        position.x = x;
        return position;
    }

    /// <summary>
    /// Set position.z of a vector
    /// </summary>
    public static Vector3 SetPositionZ(Vector3 position, float z)
    {
        position.z = z;
        return position;
    }

    /// <summary>
    /// Set position.x, y of a vector
    /// </summary>
    public static Vector3 SetPositionXY(Vector3 position, float x, float y)
    {
        position.x = x;
        position.y = y;

        return position;
    }

    public static void UpdateBannerContent(Transform transform)
    {
        RectTransform leaderboard = transform.Find("ScrollView").GetComponent<RectTransform>();
    }
}
