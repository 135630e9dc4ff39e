/*
 * Slides an achievement banner up from below, keeps it on screen for about three seconds, then
 * slides it back down and destroys its own object. Init must run after itemInfor has been set or
 * left null. It caches the child widgets, fills them from the achievement, and starts the show
 * slide and the delayed hide together. Claiming an achievement grants its reward; the generic
 * banner's button opens the achievement screen instead. Finishing the hide sets AchievementData's
 * isCanShowAchievement back to true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AchievementNotice : MonoBehaviour
{
    public static AchievementNotice instance;
    /// <summary>
    /// The achievement to present and reward; when null, Init switches to the generic layout with
    /// only a title and a centred button.
    /// </summary>
    public Achievement itemInfor;
    private Transform window;
    private Text lbTitle;
    private Text lbName;
    private Text lbStatus;
    private Image sprEarnType;
    private Button btnClaim;
    /// <summary>
    /// Local positions of the window: the banner starts and ends at startPos (y -1100) and rests at
    /// endPos (y -822); both slides lerp between the two.
    /// </summary>
    private Vector3 startPos;
    private Vector3 endPos;

    public void Init()
    {
        window = transform.Find("Window");
        startPos = new Vector3(0, -1100f, 0);
        endPos = new Vector3(0, -822f, 0);
        lbTitle = window.Find("Title").gameObject.GetComponent<Text>();
        lbName = window.Find("Name").gameObject.GetComponent<Text>();
        lbStatus = window.Find("Status").gameObject.GetComponent<Text>();
        sprEarnType = window.Find("EarnType").gameObject.GetComponent<Image>();
        btnClaim = window.Find("BtnClaim").gameObject.GetComponent<Button>();
        btnClaim.onClick.AddListener(BtnClaim_Click);
        if (itemInfor != null)
        {
            lbTitle.gameObject.SetActive(false);
            // The claim button moves to the right to make room for the name, reward text and
            // currency icon.
            btnClaim.transform.SetLocalPosition(new Vector3(325f, -17f, 0));
            // The localization key is "ACHI_" plus the achievement id, so id 3 looks up "ACHI_3".
            lbName.text = LocalizationManager.instance.GetString(("ACHI_" + itemInfor.Id));
            lbStatus.text = "+" + itemInfor.Earn.ToString();
            // The reward currency picks the icon; a currency with no case here keeps whatever
            // sprite the Image already had.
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
        } else
        {
            // In the generic layout only the title and the button stay visible.
            lbTitle.gameObject.SetActive(true);
            lbName.gameObject.SetActive(false);
            lbStatus.gameObject.SetActive(false);
            sprEarnType.gameObject.SetActive(false);
            btnClaim.transform.SetLocalPosition(new Vector3(0, -20f, 0));
        }
        // Both coroutines start now: the show slide lasts 0.3 s, and the hide waits 3 s before its
        // own 0.3 s slide, so the banner rests for about 2.7 s.
        ShowUI();
        HideUI(3.0f);
    }

    private void BtnClaim_Click()
    {
        // Disabled first, so further taps during the hide slide cannot claim the reward again.
        btnClaim.interactable = false;
        if (itemInfor != null)
        {
            SoundManager.instance.Play(SoundKey.BUY);
            // The achievement is marked as received before its reward is added.
            PlayerData.Instance.ReceiveAchievement(itemInfor.Id);
            switch (itemInfor.EarnType)
            {
                case Currency.GOLD:
                    // The reward is added to the current balance and written back under its own
                    // key, e.g. Gold 100 plus Earn 50 stores 150 under "PlayerGold".
                    PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold + itemInfor.Earn);
                    break;
                case Currency.DIAMOND:
                    PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + itemInfor.Earn);
                    break;
                case Currency.LIVE:
                    PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live + itemInfor.Earn);
                    break;
                case Currency.BALL:
                    // For BALL and ROAD, Earn is passed as the id of the item to unlock, not as an
                    // amount.
                    PlayerData.Instance.UnlockBall(itemInfor.Earn);
                    break;
                case Currency.ROAD:
                    PlayerData.Instance.UnlockRoad(itemInfor.Earn);
                    break;
            }
        } else
        {
            // The generic banner opens the achievement screen instead of granting anything.
            AchievementUI.Instance.Init();
        }
        // Starts the hide with no delay; the object is destroyed once that slide ends.
        HideUI(0f);
    }

    private void ShowUI()
    {
        StartCoroutine(_ShowUI(0.3f));
    }

    private IEnumerator _ShowUI(float timer)
    {
        Debug.Log("Show Achievement Notice!");
        Vector3 pos = startPos;
        window.SetLocalPosition(pos);
        // A timer of zero skips the slide, which also keeps the division by timer from ever
        // running with zero.
        if (timer > 0.0f)
        {
            float t = 0.0f;
            while (t < 1.0f)
            {
                // t is the fraction of the slide done; with timer 0.3 at 60 fps each frame adds
                // about 0.056, so the slide takes about 18 frames.
                t += Time.deltaTime / timer;
                pos = Vector3.Lerp(startPos, endPos, t);
                window.SetLocalPosition(pos);
                yield return null;
            }
        }
        // t usually overshoots 1 on its last step, so the window is snapped exactly onto endPos.
        window.SetLocalPosition(endPos);
    }

    private void HideUI(float delay)
    {
        StartCoroutine(_HideUI(delay, 0.3f));
    }

    private IEnumerator _HideUI(float delay, float timer)
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(delay);
        Debug.Log("Hide Achievement Notice!");
        // The slide always starts from endPos, wherever the show slide left the window.
        window.SetLocalPosition(endPos);
        if (timer > 0.0f)
        {
            float t = 0.0f;
            while (t < 1.0f)
            {
                t += Time.deltaTime / timer;
                window.SetLocalPosition(Vector3.Lerp(endPos, startPos, t));
                yield return null;
            }
        }
        window.SetLocalPosition(startPos);
        // Reset before Destroy, once the banner is back at startPos.
        AchievementData.Instance.isCanShowAchievement = true;
        Destroy(gameObject);
    }
}
