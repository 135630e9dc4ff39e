/*
 * Generic message popup. ShowMessage with an id shows localized text keyed by the enum name and
 * remembers the id. ShowMessage with a string shows it as given and sets the id to NONE. The close
 * button then acts according to the id, or, for NONE, according to the exact text.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticeMessage : PopupUI
{
    public static NoticeMessage instance;
    private Text lbMessage;
    private Button btnCloseSub;
    private NoticeMessageId messageId;

    public void Init()
    {
        // Unlike the other popups, every Init overwrites instance.
        instance = this;
        lbMessage = window.Find("2.Message").gameObject.GetComponent<Text>();
        lbMessage.text = string.Empty;
        btnCloseSub = window.Find("0.BtnClose").gameObject.GetComponent<Button>();
        btnCloseSub.onClick.AddListener(BtnCloseSub_Click);
        ShowPopup();
    }

    public void ShowMessage(NoticeMessageId Id)
    {
        messageId = Id;
        lbMessage.text = LocalizationManager.instance.GetString(messageId.ToString());
    }

    public void ShowMessage(string mess)
    {
        messageId = NoticeMessageId.NONE;
        lbMessage.text = mess;
    }

    private void BtnCloseSub_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        if(messageId == NoticeMessageId.NONE)
        {
            // For free text only "IMPORT FILE DONE!", as set by ImportMusic, has an action: it
            // closes the file selector and goes back to the home view.
            switch (lbMessage.text)
            {
                case "IMPORT FILE DONE!":
                    FileSelector.Instance.BtnClose_Click();
                    HomeController.Instance.BtnHome_Click();
                    Close();
                    break;
            }
        } else
        {
            switch (messageId)
            {
                case NoticeMessageId.NOT_ENOUGH_DIAMON:
                    if (ContinuePlay.instance != null)
                    {
                        // Brings ContinuePlay's window back after this popup's moveTime and
                        // unfreezes its countdown; the background stays on because ShowWindow has
                        // just re-enabled it.
                        ContinuePlay.instance.ShowWindow(this.moveTime);
                        ContinuePlay.instance.isShowNotice = false;
                        CloseWithoutDisableBackground();
                    }
                    break;
                case NoticeMessageId.NOT_ENOUGH_LIVE:
                    // When IsNeedShowTreasureShop is set, closing also loads the home scene.
                    if (GSetting.IsNeedShowTreasureShop)
                    {
                        Close();
                        UISupport.Instance.LoadLevel("1.Home");
                    } else
                    {
                        Close();
                    }
                    break;
                default:
                    Close();
                    break;
            }
        }
    }
}
