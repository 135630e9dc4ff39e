/*
 * A currency shop popup that filters the shared shop item list into listItem (treasure items for
 * one currency, or ad-priced free items) and lays them out as pooled ShopObject rows in a scroll
 * list. Init picks the background, viewport size and balance display for the currency, loads the
 * matching list, then fades the dim background and popup in. Closing fades out and reopens the
 * continue-play prompt if one exists. CompletePurchase indexes the currently loaded listItem, so
 * it depends on the last load call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PremiumShop : SettingUI {
    public static PremiumShop Instance;
    Text title;
    public Button btnCloseSub;
    Image popupBg;

    public RectTransform shopList;
    public RectTransform viewPort;
    List<ShopItem> listItem;

    public ShopObject shopPrefab;
    public List<ShopObject> allShopItem;
    /// <summary>
    /// Each row takes its height plus the gap: 235 units per item in the list layout.
    /// </summary>
    const float shopItemHeight = 195f;
    const float shopItemDistance = 40f;

    public Image sprCurrency;
    public Text lbCurrency;

    /// <summary>
    /// Passed to every spawned row's Init; set by the free-shop and currency loaders but left as it
    /// was by LoadShopByType.
    /// </summary>
    public bool isFreeShop;

    [HideInInspector]
    public int processId = -1;

    private void Awake() {
        if (Instance == null) Instance = this;
    }

    /// <summary>
    /// popupBg and title are found here, so Init or any loader called before Start has run would
    /// use them unset.
    /// </summary>
    void Start() {
        SettingWindow();
        popupBg = window.Find("Background").gameObject.GetComponent<Image>();
        title = popupBg.transform.Find("Title").gameObject.GetComponent<Text>();
        btnCloseSub.onClick.AddListener(BtnCloseSub_Click);
    }

    /// <summary>
    /// Currency takes priority: gold, diamond and live load treasure items for that currency, while
    /// NONE with a shop type loads the free shop; NONE with no shop type loads nothing and keeps
    /// the previous rows.
    /// </summary>
    public void Init(ShopType shopType = ShopType.NONE, Currency currency = Currency.NONE) {
        window.gameObject.SetActive(true);
        switch (currency) {
            case Currency.GOLD:
                popupBg.sprite = UISupport.Instance.bgAtlas.GetSprite("bg_popup_shop_other");
                popupBg.transform.SetLocalPosition(new Vector3(0f, 30f, 0f));
                popupBg.SetNativeSize();
                viewPort.transform.SetLocalPosition(new Vector3(0, -95f, 0));
                // Gold and live use a 1000-unit viewport, diamond a 1265-unit one; LoadContent
                // compares the list height against this value to decide whether to scroll-offset
                // the list.
                viewPort.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1000f);
                sprCurrency.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                lbCurrency.text = PlayerData.Instance.Gold.ToString();
                break;
            case Currency.DIAMOND:
                popupBg.sprite = UISupport.Instance.bgAtlas.GetSprite("bg_popup_shop_diamon");
                popupBg.transform.SetLocalPosition(new Vector3(0f, 85f, 0f));
                popupBg.SetNativeSize();
                viewPort.transform.SetLocalPosition(new Vector3(0f, -95f, 0f));
                viewPort.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1265f);
                sprCurrency.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                lbCurrency.text = PlayerData.Instance.Diamon.ToString();
                break;
            case Currency.LIVE:
                popupBg.sprite = UISupport.Instance.bgAtlas.GetSprite("bg_popup_shop_other");
                popupBg.transform.SetLocalPosition(new Vector3(0f, 30f, 0f));
                popupBg.SetNativeSize();
                viewPort.transform.SetLocalPosition(new Vector3(0, -95f, 0));
                viewPort.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1000f);
                sprCurrency.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                lbCurrency.text = PlayerData.Instance.Live.ToString();
                break;
            case Currency.NONE:
                if (shopType != ShopType.NONE) {
                    sprCurrency.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                    lbCurrency.text = PlayerData.Instance.Diamon.ToString();
                    isFreeShop = true;
                    LoadFreeShop();
                }
                break;
        }

        if (currency != Currency.NONE) {
            isFreeShop = false;
            LoadShopByCurrency(currency);
        }

        FadeIn();
        SoundManager.instance.Play(SoundKey.POPUP_OPEN);
        ShowUI();
    }

    void FadeIn() {
        // StopAllCoroutines stops every coroutine on this component, so a new fade cancels one
        // still running instead of both writing alpha each frame.
        StopAllCoroutines();
        StartCoroutine(_FadeInAnimation(moveTime));
    }

    void FadeOut() {
        StopAllCoroutines();
        StartCoroutine(_FadeOutAnimation(moveTime));
    }

    private void BtnCloseSub_Click() {
        SoundManager.instance.Play(SoundKey.CLICK);
        FadeOut();
        if (ContinuePlay.instance != null) {
            ContinuePlay.instance.ShowWindow(moveTime);
            ContinuePlay.instance.isShowNotice = false;
        }
        BtnClose_Click();
    }

    IEnumerator _FadeInAnimation(float timer) {
        Color bgColor = Color.black;
        Color popupColor = Color.white;
        Image bg = window.gameObject.GetComponent<Image>();
        bgColor.a = 0;
        bg.color = bgColor;
        popupColor.a = 0;
        popupBg.color = popupColor;
        // With a zero or negative timer the loop is skipped and only the final assignments below
        // apply, giving an instant change.
        if (timer > 0) {
            float t = 0;
            while (t < 1) {
                t += Time.deltaTime / timer;
                // The dim background goes up to 0.7 alpha while the popup frame goes to full
                // opacity.
                bgColor.a = Mathf.Lerp(0, 0.7f, t);
                bg.color = bgColor;
                popupColor.a = Mathf.Lerp(0, 1, t);
                popupBg.color = popupColor;
                yield return null;
            }
        }
        bgColor.a = 0.7f;
        bg.color = bgColor;
        popupColor.a = 1;
        popupBg.color = popupColor;
    }

    IEnumerator _FadeOutAnimation(float timer) {
        Color bgColor = Color.black;
        Color popupColor = Color.white;
        Image bg = window.gameObject.GetComponent<Image>();
        bgColor.a = 0.7f;
        bg.color = bgColor;
        popupColor.a = 1;
        popupBg.color = popupColor;
        if (timer > 0) {
            float t = 0;
            while (t < 1) {
                t += Time.deltaTime / timer;
                bgColor.a = Mathf.Lerp(0.7f, 0, t);
                bg.color = bgColor;
                popupColor.a = Mathf.Lerp(1f, 0, t);
                popupBg.color = popupColor;
                yield return null;
            }
        }
        bgColor.a = 0;
        bg.color = bgColor;
        popupColor.a = 0;
        popupBg.color = popupColor;
    }

    public void LoadShopByCurrency(Currency currency) {
        isFreeShop = false;
        // The title is the enum name plus "S", e.g. GOLD becomes "GOLDS".
        title.text = currency.ToString() + "S";
        listItem = new List<ShopItem>();
        for (int i = 0; i < GSetting.ListShopItem.Count; i++) {
            // The lives shop also lists treasure items that grant LIVE24H or VIP, not just LIVE.
            if (currency == Currency.LIVE) {
                if ((GSetting.ListShopItem[i].ShopType == ShopType.TREASURE && GSetting.ListShopItem[i].EarnType == Currency.LIVE) ||
                    (GSetting.ListShopItem[i].ShopType == ShopType.TREASURE && GSetting.ListShopItem[i].EarnType == Currency.LIVE24H) ||
                    (GSetting.ListShopItem[i].ShopType == ShopType.TREASURE && GSetting.ListShopItem[i].EarnType == Currency.VIP)) 
                {
                    listItem.Add(GSetting.ListShopItem[i]);
                }
            } else {
                if (GSetting.ListShopItem[i].ShopType == ShopType.TREASURE && GSetting.ListShopItem[i].EarnType == currency)
                    listItem.Add(GSetting.ListShopItem[i]);
            }
        }
        LoadContent();
    }

    public void LoadFreeShop() {
        isFreeShop = true;
        title.text = LocalizationManager.instance.GetString("FREE_ITEMS");
        listItem = new List<ShopItem>();
        for (int i = 0; i < GSetting.ListShopItem.Count; i++) {
            if (GSetting.ListShopItem[i].PriceType == Currency.ADS) {
                if (GSetting.ListShopItem[i].EarnType == Currency.BALL) {
                    // Ball and road rewards use Earn as the item id and are left out once the
                    // player already owns them; other ad-priced rewards are always listed.
                    if (!PlayerData.Instance.UnlockedBall.Contains((int)GSetting.ListShopItem[i].Earn)) {
                        listItem.Add(GSetting.ListShopItem[i]);
                    }
                } else if (GSetting.ListShopItem[i].EarnType == Currency.ROAD) {
                    if (!PlayerData.Instance.UnlockedRoad.Contains((int)GSetting.ListShopItem[i].Earn)) {
                        listItem.Add(GSetting.ListShopItem[i]);
                    }
                } else {
                    listItem.Add(GSetting.ListShopItem[i]);
                }
            }
        }
        LoadContent();
    }

    /// <summary>
    /// Filters by shop type only; the title changes only for the free type, and isFreeShop keeps
    /// its previous value.
    /// </summary>
    public void LoadShopByType(ShopType shopType) {
        if (shopType == ShopType.FREE) {
            title.text = LocalizationManager.instance.GetString("FREE_ITEMS");
        }
        listItem = new List<ShopItem>();
        for (int i = 0; i < GSetting.ListShopItem.Count; i++) {
            if (GSetting.ListShopItem[i].ShopType == shopType) {
                listItem.Add(GSetting.ListShopItem[i]);
            }
        }
        LoadContent();
    }

    #region Load Item
    public void LoadContent() {
        Debug.Log("Shop Count: " + GSetting.ListShopItem.Count);
        // A null list (no loader called yet) leaves the current rows untouched.
        if (listItem != null) {
            // Example: 4 items give 940; in a 1000-unit viewport that fits, so the list sits at 0.
            // With 6 items, 1410 exceeds 1000, so the list moves to 500 - 705 = -205, putting its
            // top at the viewport's top.
            float _height = (shopItemHeight + shopItemDistance) * listItem.Count;
            shopList.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height);
            if (_height <= viewPort.sizeDelta.y) {
                shopList.SetLocalPosition(Vector3.zero);
            } else {
                shopList.SetLocalPosition(new Vector3(0f, viewPort.sizeDelta.y / 2f - _height / 2f, 0f));
            }
            // Centres the rows on the list: with 4 items _space is (940 - 195) / 2 = 372.5, so
            // rows sit at 372.5, 137.5, -97.5 and -332.5.
            float _space = (_height - shopItemHeight) / 2f;
            // Previous rows are handed back with Recycle before new ones are spawned, so reloading
            // does not pile up rows.
            for (int i = 0; i < allShopItem.Count; i++) {
                allShopItem[i].Recycle();
            }
            allShopItem.Clear();
            for (int i = 0; i < listItem.Count; i++) {
                ShopObject _shopItem = shopPrefab.Spawn();
                _shopItem.transform.SetParent(shopList.transform);
                _shopItem.transform.SetScale(Vector3.one);
                _shopItem.transform.SetLocalPosition(new Vector3(0, _space - i * (shopItemHeight + shopItemDistance), 0));
                _shopItem.itemInfor = listItem[i];
                _shopItem.Init(isFreeShop);
                allShopItem.Add(_shopItem);
            }
        }
    }

    /// <summary>
    /// id is an index into the currently filtered listItem, not into the global shop list; only
    /// diamond rewards are credited here and every other earn type does nothing.
    /// </summary>
    public void CompletePurchase(int id) {
        ShopItem _currentItem = listItem[id];
        Debug.Log(id + " - " + _currentItem.EarnType);
        switch (_currentItem.EarnType) {
            case Currency.DIAMOND:
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + (int)_currentItem.Earn);
                break;
            default:
                break;
        }
    }
    #endregion
}
