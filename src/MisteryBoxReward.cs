/*
 * A mystery-box reward popup for the end of a run: Init either discards pending boxes or shows a
 * closed box with its count. Opening it (directly or via a rewarded ad) rolls two different
 * currencies, scales them by the number of boxes, credits them at once and then plays a
 * shake-and-open animation. The double button credits the same scaled amounts a second time and
 * closes. The reward fields are written by CalculateReward and read by the credit and analytics
 * calls, so the open step must run before the double step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MisteryBoxReward : SettingUI
{
    /// <summary>
    /// Only the first instance to wake is kept; later instances leave it unchanged.
    /// </summary>
    public static MisteryBoxReward Instance;

    public Transform rotateLight;
    public Transform groundEffect;
    public Image sprBoxImage;
    public Text lbDescription1;
    public Text lbDescription2;
    public Transform tranBoxNumber;
    Text lbBoxNumber;

    public Button btnOpenNow;
    public Button btnDoubleReward;

    //Reward
    public Transform objEarn;
    /// <summary>
    /// Rolled by CalculateReward; after _ShowSecondStep they hold the amount multiplied by the box
    /// count, which is what the double step credits again.
    /// </summary>
    Currency earnType1;
    int earnValue1;
    Currency earnType2;
    int earnValue2;
    public Button btnCloseSub;

    private void Awake()
    {
        if (Instance == null) Instance = this;

        SettingWindow();
        btnOpenNow.onClick.AddListener(BtnOpenNow_Click);
        btnDoubleReward.onClick.AddListener(BtnDoubleReward_Click);
        btnCloseSub.onClick.AddListener(BtnCloseSub_Click);
        // The window's own Image must already be in aniFade.listImage, since IndexOf returns -1
        // otherwise and RemoveAt then throws; removing it keeps whatever walks that list from
        // touching the window background.
        aniFade.listImage.RemoveAt(aniFade.listImage.IndexOf(window.gameObject.GetComponent<Image>()));
    }

    public void Init()
    {
        // Looked up here rather than in Awake, and it must be set before ShowFirstStep writes the
        // box count into it.
        lbBoxNumber = tranBoxNumber.Find("Value").gameObject.GetComponent<Text>();
        ShowFirstStep();
        // When the end-game window is away from its resting position the popup is not shown and
        // all pending boxes are simply dropped, with no reward.
        if (EndGame.Instance.window.transform.localPosition != Vector3.zero)
        {
            GameController.Instance.AddMistery(-GameController.Instance.GetMistery());
        }
        else
        {
            AnalyticHelper.MisteryBoxPrompt(GSetting.ListSong[GSetting.SelectedId], InfiniteRun.Instance.GetProgress());
            ShowUI();
        }
    }

    void ShowFirstStep()
    {
        rotateLight.SetScale(0);
        groundEffect.SetScale(0);
        sprBoxImage.sprite = UISupport.Instance.uiAtlas.GetSprite("box_close");
        sprBoxImage.SetNativeSize();
        int numberOfMistery = GameController.Instance.GetMistery();
        // The count badge appears only for two or more boxes; a single box shows no number.
        if (numberOfMistery > 1)
        {
            tranBoxNumber.gameObject.SetActive(true);
            lbBoxNumber.text = numberOfMistery.ToString();
        }
        else
        {
            tranBoxNumber.gameObject.SetActive(false);
        }
        btnOpenNow.gameObject.SetActive(true);
        btnDoubleReward.gameObject.SetActive(false);
        objEarn.gameObject.SetActive(false);
        lbDescription1.gameObject.SetActive(true);
        lbDescription1.text = LocalizationManager.instance.GetString("MISTERY_DES_0") + "\n" + LocalizationManager.instance.GetString("MISTERY_DES_1");
        lbDescription2.gameObject.SetActive(false);
    }

    void ShowSecondStep()
    {
        StartCoroutine(_ShowSecondStep(0.5f));
    }

    IEnumerator _ShowSecondStep(float timer)
    {
        // Rewards are rolled, logged and credited before any animation, so the player keeps them
        // even if the popup closes mid-animation.
        CalculateReward();
        // Analytics receives the per-box values, before the multiplication below.
        AnalyticHelper.MisteryBoxOpen(GSetting.ListSong[GSetting.SelectedId], InfiniteRun.Instance.GetProgress(), earnType1.ToString(), earnValue1, earnType2.ToString(), earnValue2);
        // Example: 3 pending boxes and a rolled 20 gold gives 60 gold credited; the count is then
        // reset to zero so the boxes cannot be opened twice.
        earnValue1 = earnValue1 * GameController.Instance.GetMistery();
        earnValue2 = earnValue2 * GameController.Instance.GetMistery();
        SetEarn(earnType1, earnValue1);
        SetEarn(earnType2, earnValue2);
        GameController.Instance.AddMistery(-GameController.Instance.GetMistery());
        UISupport.Instance.Shake(sprBoxImage.transform, 0.5f);
        yield return new WaitForSeconds(1f);
        UISupport.Instance.Shake(sprBoxImage.transform, 0.5f);
        yield return new WaitForSeconds(0.6f);
        sprBoxImage.transform.SetRotation(Vector3.zero);
        yield return new WaitForSeconds(0.5f);
        tranBoxNumber.gameObject.SetActive(false);

        float t = 0;
        float scale = 0;
        sprBoxImage.transform.SetScale(scale);
        sprBoxImage.sprite = UISupport.Instance.uiAtlas.GetSprite("box_open");
        SoundManager.instance.Play(SoundKey.MISTERY_OPEN);
        // t grows by deltaTime/timer each frame, so with timer 0.5 the light, box and ground
        // effect scale from 0 to 1 over about half a second; Lerp clamps t, so the final frame
        // lands on exactly 1.
        while (t < 1)
        {
            t += Time.deltaTime / timer;
            scale = Mathf.Lerp(0, 1, t);
            rotateLight.transform.SetScale(scale);
            sprBoxImage.transform.SetScale(scale);
            groundEffect.transform.SetScale(scale * 1);
            yield return null;
        }
        btnDoubleReward.gameObject.SetActive(true);
        objEarn.gameObject.SetActive(true);
        lbDescription1.gameObject.SetActive(false);
        lbDescription2.gameObject.SetActive(true);
        lbDescription2.text = LocalizationManager.instance.GetString("MISTERY_DES_2");
    }

    void CalculateReward()
    {
        List<Currency> listType = new List<Currency>();
        listType.Add(Currency.GOLD);
        listType.Add(Currency.DIAMOND);
        listType.Add(Currency.LIVE);
        // Picks a list index uniformly: with 3 types the float lies in 0..299, divided by 100 and
        // truncated gives 0, 1 or 2; with 2 types it gives 0 or 1.
        int _index = (int)(UnityEngine.Random.RandomRange(0f, listType.Count * 100f - 1f) / 100f);
        earnType1 = listType[_index];
        earnValue1 = GetValueByCurrency(earnType1);
        SetIcon(objEarn.GetChild(0).Find("Icon").gameObject.GetComponent<Image>(), earnType1);
        // The label shows the single-box amount, since the multiplication by box count happens
        // later in _ShowSecondStep.
        objEarn.GetChild(0).Find("Value").gameObject.GetComponent<Text>().text = "+" + earnValue1.ToString();
        // Removing the first type guarantees the second reward is a different currency.
        listType.Remove(earnType1);
        _index = (int)(UnityEngine.Random.RandomRange(0f, listType.Count * 100f - 1f) / 100f);
        earnType2 = listType[_index];
        earnValue2 = GetValueByCurrency(earnType2);
        SetIcon(objEarn.GetChild(1).Find("Icon").gameObject.GetComponent<Image>(), earnType2);
        objEarn.GetChild(1).Find("Value").gameObject.GetComponent<Text>().text = "+" + earnValue2.ToString();
    }

    /// <summary>
    /// Adds the amount to the matching stored player value; currencies other than gold, diamond and
    /// live are ignored.
    /// </summary>
    void SetEarn(Currency currency, int value)
    {
        switch (currency)
        {
            case Currency.GOLD:
                PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold + value);
                break;
            case Currency.DIAMOND:
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + value);
                break;
            case Currency.LIVE:
                PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live + value);
                break;
        }
    }

    /// <summary>
    /// Sets the icon sprite and size per currency (gold 90, diamond and live 100) and resets its
    /// local y to zero in every case.
    /// </summary>
    void SetIcon(Image icon, Currency currency)
    {
        Vector3 _v = icon.transform.localPosition;
        switch (currency)
        {
            case Currency.GOLD:
                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_gold");
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 90f);
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 90f);
                _v.y = 0f;
                icon.transform.SetLocalPosition(_v);
                break;
            case Currency.DIAMOND:
                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_diamond");
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100f);
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100f);
                _v.y = 0f;
                icon.transform.SetLocalPosition(_v);
                break;
            case Currency.LIVE:
                icon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_live");
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100f);
                icon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100f);
                _v.y = -0f;
                icon.transform.SetLocalPosition(_v);
                break;
        }
    }

    /// <summary>
    /// Unity's integer Random range excludes the maximum, so gold yields 10 to 49 and diamond or
    /// live 3 to 9; any other currency returns 1.
    /// </summary>
    int GetValueByCurrency(Currency currency)
    {
        int _value = 1;
        switch (currency)
        {
            case Currency.GOLD:
                _value = Random.RandomRange(10, 50);
                break;
            case Currency.DIAMOND:
                _value = Random.RandomRange(3, 10);
                break;
            case Currency.LIVE:
                _value = Random.RandomRange(3, 10);
                break;
        }

        return _value;
    }

    private void BtnCloseSub_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        // Closing without doubling still clears the pending box count.
        GameController.Instance.AddMistery(-GameController.Instance.GetMistery());
        EndGame.Instance.CheckAchievement();
        BtnClose_Click();
    }

    void BtnOpenNow_Click()
    {
        // The achievement counter goes up as soon as the button is pressed, before any ad result.
        AchievementData.SetInt(AchievementType.OPEN_MYSTERY, AchievementData.GetInt(AchievementType.OPEN_MYSTERY) + 1);
        btnOpenNow.gameObject.SetActive(false);
        // With the remote flag off, the open step runs immediately; with it on, it waits for
        // OnMisteryOpenAdsDone to be called after the rewarded ad.
        if (RemoteCfg.GetBool(RemoteKey.AdsOpenMisteryBox))
        {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.MISTERY_OPEN);
        }
        else
        {
            OnMisteryOpenAdsDone();
        }
    }

    /// <summary>
    /// Public so the ad completion can resume the flow; it is also the direct path when no ad is
    /// required.
    /// </summary>
    public void OnMisteryOpenAdsDone()
    {
        ShowSecondStep();
    }

    void BtnDoubleReward_Click()
    {

        if (RemoteCfg.GetBool(RemoteKey.AdsDoubleMisteryBox))
        {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.MISTERY_X2);
        }
        else
        {
            OnMisteryX2AdsDone();
        }
    }

    /// <summary>
    /// Credits the already scaled amounts once more, doubling the total: 60 gold from three boxes
    /// becomes 120.
    /// </summary>
    public void OnMisteryX2AdsDone()
    {
        AnalyticHelper.MisteryBoxDouble(GSetting.ListSong[GSetting.SelectedId], InfiniteRun.Instance.GetProgress(), earnType1.ToString(), earnValue1, earnType2.ToString(), earnValue2);
        SetEarn(earnType1, earnValue1);
        SetEarn(earnType2, earnValue2);
        EndGame.Instance.CheckAchievement();
        BtnClose_Click();
    }
}
