/*
 * Runs the results screen shown when a song run ends. Init reads the run's score, stars, progress
 * and gold from GameController and InfiniteRun. It saves the best values and the gold, picks one
 * locked song the player can afford to offer, and sets which replay button shows. Then
 * RunAnimation counts the score up and reveals the earned stars one by one. After the last star,
 * or at once with no stars, it hands off to GameController.CheckMisteryReward or to
 * CheckAchievement. The button handlers spend lives or currency through PlayerData. Unlocks paid
 * by rewarded video finish later in the public *AdsDone callbacks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndGame : SettingUI
{
    /// <summary>
    /// Set by the first Awake only; a later instance keeps its own setup but does not replace this
    /// reference.
    /// </summary>
    public static EndGame Instance;

    //Song Info
    public Text lbSongName;
    public Text lbTotalScore;
    public Text lbBestScore;
    public Text lbGold;
    public GameObject objNewRecord;
    /// <summary>
    /// Exactly three entries are indexed, 0 to 2, in both Awake and Init.
    /// </summary>
    public Image[] stars;

    //Buttons
    public Button btnHome;
    public Button btnReplay;
    public Button btnReplayAds;
    public Button btnShare;

    //New Song Message
    public Text lbCongratulation;
    public Text lbDescription;
    public GameObject objNewSong;
    /// <summary>
    /// The song chosen by Init for the unlock offer, or null when nothing is affordable. The
    /// unlock, ad callback and play handlers all act on this song.
    /// </summary>
    Song newSong;
    /// <summary>
    /// Set only while BtnNewSongPlay_Click runs its body, and reset before it returns.
    /// </summary>
    bool isPlayClick = false;

    //New Song Buttons
    public Button btnNewSongPlay;
    public Button btnNewSongUnlock;
    public Text lbNewSongName;

    /// <summary>
    /// Written in Init from whether a best score was stored, and read later in CheckAchievement, so
    /// Init must run first.
    /// </summary>
    bool isNewSong; // Check is New Song to track song played count

    #region BuildInFunctions

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // SettingWindow is assumed to prepare window and aniFade, which the lines below use.
        SettingWindow();

        btnHome.onClick.AddListener(BtnHome_Click);
        btnReplay.onClick.AddListener(BtnReplay_Click);
        btnShare.onClick.AddListener(BtnShare_Click);

        btnNewSongPlay.onClick.AddListener(BtnNewSongPlay_Click);
        btnNewSongUnlock.onClick.AddListener(BtnNewSongUnlock_Click);

        btnReplayAds.onClick.AddListener(BtnReplayAds_Click);

        // Takes the three stars and the Home and Share icons out of aniFade.listImage, so whatever
        // that list drives no longer touches them. The stars' alpha is then set only by
        // RunAnimation and _ShowStar. Each of these images must be in the list, since the index
        // found is passed straight to RemoveAt.
        int index = 0;
        for (int i = 0; i < 3; i++)
        {
            index = aniFade.listImage.IndexOf(stars[i]);
            aniFade.listImage.RemoveAt(index);
        }

        index = aniFade.listImage.IndexOf(btnHome.transform.Find("Icon").gameObject.GetComponent<Image>());
        aniFade.listImage.RemoveAt(index);

        index = aniFade.listImage.IndexOf(btnShare.transform.Find("Icon").gameObject.GetComponent<Image>());
        aniFade.listImage.RemoveAt(index);

        // Initial state of the offer buttons: unlock shows, play stays hidden until an unlock
        // succeeds.
        btnNewSongPlay.gameObject.SetActive(false);
        btnNewSongUnlock.gameObject.SetActive(true);
    }

    #endregion

    #region PublicFunctions

    public void Init()
    {
        // Requests the interstitial before anything else, so it can load while the results are on
        // screen.
        AdsManager.instance.RequestInterstitialVideo();
        window.gameObject.SetActive(true);

        int score = GameController.Instance.GetScore();
        int star = GameController.Instance.GetStar();
        float progress = InfiniteRun.Instance.GetProgress();

        // Try-play runs are not sent as song results.
        if (!GSetting.IsTryPlay)
        {
            // Push Song Result to Analytic
            AnalyticHelper.Song_Result(GSetting.ListSong[GSetting.SelectedId], GameController.Instance.GetComboMax(), GameController.Instance.GetMistery(),
                                        progress, score, 0, GameController.Instance.GetGold());
        }

        // Only a full three-star run gets the win background and win star sprites; one or two
        // stars use the lose set.
        if (star == 3)
        {
            window.gameObject.GetComponent<Image>().sprite = UISupport.Instance.bgAtlas.GetSprite("bg_endgame_win");
            stars[0].sprite = UISupport.Instance.uiAtlas.GetSprite("star_end_win");
            stars[1].sprite = UISupport.Instance.uiAtlas.GetSprite("star_end_win");
            stars[2].sprite = UISupport.Instance.uiAtlas.GetSprite("star_end_win");
        }
        else
        {
            window.gameObject.GetComponent<Image>().sprite = UISupport.Instance.bgAtlas.GetSprite("bg_endgame_lose");
            stars[0].sprite = UISupport.Instance.uiAtlas.GetSprite("star_end_lose");
            stars[1].sprite = UISupport.Instance.uiAtlas.GetSprite("star_end_lose");
            stars[2].sprite = UISupport.Instance.uiAtlas.GetSprite("star_end_lose");
        }

        // A try-play song becomes owned only when the remote switch is on and the run earned three
        // stars.
        if(RemoteCfg.GetBool(RemoteKey.ActiveTryPlay) == true && GSetting.IsTryPlay == true && star == 3)
        {
            // Unlock song for player if he complete it with 3 star 
            PlayerData.Instance.UnlockLevel(GSetting.ListSong[GSetting.SelectedId].Level);
        }

        lbSongName.text = GSetting.ListSong[GSetting.SelectedId].Name;

        // Get Best Score
        int bestScore = PlayerData.Instance.GetSongBestScore(GSetting.ListSong[GSetting.SelectedId].Level);
        // These reads happen before SetSongScore below, so the comparison that follows uses the
        // previously stored best.
        int bestStar = PlayerData.Instance.GetSongStar(GSetting.ListSong[GSetting.SelectedId].Level);
        float bestProgress = PlayerData.Instance.GetSongPercent(GSetting.ListSong[GSetting.SelectedId].Level);
        Debug.Log("BestScore: " + bestScore);

        // A stored best score of -1 means this song has never been finished before.
        if (bestScore == -1)
        {
            isNewSong = true;
        }
        else
        {
            isNewSong = false;
        }

        // New record shows only when this run beats the stored best. For example, stored 1200 and
        // score 1500 shows the record, and 1500 is saved. A first play scoring 0 also shows it,
        // because 0 > -1.
        if (bestScore >= score)
        {
            objNewRecord.SetActive(false);
            lbBestScore.gameObject.SetActive(true);
            lbBestScore.text = "Best Score: " + bestScore.ToString();
        }
        else
        {
            objNewRecord.SetActive(true);
            lbBestScore.gameObject.SetActive(false);
        }

        int gold = GameController.Instance.GetGold();
        lbGold.text = gold.ToString();
        // The run's gold is added to the saved total right here, whether or not the run was a
        // try-play.
        PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold + gold);

        // Each of progress, stars and score is stored as the higher of the old and new value,
        // independently. A run can raise the star count while leaving the stored score unchanged.
        if (progress > bestProgress)
            bestProgress = progress;

        if (star > bestStar)
            bestStar = star;

        if (score > bestScore)
            bestScore = score;

        PlayerData.Instance.SetSongScore(GSetting.ListSong[GSetting.SelectedId].Level, bestProgress, bestStar, bestScore);

        // Get New Song
        newSong = null;
        for (int i = 0; i < GSetting.ListSong.Count; i++)
        {
            if (PlayerData.Instance.UnlockedLevel.Contains(GSetting.ListSong[i].Level) == false && isCanPay(GSetting.ListSong[i]))
            {
                newSong = GSetting.ListSong[i];
                break;
            }
        }

        if (newSong != null)
        {
            lbDescription.gameObject.SetActive(true);
            lbDescription.text = "You can unlock new song!";

            objNewSong.SetActive(true);
            btnNewSongPlay.gameObject.SetActive(false);
            btnNewSongUnlock.gameObject.SetActive(true);

            string songname = newSong.Name;
            // Only the text before the first '-' is shown, e.g. "Abc-Def" becomes "Abc".
            if (songname.Contains("-"))
            {
                songname = songname.Split(new char[] { '-' })[0];
            }

            lbNewSongName.text = songname;
            // Only the icon and price label change per currency; ADS songs show "Free" instead of
            // a number.
            switch (newSong.PriceType)
            {
                case Currency.GOLD:
                    btnNewSongUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                    btnNewSongUnlock.transform.Find("Value").gameObject.GetComponent<Text>().text = newSong.Price.ToString();
                    break;
                case Currency.DIAMOND:
                    btnNewSongUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                    btnNewSongUnlock.transform.Find("Value").gameObject.GetComponent<Text>().text = newSong.Price.ToString();
                    break;
                case Currency.LIVE:
                    btnNewSongUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                    btnNewSongUnlock.transform.Find("Value").gameObject.GetComponent<Text>().text = newSong.Price.ToString();
                    break;
                case Currency.ADS:
                    btnNewSongUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_video");
                    btnNewSongUnlock.transform.Find("Value").gameObject.GetComponent<Text>().text = "Free";
                    break;
                default:
                    break;
            }
        }
        else
        {
            lbDescription.gameObject.SetActive(false);
            objNewSong.SetActive(false);
        }

        // A try-play with replays left, or a normal run, shows the regular replay. A try-play with
        // none left shows the ad-funded replay instead.
        if (GSetting.IsTryPlay == true)
        {
            if (GSetting.TryPlayCount > 0)
            {
                btnReplay.gameObject.SetActive(true);
                btnReplayAds.gameObject.SetActive(false);
            }
            else
            {
                btnReplay.gameObject.SetActive(false);
                btnReplayAds.gameObject.SetActive(true);
            }
        }
        else
        {
            btnReplay.gameObject.SetActive(true);
            btnReplayAds.gameObject.SetActive(false);
        }

        ShowUI();

        // Started after ShowUI so the counting and star reveal follow the window's move-in.
        StartCoroutine(RunAnimation());
    }

    IEnumerator RunAnimation()
    {
        // Waits for the window's move-in time plus 0.2 s before animating.
        yield return new WaitForSeconds(moveTime + 0.2f);

        // All three stars are hidden first, so stars not earned stay invisible.
        Color color = Color.white;
        color.a = 0;
        stars[0].color = color;
        stars[1].color = color;
        stars[2].color = color;

        // The score count-up runs alongside the star reveals; it is not awaited.
        StartCoroutine(_ShowScore(GameController.Instance.GetScore(), 0.75f));

        int star = GameController.Instance.GetStar();
        Debug.Log("Star = " + star);
        // With no stars nothing is revealed, so the mystery reward or achievement check runs
        // immediately.
        if (star == 0)
        {
            if (GameController.Instance.GetMistery() > 0)
            {
                GameController.Instance.CheckMisteryReward(0);
            }
            else
            {
                CheckAchievement();
            }
        }
        else
        {
            // Star i starts at (i+1)*0.5 s. With 2 stars, stars[0] starts at 0.5 s and stars[1] at
            // 1.0 s. Only the last started star carries the flag that triggers the mystery or
            // achievement check when it finishes.
            for (int i = 0; i < star; i++)
            {
                if (i != star - 1)
                {
                    StartCoroutine(_ShowStar(stars[i], 0.5f, (i + 1) * 0.5f, false));
                }
                else
                {
                    StartCoroutine(_ShowStar(stars[i], 0.5f, (i + 1) * 0.5f, true));
                }
            }
        }
    }

    /// <summary>
    /// Updates achievement counters from this run and from all saved songs, then allows the
    /// achievement display. It is called here when a run has no mystery items and is public for
    /// other callers.
    /// </summary>
    public void CheckAchievement()
    {
        int score = GameController.Instance.GetScore();
        int star = GameController.Instance.GetStar();
        float progress = InfiniteRun.Instance.GetProgress();
        int gold = GameController.Instance.GetGold();

        // GET_SCORE and COLLECT_GOLD keep the best single-run value, not a running sum.
        if (score > AchievementData.GetInt(AchievementType.GET_SCORE))
        {
            AchievementData.SetInt(AchievementType.GET_SCORE, score);
        }

        // Sums the saved stars of every unlocked level, so the total reflects the stars just saved
        // in Init.
        int totalStar = 0;
        for (int i = 0; i < PlayerData.Instance.UnlockedLevel.Count; i++)
        {
            totalStar += PlayerData.Instance.GetSongStar(PlayerData.Instance.UnlockedLevel[i]);
        }

        AchievementData.SetInt(AchievementType.TOTAL_STAR, totalStar);

        int threeStar = 0;
        for (int i = 0; i < PlayerData.Instance.UnlockedLevel.Count; i++)
        {
            if (PlayerData.Instance.GetSongStar(PlayerData.Instance.UnlockedLevel[i]) == 3)
            {
                threeStar++;
            }
        }

        AchievementData.SetInt(AchievementType.THREE_STAR, threeStar);

        if (gold > AchievementData.GetInt(AchievementType.COLLECT_GOLD))
        {
            AchievementData.SetInt(AchievementType.COLLECT_GOLD, gold);
        }

        // PLAY_SONG_COUNT grows only the first time a song is finished, as detected in Init.
        if (isNewSong)
        {
            AchievementData.SetInt(AchievementType.PLAY_SONG_COUNT, AchievementData.GetInt(AchievementType.PLAY_SONG_COUNT) + 1);
        }

        AchievementData.Instance.isCanShowAchievement = true;
    }

    /// <summary>
    /// Returns whether the player could buy the song now. GOLD, DIAMOND and LIVE compare the
    /// balance against the price, ADS and USD always pass, and any other type fails.
    /// </summary>
    bool isCanPay(Song song)
    {
        bool canPay = false;

        switch (song.PriceType)
        {
            case Currency.GOLD:
                if (PlayerData.Instance.Gold >= song.Price)
                {
                    canPay = true;
                }
                break;
            case Currency.DIAMOND:
                if (PlayerData.Instance.Diamon >= song.Price)
                {
                    canPay = true;
                }
                break;
            case Currency.LIVE:
                if (PlayerData.Instance.Live >= song.Price)
                {
                    canPay = true;
                }
                break;
            case Currency.ADS:
                canPay = true;
                break;
            case Currency.USD:
                canPay = true;
                break;
            default:
                break;
        }

        return canPay;
    }

    #endregion

    #region ActionButtonsCallback

    void BtnHome_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        // Ends try-play mode when leaving for home, so the next song starts as a normal play.
        if (GSetting.IsTryPlay)
        {
            GSetting.IsTryPlay = false;
        }
        GSetting.IsFirstPlay = false;
        InfiniteRun.Instance.Clear();
        UISupport.Instance.LoadLevel("1.Home");
    }

    void BtnReplay_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);

        // TryPlayCount drops only when a life is actually available to spend on this replay.
        if (GSetting.IsTryPlay && PlayerData.Instance.Live > 0)
        {
            GSetting.TryPlayCount -= 1;
        }

        // Every replay costs one life, including try-play replays. With no lives the premium shop
        // opens on lives and nothing else changes.
        if (PlayerData.Instance.Live > 0)
        {
            BtnClose_Click();
            PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live - 1);
            AchievementData.SetInt(AchievementType.SONG_START, AchievementData.GetInt(AchievementType.SONG_START) + 1);
            GameController.Instance.Replay();
        }
        else
        {
            PremiumShop.Instance.Init(ShopType.NONE, Currency.LIVE);
        }
    }

    /// <summary>
    /// Only starts the rewarded video; the replay itself happens in OnTryPlayReplayAdsDone.
    /// </summary>
    void BtnReplayAds_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.TRYPLAY_REPLAY);
    }

    // When Ads play completed
    public void OnTryPlayReplayAdsDone()
    {
        GSetting.IsTryPlay = true;
        // The replay started here uses one of the granted plays, hence the minus one. For example,
        // TryPlayPerAds of 3 leaves TryPlayCount at 2. No life is spent on this path.
        GSetting.TryPlayCount = (RemoteCfg.GetInt(RemoteKey.TryPlayPerAds) - 1);
        BtnClose_Click();
        GameController.Instance.Replay();
    }

    void BtnShare_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        UISupport.Instance.ShareScreenShot();
    }

    void BtnNewSongUnlock_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        // Gold, diamond and live prices are paid immediately if affordable, otherwise the matching
        // shop opens. An ADS price waits for OnNewSongUnlockAdsDone to unlock.
        if (newSong.PriceType == Currency.ADS)
        {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.NEW_SONG_UNLOCK);
        }
        else if (newSong.PriceType == Currency.GOLD)
        {
            if (PlayerData.Instance.Gold >= newSong.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold - newSong.Price);
                PlayerData.Instance.UnlockLevel(newSong.Level);
                btnNewSongPlay.gameObject.SetActive(true);
                btnNewSongUnlock.gameObject.SetActive(false);
            }
            else
            {
                PremiumShop.Instance.Init(ShopType.NONE, Currency.GOLD);
            }
        }
        else if (newSong.PriceType == Currency.DIAMOND)
        {
            if (PlayerData.Instance.Diamon >= newSong.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon - newSong.Price);
                PlayerData.Instance.UnlockLevel(newSong.Level);
                btnNewSongPlay.gameObject.SetActive(true);
                btnNewSongUnlock.gameObject.SetActive(false);
            }
            else
            {
                PremiumShop.Instance.Init(ShopType.NONE, Currency.DIAMOND);
            }
        }
        else if (newSong.PriceType == Currency.LIVE)
        {
            if (PlayerData.Instance.Live >= newSong.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live - newSong.Price);
                PlayerData.Instance.UnlockLevel(newSong.Level);
                btnNewSongPlay.gameObject.SetActive(true);
                btnNewSongUnlock.gameObject.SetActive(false);
            }
            else
            {
                PremiumShop.Instance.Init(ShopType.NONE, Currency.LIVE);
            }
        }
    }

    // When Ads play completed
    public void OnNewSongUnlockAdsDone()
    {
        // Relies on newSong still holding the song offered when the video was started.
        PlayerData.Instance.UnlockLevel(newSong.Level);
        btnNewSongPlay.gameObject.SetActive(true);
        btnNewSongUnlock.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the newly unlocked song in the game scene, paying one life. It does nothing if the
    /// song is not unlocked or a click is already being handled.
    /// </summary>
    void BtnNewSongPlay_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        if (PlayerData.Instance.UnlockedLevel.Contains(newSong.Level) == false) return;
        if (isPlayClick) return;
        isPlayClick = true;
        if (PlayerData.Instance.Live >= 1)
        {
            // Turns off the achievement display before leaving the scene.
            AchievementData.Instance.isCanShowAchievement = false;
            PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live - 1);
            InfiniteRun.Instance.Clear();
            // SelectedId is an index into ListSong, so it is looked up from the level rather than
            // reused.
            GSetting.SelectedId = SongItemData.Instance.GetIndexByLevel(newSong.Level);
            PlayerData.Instance.SetLastSongId(newSong.Level);
            AchievementData.SetInt(AchievementType.SONG_START, AchievementData.GetInt(AchievementType.SONG_START) + 1);
            UISupport.Instance.LoadLevel("2.Game");
        }
        else
        {
            PremiumShop.Instance.Init(ShopType.NONE, Currency.LIVE);
        }
        isPlayClick = false;
    }

    #endregion

    #region Coroutines

    /// <summary>
    /// Counts the label up from 0 to score over timer seconds. t grows by deltaTime/timer each
    /// frame, so with score 1000 and timer 0.75 it reads about 500 after 0.375 s. A timer of zero
    /// or less shows the final score at once.
    /// </summary>
    IEnumerator _ShowScore(int score, float timer)
    {
        lbTotalScore.text = "0";
        if (timer > 0)
        {
            float t = 0;
            while (t < 1f)
            {
                t += Time.deltaTime / timer;
                lbTotalScore.text = ((int)(Mathf.Lerp(0, score, t))).ToString();
                yield return null;
            }
        }

        // The final assignment shows the exact score, since the last lerped frame may be truncated
        // or t may overshoot 1.
        lbTotalScore.text = score.ToString();
    }

    /// <summary>
    /// After delay seconds, shrinks a star from scale 3 to 1 while fading it in over timer seconds.
    /// It then plays the collect sound and waits 1.5 s. If isCheckMistery is set, it runs the
    /// mystery reward or achievement check.
    /// </summary>
    IEnumerator _ShowStar(Image star, float timer, float delay, bool isCheckMistery)
    {
        yield return new WaitForSeconds(delay);

        Color color = Color.white;
        color.a = 0;
        star.transform.SetScale(3);
        star.color = color;
        if (timer > 0)
        {
            float t = 0;
            while (t < 1f)
            {
                t += Time.deltaTime / timer;
                star.transform.SetScale(Mathf.Lerp(3, 1, t));
                color.a = Mathf.Lerp(0, 1, t);
                star.color = color;
                yield return null;
            }
        }

        SoundManager.instance.Play(SoundKey.STAR_COLLECT);
        // Snaps to the exact end state, since the loop's last step can pass t = 1.
        star.transform.SetScale(1);
        star.color = Color.white;

        yield return new WaitForSeconds(1.5f);
        if (isCheckMistery)
        {
            if (GameController.Instance.GetMistery() > 0)
            {
                GameController.Instance.CheckMisteryReward(0);
            }
            else
            {
                CheckAchievement();
            }
        }
    }

    #endregion
}
