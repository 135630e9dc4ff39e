/*
 * Drives the home scene: it lays out the background, wires the buttons, and swaps the Home, Shop
 * and Settings panels. It also keeps a pooled, scrolling window of song items and shows currency
 * and lives. Start either sends a first-time player straight into the game scene or sets up the
 * panels, the song list and a delayed daily-reward check. The three tab handlers share
 * currentCenter and the isMoving lock, so only one panel switch runs at a time. ScrollMoved,
 * LoadSong and LoadSongById share levelListHeight, startY and allSongItem. This keeps only about
 * eight song objects alive at any scroll position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomeController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; a later instance leaves it pointing at the first.
    /// BtnLetgo_Click calls BackupItem through it.
    /// </summary>
    public static HomeController Instance;
    public Image Background;
    public Button btnPlay, btnFreeItem, btnAchievement;
    public Button btnLetgo;
    private int lastSongId;
    public Text lastSongName;

    public Button btnHome, btnShop, btnSettings;
    public ScrollRect levelScroll;  // scroll rect hiển thị map
    /// <summary>
    /// Content RectTransform of levelScroll, found by child path in Start. LoadSong and ScrollMoved
    /// need it, so it must be set before either runs.
    /// </summary>
    private RectTransform levelList;
    public Transform headItem;
    public SongObject songPrefab;   // map item prefab
    /// <summary>
    /// Holds only the song objects currently spawned for the visible window, not one per song. Each
    /// is identified by its GameObject name "song-N".
    /// </summary>
    public List<SongObject> allSongItem;    // map item trên scrollview
    /// <summary>
    /// Raised only while LoadSongById runs, so ScrollMoved skips any scroll event that arrives
    /// during a spawn.
    /// </summary>
    private bool isLoadingItem = false;
    private bool isLoadListSongDone = false;
    /// <summary>
    /// One row step is (275 + 15) * WidthRatio. At WidthRatio 1 that is 290 units per song.
    /// </summary>
    private const float songItemHeight = 275;
    private const float songItemDistance = 15;

    /// <summary>
    /// Both are recomputed by LoadSong from the song count and WidthRatio, and LoadSongById and
    /// ScrollMoved read them.
    /// </summary>
    private float levelListHeight;
    private float startY;
    private float itemScale;
    private bool isAniLetgoRun;

    public Button btnMoreGold;
    public Button btnMoreDiamon;
    public Button btnMoreLive;
    public Text lbGold;
    public Text lbDiamon;
    public Text lbLive;
    public Text lbLiveCountDown;

    public Transform homeTrans;
    public Transform shopTrans;
    public Transform settingTrans;

    /// <summary>
    /// Locks the tab buttons from the start of a switch until SetMoveTime clears it after
    /// switchScreenTimer seconds.
    /// </summary>
    private bool isMoving;
    [HideInInspector]
    public Transform currentCenter;
    public const float switchScreenTimer = 0;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    // Use this for initialization
    private void Start()
    {
        Application.targetFrameRate = 45;
        // A first-time player skips the whole home setup: level 0 is picked, the start counter is
        // bumped and the game scene loads before any listener or panel is set.
        if (GSetting.IsFirstPlay)       // new user
        {
            GSetting.GameMode = GameMode.NORMAL;
            GSetting.LineMode = LineMode.THREE;
            GSetting.SelectedId = SongItemData.Instance.GetIndexByLevel(0);
            AchievementData.SetInt(AchievementType.SONG_START, AchievementData.GetInt(AchievementType.SONG_START) + 1);
            UISupport.Instance.LoadLevel("2.Game");
            return;
        }

        // ScreenRatio is height over width. At or below 1.7777778 the background stretches across
        // and its height is scaled; above it, the background stretches vertically and its width is
        // scaled.
        if (GSetting.ScreenRatio <= 1.7777778f)
        {
            // đưa background về giữa màn hình theo chiều ngang, match Height
            Background.rectTransform.SetAnchor(AnchorPresets.HorStretchMiddle, 0, 0);
            // For a 1080x1920 screen, ScreenRatio is 1.7777778, so the height becomes 1.7777778 *
            // 1920, about 3413.
            Background.rectTransform.sizeDelta = new Vector2(0, GSetting.ScreenRatio * GSetting.ScreenHeight);
        }
        else
        {
            // giả sử scrWidth = 1080, scrHeight = 1920/ ratio 16:10 thi width=1290
            // ta sẽ đưa background về giữa màn hình theo chiều dọc, match Width
            Background.rectTransform.SetAnchor(AnchorPresets.VertStretchCenter, 0, 0);
            Background.rectTransform.sizeDelta = new Vector2(GSetting.ScreenRatio * GSetting.ScreenWidth, 0);
        }

        UISupport.Instance.LoadLevelDone();
        btnPlay.onClick.AddListener(BtnPlay_Click);
        btnFreeItem.onClick.AddListener(BtnFreeItem_Click);
        btnAchievement.onClick.AddListener(BtnAchievement_Click);
        btnLetgo.onClick.AddListener(BtnLetgo_Click);

        btnHome.onClick.AddListener(BtnHome_Click);
        btnShop.onClick.AddListener(BtnShop_Click);
        btnSettings.onClick.AddListener(BtnSettings_Click);

        btnMoreGold.onClick.AddListener(delegate
        {
            SoundManager.instance.Play(SoundKey.CLICK);
            PremiumShop.Instance.Init(ShopType.NONE, Currency.GOLD);
        });
        btnMoreDiamon.onClick.AddListener(delegate
        {
            SoundManager.instance.Play(SoundKey.CLICK);
            PremiumShop.Instance.Init(ShopType.NONE, Currency.DIAMOND);
        });
        btnMoreLive.onClick.AddListener(delegate
        {
            SoundManager.instance.Play(SoundKey.CLICK);
            PremiumShop.Instance.Init(ShopType.NONE, Currency.LIVE);
        });

        // Starts the first 0.5 s cycle; after it ends, Update restarts it whenever isAniLetgoRun
        // drops back to false.
        AniBtnLetgo();
        btnShop.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_left");
        btnHome.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_center_click");
        btnSettings.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_right");
        // Mirrors BtnHome_Click's visuals without the move: the Home icon is fully opaque and the
        // Shop and Settings icons are at half alpha.
        Color color = Color.white;
        btnHome.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;
        color.a = 0.5f;
        btnShop.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;
        btnSettings.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;

        // Home starts centered and both other panels wait off screen on the right. The tab
        // handlers reposition them before each slide.
        currentCenter = homeTrans;
        homeTrans.SetLocalPosition(Vector3.zero);
        shopTrans.SetLocalPosition(GSetting.RightPos);
        settingTrans.SetLocalPosition(GSetting.RightPos);

        // load level
        levelList = levelScroll.transform.Find("Viewport").Find("Content").gameObject.GetComponent<RectTransform>();
        headItem = levelList.transform.Find("Head");
        allSongItem = new List<SongObject>();
        // The pool is prepared before LoadSong spawns its first seven items and before ScrollMoved
        // spawns more.
        songPrefab.CreatePool(6);

        StartCoroutine(LoadDailyReward());

        // LoadSong must run before the scroll listener is added, because it computes
        // levelListHeight and startY, which ScrollMoved reads.
        LoadSong(true);
        levelScroll.onValueChanged.AddListener(ScrollMoved);
        LoadLastSong();

        ShowCurrency();

        // Runs last, so currentCenter and the panel positions are already set when it switches to
        // the shop.
        if (GSetting.IsNeedShowTreasureShop)
        {
            BtnShop_Click();
        }
    }

    void Update()
    {
        // Restarts the timing coroutine each time it finishes, so it repeats about every 0.5 s for
        // as long as the scene runs.
        if (isAniLetgoRun == false)
        {
            AniBtnLetgo();
        }
    }

    private void LoadLastSong()
    {
        // A stored -1 falls back to level 0.
        if (PlayerData.Instance.LastSongId == -1)
        {
            lastSongId = 0;
        }
        else
        {
            lastSongId = PlayerData.Instance.LastSongId;
        }
        // Looks up the list index whose Level matches. If none matches, SelectedId keeps its
        // earlier value and that song's name is shown.
        for (int i = 0; i < GSetting.ListSong.Count; i++)
        {
            if (GSetting.ListSong[i].Level == lastSongId)
            {
                GSetting.SelectedId = i;
                break;
            }
        }
        lastSongName.text = GSetting.ListSong[GSetting.SelectedId].Name;
    }

    public void ShowCurrency()
    {
        lbGold.text = PlayerData.Instance.Gold.ToString();
        lbDiamon.text = PlayerData.Instance.Diamon.ToString();
        lbLive.text = PlayerData.Instance.Live + "/" + RemoteCfg.GetInt(RemoteKey.MaxLive);
    }

    public void ShowLiveCountDown()
    {
        // At full lives the countdown is hidden and the lives label goes back to y 0. Below full
        // it is shown and the label moves up to 6.5. The activeSelf checks mean each move is
        // applied only once per change.
        if (PlayerData.Instance.Live >= RemoteCfg.GetInt(RemoteKey.MaxLive))
        {
            if (lbLiveCountDown.gameObject.activeSelf)
            {
                lbLiveCountDown.gameObject.SetActive(false);
                Vector3 pos = lbLive.transform.localPosition;
                pos.y = 0;
                lbLive.transform.SetLocalPosition(pos);
            }
            return;
        }

        if (lbLiveCountDown.gameObject.activeSelf == false)
        {
            lbLiveCountDown.gameObject.SetActive(true);
            Vector3 pos = lbLive.transform.localPosition;
            pos.y = 6.5f;
            lbLive.transform.SetLocalPosition(pos);
        }
        lbLiveCountDown.text = PlayerData.Instance.liveCountDownStr;
    }

    private IEnumerator LoadDailyReward()
    {
        yield return new WaitForSeconds(0.5f);
        Debug.Log("Received: " + PlayerData.Instance.DailyGiftReceived + " Unlocked: " + PlayerData.Instance.DailyGiftUnlocked);
        // Waits 0.5 s first. The popup opens only while unlocked gifts outnumber received ones.
        if (PlayerData.Instance.DailyGiftReceived < PlayerData.Instance.DailyGiftUnlocked)
        {
            DailyReward.Instance.Init();
        }
    }

    private void BtnFreeItem_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        PremiumShop.Instance.Init(ShopType.FREE, Currency.NONE);
    }

    private void BtnAchievement_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        AchievementUI.Instance.Init();
    }

    private void BtnPlay_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        // Always picks the song with Level 0, not the last played one. If no song has Level 0,
        // SelectedId stays unchanged. No life is spent here.
        for (int i = 0; i < GSetting.ListSong.Count; i++)
        {
            if (GSetting.ListSong[i].Level == 0)
            {
                GSetting.SelectedId = i;
                break;
            }
        }
        GSetting.GameMode = GameMode.NORMAL;
        GSetting.LineMode = LineMode.THREE;
        UISupport.Instance.LoadLevel("2.Game");
    }

    public void BtnShop_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        // The click sound plays even while locked, but the tab visuals and move happen only when
        // no switch is in progress.
        if (isMoving)
        {
            return;
        }
        isMoving = true;
        btnShop.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_left_click");
        btnHome.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_center");
        btnSettings.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_right");
        Color color = Color.white;
        btnShop.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;
        color.a = 0.5f;
        btnHome.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;
        btnSettings.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;

        // Tapping the tab that is already centered refreshes its visuals and releases the lock
        // without moving anything.
        if (currentCenter == shopTrans)
        {
            isMoving = false;
            return;
        }
        // The shop is always placed on the left before it slides to center, and the outgoing panel
        // slides right. The panel not involved is parked on the right.
        if (currentCenter == homeTrans)
        {
            ShopManager.Instance.ReloadCurrShop();
            shopTrans.SetLocalPosition(GSetting.LeftPos);
            settingTrans.SetLocalPosition(GSetting.RightPos);
            UISupport.Instance.MoveToPos(homeTrans, GSetting.RightPos);
            UISupport.Instance.MoveToPos(shopTrans, Vector3.zero);
            // Home to right, Shop to center
            StartCoroutine(SetMoveTime(switchScreenTimer));
        }
        else if (currentCenter == settingTrans)
        {
            ShopManager.Instance.ReloadCurrShop();
            shopTrans.SetLocalPosition(GSetting.LeftPos);
            homeTrans.SetLocalPosition(GSetting.RightPos);
            UISupport.Instance.MoveToPos(settingTrans, GSetting.RightPos);
            UISupport.Instance.MoveToPos(shopTrans, Vector3.zero);
            // Setting to right, Shop to center
            StartCoroutine(SetMoveTime(switchScreenTimer));
        }
        currentCenter = shopTrans;
        ShopManager.Instance.CheckShow3DBall();
    }

    public void BtnHome_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        if (isMoving)
        {
            return;
        }
        isMoving = true;
        btnShop.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_left");
        btnHome.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_center_click");
        btnSettings.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_right");
        Color color = Color.white;
        btnHome.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;
        color.a = 0.5f;
        btnShop.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;
        btnSettings.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;

        // Home enters from the right when leaving the shop, and from the left when leaving
        // settings. The outgoing panel exits on the opposite side.
        if (currentCenter == homeTrans)
        {
            isMoving = false;
            return;
        }
        if (currentCenter == shopTrans)
        {
            homeTrans.SetLocalPosition(GSetting.RightPos);
            settingTrans.SetLocalPosition(GSetting.RightPos);
            UISupport.Instance.MoveToPos(shopTrans, GSetting.LeftPos);
            UISupport.Instance.MoveToPos(homeTrans, Vector3.zero);
            // Shop to left, Home to center
            StartCoroutine(SetMoveTime(switchScreenTimer));
        }
        else if (currentCenter == settingTrans)
        {
            homeTrans.SetLocalPosition(GSetting.LeftPos);
            shopTrans.SetLocalPosition(GSetting.RightPos);
            UISupport.Instance.MoveToPos(settingTrans, GSetting.RightPos);
            UISupport.Instance.MoveToPos(homeTrans, Vector3.zero);
            // Setting to right, Home to center
            StartCoroutine(SetMoveTime(switchScreenTimer));
        }
        currentCenter = homeTrans;
        View3DBall.Instance.Hide3DBall();
    }

    public void BtnSettings_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        if (isMoving)
        {
            return;
        }
        isMoving = true;
        btnShop.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_left");
        btnHome.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_center");
        btnSettings.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_home_right_click");
        Color color = Color.white;
        btnSettings.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;
        color.a = 0.5f;
        btnShop.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;
        btnHome.transform.Find("Icon").gameObject.GetComponent<Image>().color = color;


        // Settings is always parked on the right before sliding to center, and the outgoing panel
        // slides left.
        if (currentCenter == settingTrans)
        {
            isMoving = false;
            return;
        }
        if (currentCenter == homeTrans)
        {
            settingTrans.SetLocalPosition(GSetting.RightPos);
            shopTrans.SetLocalPosition(GSetting.RightPos);
            UISupport.Instance.MoveToPos(homeTrans, GSetting.LeftPos);
            UISupport.Instance.MoveToPos(settingTrans, Vector3.zero);
            // Home to left, Setting to center
            StartCoroutine(SetMoveTime(switchScreenTimer));
        }
        else if (currentCenter == shopTrans)
        {
            settingTrans.SetLocalPosition(GSetting.RightPos);
            homeTrans.SetLocalPosition(GSetting.LeftPos);
            UISupport.Instance.MoveToPos(shopTrans, GSetting.LeftPos);
            UISupport.Instance.MoveToPos(settingTrans, Vector3.zero);
            // Shop to left, Setting to center
            StartCoroutine(SetMoveTime(switchScreenTimer));
        }
        currentCenter = settingTrans;
        View3DBall.Instance.Hide3DBall();
    }

    IEnumerator SetBackground(int id, float timer)
    {
        yield return new WaitForSeconds(0.15f);
        // After a 0.15 s delay, id 0 picks the home background and ids 1 and 2 both pick the shop
        // background. Any other id leaves the sprite as it is.
        switch (id)
        {
            case 0:
                Background.sprite = UISupport.Instance.uiAtlas.GetSprite("bg_0");
                break;
            case 1:
                Background.sprite = UISupport.Instance.uiAtlas.GetSprite("bg_shop");
                break;
            case 2:
                Background.sprite = UISupport.Instance.uiAtlas.GetSprite("bg_shop");
                break;
        }
    }

    IEnumerator SetMoveTime(float timer)
    {
        // With switchScreenTimer at 0, the lock is released after a zero-length wait.
        yield return new WaitForSeconds(timer);
        isMoving = false;
    }

    private void BtnLetgo_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        // Playing costs one life. Without one, the lives shop opens instead of the game.
        if (PlayerData.Instance.Live >= 1)
        {
            AchievementData.Instance.isCanShowAchievement = false;
            PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live - 1);
            // Recycles every pooled object in the shared list and then empties the list, so no
            // stale entries remain when the scene changes.
            for (int i = 0; i < GSetting.AllFileObject.Count; i++)
            {
                GSetting.AllFileObject[i].Recycle();
            }
            GSetting.AllFileObject.Clear();
            // Lưu dự phòng lịch sử mua shop
            ShopManager.Instance.BackupItem();
            // Recycles and forgets the visible song items before the scene changes.
            Instance.BackupItem();
            GSetting.GameMode = GameMode.NORMAL;
            GSetting.LineMode = LineMode.THREE;
            AchievementData.SetInt(AchievementType.SONG_START, AchievementData.GetInt(AchievementType.SONG_START) + 1);
            UISupport.Instance.LoadLevel("2.Game");
        }
        else
        {
            PremiumShop.Instance.Init(ShopType.NONE, Currency.LIVE);
        }
    }

    /// <summary>
    /// Dùng khi out khi chơi hết lives, chuyển về Shop mở ngay Treasure tab
    /// <para>Replace BtnShop_Click()</para>
    /// </summary>
    public void MoveToTreasureShop()
    {
        StartCoroutine(_MoveToTreasureShop());
    }

    IEnumerator _MoveToTreasureShop()
    {
        // If a switch is already running, BtnShop_Click returns early, but the Treasure tab is
        // still opened after 0.3 s.
        this.BtnShop_Click();
        yield return new WaitForSeconds(0.3f);
        ShopManager.Instance.ShowShop(ShopType.TREASURE);
    }

    private void ScrollMoved(Vector2 delta)
    {
        // Recomputes which song indices should be visible and then syncs allSongItem to that
        // window.
        if (isLoadingItem)
        {
            return;
        }
        float currY = levelList.transform.localPosition.y;
        // Example with 10 songs and WidthRatio 1: levelListHeight is 3350 and the starting currY
        // is -865. That gives -(-1675 + 900 + 865) / 290 = -0.31, which the int cast truncates to
        // 0. Scrolling currY to 2035 gives 2810 / 290 = 9.69, so index 9.
        int currIndex = (int)(-(-levelListHeight / 2 + 900 - currY) / (songItemHeight + songItemDistance) / GSetting.WidthRatio);

        // Eight indices are kept: two before currIndex and five after it.
        int[] indexs = new int[]
        {
            currIndex - 2, currIndex - 1,currIndex, currIndex + 1, currIndex + 2, currIndex + 3, currIndex + 4, currIndex + 5
        };
        // remove all song item that is not in indexs
        for (int i = 0; i < allSongItem.Count; i++)
        {
            bool isOutsideWindow = true;
            for (int j = 0; j < indexs.Length; j++)
            {
                if (allSongItem[i].name == "song-" + indexs[j])
                {
                    isOutsideWindow = false;
                    break;
                }
            }
            if (isOutsideWindow)
            {
                SongObject objTemp = allSongItem[i];
                allSongItem.Remove(objTemp);
                objTemp.Recycle();
                // Stepping back after Remove keeps the loop from skipping the item that shifted
                // into slot i.
                i--;
            }
        }
        // add new song item is not exist in allSongItem
        for (int i = 0; i < indexs.Length; i++)
        {
            bool isExist = false;
            for (int j = 0; j < allSongItem.Count; j++)
            {
                if (allSongItem[j].name == "song-" + indexs[i])
                {
                    isExist = true;
                    break;
                }
            }
            // Only indices inside the song list are spawned, so a window near either end creates
            // fewer than eight items.
            if (!isExist &&
                    indexs[i] >= 0 &&
                    indexs[i] <= (GSetting.ListSong.Count - 1))
            {
                LoadSongById(indexs[i]);
            }
        }
    }

    public void LoadSong(bool isFirst)
    {
        isLoadListSongDone = false;
        // Total content height with 450 added. For 10 songs at WidthRatio 1 this is 290 * 10 + 450
        // = 3350.
        levelListHeight = (songItemHeight + songItemDistance) * GSetting.WidthRatio * GSetting.ListSong.Count + 450;
        levelList.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, levelListHeight);
        if (isFirst)
        {
            // Only the first load positions the head item and scrolls the content. Later calls
            // keep the current scroll offset.
            headItem.SetLocalPosition(new Vector3(0, levelListHeight / 2 - 220));
            levelList.SetLocalPosition(new Vector3(0, -levelListHeight / 2 + 960 - 150, 0));
        }
        // Y position of song 0. For height 3350 at WidthRatio 1 it is (3350 - 275) / 2 - 440 =
        // 1097.5, so song 1 sits at 807.5.
        startY = (levelListHeight - songItemHeight * GSetting.WidthRatio) / 2 - 440;
        // recycle all song objects in all file item
        for (int i = 0; i < allSongItem.Count; i++)
        {
            allSongItem[i].Recycle();
        }
        allSongItem.Clear();

        // khởi tạo nhạc 7, id 0 - id 6
        for (int i = 0; i < 7; i++)
        {
            // object pooling
            this.LoadSongById(i);
        }
        isLoadListSongDone = true;
    }

    public SongObject LoadSongById(int id)
    {
        // An id past the end returns null without spawning. Negative ids are filtered by
        // ScrollMoved, not here.
        if (id > GSetting.ListSong.Count - 1) return null;
        isLoadingItem = true;

        // object pooling
        SongObject objItem = songPrefab.Spawn();
        objItem.isMySong = false;
        objItem.name = "song-" + id;
        objItem.transform.SetParent(levelList);
        objItem.transform.SetScale(Vector3.one * GSetting.WidthRatio);
        // Each song sits one scaled row step below the previous one, starting from startY.
        objItem.transform.SetLocalPosition(new Vector3(0, startY - id * (songItemHeight + songItemDistance) * GSetting.WidthRatio, 0));

        objItem.songInfor = GSetting.ListSong[id];
        objItem.Init();

        // Tracked so that ScrollMoved can find the item by name and recycle it later.
        allSongItem.Add(objItem);
        isLoadingItem = false;
        return objItem;
    }

    public void BackupItem()
    {
        // Returns every visible song item to the pool and empties the list.
        for (int i = 0; i < allSongItem.Count; i++)
        {
            allSongItem[i].Recycle();
        }
        allSongItem.Clear();
    }

    private void AniBtnLetgo()
    {
        isAniLetgoRun = true;
        StartCoroutine(_AniBtnLetgo(0.5f));
    }

    private IEnumerator _AniBtnLetgo(float timer)
    {
        // The loop adds deltaTime / timer each frame until it reaches 1, so a 0.5 timer lasts
        // about 0.5 s. A timer of 0 or less clears the flag at once.
        if (timer > 0)
        {
            var t = 0.0f;
            while (t < 1)
            {
                t += Time.deltaTime / timer;
                yield return null;
            }
        }

        isAniLetgoRun = false;
    }
}
