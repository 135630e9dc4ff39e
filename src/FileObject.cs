/*
 * A clickable entry in a file browser list. Init binds it to a FileObjectItem, picks a folder,
 * back-folder or file icon from the UI atlas and writes a shortened name. The click handler either
 * makes the entry's path PlayerData's current folder and asks FileSelector to reload, or stores
 * the chosen file's name and path on FileSelector and opens the ImportMusic popup. An entry named
 * "..." gets the back-folder icon, and when it is clicked its path is normalised through Uri
 * before the reload.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FileObject : MonoBehaviour
{
    public string Path;
    Text lbName;
    Image imgIcon;
    Image imgBackground;
    Button btnSelect;
    public bool isDirectory = true;
    bool isLoaded;
    FileObjectItem itemInfor;

    public void Init(FileObjectItem infor)
    {
        lbName = transform.Find("1.lb").gameObject.GetComponent<Text>();
        imgIcon = transform.Find("0.icon").gameObject.GetComponent<Image>();
        imgBackground = gameObject.GetComponent<Image>();
        btnSelect = gameObject.GetComponent<Button>();

        // Init can run again on a reused entry; the flag keeps the click listener from being added
        // more than once.
        if (isLoaded == false)
        {
            btnSelect.onClick.AddListener(BtnSelect_Click);
            isLoaded = true;
        }

        itemInfor = infor;

        if (infor.Type == FileObjectType.Folder)
        {
            if(infor.Name == "...")
            {
                imgIcon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_folder_back");
            }
            else
            {
                imgIcon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_folder");
            }
        }
        else
        {
            imgIcon.sprite = UISupport.Instance.uiAtlas.GetSprite("icon_cd");
        }

        imgBackground.sprite = UISupport.Instance.uiAtlas.GetSprite("btn_unlocked");

        string fileName = itemInfor.Name;

        // Names over 20 characters keep their first 20 and get "..." appended, so a 26-character
        // name shows as 23 characters.
        if (fileName.Length > 20)
        {
            fileName = fileName.Remove(20, fileName.Length - 20);
            fileName += "...";
        }
        else
        {
            fileName = itemInfor.Name;
        }

        lbName.text = fileName;
    }

    void BtnSelect_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);

        if (itemInfor.Type == FileObjectType.Folder)
        {
            // The entry's path becomes the current folder in both folder cases; for "..." it is
            // then read back and normalised below.
            PlayerData.Instance.SetCurrentFolderPath(itemInfor.Path);

            if (itemInfor.Name != "...")
            {
                FileSelector.Instance.LoadFolder();
            }
            else
            {
                if (!string.IsNullOrEmpty(PlayerData.Instance.CurrentFolderPath))
                {
                    Uri fileUri = new Uri(PlayerData.Instance.CurrentFolderPath);
                    // LocalPath turns a file URI into a plain filesystem path.
                    string directoryRef = fileUri.LocalPath;

                    //a file felhívásoknál a directory path-jából ki kell szedni a file:// előtagot 
                    if (directoryRef.Contains("file://") == false)
                    {
                        directoryRef = directoryRef.Replace("file://", string.Empty);
                    }

                    //ha nem / jellel végződik unity kénytelen rá, ezért betoldjuk
                    if (directoryRef[directoryRef.Length - 1].ToString() != "/")
                    {
                        // A missing trailing slash is added, so "/music/rock" becomes
                        // "/music/rock/".
                        directoryRef += "/";
                    }

                    PlayerData.Instance.SetCurrentFolderPath(directoryRef);
                    FileSelector.Instance.LoadFolder();
                }
            }
        }
        else if (itemInfor.Type == FileObjectType.File)
        {
            // The selection is stored on FileSelector before the popup opens.
            FileSelector.Instance.selectedSong = itemInfor.Name;
            FileSelector.Instance.selectedSongPath = itemInfor.Path;
            UISupport.Instance.ShowPopup("ImportMusic", 0);
        }
    }
}
