/*
 * A shop card that draws one ShopItem and handles buying it. Init finds the child widgets,
 * registers the three click handlers once and shows the pay button that fits the price type. It
 * then sets the icon, its size and the labels from the earn type, and swaps a button for the
 * received label when the reward is already owned or still on cooldown. For gold, diamonds and
 * lives the icon tier comes from how many treasure entries of that earn type in
 * GSetting.ListShopItem lie at or before this item. Purchases deduct currency through PlayerData,
 * go to InAppPurchaser, or start a reward ad through AdsManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopObject : MonoBehaviour
{
    public ShopItem itemInfor;
    Image icon;
    Text earn;
    Text earnType;
    Button btnPayUSD;
    Button btnPayADS;
    Button btnPay;
    Text payADSValue;
    Text lbReceived;
    public bool IsFreeShop;
    /// <summary>
    /// Guards the listener registration so repeated Init calls on the same card add each handler
    /// once.
    /// </summary>
    bool isLoaded;

    public void Init(bool isFreeShop)
    {
        IsFreeShop = isFreeShop;
        icon = transform.Find("Icon").gameObject.GetComponent<Image>();
        earn = transform.Find("Value").gameObject.GetComponent<Text>();
        earnType = transform.Find("Type").gameObject.GetComponent<Text>();
        btnPay = transform.Find("BtnPay").gameObject.GetComponent<Button>();
        btnPayUSD = transform.Find("BtnPayUSD").gameObject.GetComponent<Button>();
        btnPayADS = transform.Find("BtnPayADS").gameObject.GetComponent<Button>();
        payADSValue = btnPayADS.transform.Find("Value").Find("Lb").gameObject.GetComponent<Text>();
        lbReceived = transform.Find("LbReceived").gameObject.GetComponent<Text>();
        // The received label starts hidden on every Init; only the ownership and cooldown checks
        // below show it again.
        lbReceived.gameObject.SetActive(false);

        if (!isLoaded)
        {
            isLoaded = true;
            btnPay.onClick.AddListener(BtnPay_Click);
            btnPayUSD.onClick.AddListener(BtnPayUSD_Click);
            btnPayADS.onClick.AddListener(BtnPayADS_Click);
        }

        // For ADS, USD, GOLD, DIAMOND and LIVE prices exactly one of the three pay buttons is
        // turned on here.
        if (itemInfor.PriceType == Currency.ADS)
        {
            btnPay.gameObject.SetActive(false);
            btnPayUSD.gameObject.SetActive(false);
            btnPayADS.gameObject.SetActive(true);

            // The ad count is shown only when more than one ad is needed: Price 3 shows "3", while
            // Price 1 hides the counter.
            if (itemInfor.Price > 1)
            {
                payADSValue.transform.parent.gameObject.SetActive(true);
                payADSValue.text = itemInfor.Price.ToString();
            }
            else
            {
                payADSValue.transform.parent.gameObject.SetActive(false);
            }
        }
        else if (itemInfor.PriceType == Currency.USD)
        {
            btnPay.gameObject.SetActive(false);
            btnPayUSD.gameObject.SetActive(true);
            btnPayADS.gameObject.SetActive(false);
            // The USD price is shown with a dollar sign, so Price 2 reads "$2".
            btnPayUSD.transform.Find("Value").gameObject.GetComponent<Text>().text = "$" + itemInfor.Price.ToString();
        }
        else
        {
            // A price type outside these three, such as NONE, leaves all three buttons as they
            // were.
            if (itemInfor.PriceType == Currency.DIAMOND || itemInfor.PriceType == Currency.LIVE || itemInfor.PriceType == Currency.GOLD)
            {
                btnPay.gameObject.SetActive(true);
                btnPayUSD.gameObject.SetActive(false);
                btnPayADS.gameObject.SetActive(false);

                if (itemInfor.PriceType == Currency.GOLD)
                {
                    btnPay.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                }
                else if (itemInfor.PriceType == Currency.DIAMOND)
                {
                    btnPay.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                }
                else if (itemInfor.PriceType == Currency.LIVE)
                {
                    btnPay.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                }

                btnPay.transform.Find("Value").gameObject.GetComponent<Text>().text = itemInfor.Price.ToString();
            }
        }

        // Unique rewards get a 120 by 120 icon and stackable currencies 100 by 100, and the tier
        // branches below may resize it. SONG is sized here but has no branch below, so its icon
        // and texts stay as they were.
        if (itemInfor.EarnType == Currency.LIVE24H
            || itemInfor.EarnType == Currency.VIP
            || itemInfor.EarnType == Currency.BALL
            || itemInfor.EarnType == Currency.ROAD
            || itemInfor.EarnType == Currency.SONG)
        {
            icon.transform.SetLocalPosition(new Vector3(-350f, 0, 0));
            icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 120);
            icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 120);
        }
        else
        {
            icon.transform.SetLocalPosition(new Vector3(-350f, 0, 0));
            icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 100);
            icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 100);
        }

        if (itemInfor.EarnType == Currency.GOLD)
        {
            // If the item's Id is not found, the default index 1 is kept, so the count covers the
            // first two entries.
            int indexCurrItem = 1;
            int numGold = 0;

            for (int i = 0; i < GSetting.ListShopItem.Count; i++)
            {
                if (GSetting.ListShopItem[i].Id == itemInfor.Id)
                {
                    indexCurrItem = i;
                    break;
                }
            }

            // Counts treasure gold entries up to and including this one. With [gold Id 1, diamond
            // Id 2, gold Id 3], the card for Id 3 has index 2 and a count of 2, so it gets the x2
            // icon.
            for (int i = 0; i <= indexCurrItem; i++)
            {
                if (GSetting.ListShopItem[i].EarnType == Currency.GOLD && GSetting.ListShopItem[i].ShopType == ShopType.TREASURE)
                {
                    numGold++;
                }
            }

            // The first treasure gold entry uses the single-coin sprite at 100 by 100, and the
            // second uses the x2 sprite at 135 by 100.
            if (numGold == 1)
            {
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 100);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 100);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
            }
            else if (numGold == 2)
            {
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 135);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 100);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold_x2");
            }
            else
            {
                // A count of 3 or more uses the x3 icon. So does 0, which happens when neither
                // this item nor any earlier one is a treasure gold entry.
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 175);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 90);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold_x3");
            }

            earn.text = itemInfor.Earn.ToString();
            // The amount and a localized unit label are shown the same way for all three stackable
            // currencies.
            earnType.text = LocalizationManager.instance.GetString("Golds");
        }
        else if (itemInfor.EarnType == Currency.DIAMOND)
        {
            int indexCurrItem = 1;
            int numDiamond = 0;

            for (int i = 0; i < GSetting.ListShopItem.Count; i++)
            {
                if (GSetting.ListShopItem[i].Id == itemInfor.Id)
                {
                    indexCurrItem = i;
                    break;
                }
            }

            // Same counting as for gold, with four diamond tiers instead of three.
            for (int i = 0; i <= indexCurrItem; i++)
            {
                if (GSetting.ListShopItem[i].EarnType == Currency.DIAMOND && GSetting.ListShopItem[i].ShopType == ShopType.TREASURE)
                {
                    numDiamond++;
                }
            }

            if (numDiamond == 1)
            {
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 100);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 100);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
            }
            else if (numDiamond == 2)
            {
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 135);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 100);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond_x2");
            }
            else if (numDiamond == 3)
            {
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 175);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 90);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond_x3");
            }
            else
            {
                // A count of 4 or more, or 0, uses the x4 icon at 175 by 120.
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 175);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 120);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond_x4");
            }

            earn.text = itemInfor.Earn.ToString();
            earnType.text = LocalizationManager.instance.GetString("Diamons");
        }
        else if (itemInfor.EarnType == Currency.LIVE)
        {
            int indexCurrItem = 1;
            int numLive = 0;

            for (int i = 0; i < GSetting.ListShopItem.Count; i++)
            {
                if (GSetting.ListShopItem[i].Id == itemInfor.Id)
                {
                    indexCurrItem = i;
                    break;
                }
            }

            // Lives use the gold scheme: tiers for 1 and 2, then x3 for any other count.
            for (int i = 0; i <= indexCurrItem; i++)
            {
                if (GSetting.ListShopItem[i].EarnType == Currency.LIVE && GSetting.ListShopItem[i].ShopType == ShopType.TREASURE)
                {
                    numLive++;
                }
            }

            if (numLive == 1)
            {
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 100);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 100);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
            }
            else if (numLive == 2)
            {
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 135);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 100);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live_x2");
            }
            else
            {
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, 175);
                icon.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Vertical, 90);

                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live_x3");
            }

            earn.text = itemInfor.Earn.ToString();
            earnType.text = LocalizationManager.instance.GetString("Lives");
        }
        else if (itemInfor.EarnType == Currency.LIVE24H)
        {
            // Infinite lives show a fixed title and a localized description.
            icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_infinity");

            earn.text = "Infinite Lives";
            earnType.text = LocalizationManager.instance.GetString("InfiniteDes");

            // DTimeToUTime gives the current time in the same numeric form as Infinite24hLive.
            // Until that moment has passed, the reward counts as owned and the USD button is
            // replaced by the received label.
            double timeCurr = PlayerData.DTimeToUTime(DateTime.Now);
            if (timeCurr < PlayerData.Instance.Infinite24hLive)
            {
                btnPayUSD.gameObject.SetActive(false);
                lbReceived.gameObject.SetActive(true);
            }
        }
        else if (itemInfor.EarnType == Currency.VIP)
        {
            icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_vip");

            earn.text = "VIP";
            earnType.text = LocalizationManager.instance.GetString("VipDes");

            // An existing VIP status hides the USD button the same way.
            if (PlayerData.Instance.IsVIP)
            {
                btnPayUSD.gameObject.SetActive(false);
                lbReceived.gameObject.SetActive(true);
            }
        }
        else if (itemInfor.EarnType == Currency.BALL)
        {
            // Ball and road rewards use achievement sprites and show the item's own Name.
            icon.sprite = UISupport.Instance.uiAtlas.GetSprite("achi_7");

            earn.text = itemInfor.Name;
            earnType.text = "Ball";
        }
        else if (itemInfor.EarnType == Currency.ROAD)
        {
            icon.sprite = UISupport.Instance.uiAtlas.GetSprite("achi_8");

            earn.text = itemInfor.Name;
            earnType.text = "Road";
        }

        // Free gold and diamonds from ads are on cooldown until the stored reset time; this
        // overrides the ad button turned on by the price-type branch above.
        if (itemInfor.PriceType == Currency.ADS && itemInfor.EarnType == Currency.GOLD)
        {
            double currTime = PlayerData.DTimeToUTime(DateTime.Now);
            if (currTime < PlayerData.Instance.TimeResetFreeGold)
            {
                btnPayADS.gameObject.SetActive(false);
                lbReceived.gameObject.SetActive(true);
            }
        }
        else if (itemInfor.PriceType == Currency.ADS && itemInfor.EarnType == Currency.DIAMOND)
        {
            double currTime = PlayerData.DTimeToUTime(DateTime.Now);
            if (currTime < PlayerData.Instance.TimeResetFreeDiamon)
            {
                btnPayADS.gameObject.SetActive(false);
                lbReceived.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Spends the in-game currency named by PriceType. With Gold 600 and Price 500 the balance
    /// becomes 100 and OnPayFinish then delivers the item; with Gold 450, PremiumShop is opened
    /// with Currency.GOLD instead. The price is compared as a float but truncated to int when
    /// subtracted, and other price types only play the sound.
    /// </summary>
    void BtnPay_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);

        switch (itemInfor.PriceType)
        {
            case Currency.GOLD:
                if (PlayerData.Instance.Gold < itemInfor.Price)
                {
                    PremiumShop.Instance.Init(ShopType.NONE, Currency.GOLD);
                }
                else
                {
                    // The new balance is written before OnPayFinish runs.
                    PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold - (int)itemInfor.Price);
                    UISupport.Instance.OnPayFinish(itemInfor);
                }
                break;
            case Currency.DIAMOND:
                if (PlayerData.Instance.Diamon < itemInfor.Price)
                {
                    PremiumShop.Instance.Init(ShopType.NONE, Currency.DIAMOND);
                }
                else
                {
                    PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon - (int)itemInfor.Price);
                    UISupport.Instance.OnPayFinish(itemInfor);
                }
                break;
            // Lives are spent like gold and diamonds, under the PlayerLive key.
            case Currency.LIVE:
                if (PlayerData.Instance.Live < itemInfor.Price)
                {
                    PremiumShop.Instance.Init(ShopType.NONE, Currency.LIVE);
                }
                else
                {
                    PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live - (int)itemInfor.Price);
                    UISupport.Instance.OnPayFinish(itemInfor);
                }
                break;
        }
    }

    void BtnPayUSD_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        // Real-money purchases are handed to InAppPurchaser with the whole item.
        InAppPurchaser.instance.BuyItem(itemInfor);
    }

    void BtnPayADS_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);

        // Free gold and diamond cards switch to the received label as soon as the ad is requested,
        // before ShowRewardAds is called.
        if ((itemInfor.PriceType == Currency.ADS && itemInfor.EarnType == Currency.GOLD)
            || (itemInfor.PriceType == Currency.ADS && itemInfor.EarnType == Currency.DIAMOND))
        {
            btnPayADS.gameObject.SetActive(false);
            lbReceived.gameObject.SetActive(true);
        }

        AdsManager.instance.ShowRewardAds(VIDEOREWARD.BUY_ITEM, null, true, itemInfor);
    }
}
