/*
 * Drives the settings panel: sound, music and god-mode toggles drawn as On/Off button pairs, a
 * collapsible language list that swaps places with the credits panel, and a file-select button.
 * Start looks up the child images and labels, wires every button and draws the current state; each
 * click changes PlayerData or GSetting and then calls LoadData, which repaints all toggles and the
 * language highlight from that state. Release builds hide the file-select and god-mode controls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SettingManager : MonoBehaviour
{
    public static SettingManager Instance;

    public Button btnSound;
    public Button btnMusic;
    public Button btnLanguage;
    public GameObject objLanguage;
    public GameObject objCredit;
    /// <summary>
    /// colorOn marks the active half of a toggle's label, colorOff the inactive half.
    /// </summary>
    private Color colorOn;
    private Color colorOff;
    private Image sprSoundOn;
    private Image sprSoundOff;
    private Image sprMusicOn;
    private Image sprMusicOff;
    private Text lbSoundOn;
    private Text lbSoundOff;
    private Text lbMusicOn;
    private Text lbMusicOff;
    private Image sprArrowLanguage;
    private Text lbLanguage;
    public Button[] btnChooseLanguage;
    public Button btnCloseLanguage;
    public Button btnSelect;
    public Button btnGodMode;
    private Image sprGodModeOn;
    private Image sprGodModeOff;
    private Text lbGodModeOn;
    private Text lbGodModeOff;

    /// <summary>
    /// Only the first instance becomes Instance; a later one keeps running but is not reachable
    /// through it.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        colorOn = Color.white;
        colorOff = UISupport.Instance.GetRGBColor(252,39,156,255);

        // Each toggle button needs children named "On" and "Off", each with a Text as its first
        // child; any other layout makes these lookups throw.
        sprSoundOn = btnSound.transform.Find("On").gameObject.GetComponent<Image>();
        sprSoundOff = btnSound.transform.Find("Off").gameObject.GetComponent<Image>();
        sprMusicOn = btnMusic.transform.Find("On").gameObject.GetComponent<Image>();
        sprMusicOff = btnMusic.transform.Find("Off").gameObject.GetComponent<Image>();

        lbSoundOn = btnSound.transform.Find("On").GetChild(0).gameObject.GetComponent<Text>();
        lbSoundOff = btnSound.transform.Find("Off").GetChild(0).gameObject.GetComponent<Text>();
        lbMusicOn = btnMusic.transform.Find("On").GetChild(0).gameObject.GetComponent<Text>();
        lbMusicOff = btnMusic.transform.Find("Off").GetChild(0).gameObject.GetComponent<Text>();
        sprArrowLanguage = btnLanguage.transform.Find("Arrow").gameObject.GetComponent<Image>();
        lbLanguage = btnLanguage.transform.Find("Lang").gameObject.GetComponent<Text>();

        sprGodModeOn = btnGodMode.transform.Find("On").gameObject.GetComponent<Image>();
        sprGodModeOff = btnGodMode.transform.Find("Off").gameObject.GetComponent<Image>();
        lbGodModeOn = btnGodMode.transform.Find("On").GetChild(0).gameObject.GetComponent<Text>();
        lbGodModeOff = btnGodMode.transform.Find("Off").GetChild(0).gameObject.GetComponent<Text>();

        btnSound.onClick.AddListener(BtnSound_Click);
        btnMusic.onClick.AddListener(BtnMusic_Click);
        btnLanguage.onClick.AddListener(BtnLanguage_Click);
        btnCloseLanguage.onClick.AddListener(BtnLanguage_Click);
        btnSelect.onClick.AddListener(BtnSelect_Click);
        btnGodMode.onClick.AddListener(BtnGodMode_Click);

        // The god-mode toggle is hidden by deactivating its parent, so everything under that
        // parent disappears with it.
        if(GSetting.IsRelease)
        {
            btnSelect.gameObject.SetActive(false);
            btnGodMode.transform.parent.gameObject.SetActive(false);
        }

            // Starts in the same closed state that the first branch of BtnLanguage_Click produces:
            // arrow unrotated, credits shown, language list hidden.
            sprArrowLanguage.transform.SetRotation(new Vector3(0, 0, 0), Space.Self);
        objCredit.SetActive(true);
        objLanguage.SetActive(false);

        for (int i = 0; i < btnChooseLanguage.Length; i++)
        {
            // The index is copied per pass because the lambda captures a variable; capturing i
            // itself would give every button the final loop value.
            var btnId = i;
            btnChooseLanguage[i].onClick.AddListener(() => { BtnChooseLanguage_Click(btnId); });
        }

        LoadData();
    }

    /// <summary>
    /// Repaints everything from current state on each call, so it can follow any single change.
    /// </summary>
    private void LoadData()
    {
        // sound config
        if (PlayerData.Instance.IsSoundOn)
        {
            sprSoundOn.sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_0");
            lbSoundOn.color = colorOn;
            sprSoundOff.sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
            lbSoundOff.color = colorOff;
        }
        else
        {
            sprSoundOn.sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
            lbSoundOn.color = colorOff;
            sprSoundOff.sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_0");
            lbSoundOff.color = colorOn;
        }


        // music config
        if (PlayerData.Instance.IsMusicOn)
        {
            sprMusicOn.sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_0");
            lbMusicOn.color = colorOn;
            sprMusicOff.sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
            lbMusicOff.color = colorOff;
        }
        else
        {
            sprMusicOn.sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
            lbMusicOn.color = colorOff;
            sprMusicOff.sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_0");
            lbMusicOff.color = colorOn;
        }

        // God mode
        if (GSetting.IsGodMode)
        {
            sprGodModeOn.sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_0");
            lbGodModeOn.color = colorOn;
            sprGodModeOff.sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
            lbGodModeOff.color = colorOff;
        }
        else
        {
            sprGodModeOn.sprite = UISupport.Instance.uiAtlas.GetSprite("transparent");
            lbGodModeOn.color = colorOff;
            sprGodModeOff.sprite = UISupport.Instance.uiAtlas.GetSprite("btn_bg_0");
            lbGodModeOff.color = colorOn;
        }

        // Both Chinese variants show the same label; every other language shows its enum member
        // name.
        if(PlayerData.Instance.Language == Language.ChineseSimplified)
        {
            lbLanguage.text = "Chinese";
        }
        else if (PlayerData.Instance.Language == Language.ChineseTraditional)
        {
            lbLanguage.text = "Chinese";
        }
        else
            lbLanguage.text = Enum.GetName(PlayerData.Instance.Language.GetType(), PlayerData.Instance.Language);

        // Button i is lit when its index equals the enum's int value, e.g. value 2 lights the
        // third button, so btnChooseLanguage must be ordered like the Language enum. The same
        // index is cast back to Language in BtnChooseLanguage_Click.
        int id = (int)PlayerData.Instance.Language;
        for (int i = 0; i < btnChooseLanguage.Length; i++)
        {
            if (i == id)
                btnChooseLanguage[i].transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.white;
            else
                btnChooseLanguage[i].transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.gray;
        }

    }

    private void BtnSound_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);

        // Flips the stored setting, then calls LoadSoundConfig before the panel is redrawn.
        PlayerData.Instance.SetSoundOn(!PlayerData.Instance.IsSoundOn);
        PlayerData.Instance.LoadSoundConfig();
        LoadData();
    }

    private void BtnMusic_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);

        PlayerData.Instance.SetMusicOn(!PlayerData.Instance.IsMusicOn);
        PlayerData.Instance.LoadSoundConfig();
        LoadData();
    }

    private void BtnGodMode_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);

        // God mode lives only in GSetting.IsGodMode; unlike sound and music it passes through no
        // PlayerData setter.
        GSetting.IsGodMode = !GSetting.IsGodMode;
        LoadData();
    }

    private void BtnSelect_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);

        UISupport.Instance.PrepareShowFileSelector(0f);
    }

    private void BtnLanguage_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);

        // One handler serves both the language button and the language close button, toggling on
        // whether the list is open; the arrow is turned 180 degrees about X while the list is
        // open.
        if (objLanguage.activeSelf)
        {
            sprArrowLanguage.transform.SetRotation(new Vector3(0, 0, 0), Space.Self);
            objLanguage.SetActive(false);
            objCredit.SetActive(true);
        }
        else
        {
            sprArrowLanguage.transform.SetRotation(new Vector3(180, 0, 0), Space.Self);
            objLanguage.SetActive(true);
            objCredit.SetActive(false);
        }
    }

    private void BtnChooseLanguage_Click(int btnId)
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        // Setting Language and then calling LoadData updates the label and the button highlight
        // straight away.
        PlayerData.Instance.Language = (Language)btnId;
        LoadData();
    }
}
