/*
 * Shows the shop's free items in a scroll list and credits the reward when one is completed.
 * LoadContent filters GSetting.ListShopItem to FREE items, sizes the list by count and screen
 * width ratio, and recycles the previous rows. It spawns one ShopObject per item from the pooled
 * prefab. CompletePurchase receives a position in that filtered list, which matches the spawn
 * order in allShopItem.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreeItemShop : SettingUI
{
    /// <summary>
    /// Set by the first Awake only.
    /// </summary>
    public static FreeItemShop Instance;

    RectTransform contentParent;
    const float startY = 430;
    const float stepY = 165;
    Button btnCloseSub;
    const float titleDistance = 150;

    List<ShopItem> listFreeItem;

    public RectTransform shopList;
    public ShopObject freeItemPrefab;
    public List<ShopObject> allShopItem;
    const float shopItemHeight = 150;
    const float shopItemDistance = 20;
    [HideInInspector]
    public int processId = -1;
    
    #region BuildInFunctions

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        SettingWindow();
    }

    #endregion

    #region PublicFunctions

    public void Init()
    {
        window.gameObject.SetActive(true);
        LoadContent();
        ShowUI();
    }

    void LoadContent()
    {
        listFreeItem = new List<ShopItem>();
        for (int i = 0; i < GSetting.ListShopItem.Count; i++)
        {
            if (GSetting.ListShopItem[i].ShopType == ShopType.FREE)
            {
                listFreeItem.Add(GSetting.ListShopItem[i]);
            }
        }
        Debug.Log("Shop Count: " + GSetting.ListShopItem.Count);
        if (listFreeItem != null)
        {
            //Set Content Height
            float shopHeight = (shopItemHeight + shopItemDistance) * GSetting.WidthRatio * listFreeItem.Count;
            shopList.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, shopHeight);
            shopList.SetLocalPosition(new Vector3(0, (shopHeight / 2) - 730));

            float posY = (shopHeight - (shopItemHeight * GSetting.WidthRatio)) / 2;

            // Previous rows go back to the pool before new ones are spawned, so reopening the shop
            // does not stack duplicates.
            for (int i = 0; i < allShopItem.Count; i++)
            {
                allShopItem[i].Recycle();
            }
            allShopItem.Clear();

            for (int i = 0; i < listFreeItem.Count; i++)
            {
                ShopObject item = freeItemPrefab.Spawn();
                item.transform.SetParent(shopList.transform);
                item.transform.SetScale(Vector3.one * GSetting.WidthRatio);
                item.transform.SetLocalPosition(new Vector3(0, posY - (i * (shopItemHeight + shopItemDistance) * GSetting.WidthRatio), 0));
                item.itemInfor = listFreeItem[i];
                // itemInfor is assigned before Init, so the row can read its item while
                // initialising.
                item.Init(true);
                allShopItem.Add(item);
            }
        }
    }

    /// <summary>
    /// id indexes the filtered free list from the last LoadContent, not GSetting.ListShopItem. Only
    /// a DIAMOND reward is credited, and Earn is cast to int, dropping any fraction. Every other
    /// currency falls through to the default case unchanged.
    /// </summary>
    public void CompletePurchase(int id)
    {
        ShopItem item = listFreeItem[id];
		Debug.Log (id.ToString () + " - " + item.EarnType.ToString());
        switch (item.EarnType)
        {
            case Currency.DIAMOND:
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + (int)item.Earn);
                break;
            default:
                break;
        }
    }

    #endregion
}
