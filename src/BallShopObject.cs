/*
 * Drives one ball cell in the shop grid. Init reads the ball id from the item's Earn, shows the
 * "ball_<id>" sprite, and sets the lock overlay and selection arrow. OnSelect previews the ball in
 * the 3D view and stores the choice on ShopManager. It then refreshes the arrow on every ball cell
 * and configures the shared shop buttons for one of four cases: unlocked (equip or already
 * equipped), unlocked by ads, unlocked only by an achievement (AV), or bought with a currency with
 * an ads option beside it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallShopObject : MonoBehaviour
{
    public ShopItem itemInfor;

    Image imgItem;
    Image imgArrow;

    GameObject lockObj;
    Button btnSelect;

    /// <summary>
    /// Replaced in Init with the item's Earn value.
    /// </summary>
    int itemId = 1;

    public bool isLock = true;

    public void Init()
    {
        // The cell's own Button is the click target, so Init must run once per cell.
        btnSelect = gameObject.GetComponent<Button>();
        btnSelect.onClick.AddListener(OnSelect);
        imgItem = transform.Find("Item").gameObject.GetComponent<Image>();
        imgArrow = transform.Find("Arrow").gameObject.GetComponent<Image>();

        lockObj = transform.Find("Lock").gameObject;

        itemId = (int)itemInfor.Earn;
        string spr = "ball_" + itemId.ToString();

        imgItem.sprite = UISupport.Instance.uiAtlas.GetSprite(spr);

        CheckLockItem();
        LoadArrow();
    }

    public void OnSelect()
    {
        View3DBall.Instance.LoadBall(itemId);
        ShopManager.Instance.selectedBallId = itemId;
        ShopManager.Instance.selectedBallItem = itemInfor;

        // Every cell reloads its arrow, so only the newly selected id shows it.
        for (int i = 0; i < ShopManager.Instance.allBallItem.Count; ++i)
        {
            ShopManager.Instance.allBallItem[i].LoadArrow();
        }

        // Select, selected mark and description are hidden first, so each branch below only turns
        // on what it needs.
        ShopManager.Instance.btnBallSelect.gameObject.SetActive(false);
        ShopManager.Instance.objBallSelected.SetActive(false);
        ShopManager.Instance.ballDescription.gameObject.SetActive(false);

        // Check if item had unclock or not
        if (PlayerData.Instance.UnlockedBall.Contains((int)itemInfor.Earn))
        {
            // Show button equip or Check equiped
            ShopManager.Instance.btnBallUnlock.gameObject.SetActive(false);
            ShopManager.Instance.btnBallUnlockAds.gameObject.SetActive(false);
            // An unlocked ball offers Select unless it is already the equipped ball.
            if (PlayerData.Instance.CurrBall != itemId)
            {
                ShopManager.Instance.btnBallSelect.gameObject.SetActive(true);
            }
            else
            {
                ShopManager.Instance.objBallSelected.SetActive(true);
            }
        }
        else if (itemInfor.PriceType == Currency.ADS)
        {
            ShopManager.Instance.btnBallUnlock.gameObject.SetActive(false);
            ShopManager.Instance.btnBallUnlockAds.gameObject.SetActive(true);
            // The ads button alone is centred at x 0.
            ShopManager.Instance.btnBallUnlockAds.transform.SetLocalPosition(new Vector3(0, -385, 0));
        }
        else if (itemInfor.PriceType == Currency.AV)
        {
            ShopManager.Instance.ballDescription.gameObject.SetActive(true);
            // AV items cannot be bought here; the cell only shows text telling the player to
            // unlock them by achievement.
            ShopManager.Instance.ballDescription.text = LocalizationManager.instance.GetString("UNLOCK_BY_ACHI");
            ShopManager.Instance.btnBallUnlock.gameObject.SetActive(false);
            ShopManager.Instance.btnBallUnlockAds.gameObject.SetActive(false);
        }
        else
        {
            // Show button unlock
            ShopManager.Instance.btnBallUnlock.gameObject.SetActive(true);
            ShopManager.Instance.btnBallUnlockAds.gameObject.SetActive(true);

            // The two unlock buttons sit side by side at x -175 and 175 on the same row as the
            // centred single button.
            ShopManager.Instance.btnBallUnlock.transform.SetLocalPosition(new Vector3(-175, -385, 0));
            ShopManager.Instance.btnBallUnlockAds.transform.SetLocalPosition(new Vector3(175, -385, 0));

            // Set Button Icon
            switch (itemInfor.PriceType)
            {
                case Currency.GOLD:
                    ShopManager.Instance.btnBallUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                    break;
                case Currency.DIAMOND:
                    ShopManager.Instance.btnBallUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                    break;
                case Currency.LIVE:
                    ShopManager.Instance.btnBallUnlock.transform.Find("Icon").gameObject.GetComponent<Image>().sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                    break;
                default:
                    break;
            }
            // The price label is set whatever the currency, while only GOLD, DIAMOND and LIVE
            // change the icon.
            ShopManager.Instance.btnBallUnlock.transform.Find("Value").gameObject.GetComponent<Text>().text = itemInfor.Price.ToString();
        }
    }

    void OnEquip()
    {

    }

    /// <summary>
    /// Locked balls draw at half alpha with the lock overlay, while unlocked ones draw at full
    /// alpha without it.
    /// </summary>
    void CheckLockItem()
    {
        if (PlayerData.Instance.UnlockedBall.Contains((int)itemInfor.Earn))
        {
            isLock = false;
        }
        else
        {
            isLock = true;
        }

        Color c = Color.white;
        if (isLock)
        {
            c.a = 0.5f;
            imgItem.color = c;
            lockObj.SetActive(true);
        }
        else
        {
            c.a = 1f;
            imgItem.color = c;
            lockObj.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the arrow sprite on the cell matching ShopManager.selectedBallId and a transparent
    /// sprite on the rest.
    /// </summary>
    public void LoadArrow()
    {
        if (ShopManager.Instance.selectedBallId == itemId)
        {
            ShopManager.Instance.selectedBallId = itemId;
            imgArrow.sprite = UISupport.Instance.uiAtlas.GetSprite("arrow");

            // Check if item had unclock or not
            CheckLockItem();

            Color c;
            c = Color.white;
            if (isLock)
            {
                // Item no unlock
                
                c.a = 0.5f;
            }
            else
            {
                c.a = 1f;
            }
        }

        else
        {
            imgArrow.sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
        }

    }


}
