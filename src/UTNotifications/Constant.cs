/*
 * Shared constants and enumerations, plus one helper that passes JSON text to JSONNode.Parse.
 * ConfigString holds only const strings. The enums name modes, currencies, events, UI positions
 * and ad settings, and two enums sit in the GoogleMobileAds.Api namespace. Nothing here keeps
 * state. Most enums number their members from zero in the order they are declared, so reordering
 * or inserting members changes the numbers; a few enums set explicit values.
 */
using JsonData;
using System;
using System.IO;
using UnityEngine;
namespace UTNotifications
{
    /// <summary>
    /// Its one method hands the text straight to JSONNode.Parse, so what happens on malformed or
    /// null input is whatever that method does.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
/// <summary>
/// Every member is a const string, so the struct has no instance data. Each value is copied into
/// any assembly that reads it at compile time, so a changed value only reaches code rebuilt against
/// it.
/// </summary>
public struct ConfigString
{
    /// <summary>
    /// String comparisons see the value text, not the field name, so renaming a field changes
    /// nothing, but editing a value does.
    /// </summary>
    public const string DiamonKey = "PlayerDiamon";
    public const string LiveKey = "PlayerLive";
    public const string GoldKey = "PlayerGold";
    public const string LastTimeAddLiveKey = "PlayerLastTimeAddLive";
    public const string DailyGiftReceived = "DailyGiftReceived";
    public const string DailyGiftUnlocked = "DailyGiftUnlocked";
    public const string CheckDailyGiftTime = "CheckDailyGiftTime";
    public const string UnlockedLevel = "UnlockedLevel";
    public const string UnlockedBall = "UnlockedBall";
    public const string UnlockedRoad = "UnlockedRoad";
    public const string UnlockedAchievement = "UnlockedAchievement";
    public const string ReceivedAchievement = "ReceivedAchievement";
    public const string SoundOn = "SoundOn";
    public const string MusicOn = "MusicOn";
    /// <summary>
    /// The value's casing (ADSOn) differs from the field name, and ordinal string comparison is
    /// case sensitive.
    /// </summary>
    public const string AdsOn = "ADSOn";
    public const string Language = "Language";
    public const string SongScore = "SongScore";
    public const string DataVersion = "DataVersion";
    public const string LanguageVersion = "LanguageVersion";
    public const string Infinite24hLive = "Infinite24hLive";
    public const string AutoPlayOn = "AutoPlayOn";
    public const string AbTest = "ABTest";
    public const string LastSongId = "LastSongId";
    public const string CurrentFolderPath = "CurrentFolderPath";

    public const string TimeResetFreeDiamon = "TimeResetFreeDiamon";
    public const string TimeResetFreeGold = "TimeResetFreeGold";
    public const string CurrBall = "CurrBall";
    public const string CurrRoad = "CurrRoad";
    public const string VIP = "VIP";
    public const string RateLater = "RateLater";
    /// <summary>
    /// Android's runtime permission name for reading shared storage, unlike the plain identifiers
    /// around it.
    /// </summary>
    public const string STORAGE_PERMISSION = "android.permission.READ_EXTERNAL_STORAGE";

    public const string DBKey_LeaderBoards = "LeaderBoards";
    public const string DBKey_Total = "Total";
    public const string DBKey_Users = "Users";
    public const string DBKey_Links = "Links";
    public const string CurrentFolder = "CurrentFolder";
    public const string ThemeArray = "ThemeArray";

    /// <summary>
    /// These two values hold display-style text with spaces and capitals, not identifier-style
    /// names.
    /// </summary>
    public const string EndLessMode = "ENDLESS MODE";
    public const string NewHighScore = "NEW HIGHSCORE";
    public const string SongUnlockCount = "SongUnlockCount";
    public const string TutorialAd = "TutorialAd";
    public const string Session_ID = "Session_ID";
    public const string Session_Duration = "Session_Duration";
    public const string Session_Play = "Session_Play";
}
/// <summary>
/// NORMAL is 0 and MY_SONG is 1. SongObjectType below has the same names and numbers but is a
/// separate type, so converting between them needs an explicit cast.
/// </summary>
public enum GameMode
{
    NORMAL,
    MY_SONG,
}
/// <summary>
/// Members are numbered from 0 in declaration order, from ConfigPath at 0 to MisteryMaxLive at 37.
/// Inserting a member shifts every later number; ToString returns the exact member name.
/// </summary>
public enum RemoteKey
{
    ConfigPath,
    DataPath,
    FingerSensitivity,
    FingerSpeed,
    CameraFollowSpeed,
    CameraPosX,
    CameraPosY,
    CameraPosZ,
    CameraRotX,
    CameraViewField,
    LiveRecoveryMinutes,
    AdsTime,
    OpenAllLevels,
    ContinuePassByShowAds,
    ShowAdsEndGame,
    Continues,
    MaxLive,
    ContinueWaitTime,
    StartShowContinueOnlyDiamon,
    ActiveTryPlay,
    TryPlayPerAds,
    DayResetFreeDiamon,
    DayResetFreeGold,
    DiamonDailyStart,
    DiamonDailyStep,
    DiamonDailyFiveStart,
    DiamonDailyFiveEnd,
    AdsOpenMisteryBox,
    AdsDoubleMisteryBox,

    /// <summary>
    /// Blank lines do not affect numbering: InitGold comes right after AdsDoubleMisteryBox (28), so
    /// it is 29.
    /// </summary>
    InitGold,
    InitDiamon,
    InitLive,

    /// <summary>
    /// The min/max pairs are consecutive: MisteryMinGold is 32 and MisteryMaxGold is 33, through
    /// MisteryMaxLive at 37.
    /// </summary>
    MisteryMinGold,
    MisteryMaxGold,

    MisteryMinDiamon,
    MisteryMaxDiamon,

    MisteryMinLive,
    MisteryMaxLive,


}
/// <summary>
/// Values are explicit, so reordering members keeps their numbers. NONE is 0, the default for an
/// unassigned field, and the values run without gaps up to MISTERY_BOX at 11.
/// </summary>
public enum ObstascleType
{
    NONE = 0,
    THREE_BALL = 1,
    COLOR_GATE = 2,
    BREAK = 3,
    STATIC_FAKE_BALL = 4,
    MOVE_FAKE_BALL = 5,
    FOUR_BALL = 6,
    TROLL_GATE = 7,
    STATIC_REAL_BALL = 8,
    MOVE_REAL_BALL = 9,
    GOLD = 10,
    MISTERY_BOX =11
        
}
public enum SongObjectType
{
    NORMAL,
    MY_SONG,
}
/// <summary>
/// None is 0 and so the default value; Free is 4.
/// </summary>
public enum SONG_PLAY_COST
{
    None,
    Diamonds,
    RewardVideo,
    Live,
    Free
}
/// <summary>
/// NONE is 8, not first, so the default value 0 of this type is IAP rather than NONE.
/// </summary>
public enum Income_Type
{
	IAP,
	PLAY,
	VIDEO,
	VIDEO_X2,
	ACHIEVEMENT,
	SHARE,
	SHARING,
	DAILY_GIFT,			
	NONE,
	HOURLY_GIFT,
	COLLECT_DIAMOND,
    COLLECT_STARS
}
public enum Buy_Type
{
	BALL,
	SONG,
	CONTINUE,
	LOCAL_SONG
}
/// <summary>
/// Member names are lowercase, and ToString returns them exactly as written.
/// </summary>
public enum Click_Show
{
    click,
    show,
    finish
}
/// <summary>
/// Gold is 0 here, but GOLD is 1 in Currency because Currency begins with NONE, so casting by
/// number would pair Gold with NONE.
/// </summary>
public enum USER_CURRENCY
{
	Gold,
	Diamon,
	Live
}
public enum SONG_STATUS
{
	song_fail,
	song_start,
	song_end,
	song_retry,
	song_revival,
	song_result
}

/// <summary>
/// None is 0 and the default. The values run to UNLOCK_PUSH_SONG at 22, and the trailing comma adds
/// no member.
/// </summary>
public enum LOCATION_NAME
{
    None,
    POPUP_CLOSE,
    HOME,
    SETTINGS,
    ACHIEVEMENT,
    SHOP,
    LEADERBOARD,
    FREE_GIFT,
    BALL_LIST,
    PREPARE_GAME,
    RESULT_GAME,
    CONTINUE_GAME,
    TIPS,
    DAILY_GIFT,
    LANGUAGE_SELECTION,
    SELECT_LOCALSONG,
    RATE_US,
    ACHIEVEMENT_POPUP,
    CREDIT,
    LOADING_GAME,
    DOWNLOAD_SONG,
    PLAY_GAME,
    UNLOCK_PUSH_SONG,
}
 
public enum PopUpAnimate
{
	SLIDEDOWN,
	FADEIN,
	SlideInBottom
}

/// <summary>
/// NONE is 0, so a field left unassigned means no action.
/// </summary>
public enum ActionAfterFade
{
	NONE,
	REMOVE_COMPONENT,
	DISABLE_OBJECT,
	REMOVE_OBJECT,
	SET_POSITION
}

public enum WAnimation
{
	MOVE,
	FADE_MOVE,
	FADE
}

public enum WStartPos
{
	TOP,
	BOTTOM,
	LEFT,
	RIGHT
}
public enum UIAniPosition
{
	TOP_LEFT,
	TOP_RIGHT,
	BOTTOM_LEFT,
	BOTTOM_RIGHT,
	CENTER
}
/// <summary>
/// Numbered from Start at 0. DailyReward_1 through DailyReward_5 take the consecutive values 17 to
/// 21, so DailyReward_n equals 16 + n as long as nothing is inserted before them.
/// </summary>
public enum FIRE_EVENT
{

	Start,
	Play,
	Continue,
	Finish,
	Button_Menu,
	Button_FreeVideo,
	Button_Share,
	Button_Tips,
	Button_Replay,
	Button_DailyReward,
	Button_Shop,
	Button_Settings,
	Button_Rate_Us,
	Button_Remove_Ads,
	Wrong_Play, 
	Wrong_Play_Fixed,
	First_Open_Game,
	DailyReward_1,
	DailyReward_2,
	DailyReward_3,
	DailyReward_4,
	DailyReward_5,
	Change_Language,
	Change_Theme,
	Change_Ball,
	VideoNoneSkipable_Attempt,
	VideoNoneSkipable_Play,
	VideoNoneSkipable_Finish,
	VideoNoneSkipable_Loaded,
	VideoNoneSkipable_LoadFailed,
	VideoSkipable_Attempt,
	VideoSkipable_Play,
	VideoSkipable_Finish,
	PreviewSong,
	Facebook_Login,
	Facebook_Share,
	Twitter_Share,
	Friend_Rank_View,
	Global_Rank_View,
	Notifications_Click,
	LocalSong,
	LocalSong_Add,
	LocalSong_Remove,
	Join_Easter_Event,
	Change_Adn,
    FreeVideo_AutoOpen,
    FreeVideo_Click_Normal,
    FreeVideo_Click_Force,
    BannerAds_Show,
    BannerAds_Loaded,
    BannerAds_LoadFailed, 
}
/// <summary>
/// ScoreType.BALL is 0, while LevelActionType.BALL is 4 because that enum puts five outcome members
/// first, so equal names do not mean equal numbers.
/// </summary>
public enum ScoreType
{
	BALL,
	REDBALL,
	JUMP,
	GOALLINE,
	RANK,
	WORD
}

	
/// <summary>
/// NONE is 0 and the default; the values run to AV at 12.
/// </summary>
public enum Currency
{
	NONE,
	GOLD,
	DIAMOND,
	LIVE,
	ADS,
	USD,
	LIVE24H,
	ROAD,
	SONG,
	BALL,
	NOADS,
	VIP,
	AV
}
/// <summary>
/// NONE is 0, so the default value means no message.
/// </summary>
public enum NoticeMessageId
{
	NONE,
	NOT_ENOUGH_GOLD,
	NOT_ENOUGH_DIAMON,
	NOT_ENOUGH_LIVE,
	UNLOCK_SONG,
	NOT_AVAIABLE,
	REWARD_VIDEO_UNAVAILABLE,
	FAILED_LOAD_FOLDER,
	FAILED_LOAD_FILE
}
public enum LOGIN_TYPE
{
	New_User,
	Existing_User,

}
public enum LineMode
{
	THREE,
	FOUR,
	Random
}
public enum LevelActionType
{
	LOSE,
	WIN,
	FINISH,
	PASS,
	PASSED,
	BALL,
	REDBALL,
	JUMP,
	GOALLINE
}
public enum AchievementType
{
	FIRST_CONNECT_SOCIAL,
	TURN_ON_NOTIFICATION,
	SHARE_SONG,
	RATE_FIVE_STAR,
	GET_SCORE,
	THREE_STAR,
	TOTAL_STAR,
	OPEN_MYSTERY,
	COLLECT_GOLD,
	UNLOCK_SONG_BY_GOLD,
	UNLOCK_SONG_BY_DIAMOND,
	UNLOCK_SONG_BY_ADS,
	BUY_BALL,
	BUY_ROAD,
	REVIVE ,
	TWO_STAR_SONGID ,
	THREE_STAR_SONGID,
	PLAY_SONG_COUNT ,
	SPEND_LIVE ,
	SONG_END,
	SONG_START
}
public enum Language
{
    English,
    Spanish,
    French,
    German,
    Korean,
    Russia,
	Japanese,
	Portuguese,
	Vietnamese,
	Indonesian,
	ChineseSimplified,
	ChineseTraditional
}
/// <summary>
/// Unknown 0, Male 1 and Female 2 match the explicit values of Gender in GoogleMobileAds.Api, so a
/// numeric cast between the two keeps the meaning.
/// </summary>
public enum GENDER
{
	Unknown,
	Male,
	Female
}
/// <summary>
/// Member names are lowercase with underscores, and ToString returns them as written, for example
/// session_duration.
/// </summary>
public enum User_Property
{
    ab,
    bannerads_click,
    bannerads_show,
    ccol,
    cown,
    fullads_click,
    fullads_finish,
    fullads_show,
    iapltv,
    lvl,
    play_time,
    scol,
    screen,
    session,
    session_duration,
    song_buy,
    song_end,
    song_start,
    sown,
    total_time,
    uid,
    videoads_click,
    videoads_finish,
    videoads_show,
   
}
public enum VIDEOREWARD
{
    BUY_ITEM,
    UNLOCK_BALL,
    UNLOCK_ROAD,
    UNLOCK_THEME,
    UNLOCK_SONG,
    CONTINUE,
    GET_DIAMOND,
    X2_DIAMOND,
    TRYPLAY,
    TRYPLAY_REPLAY,
    MISTERY_OPEN,
    MISTERY_X2,
    NEW_SONG_UNLOCK,
    SKIPABLE_ENDGAME,
    SKIPABLE
}
public enum SoundKey
{
	LOADING,
	WIN,
	BUY,
	CLICK,
	DIE,
	MISTERY_OPEN,
	POPUP_OPEN,
	STAR_COLLECT
}
public enum ShopType
{
	NONE,
	BALL,
	ROAD,
	TREASURE,
	FREE,
	GOLD,
	DIAMON,
	LIVE
}
public enum FileObjectType
{
    Folder,
    File
}
public enum RectType
{
	FILL,
	FIT,
	FILL_X,
	FILL_Y
}
#region Iron Source Platformer

/// <summary>
/// Explicit values start at 1, so this type's default 0 names no member and prints as 0.
/// </summary>
public enum IronSourceBannerPosition
{
	TOP = 1,
	BOTTOM = 2
}

public enum IronSourceBannerSize
{
	BANNER = 1,
	LARGE_BANNER = 2,
	RECTANGLE_BANNER = 3,
	/// <summary>
	/// The Obsolete attribute makes the compiler warn wherever TABLET_BANNER is used; the value 4
	/// still works at run time.
	/// </summary>
	[Obsolete]
	TABLET_BANNER = 4,
	SMART_BANNER = 5
}

#endregion
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Explicit values, with Unknown 0 as the default.
    /// </summary>
    public enum Gender
    {
        Unknown = 0, /** Gender is unknown. This is the default value. */

        Male = 1, /** Male. */

        Female = 2, /** Female. */
    }

    /// <summary>
    /// The single member, CustomTemplate, is 0 and so the default. The semicolon after the closing
    /// brace is a legal empty declaration.
    /// </summary>
    public enum NativeAdType
    {

        CustomTemplate,
    };
}
