/*
 * Keeps game-wide state in static fields shared across scenes: flags and modes, screen metrics,
 * the color palette, and the local and online song, shop and achievement lists that FileDownloader
 * fills and merges. Init sets defaults for only some fields. ListSong, ListShopItem and
 * ListAchievement are not created here, so they must be assigned elsewhere before FileDownloader
 * uses them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GSetting 
{
    public static bool IsAutoPlay;
    public static bool IsTest;
    public static bool IsDisableEndlessMode;
    public static bool IsGodMode;
    public static bool IsFirstPlay;

    public static GameMode GameMode;
    public static int SelectedId;

    public static int DesignLevel;
    public static bool IsEndless;
    public static bool IsRelease = false;
    public static LineMode LineMode;

    public static string MySongPath;
    public static float SongLength;

    public static float ScreenWidth;
    public static float ScreenHeight;
    public static float WidthRatio;
    public static float ScreenRatio;

    public static float BackgroundBaseScale;
    public static Vector3 LeftPos,RightPos,TopPos,BottomPos;

    public static float RunColorTrapSpeed;

    public static List<FileObject> AllFileObject;

    public static int ColorCount;
    public static Color[] Colors;

    public static float ReduceIntensity;
    public static float Intensity;
    public static float TrollGateTimeToChangeColor;

    public static bool IsNeedShowTreasureShop;
    public static bool IsTryPlay;
    public static int TryPlayCount;
    public static float ShadownAlpha;

    public static List<int> SpecialBalls;

    public const string SONG_CONFIG_FILE = "songconfig.csv";
    /// <summary>
    /// Has the same value as SONG_CONFIG_FILE, so both name the same file.
    /// </summary>
    public const string SONG_CONFIG_ABTEST_FILE = "songconfig.csv";
    public const string SHOP_CONFIG_FILE = "shopconfig.csv";
    public const string ACHI_CONFIG_FILE = "achievementconfig.csv";

    public static List<Song> ListSong;
    public static List<ShopItem> ListShopItem;
    public static List<Achievement> ListAchievement;

    /// <summary>
    /// FileDownloader rebuilds these from the remote CSVs and empties them in GetOnlineConfigFile
    /// before each fetch.
    /// </summary>
    public static List<Song> ListSongOnline;
    public static List<ShopItem> ListShopItemOnline;
    public static List<Achievement> ListAchievementOnline;

    public static void Init()
    {
        IsFirstPlay = false;
        GSetting.GameMode = global::GameMode.NORMAL;
        GSetting.LineMode = LineMode.THREE;
        GSetting.SongLength = 0f;

        GSetting.BackgroundBaseScale = 2.35f;

        GSetting.AllFileObject = new List<FileObject>();

        GSetting.ColorCount = 4;
        // The array length follows ColorCount, set just above. Each component is written on a
        // 0–255 scale and divided by 255 because Color takes values from 0 to 1.
        GSetting.Colors = new Color[ColorCount];
        GSetting.Colors[0] = new Color(141f / 255f, 19f / 255f, 250f / 255f);
        GSetting.Colors[1] = new Color(245f / 255f, 223f / 255f,15f / 255f);
        GSetting.Colors[2] = new Color(57f / 255f, 219f / 255f, 242f / 255f);
        GSetting.Colors[3] = new Color(246f / 255f, 50f / 255f, 127f / 255f);

        GSetting.RunColorTrapSpeed = 10f;
        GSetting.IsEndless = true;
        GSetting.IsTryPlay = false;
        GSetting.TryPlayCount = 0;

        GSetting.ReduceIntensity = 1.2f;
        GSetting.Intensity = 1f;
        GSetting.TrollGateTimeToChangeColor = 1.5f;

        GSetting.IsNeedShowTreasureShop = false;
        GSetting.ShadownAlpha = 0.5f;

        // A new empty list replaces any earlier contents each time Init runs.
        GSetting.SpecialBalls = new List<int>();
    }

    /// <summary>
    /// Converts 0–255 components, alpha included, into a Color; e.g. (255, 128, 0, 255) gives about
    /// (1, 0.502, 0, 1).
    /// </summary>
    public static Color GetRGBColor(float R, float G, float B, float A)
    {
        return new Color(R / 255f, G / 255f, B / 255f, A / 255f);
    }
}
