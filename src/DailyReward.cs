/*
 * Shows a row of daily gift slots, marks each as locked, claimed or claimable from
 * PlayerData.DailyGiftUnlocked and DailyGiftReceived, and pays diamonds for every unlocked but
 * unclaimed slot on claim. LoadData redraws slots, buttons and the countdown; Update ticks the
 * countdown once a second and reloads at zero. The claim button pays at once, while the double
 * button starts a rewarded ad and leaves the payout to OnRewardAdsDone, which reads the
 * isDoubleReward flag set by that click. After paying, the panel refreshes and closes itself one
 * second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DailyReward : SettingUI
{
    public static DailyReward Instance;
    Text lbCountDown;
    Transform giftParent;
    bool isShowClock = false;
    double targetClock;
    /// <summary>
    /// Seconds left until the next local midnight; set by LoadData and lowered by Update.
    /// </summary>
    int countDown;
    float timer;
    public Button btnClaim;
    public Button btnDoubleReward;

    bool isDoubleReward = false;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;

        SettingWindow();
        // Child names must match the prefab exactly; Find returns null on a mismatch and the
        // following gameObject access throws.
        lbCountDown = window.transform.Find("3.Timer").gameObject.GetComponent<Text>();
        giftParent = window.transform.Find("4.Reward");
        btnClaim = window.transform.Find("5.BtnClaim").gameObject.GetComponent<Button>();
        btnClaim.onClick.AddListener(BtnReward_Click);
        btnDoubleReward = window.transform.Find("6.BtnDoubleReward").gameObject.GetComponent<Button>();
        btnDoubleReward.onClick.AddListener(BtnDoubleReward_Click);
    }

    private void Update()
    {
        if(isShowClock)
        {
            // timer is reset to 0 rather than reduced by 1, so each tick waits at least a full
            // second and any overshoot is dropped; at zero LoadData recomputes the countdown
            // toward the following midnight.
            timer += Time.deltaTime;
            if (timer >= 1)
            {
                timer = 0f;
                if (countDown > 0)
                {
                    countDown--;
                    ShowCountDown();
                }
                else
                {
                    LoadData();
                   
                }
            }
        }     
    }

    public void Init()
    {
        window.gameObject.SetActive(true);
        this.isDoubleReward = false;
        LoadData();
        ShowUI();
    }

    void LoadData()
    {
        // Every child but the last is an ordinary day with a diamond label; the last child is the
        // final day, which uses an "image" child and gets no value label. Example with start 10
        // and step 5: child 2 reads "+20".
        for (int i = 0; i < giftParent.childCount ; i++)
        {
            GameObject objCheck = giftParent.GetChild(i).Find("check").gameObject;
            if (i < giftParent.childCount-1)
            {
                Text lbValue = giftParent.GetChild(i).Find("value").gameObject.GetComponent<Text>();
                lbValue.text = "+" + ( RemoteCfg.GetInt(RemoteKey.DiamonDailyStart) + i * RemoteCfg.GetInt(RemoteKey.DiamonDailyStep) ).ToString();
                Image img = giftParent.GetChild(i).gameObject.GetComponent<Image>();
                Color alpha = Color.white;
                // Three states per slot: an index above DailyGiftUnlocked is locked (alpha 0.3, no
                // check), an index up to DailyGiftReceived is claimed (check shown), and anything
                // between is ready to claim at full alpha.
                if (i > PlayerData.Instance.DailyGiftUnlocked)
                {
                    alpha.a = 0.3f;
                    img.color = alpha;
                    objCheck.SetActive(false);
                }
                else if (i <= PlayerData.Instance.DailyGiftReceived)
                {
                    alpha.a = 1f;
                    img.color = alpha;
                    objCheck.SetActive(true);
                }
                else
                {
                    alpha.a = 1f;
                    img.color = alpha;
                    objCheck.SetActive(false);
                }
            }
            else
            {
                // day 5
                Image img = giftParent.GetChild(i).Find("image").gameObject.GetComponent<Image>();        
                Color alpha = Color.white;
                if (i > PlayerData.Instance.DailyGiftUnlocked)
                {
                    alpha.a = 0.3f;
                    img.color = alpha;
                    objCheck.SetActive(false);
                }
                else if (i <= PlayerData.Instance.DailyGiftReceived)
                {
                    // Unlike ordinary days, a claimed final-day slot is dimmed as well as checked.
                    alpha.a = 0.3f;
                    img.color = alpha;
                    objCheck.SetActive(true);
                }
                else
                {
                    alpha.a = 1f;
                    img.color = alpha;
                    objCheck.SetActive(false);
                }
            }
        }

        // Both buttons are hidden when nothing is waiting to be claimed.
        if(PlayerData.Instance.DailyGiftReceived == PlayerData.Instance.DailyGiftUnlocked)
        {
            btnClaim.gameObject.SetActive(false);
            btnDoubleReward.gameObject.SetActive(false);
        }
        else
        {
            btnClaim.gameObject.SetActive(true);
            btnDoubleReward.gameObject.SetActive(true);
        }     

        // The countdown runs only while DailyGiftReceived is 0 to 3. Its start value is the
        // difference between the DTimeToUTime of tomorrow's midnight and of now, cast to int;
        // ShowCountDown is not called here, so the label first changes on the next one-second tick
        // in Update.
        if(PlayerData.Instance.DailyGiftReceived >= 0 && PlayerData.Instance.DailyGiftReceived < 4)
        {
            System.DateTime nextDate = System.DateTime.Today.AddDays(1);
            this.targetClock = PlayerData.DTimeToUTime(nextDate);

            countDown = (int)(targetClock - PlayerData.DTimeToUTime(System.DateTime.Now));
            isShowClock = true;
        }
        else
        {
            isShowClock = false;
        }               
    }

    private void BtnReward_Click()
    {
        this.isDoubleReward = false;
        this.Claim();
    }

    private void BtnDoubleReward_Click()
    {
        // No payout happens here; Claim runs when OnRewardAdsDone is called, and uses the flag set
        // on the next line.
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.X2_DIAMOND,receiveRewardBeforeHideAds: true);
        this.isDoubleReward = true;
    }

    public void OnRewardAdsDone()
    {
        this.Claim();
    }
     
    /// <summary>
    /// Pays for each index from DailyGiftReceived + 1 up to DailyGiftUnlocked, raising
    /// DailyGiftReceived by one per index, so several unlocked slots are paid in one claim. Example
    /// with start 10, step 5, received 0 and unlocked 2: indices 1 and 2 add 15 and 20 for 35
    /// diamonds, or 70 when doubled. Index 4 instead adds a random amount between the
    /// DiamonDailyFive bounds. With nothing to claim only the BUY sound plays.
    /// </summary>
    private void Claim()
    {
        SoundManager.instance.Play(SoundKey.BUY);

        if (PlayerData.Instance.DailyGiftReceived < PlayerData.Instance.DailyGiftUnlocked)
        {
            for (int index = PlayerData.Instance.DailyGiftReceived + 1; index <= PlayerData.Instance.DailyGiftUnlocked; index++)
            {
                if (!isDoubleReward)
                {
                    if (index != 4)
                    {                     
                        PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + RemoteCfg.GetInt(RemoteKey.DiamonDailyStart) + index * RemoteCfg.GetInt(RemoteKey.DiamonDailyStep));
                    }                       
                    else
                    {
                        int randomPlus = Random.RandomRange(RemoteCfg.GetInt(RemoteKey.DiamonDailyFiveStart), RemoteCfg.GetInt(RemoteKey.DiamonDailyFiveEnd));
                        PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + randomPlus);
                    }                       
                }
                else
                {
                    if (index != 4)
                        PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon +
                            (RemoteCfg.GetInt(RemoteKey.DiamonDailyStart) + index * RemoteCfg.GetInt(RemoteKey.DiamonDailyStep)) * 2);
                    else
                    {
                        int randomPlus = Random.RandomRange(RemoteCfg.GetInt(RemoteKey.DiamonDailyFiveStart), RemoteCfg.GetInt(RemoteKey.DiamonDailyFiveEnd));
                        PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + randomPlus * 2);
                    }
                }

                PlayerData.Instance.SetIntValue("DailyGiftReceived", PlayerData.Instance.DailyGiftReceived + 1);     
            }

            LoadData();
            // Closes through the base class's BtnClose_Click after one second, so the newly
            // checked slots stay visible briefly first.
            StartCoroutine(AutoClose());
        }
    }

    IEnumerator AutoClose()
    {
        yield return new WaitForSeconds(1f);
        BtnClose_Click();
    }

    private void ShowCountDown()
    {
        string hours = string.Empty;
        string mins = string.Empty;
        string secs = string.Empty;

        // Example: 3725 seconds gives h = 1, m = 2, s = 5, shown as "01 : 02 : 05"; each part is
        // zero-padded to two digits.
        int h = countDown / 3600;
        int m = (countDown - h * 3600) / 60;
        int s = countDown - (h * 3600) - (m * 60);

        if (h < 10) hours = "0" + h.ToString();
        else hours = h.ToString();

        if (m < 10) mins = "0" + m.ToString();
        else mins = m.ToString();

        if (s < 10) secs = "0" + s.ToString();
        else secs = s.ToString();

        lbCountDown.text = hours + " : " + mins + " : " + secs;
    }
}
