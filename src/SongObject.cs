/*
 * Drives one song card in a list. Init finds the child UI elements by name, wires the five button
 * listeners once, and picks a display state: the player's own entry, an unlocked song, or a locked
 * song priced in currency or ads. The click handlers spend currency through PlayerData, show
 * reward ads, or start a game by writing the chosen song into GSetting and loading the game scene.
 * songInfor and isMySong must be set before Init, which can be called again to refresh the card.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using pelnotor;

public class SongObject : MonoBehaviour
{
    /// <summary>
    /// Song shown on this card; Init reads its Theme even when isMySong is set.
    /// </summary>
    public Song songInfor;
    /// <summary>
    /// True for the "Play my song" card, which skips lock, price and score display and does not
    /// copy songId from songInfor.
    /// </summary>
    public bool isMySong;
    /// <summary>
    /// Level of the song, copied in Init for normal cards; used for the unlock check, the score
    /// lookup and the game launch.
    /// </summary>
    int songId;
    Image songImg;
    Text songIdCount;
    Image border;
    Text songName;
    Text songLevel;
    Transform starsTransform;
    Image[] stars;
    Button btnPlay;
    Button btnTry;
    Button btnUnlock;
    Button btnUnlockAds;
    Button btnRanking;
    /// <summary>
    /// Prevents repeated Init calls from adding duplicate onClick handlers.
    /// </summary>
    bool isLoaded;
    /// <summary>
    /// Re-entry guard for BtnPlay_Click; it is set and cleared within the same call.
    /// </summary>
    bool isPlayClick;

    public void Init()
    {
        if (!isMySong)
        {
            songId = songInfor.Level;
        }
        songImg = gameObject.GetComponent<Image>();
        // Background sprite is chosen by theme, e.g. Theme 2 uses "song_2".
        songImg.sprite = UISupport.Instance.uiAtlas.GetSprite("song_" + songInfor.Theme);

        border = transform.Find("Border").gameObject.GetComponent<Image>();
        songName = transform.Find("SongName").gameObject.GetComponent<Text>();
        songLevel = transform.Find("Level").gameObject.GetComponent<Text>();
        starsTransform = transform.Find("Stars");
        // Exactly three star images, taken from the first three children of Stars.
        stars = new Image[3];
        stars[0] = starsTransform.GetChild(0).gameObject.GetComponent<Image>();
        stars[1] = starsTransform.GetChild(1).gameObject.GetComponent<Image>();
        stars[2] = starsTransform.GetChild(2).gameObject.GetComponent<Image>();
        btnPlay = transform.Find("BtnPlay").gameObject.GetComponent<Button>();
        btnTry = transform.Find("BtnTry").gameObject.GetComponent<Button>();
        btnUnlock = transform.Find("BtnUnlock").gameObject.GetComponent<Button>();
        btnUnlockAds = transform.Find("BtnUnlockAds").gameObject.GetComponent<Button>();
        btnRanking = transform.Find("BtnRanking").gameObject.GetComponent<Button>();
        songIdCount = transform.Find("Id").gameObject.GetComponent<Text>();
        btnPlay.gameObject.SetActive(true);
        if (!isLoaded)
        {
            btnPlay.onClick.AddListener(BtnPlay_Click);
            btnTry.onClick.AddListener(BtnTry_Click);
            btnUnlock.onClick.AddListener(BtnUnlock_Click);
            btnUnlockAds.onClick.AddListener(BtnUnlockAds_Click);
            btnRanking.onClick.AddListener(BtnRanking_Click);
            isLoaded = true;
        }
        if (!isMySong)
        {
            // Shows the 1-based position in the shared list. IndexOf compares references because
            // Song does not override Equals, so a Song object that is not in the list shows 0.
            songIdCount.text = (GSetting.ListSong.IndexOf(songInfor) + 1).ToString();
            border.gameObject.SetActive(true);
            if (PlayerData.Instance.UnlockedLevel.Contains(songId))
            {
                Color color = Color.white;
                songName.color = color;
                border.sprite = UISupport.Instance.uiAtlas.GetSprite("song_unlock");

                songLevel.gameObject.SetActive(false);
                starsTransform.gameObject.SetActive(true);
                // All stars are reset to gray before lighting, so bright stars from an earlier
                // Init do not remain.
                stars[0].sprite = UISupport.Instance.uiAtlas.GetSprite("star_home_gray");
                stars[1].sprite = UISupport.Instance.uiAtlas.GetSprite("star_home_gray");
                stars[2].sprite = UISupport.Instance.uiAtlas.GetSprite("star_home_gray");

                btnPlay.gameObject.SetActive(true);
                btnTry.gameObject.SetActive(false);
                btnUnlock.gameObject.SetActive(false);
                btnUnlockAds.gameObject.SetActive(false);
                btnRanking.gameObject.SetActive(true);
                starsTransform.gameObject.SetActive(true);
                SongScore songScore = null; 
                // Uses the first score record whose Level matches this song.
                foreach (SongScore s in PlayerData.Instance.ListSongScore)
                {
                    if (s.Level == songId)
                    {
                        songScore = s;
                        break;
                    }
                }
                if (songScore != null)
                {
                    // Lights the first Star stars; e.g. a Star of 2 brightens stars[0] and
                    // stars[1].
                    for (int i = 0; i < songScore.Star; i++)
                    {
                        stars[i].sprite = UISupport.Instance.uiAtlas.GetSprite("star_home_bright");
                    }
                }
            }
            else
            {
                // Locked look: the name is shown at alpha 0.5 and the level label at alpha 0.3.
                Color color = Color.white;
                color.a = 0.5f;
                songName.color = color;
                color.a = 0.3f;
                songLevel.color = color;
                border.sprite = UISupport.Instance.uiAtlas.GetSprite("song_lock");

                songLevel.gameObject.SetActive(true);
                songLevel.text = "Hard";
                starsTransform.gameObject.SetActive(false);

                // Songs priced in currency get the Unlock button with the price; the Try button
                // appears only when the remote ActiveTryPlay flag is on.
                if (songInfor.PriceType != Currency.ADS)
                {
                    btnPlay.gameObject.SetActive(false);
                    if (RemoteCfg.GetBool(RemoteKey.ActiveTryPlay))
                    {
                        btnTry.gameObject.SetActive(true);
                    } else
                    {
                        btnTry.gameObject.SetActive(false);
                    }
                    btnUnlock.gameObject.SetActive(true);
                    btnUnlockAds.gameObject.SetActive(false);
                    btnRanking.gameObject.SetActive(false);
                    btnUnlock.transform.Find("value").gameObject.GetComponent<Text>().text = songInfor.Price.ToString();
                    // An icon is set only for DIAMOND, GOLD and LIVE; any other price type keeps
                    // whatever icon the button already had.
                    if (songInfor.PriceType == Currency.DIAMOND)
                    {
                        btnUnlock.transform.Find("icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                    } else if (songInfor.PriceType == Currency.GOLD)
                    {
                        btnUnlock.transform.Find("icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                    } else if (songInfor.PriceType == Currency.LIVE)
                    {
                        btnUnlock.transform.Find("icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                    }
                } else
                {
                    // Ad-priced songs show only the ad unlock button.
                    btnPlay.gameObject.SetActive(false);
                    btnTry.gameObject.SetActive(false);
                    btnUnlock.gameObject.SetActive(false);
                    btnUnlockAds.gameObject.SetActive(true);
                    btnRanking.gameObject.SetActive(false);
                }
                starsTransform.gameObject.SetActive(false);

            }
            songName.text = songInfor.Name;
        }
        else
        {
            // The player's own entry shows no border, level, stars or price, and only Play is
            // shown.
            border.gameObject.SetActive(false);
            
            songLevel.gameObject.SetActive(false);
            starsTransform.gameObject.SetActive(false);

            btnPlay.gameObject.SetActive(true);
            btnTry.gameObject.SetActive(false);
            btnUnlock.gameObject.SetActive(false);
            btnUnlockAds.gameObject.SetActive(false);
            btnRanking.gameObject.SetActive(false);

            songName.text = "Play my song";
            songIdCount.text = string.Empty;
        }
    }

    /// <summary>
    /// Starts the game for this card. It spends one Live when at least one is available; otherwise
    /// it opens the premium shop for Live.
    /// </summary>
    private void BtnPlay_Click()
    {
        if (isPlayClick) return;
        isPlayClick = true;
        SoundManager.instance.Play(SoundKey.CLICK);
        if (PlayerData.Instance.Live >= 1) //if has enough power to play this song
        {
            AchievementData.Instance.isCanShowAchievement = false;
            PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live - 1);
            GSetting.GameMode = GameMode.NORMAL;
            GSetting.LineMode = LineMode.THREE;
            // SelectedId is an index into ListSong, found by level; it is -1 when the level is
            // missing.
            GSetting.SelectedId = SongItemData.Instance.GetIndexByLevel(songId);
            // A random float in [0, 399] divided by 100 and truncated gives a design level from 0
            // to 3; e.g. 250.7 gives 2.
            GSetting.DesignLevel = (int)(UnityEngine.Random.RandomRange(0f, 399f) / 100f);
            // Recycles every tracked object and then empties the list, so the game scene starts
            // with none.
            for (int i = 0; i < GSetting.AllFileObject.Count; i++)
            {
                GSetting.AllFileObject[i].Recycle();
            }
            GSetting.AllFileObject.Clear();
            SuperpoweredSDK.Instance.SmoothStop(0.5f);
            // Records the last song and backs up shop and home items before the scene load below.
            PlayerData.Instance.SetLastSongId(songId);
            ShopManager.Instance.BackupItem();
            HomeController.Instance.BackupItem();
            AchievementData.SetInt(AchievementType.SONG_START, AchievementData.GetInt(AchievementType.SONG_START) + 1);
            UISupport.Instance.LoadLevel("2.Game");
        } else
        {
            PremiumShop.Instance.Init(ShopType.NONE, Currency.LIVE);
        }
        // Cleared after the synchronous work, so the guard only blocks re-entry during this same
        // call.
        isPlayClick = false;
    }

    /// <summary>
    /// Stores the selection and the TRYPLAY reward type, then shows a rewarded ad. This method does
    /// not spend currency, unlock the song or load the game scene.
    /// </summary>
    private void BtnTry_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        UISupport.Instance.videoReward = VIDEOREWARD.TRYPLAY;
        GSetting.SelectedId = SongItemData.Instance.GetIndexByLevel(songId);
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.TRYPLAY, null, true, null);
    }

    /// <summary>
    /// Each currency branch compares the balance with Price, deducts it under its PlayerData key,
    /// unlocks the level, logs the purchase and then plays through BtnPlay_Click. A short balance
    /// opens the treasure shop instead. Example: Gold 120 and Price 100 leave 20. Price types
    /// outside these three only play the sound.
    /// </summary>
    private void BtnUnlock_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        if (songInfor.PriceType == Currency.GOLD)
        {
            if (PlayerData.Instance.Gold >= songInfor.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold - songInfor.Price);
                PlayerData.Instance.UnlockLevel(songInfor.Level);
                AchievementData.SetInt(AchievementType.UNLOCK_SONG_BY_GOLD, AchievementData.GetInt(AchievementType.UNLOCK_SONG_BY_GOLD) + 1);
                AnalyticHelper.Item_Buy(songInfor.Name, Currency.SONG.ToString(), 0);
                BtnPlay_Click();
            } else
            {
                HomeController.Instance.MoveToTreasureShop();
            }
        } else if (songInfor.PriceType == Currency.DIAMOND)
        {
            if (PlayerData.Instance.Diamon >= songInfor.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon - songInfor.Price);
                PlayerData.Instance.UnlockLevel(songInfor.Level);
                AchievementData.SetInt(AchievementType.UNLOCK_SONG_BY_DIAMOND, AchievementData.GetInt(AchievementType.UNLOCK_SONG_BY_DIAMOND) + 1);
                AnalyticHelper.Item_Buy(songInfor.Name, Currency.SONG.ToString(), 0);
                BtnPlay_Click();
            } else
            {
                HomeController.Instance.MoveToTreasureShop();
            }
        } else if (songInfor.PriceType == Currency.LIVE)
        {
            // A Live unlock spends Price lives, and BtnPlay_Click then needs at least one more
            // Live, or it opens the premium shop instead of playing. Unlike the gold and diamond
            // branches, no achievement counter is raised here.
            if (PlayerData.Instance.Live >= songInfor.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live - songInfor.Price);
                PlayerData.Instance.UnlockLevel(songInfor.Level);
                AnalyticHelper.Item_Buy(songInfor.Name, Currency.SONG.ToString(), 0);
                BtnPlay_Click();
            } else
            {
                HomeController.Instance.MoveToTreasureShop();
            }
        }
    }

    private void BtnUnlockAds_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        // The level to unlock is stored in UISupport before the reward ad is shown.
        UISupport.Instance.videoUnlockLevel = songInfor.Level;
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCK_SONG, null, true, null);
    }

    /// <summary>
    /// Only plays the click sound.
    /// </summary>
    private void BtnRanking_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
    }

    /// <summary>
    /// Selects this song by index and opens the DeleteSong popup.
    /// </summary>
    private void BtnDeleteSong_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        GSetting.SelectedId = SongItemData.Instance.GetIndexByLevel(songId);
        UISupport.Instance.ShowPopup("DeleteSong", 0f);
    }
}
