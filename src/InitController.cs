/*
 * Boots the game. Awake copies the inspector flags into GSetting and initialises it, then computes
 * shared screen metrics and panel offsets. It also ensures a Songs folder exists under the
 * persistent path and sizes the loading image. Update waits until song, shop and achievement data
 * all report loaded, then requests the online config and runs a blinking loading animation before
 * opening the home scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InitController : MonoBehaviour
{
    public static InitController Instance;

    // các setting biến toàn cục
    public bool isRelease;
    public bool isTest;
    public bool isDisableEndlessMode;
    public bool isGodMode;

    public bool loadedSongData;
    public bool loadedShopData;
    public bool loadedAchievementData;

    public Image loading;
    public Image sprLoading;
    private bool isLoadingSpr;
    // Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // These copies must happen before GSetting.Init so it sees the current build flags.
        GSetting.IsRelease = this.isRelease;
        GSetting.IsTest = this.isTest;
        GSetting.IsDisableEndlessMode = this.isDisableEndlessMode;
        GSetting.IsGodMode = this.isGodMode;
        GSetting.Init();

        // Tính prefab scale
        GSetting.ScreenHeight = 1920;
        // Scene height is fixed at 1920 and width follows the device aspect. A 1080x2340 screen
        // gives (int)(1080 / 2340 * 1920) = 886, so WidthRatio is about 0.82.
        GSetting.ScreenWidth = (int)((float)(Screen.width) / Screen.height * GSetting.ScreenHeight);
        Debug.Log("ScreenWidth: " + GSetting.ScreenWidth);
        GSetting.WidthRatio = (GSetting.ScreenWidth / (float)1080);
        Debug.Log("WidthRatio: " + GSetting.WidthRatio);
        GSetting.ScreenRatio = (float)Screen.height / Screen.width;
        Debug.Log("Screen Ratio: "+ GSetting.ScreenRatio);
        // Side offsets are never less than 1080, and wider screens use their own width so that a
        // parked panel stays fully off screen.
        if (GSetting.ScreenWidth > 1080)
        {
            GSetting.LeftPos = new Vector3(-GSetting.ScreenWidth, 0, 0);
            GSetting.RightPos = new Vector3(GSetting.ScreenWidth, 0, 0);
        }
        else
        {
            GSetting.LeftPos = new Vector3(-1080, 0, 0);
            GSetting.RightPos = new Vector3(1080, 0, 0);
        }
        GSetting.TopPos = new Vector3(0, 1920, 0);
        GSetting.BottomPos = new Vector3(0, -1920, 0);

        // file manager path
        Debug.Log(Application.persistentDataPath);

        sprLoading.gameObject.SetActive(false);
        // Creates the Songs directory on first run, so later file writes there have a target.
        if (!System.IO.Directory.Exists(UISupport.GetPersistentPath() + "Songs"))
        {
            System.IO.Directory.CreateDirectory(UISupport.GetPersistentPath() + "Songs");
        }

        // For 1080x2340, ScreenRatio is about 2.167, so the width becomes 2.167 * 886, about 1920.
        if (GSetting.ScreenRatio <= 1.7777778f)
        {
            // đưa background về giữa màn hình theo chiều ngang, match Height
            loading.rectTransform.SetAnchor(AnchorPresets.HorStretchMiddle, 0, 0);
            loading.rectTransform.sizeDelta = new Vector2(0, GSetting.ScreenRatio * GSetting.ScreenHeight);
        }
        else
        {
            // giả sử scrWidth = 1080, scrHeight = 1920/ ratio 16:10 thi width=1290
            // ta sẽ đưa background về giữa màn hình theo chiều dọc, match Width
            loading.rectTransform.SetAnchor(AnchorPresets.VertStretchCenter, 0, 0);
            loading.rectTransform.sizeDelta = new Vector2(GSetting.ScreenRatio * GSetting.ScreenWidth, 0);
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // The three flags are public. Clearing loadedSongData makes this block fire once, even if
        // the other two flags stay true.
        if (loadedSongData && loadedShopData && loadedAchievementData)
        {
            loadedSongData = false;
            FileDownloader.Instance.GetOnlineConfigFile();
            StartCoroutine(AnimationLoading());
        }
    }

    private IEnumerator StartGame()
    {
        yield return new WaitForSeconds(1f);
        Application.LoadLevel("1.Home");
    }

    /// <summary>
    /// Waits 2 s and then blinks the sprite three times at 0.2 s intervals. The last blink stays on
    /// for 0.75 s before the home scene loads.
    /// </summary>
    private IEnumerator AnimationLoading()
    {
        yield return new WaitForSeconds(2f);
        SoundManager.instance.Play(SoundKey.LOADING);
        sprLoading.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        sprLoading.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        sprLoading.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        sprLoading.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        sprLoading.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.75f);
        Application.LoadLevel("1.Home");
    }
}
