/*
 * A road entry in the shop grid, sharing its selection through ShopManager.Instance. Init looks up
 * the child images, takes the road id from the item's Earn, shows the matching road sprite and
 * dims it when the road is not in PlayerData's UnlockedRoad. Selecting an entry stores it as
 * ShopManager's selected road, makes every road entry redraw its arrow, and shows the select,
 * selected, unlock or ad-unlock controls depending on ownership and price type. Only the selected
 * entry's LoadArrow also updates the shared demo preview.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoadShopObject : MonoBehaviour
{
    public ShopItem itemInfor;
    Image imgItem;
    Image imgArrow;
    GameObject lockObj;
    Button btnSelect;
    /// <summary>
    /// Road id used for the sprite name and for comparing with the selected and the current road.
    /// </summary>
    int itemId = 1;
    public bool isLock = true;

    public void Init()
    {
        btnSelect = gameObject.GetComponent<Button>();
        btnSelect.onClick.AddListener(OnSelect);

        imgItem = transform.Find("Item").gameObject.GetComponent<Image>();
        imgArrow = transform.Find("Arrow").gameObject.GetComponent<Image>();
        lockObj = transform.Find("Lock").gameObject;
        itemId = (int)itemInfor.Earn;

        // Sprite names are zero-based: Earn 3 gives itemId 3 and the sprite road_2.
        string roadName = "road_" + (itemId - 1);
        imgItem.sprite = UISupport.Instance.gameAtlas.GetSprite(roadName);

        CheckLockItem();
        LoadArrow();
    }

    public void OnSelect()
    {
        ShopManager.Instance.demoRoadItem.sprite = UISupport.Instance.uiAtlas.GetSprite("road_buy");
        ShopManager.Instance.selectedRoadId = itemId;
        ShopManager.Instance.selectedRoadItem = itemInfor;

        // selectedRoadId is set above first because LoadArrow compares each entry against it.
        for (int i = 0; i < ShopManager.Instance.allRoadItem.Count; i++)
        {
            ShopManager.Instance.allRoadItem[i].LoadArrow();
        }

        // All three controls are hidden first so that only the ones chosen by the branches below
        // end up visible.
        ShopManager.Instance.btnRoadSelect.gameObject.SetActive(false);
        ShopManager.Instance.objRoadSelected.SetActive(false);
        ShopManager.Instance.roadDescription.gameObject.SetActive(false);

        if (PlayerData.Instance.UnlockedRoad.Contains((int)itemInfor.Earn))
        {
            ShopManager.Instance.btnRoadUnlock.gameObject.SetActive(false);
            ShopManager.Instance.btnRoadUnlockAds.gameObject.SetActive(false);

            // An owned road that is not the current one can be selected; the current one shows the
            // selected marker instead.
            if (PlayerData.Instance.CurrRoad != itemId)
            {
                ShopManager.Instance.btnRoadSelect.gameObject.SetActive(true);
            }
            else
            {
                ShopManager.Instance.objRoadSelected.SetActive(true);
            }
        }
        else if (itemInfor.PriceType == Currency.ADS)
        {
            ShopManager.Instance.btnRoadUnlock.gameObject.SetActive(false);
            ShopManager.Instance.btnRoadUnlockAds.gameObject.SetActive(true);
            // An ad-only road shows just the ad button, centred.
            ShopManager.Instance.btnRoadUnlockAds.transform.SetLocalPosition(new Vector3(0, -385));
        }
        else if (itemInfor.PriceType == Currency.AV)
        {
            ShopManager.Instance.roadDescription.gameObject.SetActive(true);
            ShopManager.Instance.roadDescription.text = LocalizationManager.instance.GetString("UNLOCK_BY_ACHI");
            ShopManager.Instance.btnRoadUnlock.gameObject.SetActive(false);
            ShopManager.Instance.btnRoadUnlockAds.gameObject.SetActive(false);
        }
        else
        {
            ShopManager.Instance.btnRoadUnlock.gameObject.SetActive(true);
            ShopManager.Instance.btnRoadUnlockAds.gameObject.SetActive(true);
            // Paid roads offer both buttons side by side, at x -175 and 175.
            ShopManager.Instance.btnRoadUnlock.transform.SetLocalPosition(new Vector3(-175, -385));
            ShopManager.Instance.btnRoadUnlockAds.transform.SetLocalPosition(new Vector3(175, -385));

            // Only these three currencies change the icon; other price types keep the icon already
            // on the button.
            switch (itemInfor.PriceType)
            {
                case Currency.GOLD:
                    ShopManager.Instance.btnRoadUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                    break;
                case Currency.DIAMOND:
                    ShopManager.Instance.btnRoadUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                    break;
                case Currency.LIVE:
                    ShopManager.Instance.btnRoadUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                    break;
            }

            ShopManager.Instance.btnRoadUnlock.transform.Find("Value").gameObject.GetComponent<Text>().text = itemInfor.Price.ToString();
        }
    }    

    void CheckLockItem()
    {
        if (PlayerData.Instance.UnlockedRoad.Contains((int)itemInfor.Earn))
        {
            isLock = false;
        }
        else
        {
            isLock = true;
        }

        Color color = Color.white;

        if (isLock)
        {
            // Locked roads are drawn at half opacity with the lock overlay shown.
            color.a = 0.5f;
            imgItem.color = color;
            lockObj.SetActive(true);
        }
        else
        {
            color.a = 1;
            imgItem.color = color;
            lockObj.SetActive(false);
        }
    }

    public void LoadArrow()
    {
        if (ShopManager.Instance.selectedRoadId == itemId)
        {
            ShopManager.Instance.selectedRoadId = itemId;
            imgArrow.sprite = UISupport.Instance.uiAtlas.GetSprite("arrow");

            // Lock state is refreshed before it is copied onto the demo preview and the Lock
            // object next to it.
            CheckLockItem();

            Color color = Color.white;

            if (isLock)
            {
                color.a = 0.5f;
                ShopManager.Instance.demoRoadItem.color = color;
                ShopManager.Instance.demoRoadItem.transform.parent.Find("Lock").gameObject.SetActive(true);
            }
            else
            {
                color.a = 1;
                ShopManager.Instance.demoRoadItem.color = color;
                ShopManager.Instance.demoRoadItem.transform.parent.Find("Lock").gameObject.SetActive(false);
            }
        }
        else
        {
            // Unselected entries get a transparent sprite, so the arrow is hidden while the object
            // stays active.
            imgArrow.sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
        }
    }
}
