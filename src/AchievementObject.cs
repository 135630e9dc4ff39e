/*
 * Fills one achievement row of a list UI from itemInfor, which must be set before Init is called.
 * Init finds the row's child widgets by name and sets the name, reward text, reward icon and
 * condition icon. It then shows one of three states: claimed, claimable, or locked with a
 * "current/threshold" progress label. Claiming grants the reward by EarnType, records the id as
 * received, and has AchievementUI reload its content, which re-runs Init on the rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementObject : MonoBehaviour
{
    public Achievement itemInfor;

    Image sprIcon;
    Text lbName;
    Text lbStatus;
    Image sprEarnType;
    Button btnClaim;

    GameObject objClaimed;

    GameObject objLock;
    Text lbLockStatus;

    bool isLoaded;

    /// <summary>
    /// Child lookups assume objects named Icon, Name, Status, EarnType, BtnClaim, Claimed and Lock,
    /// with Lb under Lock; a missing one throws.
    /// </summary>
    public void Init()
    {
        sprIcon = transform.Find("Icon").gameObject.GetComponent<Image>();
        lbName = transform.Find("Name").gameObject.GetComponent<Text>();
        lbStatus = transform.Find("Status").gameObject.GetComponent<Text>();
        sprEarnType = transform.Find("EarnType").gameObject.GetComponent<Image>();
        btnClaim = transform.Find("BtnClaim").gameObject.GetComponent<Button>();
        objClaimed = transform.Find("Claimed").gameObject;
        objLock = transform.Find("Lock").gameObject;
        lbLockStatus = objLock.transform.Find("Lb").gameObject.GetComponent<Text>();

        // Init can run again when the list reloads; the flag keeps the click listener from being
        // added more than once.
        if (isLoaded == false)
        {
            isLoaded = true;
            btnClaim.onClick.AddListener(BtnClaim_Click);
        }



        lbName.text = LocalizationManager.instance.GetString("ACHI_" + itemInfor.Id);
        if (itemInfor.EarnType == Currency.BALL)
        {
            lbStatus.text = LocalizationManager.instance.GetString("UnlockNewBall");
        }
        else if (itemInfor.EarnType == Currency.ROAD)
        {
            lbStatus.text = LocalizationManager.instance.GetString("UnlockNewRoad");
        }
        else
        {
            // Numeric rewards show as "+" and the amount, for example "+50".
            lbStatus.text = "+" +  itemInfor.Earn.ToString();
        }
        


        // Currencies without a case here, such as ADS, leave the previous icon in place.
        switch (itemInfor.EarnType)
        {
            case Currency.GOLD:
                sprEarnType.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                break;
            case Currency.DIAMOND:
                sprEarnType.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                break;
            case Currency.LIVE:
                sprEarnType.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                break;
            case Currency.BALL:
                sprEarnType.sprite = UISupport.Instance.uiAtlas.GetSprite("achi_7");
                break;
            case Currency.ROAD:
                sprEarnType.sprite = UISupport.Instance.uiAtlas.GetSprite("achi_8");
                break;
        }

        sprIcon.sprite = AchievementData.Instance.GetSprite(itemInfor.Condition);

        // Received ids are only treated as claimed when they are also unlocked.
        if (PlayerData.Instance.UnlockedAchievement.Contains(itemInfor.Id)
            && PlayerData.Instance.ReceivedAchievement.Contains(itemInfor.Id))
        {
            btnClaim.gameObject.SetActive(false);
            objClaimed.SetActive(true);
            objLock.SetActive(false);
        }
        else if (PlayerData.Instance.UnlockedAchievement.Contains(itemInfor.Id)
            && !PlayerData.Instance.ReceivedAchievement.Contains(itemInfor.Id))
        {
            btnClaim.gameObject.SetActive(true);
            objClaimed.SetActive(false);
            objLock.SetActive(false);
        }
        else
        {
            // Covers every id that is not unlocked. The label reads counter over threshold, for
            // example "2/5".
            btnClaim.gameObject.SetActive(false);
            objClaimed.SetActive(false);
            objLock.SetActive(true);
            lbLockStatus.text = AchievementData.GetInt(itemInfor.Condition).ToString() + "/" + itemInfor.ConditionValue.ToString();
        }

    }

    void BtnClaim_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        // Records the claim before granting, so the reload below shows the row as claimed.
        PlayerData.Instance.ReceiveAchievement(itemInfor.Id);

        switch (itemInfor.EarnType)
        {
            case Currency.GOLD:
                PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold + itemInfor.Earn);
                break;
            case Currency.DIAMOND:
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + itemInfor.Earn);
                break;
            case Currency.LIVE:
                PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live + itemInfor.Earn);
                break;
            case Currency.BALL:
                // For BALL and ROAD, Earn is the id of the item to unlock, not an amount.
                PlayerData.Instance.UnlockBall(itemInfor.Earn);
                break;
            case Currency.ROAD:
                PlayerData.Instance.UnlockRoad(itemInfor.Earn);
                break;
            default:
                break;

        }
        AchievementUI.Instance.LoadContent(false);
    }
}
