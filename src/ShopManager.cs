/*
 * Runs the shop screen: three panels (ball, road, treasure) that slide sideways when a tab is
 * clicked, and lists built from GSetting.ListShopItem. A tab click goes through Transition, which
 * sets isMoving and currentCenter and starts the slide coroutines. SetMoveTime then clears
 * isMoving and calls OnMoveDone, which hides the panels that are off-screen. An unlock click
 * either pays through Pay or starts a reward ad. After a payment or an ad, the unlock records the
 * item in PlayerData, counts an achievement, refreshes each item's arrow and logs analytics. Start
 * must create the object pools before the Load methods spawn from them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake only while still null, so a second ShopManager leaves the first one as
    /// Instance.
    /// </summary>
    public static ShopManager Instance;
    Button btnBall, btnRoad, btnTreasure;

    #region Ball shop
    public List<BallShopObject> allBallItem;
    /// <summary>
    /// The unlock and select handlers act on selectedBallItem and selectedBallId; this class never
    /// assigns either one beyond the starting id of 1.
    /// </summary>
    public ShopItem selectedBallItem;
    public int selectedBallId = 1;
    List<ShopItem> listBallItem;
    public RectTransform ballList;
    public BallShopObject ballPrefab;
    public Text ballDescription;
    public Button btnBallUnlock, btnBallUnlockAds;
    /// <summary>
    /// Width and gap of one ball card; LoadBallShop uses both to size ballList and place each card.
    /// </summary>
    const float ballItemWidth = 230;
    const float ballItemDistance = 20;
    public Button btnBallSelect;
    public GameObject objBallSelected;
    #endregion

    #region Road shop
    public List<RoadShopObject> allRoadItem;
    /// <summary>
    /// The road handlers read selectedRoadItem and selectedRoadId the same way, and this class
    /// never assigns them either.
    /// </summary>
    public ShopItem selectedRoadItem;
    public int selectedRoadId = 1;
    List<ShopItem> listRoadItem;
    public RectTransform roadList;
    public RoadShopObject roadPrefab;
    public Text roadDescription;
    public Image demoRoadItem;
    public Button btnRoadUnlock, btnRoadUnlockAds;
    const float roadItemWidth = 230;
    const float roadItemDistance = 20;
    public Button btnRoadSelect;
    public GameObject objRoadSelected;
    #endregion

    List<ShopObject> allShopItem;
    List<ShopItem> listTreasureItem;
    public RectTransform shopList;
    public ShopObject shopPrefab;
    /// <summary>
    /// Treasure rows are laid out vertically, and both height and gap are scaled by
    /// GSetting.WidthRatio.
    /// </summary>
    const float shopItemHeight = 195;
    const float shopItemDistance = 40;

    [HideInInspector]
    public Transform ballShopTrans, roadShopTrans, treasureShopTrans, currentCenter;

    /// <summary>
    /// While true, every tab click is ignored, so a second slide cannot start over a running one.
    /// </summary>
    bool isMoving;
    /// <summary>
    /// Each slide takes this long; ShowShop also waits this long before switching tabs.
    /// </summary>
    const float animationTime = 0.2f;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;

        // Parks the whole shop at the right-hand off-screen position until some other code brings
        // it in.
        transform.SetLocalPosition(GSetting.RightPos);
    }

    private void Start()
    {
        // The pools must exist before the Load calls at the end of Start, which Spawn from them.
        ballPrefab.CreatePool(5);
        roadPrefab.CreatePool(5);
        shopPrefab.CreatePool(10);

        ballShopTrans = transform.Find("BallShop");
        roadShopTrans = transform.Find("RoadShop");
        treasureShopTrans = transform.Find("TreasureShop");

        // Each Find chain depends on the exact child names; a missing child makes Find return
        // null, and the next call throws.
        btnBall = transform.Find("TabBar").Find("BtnBall").gameObject.GetComponent<Button>();
        btnRoad = transform.Find("TabBar").Find("BtnRoad").gameObject.GetComponent<Button>();
        btnTreasure = transform.Find("TabBar").Find("BtnTreasure").gameObject.GetComponent<Button>();
        btnBall.onClick.AddListener(BtnBall_Click);
        btnRoad.onClick.AddListener(BtnRoad_Click);
        btnTreasure.onClick.AddListener(BtnTreasure_Click);

        btnBallUnlock = transform.Find("BallShop").Find("BtnUnlock").gameObject.GetComponent<Button>();
        btnBallUnlockAds = transform.Find("BallShop").Find("BtnUnlockADS").gameObject.GetComponent<Button>();

        btnRoadUnlock = transform.Find("RoadShop").Find("BtnUnlock").gameObject.GetComponent<Button>();
        btnRoadUnlockAds = transform.Find("RoadShop").Find("BtnUnlockADS").gameObject.GetComponent<Button>();

        btnBallUnlock.onClick.AddListener(BtnBallUnlock_Click);
        btnBallUnlockAds.onClick.AddListener(BtnBallUnlockADS_Click);

        btnRoadUnlock.onClick.AddListener(BtnRoadUnlock_Click);
        btnRoadUnlockAds.onClick.AddListener(BtnRoadUnlockADS_Click);

        // Unlike the unlock buttons, the select buttons are not looked up by name, so they must
        // already be assigned on the component.
        btnBallSelect.onClick.AddListener(BtnBallSelect_Click);

        btnRoadSelect.onClick.AddListener(BtnRoadSelect_Click);

        // These lists are replaced here, so any contents set in the Inspector are dropped before
        // the first load.
        allBallItem = new List<BallShopObject>();
        allRoadItem = new List<RoadShopObject>();
        allShopItem = new List<ShopObject>();

        // The starting layout puts treasure at the center and the other two panels at the right,
        // inactive; the tab sprites set below highlight treasure to match.
        currentCenter = treasureShopTrans;
        treasureShopTrans.SetLocalPosition(Vector3.zero);
        ballShopTrans.SetLocalPosition(GSetting.RightPos);
        roadShopTrans.SetLocalPosition(GSetting.RightPos);
        ballShopTrans.gameObject.SetActive(false);
        roadShopTrans.gameObject.SetActive(false);

        btnBall.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
        btnRoad.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
        btnTreasure.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_6");

        // Each Load call recycles whatever that list already holds before spawning, so calling
        // them again later is allowed.
        LoadBallShop();
        LoadRoadShop();
        LoadTreasureShop();
    }

    public void ShowShop(ShopType shopType)
    {
        // Runs as a coroutine so the tab switch happens after the delay; if the requested panel is
        // already centered, the click handler returns and nothing changes.
        StartCoroutine(_ShowShop(shopType));
    }

    IEnumerator _ShowShop(ShopType shopType)
    {
        yield return new WaitForSeconds(animationTime);//wait for close done.
        if(shopType == ShopType.BALL)
            BtnBall_Click();
        else if (shopType == ShopType.ROAD)
            BtnRoad_Click();
        else if (shopType == ShopType.TREASURE)
            BtnTreasure_Click();
    }

    /// <summary>
    /// Called only after a slide ends; it deactivates the two panels that are not centered.
    /// Transition reactivates the pair it moves.
    /// </summary>
    void OnMoveDone()
    {
        if (currentCenter == ballShopTrans)
        {
            roadShopTrans.gameObject.SetActive(false);
            treasureShopTrans.gameObject.SetActive(false);
        }
        else if (currentCenter == roadShopTrans)
        {
            ballShopTrans.gameObject.SetActive(false);
            treasureShopTrans.gameObject.SetActive(false);
        }
        else if (currentCenter == treasureShopTrans)
        {
            ballShopTrans.gameObject.SetActive(false);
            roadShopTrans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the ball panel at the center and the other two at the right and highlights the ball
    /// tab. It changes neither currentCenter nor which panels are active.
    /// </summary>
    void ResetValue()
    {
        ballShopTrans.SetLocalPosition(Vector3.zero);
        roadShopTrans.SetLocalPosition(GSetting.RightPos);
        treasureShopTrans.SetLocalPosition(GSetting.RightPos);
        btnBall.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_6");
        btnRoad.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
        btnTreasure.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
    }

    /// <summary>
    /// Rebuilds only the list of the panel that is now centered, chosen by comparing currentCenter.
    /// </summary>
    public void ReloadCurrShop()
    {
        if (currentCenter == ballShopTrans)
        {
            LoadBallShop();
        }
        else if (currentCenter == roadShopTrans)
        {
            LoadRoadShop();
        }
        else if (currentCenter == treasureShopTrans)
        {
            LoadTreasureShop();
        }
    }

    /// <summary>
    /// The 3D ball preview is shown only while the ball panel is centered; any other panel hides
    /// it.
    /// </summary>
    public void CheckShow3DBall()
    {
        if (currentCenter == ballShopTrans)
            View3DBall.Instance.Show3DBall(0.4f);
        else
            View3DBall.Instance.Hide3DBall();
    }

    /// <summary>
    /// The panels are ordered ball, road, treasure from left to right. Moving toward a panel
    /// further right passes forward = true. Coming to ball is always backward, so from road the
    /// road panel slides right and ball enters from the left.
    /// </summary>
    void BtnBall_Click()
    {
        if (isMoving || currentCenter == ballShopTrans)
            return;       

        if (currentCenter == roadShopTrans)
        {
            Transition(roadShopTrans, ballShopTrans, false);
        }
        else
        {
            Transition(treasureShopTrans, ballShopTrans, false);
        }

        SetButton(ShopType.BALL);
        View3DBall.Instance.Show3DBall(0.3f);
    }

    void BtnRoad_Click()
    {
        if (isMoving || currentCenter == roadShopTrans)
            return;

        // From ball to road moves right (forward); from treasure back to road moves left.
        if (currentCenter == ballShopTrans)
        {
            Transition(ballShopTrans, roadShopTrans, true);
        }
        else
        {
            Transition(treasureShopTrans, roadShopTrans, false);
        }
        SetButton(ShopType.ROAD);
        View3DBall.Instance.Hide3DBall();
    }

    void BtnTreasure_Click()
    {
        if (isMoving || currentCenter == treasureShopTrans)
            return;

        // Treasure is the rightmost panel, so arriving from either other panel is forward.
        if (currentCenter == ballShopTrans)
        {
            Transition(ballShopTrans, treasureShopTrans, true);
        }
        else
        {
            Transition(roadShopTrans, treasureShopTrans, true);
        }

        SetButton(ShopType.TREASURE);
        View3DBall.Instance.Hide3DBall();
    }
    /// <summary>
    /// currentCenter is set before anything moves, so handlers and ReloadCurrShop already see the
    /// target panel during the slide. Both panels are activated and snapped to their start spots.
    /// The outgoing panel then slides out to the side opposite the incoming one. Example: forward =
    /// true sends from to LeftPos while to starts at RightPos and slides to zero.
    /// </summary>
    void Transition(Transform from, Transform to, bool forward)
    {
        currentCenter = to;

        SoundManager.instance.Play(SoundKey.CLICK);

        isMoving = true;
        from.gameObject.SetActive(true);
        to.gameObject.SetActive(true);
        from.SetLocalPosition(Vector3.zero);
        to.SetLocalPosition(forward ? GSetting.RightPos : GSetting.LeftPos);
        MoveToPos(from, forward ? GSetting.LeftPos : GSetting.RightPos, animationTime);
        MoveToPos(to, Vector3.zero, animationTime);
        // Clears isMoving and hides the idle panels once the slide is over.
        StartCoroutine(SetMoveTime(animationTime));
    }

    /// <summary>
    /// Gives the active tab the "btn_bg_6" sprite and sets the other two to "transparent".
    /// </summary>
    void SetButton(ShopType shopType)
    {
        switch (shopType)
        {
            case ShopType.BALL:
                btnBall.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_6");
                btnRoad.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
                btnTreasure.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
                break;
            case ShopType.ROAD:
                btnBall.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
                btnRoad.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_6");
                btnTreasure.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
                break;
            case ShopType.TREASURE:
                btnBall.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
                btnRoad.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
                btnTreasure.gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_6");
                break;
        }
    }

    /// <summary>
    /// Places the chosen panel at the center and the other two at RightPos with no animation; it
    /// changes neither currentCenter nor active state.
    /// </summary>
    void SetBaseTransform(ShopType shopType)
    {
        switch (shopType)
        {
            case ShopType.BALL:
                ballShopTrans.SetLocalPosition(Vector3.zero);
                roadShopTrans.SetLocalPosition(GSetting.RightPos);
                treasureShopTrans.SetLocalPosition(GSetting.RightPos);
                break;
            case ShopType.ROAD:
                ballShopTrans.SetLocalPosition(GSetting.RightPos);
                roadShopTrans.SetLocalPosition(Vector3.zero);
                treasureShopTrans.SetLocalPosition(GSetting.RightPos);
                break;
            case ShopType.TREASURE:
                ballShopTrans.SetLocalPosition(GSetting.RightPos);
                roadShopTrans.SetLocalPosition(GSetting.RightPos);
                treasureShopTrans.SetLocalPosition(Vector3.zero);
                break;
        }
    }

    /// <summary>
    /// Checks the balance for the item's own PriceType and, if it is enough, stores the lowered
    /// balance through SetIntValue under that currency's key. Price is cast to int for the
    /// subtraction. If the balance is short, nothing is charged, PremiumShop opens for that
    /// currency, and the result is false. Any other PriceType returns false without opening
    /// anything.
    /// </summary>
    bool Pay(ShopItem item, Currency type)
    {
        bool isSuccess = false;
        if (item.PriceType == Currency.GOLD)
        {
            if (PlayerData.Instance.Gold >= item.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold - (int)item.Price);
                isSuccess = true;
            }
            else
            {
                PremiumShop.Instance.Init(ShopType.NONE, Currency.GOLD);
            }
        }
        else if (item.PriceType == Currency.DIAMOND)
        {
            if (PlayerData.Instance.Diamon >= item.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon - (int)item.Price);
                isSuccess = true;
            }
            else
            {
                PremiumShop.Instance.Init(ShopType.NONE, Currency.DIAMOND);
            }
        }
        else if (item.PriceType == Currency.LIVE)
        {
            if (PlayerData.Instance.Live >= item.Price)
            {
                PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live - (int)item.Price);
                isSuccess = true;
            }
            else
            {
                PremiumShop.Instance.Init(ShopType.NONE, Currency.LIVE);
            }
        }

        return isSuccess;
    }

    void BtnBallUnlock_Click()
    {
        // The buy sound plays before the owned check, so clicking an item already owned still
        // plays it.
        SoundManager.instance.Play(SoundKey.BUY);
        if (PlayerData.Instance.UnlockedBall.Contains(selectedBallId))
            return;

        // The charge is decided by selectedBallItem.PriceType inside Pay.
        bool isDone = Pay(selectedBallItem, Currency.BALL);

        if (isDone)
        {
            // On success the unlock buttons are hidden and the select button is shown before the
            // unlock is stored.
            btnBallUnlock.gameObject.SetActive(false);
            btnBallUnlockAds.gameObject.SetActive(false);
            btnBallSelect.gameObject.SetActive(true);
            PlayerData.Instance.UnlockBall(selectedBallId);

            AchievementData.SetInt(AchievementType.BUY_BALL, AchievementData.GetInt(AchievementType.BUY_BALL) + 1);

            // Every card reloads its arrow, because the unlock can change what any of them shows.
            for (int i = 0; i<allBallItem.Count; i++)
            {
                allBallItem[i].LoadArrow();
            }

            // Reports the first BALL entry whose Earn equals the selected id, with a price of 0;
            // later matches are skipped.
            foreach (var item in GSetting.ListShopItem)
            {
                if (item.EarnType == Currency.BALL && (int)item.Earn == selectedBallId)
                {
                    AnalyticHelper.Item_Buy(item.Name, item.EarnType.ToString(), 0);
                    break;
                }
            }
        }
    }

    void BtnBallUnlockADS_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        if (PlayerData.Instance.UnlockedBall.Contains(selectedBallId))
            return;

        // Nothing is unlocked here; the unlock steps live in OnBallUnlockAdsDone, which is public
        // so code outside this class can call it.
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCK_BALL, null, true);
    }

    /// <summary>
    /// Repeats the paid unlock path without Pay. It reads selectedBallId when it runs, not when the
    /// ad began.
    /// </summary>
    public void OnBallUnlockAdsDone()
    {
        btnBallUnlock.gameObject.SetActive(false);
        btnBallUnlockAds.gameObject.SetActive(false);
        btnBallSelect.gameObject.SetActive(true);
        PlayerData.Instance.UnlockBall(selectedBallId);

        AchievementData.SetInt(AchievementType.BUY_BALL, AchievementData.GetInt(AchievementType.BUY_BALL) + 1);

        for (int i = 0; i < allBallItem.Count; i++)
        {
            allBallItem[i].LoadArrow();
        }

        foreach (var item in GSetting.ListShopItem)
        {
            if (item.EarnType == Currency.BALL && (int)item.Earn == selectedBallId)
            {
                AnalyticHelper.Item_Buy(item.Name, item.EarnType.ToString(), 0);
                break;
            }
        }
    }

    /// <summary>
    /// Stores the chosen ball as current and swaps the select button for the selected marker, then
    /// logs usage for the first matching shop entry.
    /// </summary>
    void BtnBallSelect_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        PlayerData.Instance.SetCurrBall(selectedBallId);
        btnBallSelect.gameObject.SetActive(false);
        objBallSelected.SetActive(true);

        foreach (var item in GSetting.ListShopItem)
        {
            if (item.EarnType == Currency.BALL && (int)item.Earn == selectedBallId)
            {
                AnalyticHelper.Item_Usage(item.Name, item.EarnType.ToString());
                break;
            }
        }
    }

    /// <summary>
    /// Same flow as the ball unlock, using the road id, the UnlockedRoad check and the BUY_ROAD
    /// achievement.
    /// </summary>
    void BtnRoadUnlock_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        if (PlayerData.Instance.UnlockedRoad.Contains(selectedRoadId))
            return;

        bool isDone = Pay(selectedRoadItem, Currency.ROAD);

        if (isDone)
        {
            btnRoadUnlock.gameObject.SetActive(false);
            btnRoadUnlockAds.gameObject.SetActive(false);
            btnRoadSelect.gameObject.SetActive(true);
            PlayerData.Instance.UnlockRoad(selectedRoadId);

            AchievementData.SetInt(AchievementType.BUY_ROAD, AchievementData.GetInt(AchievementType.BUY_ROAD) + 1);

            for (int i = 0; i < allRoadItem.Count; i++)
            {
                allRoadItem[i].LoadArrow();
            }

            foreach (var item in GSetting.ListShopItem)
            {
                if (item.EarnType == Currency.ROAD && (int)item.Earn == selectedRoadId)
                {
                    AnalyticHelper.Item_Buy(item.Name, item.EarnType.ToString(), 0);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only starts the reward ad; the road unlock itself happens in OnRoadUnlockAdsDone.
    /// </summary>
    void BtnRoadUnlockADS_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        if (PlayerData.Instance.UnlockedRoad.Contains(selectedRoadId))
            return;

        AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCK_ROAD, null, true);
    }

    /// <summary>
    /// Mirrors OnBallUnlockAdsDone for roads and reads selectedRoadId when it is called.
    /// </summary>
    public void OnRoadUnlockAdsDone()
    {
        btnRoadUnlock.gameObject.SetActive(false);
        btnRoadUnlockAds.gameObject.SetActive(false);
        btnRoadSelect.gameObject.SetActive(true);
        PlayerData.Instance.UnlockRoad(selectedRoadId);

        AchievementData.SetInt(AchievementType.BUY_ROAD, AchievementData.GetInt(AchievementType.BUY_ROAD) + 1);

        for (int i = 0; i < allRoadItem.Count; i++)
        {
            allRoadItem[i].LoadArrow();
        }

        foreach (var item in GSetting.ListShopItem)
        {
            if (item.EarnType == Currency.ROAD && (int)item.Earn == selectedRoadId)
            {
                AnalyticHelper.Item_Buy(item.Name, item.EarnType.ToString(), 0);
                break;
            }
        }
    }

    /// <summary>
    /// Stores the chosen road as current and swaps the select button for the selected marker.
    /// </summary>
    void BtnRoadSelect_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        PlayerData.Instance.SetCurrRoad(selectedRoadId);
        btnRoadSelect.gameObject.SetActive(false);
        objRoadSelected.SetActive(true);

        foreach (var item in GSetting.ListShopItem)
        {
            if (item.EarnType == Currency.ROAD && (int)item.Earn == selectedRoadId)
            {
                AnalyticHelper.Item_Usage(item.Name, item.EarnType.ToString());
                break;
            }
        }
    }

    /// <summary>
    /// The extra 0.1 s lets both _MoveToPos coroutines snap to their final spots before OnMoveDone
    /// deactivates panels.
    /// </summary>
    IEnumerator SetMoveTime(float timer)
    {
        yield return new WaitForSeconds(timer + 0.1f);
        isMoving = false;
        OnMoveDone();
    }

    /// <summary>
    /// Filters BALL entries from GSetting.ListShopItem in their list order and lays one card out
    /// per entry.
    /// </summary>
    void LoadBallShop()
    {
        listBallItem = new List<ShopItem>();
        for (int i = 0; i < GSetting.ListShopItem.Count; i++)
        {
            if (GSetting.ListShopItem[i].ShopType == ShopType.BALL)
            {
                listBallItem.Add(GSetting.ListShopItem[i]);
            }
        }

        // Example with 6 balls: (230 + 20) * 6 + 3 * 20 = 1560 wide.
        float listWidth = (ballItemWidth + ballItemDistance) * listBallItem.Count + 3 * ballItemDistance;
        ballList.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, listWidth);

        // With 1560 wide, the list x is (1560 - ScreenWidth) / 2 + 30.
        ballList.SetLocalPosition(new Vector3((listWidth - GSetting.ScreenWidth) / 2 + 30, 0, 0));

        // For 1560 the first card sits at -(1560 - 230) / 2 + 30 = -635. Card i is at -635 + 250 *
        // i, so the sixth card is at 615.
        float startPosX = -(listWidth - ballItemWidth) / 2 + 30;

        // Old cards go back to the pool first, so Spawn below can reuse them.
        for (int i = 0; i < allBallItem.Count; i++)
        {
            allBallItem[i].Recycle();
        }
        allBallItem.Clear();

        for (int i = 0; i < listBallItem.Count; i++)
        {
            BallShopObject item = ballPrefab.Spawn();
            item.transform.SetParent(ballList.transform);
            item.transform.SetScale(Vector3.one);
            item.transform.SetLocalPosition(new Vector3(startPosX + i * (ballItemWidth + ballItemDistance), 0, 0));
            item.itemInfor = listBallItem[i];
            item.Init();
            allBallItem.Add(item);
        }

        //set current ball selected
        foreach (var item in allBallItem)
        {
            // The first card whose Earn equals CurrBall gets OnSelect; if none matches, no card is
            // selected.
            if (item.itemInfor.Earn == PlayerData.Instance.CurrBall)
            {
                item.OnSelect();
                break;
            }
        }
    }

    /// <summary>
    /// Same layout as LoadBallShop, using ROAD entries and the road sizes.
    /// </summary>
    void LoadRoadShop()
    {
        listRoadItem = new List<ShopItem>();
        for (int i = 0; i < GSetting.ListShopItem.Count; i++)
        {
            if (GSetting.ListShopItem[i].ShopType == ShopType.ROAD)
            {
                listRoadItem.Add(GSetting.ListShopItem[i]);
            }
        }

        // Example with 4 roads: 250 * 4 + 60 = 1060 wide, and the first card is at -(1060 - 230) /
        // 2 + 30 = -385.
        float listWidth = (roadItemWidth + roadItemDistance) * listRoadItem.Count + 3 * roadItemDistance;
        roadList.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, listWidth);

        roadList.SetLocalPosition(new Vector3((listWidth - GSetting.ScreenWidth) / 2 + 30, 0, 0));

        float startPosX = -(listWidth - roadItemWidth) / 2 + 30;

        for (int i = 0; i < allRoadItem.Count; i++)
        {
            allRoadItem[i].Recycle();
        }
        allRoadItem.Clear();

        for (int i = 0; i < listRoadItem.Count; i++)
        {
            RoadShopObject item = roadPrefab.Spawn();
            item.transform.SetParent(roadList.transform);
            item.transform.SetScale(Vector3.one);
            item.transform.SetLocalPosition(new Vector3(startPosX + i * (roadItemWidth + roadItemDistance), 0, 0));
            item.itemInfor = listRoadItem[i];
            item.Init();
            allRoadItem.Add(item);
        }

        //set current road selected
        foreach (var item in allRoadItem)
        {
            // The first card whose Earn equals CurrRoad is marked selected.
            if (item.itemInfor.Earn == PlayerData.Instance.CurrRoad)
            {
                item.OnSelect();
                break;
            }
        }
    }

    /// <summary>
    /// Public, so the treasure list can be rebuilt from outside. It stacks TREASURE rows top-down
    /// with no extra margin, unlike the horizontal lists.
    /// </summary>
    public void LoadTreasureShop()
    {
        listTreasureItem = new List<ShopItem>();
        for (int i = 0; i < GSetting.ListShopItem.Count; i++)
        {
            if (GSetting.ListShopItem[i].ShopType == ShopType.TREASURE)
            {
                listTreasureItem.Add(GSetting.ListShopItem[i]);
            }
        }

        // Example: WidthRatio 1 with 4 rows gives (195 + 40) * 4 = 940.
        float listHeight = (shopItemHeight + shopItemDistance) * GSetting.WidthRatio * listTreasureItem.Count;
        shopList.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, listHeight);
        // Subtracting half the list height from half the parent height lines the list's top up
        // with the parent's top; with a parent 1200 tall and a list 940 tall, posY = 600 - 470 =
        // 130.
        float posY = shopList.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta.y / 2 - listHeight / 2;
        Debug.Log("listHeight: " + listHeight + " - " + posY);
        shopList.SetLocalPosition(new Vector3(0, posY, 0));

        // For 940 the first row is at (940 - 195) / 2 = 372.5. Row i is at 372.5 - 235 * i, so the
        // fourth row is at -332.5.
        float startPosY = (listHeight - shopItemHeight * GSetting.WidthRatio) / 2;
        for (int i = 0; i < allShopItem.Count; i++)
        {
            allShopItem[i].Recycle();
        }
        allShopItem.Clear();

        for (int i = 0; i < listTreasureItem.Count; i++)
        {
            ShopObject item = shopPrefab.Spawn();
            item.transform.SetParent(shopList.transform);
            // Rows are scaled by WidthRatio, matching the scaled spacing used for their positions.
            item.transform.SetScale(Vector3.one * GSetting.WidthRatio);
            item.transform.SetLocalPosition(new Vector3(0, startPosY - i * (shopItemHeight + shopItemDistance) * GSetting.WidthRatio, 0));
            item.itemInfor = listTreasureItem[i];
            item.Init(false);
            allShopItem.Add(item);
        }
    }

    /// <summary>
    /// Returns every spawned card and row to its pool and empties all three lists; a later Load
    /// call spawns them again.
    /// </summary>
    public void BackupItem()
    {
        for (int i = 0; i < allBallItem.Count; i++)
        {
            allBallItem[i].Recycle();
        }
        allBallItem.Clear();
        for (int i = 0; i < allRoadItem.Count; i++)
        {
            allRoadItem[i].Recycle();
        }
        allRoadItem.Clear();
        for (int i = 0; i < allShopItem.Count; i++)
        {
            allShopItem[i].Recycle();
        }
        allShopItem.Clear();
    }
    #region Move
    /// <summary>
    /// Public, and it starts a coroutine on this component, so the move stops if this object is
    /// disabled.
    /// </summary>
    public void MoveToPos(Transform trans, Vector3 pos, float timer)
    {
        StartCoroutine(_MoveToPos(trans, pos, timer));
    }

    /// <summary>
    /// oldPos is captured once, so the move is a straight line from where the transform was when it
    /// started.
    /// </summary>
    IEnumerator _MoveToPos(Transform trans, Vector3 pos, float timer)
    {
        Vector3 oldPos = trans.localPosition;
        if (timer > 0f)
        {
            float t = 0f;
            while (t < 1f)
            {
                // t grows by deltaTime / timer each frame and can pass 1 on the last frame, which
                // Vector3.Lerp clamps.
                t += Time.deltaTime / timer;
                trans.SetLocalPosition(Vector3.Lerp(oldPos, pos, t));
                yield return null;
            }
        }
        // The final snap fixes the exact target and also covers a timer of zero or below, where
        // the loop is skipped.
        trans.SetLocalPosition(pos);
    }
    #endregion
}
