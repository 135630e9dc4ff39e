/*
 * Pause popup. Init sets UISupport's isPausePopupShow, and each button clears it before leaving.
 * Resume calls UISupport.Resume only when isNeedGameResume is set. Exit resets the running game's
 * values when there is a GameController, then loads "1.Home".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseGame : PopupUI
{
    public static PauseGame instance;
    private Button btnResume;
    private Button btnExit;

    public void Init()
    {
        if (instance == null)
        {
            instance = this;
        }
        btnResume = window.Find("BtnResume").gameObject.GetComponent<Button>();
        btnExit = window.Find("BtnExit").gameObject.GetComponent<Button>();
        btnResume.onClick.AddListener(BtnResume_Click);
        btnExit.onClick.AddListener(BtnExit_Click);
        ShowPopup();
        UISupport.Instance.isPausePopupShow = true;
    }

    public void BtnResume_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        Close();
        UISupport.Instance.isPausePopupShow = false;
        if (UISupport.Instance.isNeedGameResume)
        {
            UISupport.Instance.Resume();
        }
    }

    private void BtnExit_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        if (GameController.Instance)
        {
            GameController.Instance.ResetValue();
        }
        Close();
        UISupport.Instance.isPausePopupShow = false;
        UISupport.Instance.LoadLevel("1.Home");
    }
}
