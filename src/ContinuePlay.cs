/*
 * Revive prompt that offers to continue a run for diamonds or by watching an ad. Init reads remote
 * config: a '|'-separated list of diamond prices indexed by how many continues have been used, the
 * countdown length, and the continue count from which only the diamond button is shown. Update
 * counts down whole seconds and animates the circle; at zero it closes and opens the end-game
 * screen. Both buttons ignore clicks once the countdown has expired or end game is showing. When
 * diamonds run short the window is hidden and the countdown frozen through isShowNotice until
 * ShowWindow brings it back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ContinuePlay : PopupUI
{
    public static ContinuePlay instance;
    private Text lbCountDown;
    private Button btnAds;
    private Button btnDiamond;
    private float timer = 0f;
    /// <summary>
    /// Whole seconds left; zero means the offer has expired.
    /// </summary>
    private int countTime = 5;
    /// <summary>
    /// While true, Update freezes the countdown, for example while the shop is open.
    /// </summary>
    public bool isShowNotice;
    private GameObject objStar;
    private GameObject objMistery;
    private Text lbDescription;
    private GameObject[] stars;
    private Text lbDiamon;
    private Text lbGold;
    private Image circle;
    private int continuePrice;

    public void Init()
    {
        if (instance == null)
        {
            instance = this;
        }
        stars = new GameObject[3];
        objStar = window.Find("Stars").gameObject;
        objMistery = window.Find("Mistery").gameObject;
        lbDescription = window.Find("Description").gameObject.GetComponent<Text>();
        stars[0] = objStar.transform.Find("ShineStars").GetChild(0).gameObject;
        stars[1] = objStar.transform.Find("ShineStars").GetChild(1).gameObject;
        stars[2] = objStar.transform.Find("ShineStars").GetChild(2).gameObject;
        lbDiamon = window.Find("Currency").Find("Diamon").Find("Value").gameObject.GetComponent<Text>();
        lbGold = window.Find("Currency").Find("Gold").Find("Value").gameObject.GetComponent<Text>();
        lbCountDown = window.Find("CountDown").gameObject.GetComponent<Text>();
        btnAds = window.Find("BtnAds").gameObject.GetComponent<Button>();
        btnDiamond = window.Find("BtnDiamond").gameObject.GetComponent<Button>();
        btnAds.onClick.AddListener(BtnAds_Click);
        btnDiamond.onClick.AddListener(BtnDiamon_Click);

        // The price list comes from remote config, e.g. "5|10|20".
        string[] listValue = RemoteCfg.GetString(RemoteKey.Continues).Split('|');

        // The continue count indexes the list, so count 1 with "5|10|20" gives a price of 10; the
        // count must be smaller than the number of entries.
        continuePrice = int.Parse(listValue[GameController.Instance.GetContinueCount()]);

        btnDiamond.transform.Find("value").gameObject.GetComponent<Text>().text = "x" + continuePrice.ToString();
        circle = window.Find("Circle1").gameObject.GetComponent<Image>();
        countTime = RemoteCfg.GetInt(RemoteKey.ContinueWaitTime);
        timer = 0;
        lbCountDown.text = countTime.ToString();

        // With StartShowContinueOnlyDiamon 3, counts 0 and 1 show both buttons, and from count 2
        // on only the diamond button is shown.
        if (GameController.Instance.GetContinueCount() < RemoteCfg.GetInt(RemoteKey.StartShowContinueOnlyDiamon) - 1)
        {
            btnAds.gameObject.SetActive(true);
            btnDiamond.gameObject.SetActive(true);
            btnAds.transform.SetLocalPosition(new Vector3(0f, -195f, 0f));
            btnDiamond.transform.SetLocalPosition(new Vector3(0f, -395f, 0f));
        } else
        {
            btnAds.gameObject.SetActive(false);
            btnDiamond.gameObject.SetActive(true);
            btnDiamond.transform.SetLocalPosition(new Vector3(0f, -395f, 0f));
        }
        ShowPopup();
    }

    private void Update()
    {
        if (countTime > 0 && !isShowNotice)
        {
            timer += Time.deltaTime;
            // The circle fills from 0 to 1 over each second and restarts empty when the second
            // ticks.
            circle.fillAmount = timer / 1;
            if (timer >= 1)
            {
                timer = 0;
                countTime--;
                lbCountDown.text = countTime.ToString();
                // Without a GameController the countdown just stays at zero and the popup stays
                // open.
                if (countTime == 0 && GameController.Instance != null)
                {
                    Close();
                    GameController.Instance.isShowEndGame = true;
                    EndGame.Instance.Init();
                }
            }
        }
    }
    
    private void BtnAds_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        if (countTime == 0)
        {
            return;
        }

        if (GameController.Instance != null && GameController.Instance.isShowEndGame)
        {
            return;
        }

        Close();
        // The popup closes before the ad; play resumes only through OnAdsDone.
        AdsManager.instance.ShowRewardAds(VIDEOREWARD.CONTINUE, null, true, null);
    }
    

    public void OnAdsDone()
    {
        // The revive is reported with the continue count plus one, the number of this revive.
        AnalyticHelper.Song_Revive(GSetting.ListSong[GSetting.SelectedId], InfiniteRun.Instance.GetProgress(), GameController.Instance.GetScore(), GameController.Instance.GetContinueCount() + 1);
        // The coroutine runs on GameController, not on this popup, which was already closed before
        // the ad.
        GameController.Instance.StartCoroutine(_ContinuePlay());
    }

    private void BtnDiamon_Click()
    {
        SoundManager.instance.Play(SoundKey.BUY);
        if (countTime == 0)
        {
            return;
        }

        if (GameController.Instance != null && GameController.Instance.isShowEndGame)
        {
            return;
        }
        if (GameController.Instance)
        {
            if (PlayerData.Instance.Diamon < continuePrice)
            {
                // Freezes the countdown while the diamond shop is open; HideWindow then resets it
                // to full.
                isShowNotice = true;
                PremiumShop.Instance.Init(ShopType.NONE, Currency.DIAMOND);
                HideWindow();
            }
            else
            {
                // The price is deducted before play resumes.
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon - continuePrice);
                Close();
                StartCoroutine(_ContinuePlay());
            }
        } else
        {
            // Without a running game the popup just returns to the home scene.
            Close();
            UISupport.Instance.LoadLevel("1.Home");
        }
    }

    private IEnumerator _ContinuePlay()
    {
        // Resuming waits for the popup's moveTime.
        yield return new WaitForSeconds(this.moveTime);
        // Each successful continue adds one to the REVIVE achievement counter.
        AchievementData.SetInt(AchievementType.REVIVE, AchievementData.GetInt(AchievementType.REVIVE) + 1);
        GameController.Instance.ContinuePlay();
    }

    public void HideWindow()
    {
        // The countdown restarts at full length, so the player gets the whole wait again after
        // coming back.
        countTime = RemoteCfg.GetInt(RemoteKey.ContinueWaitTime);
        timer = 0;
        lbCountDown.text = countTime.ToString();
        transform.parent.Find("Background").gameObject.SetActive(false);
        window.gameObject.SetActive(false);
    }

    public void ShowWindow(float sec)
    {
        // The shared background is a sibling named "Background" under this popup's parent.
        transform.parent.Find("Background").gameObject.SetActive(true);
        StartCoroutine(_ShowWindow(sec));
    }

    IEnumerator _ShowWindow(float sec)
    {
        yield return new WaitForSeconds(sec);
        window.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        // Clearing the static lets the next ContinuePlay register, because Init only assigns
        // instance when it is null.
        instance = null;
    }
}
