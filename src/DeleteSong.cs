/*
 * Confirmation popup for deleting the selected song. On confirm it removes the song's .mp3 and
 * .bin from the persistent "Songs/" folder, where files are named by the song's Level, not its
 * Name. It then drops the entry from GSetting.ListSong, saves the list and reloads the home song
 * list.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DeleteSong : PopupUI
{
    public static DeleteSong instance;
    private Text songName;
    private Button btnDeleteSong;
    public void Init()
    {
        if(instance == null)
        {
            instance = this;
        }
        songName = window.Find("3.Name").gameObject.GetComponent<Text>();
        string name = GSetting.ListSong[GSetting.SelectedId].Name;
        // Names longer than 50 characters keep their first 50 plus "...", so a 60-character name
        // shows as 53 characters.
        if (name.Length > 50)
        {
            name = name.Remove(50, name.Length - 50);
            name += "...";
        }
        songName.text = name;
        btnDeleteSong = window.Find("4.BtnDelete").gameObject.GetComponent<Button>();
        btnDeleteSong.onClick.AddListener(BtnDeleteSong_Click);
        ShowPopup();
    }

    private void BtnDeleteSong_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        
        if(File.Exists(UISupport.GetPersistentPath() + "Songs/" + GSetting.ListSong[GSetting.SelectedId].Level + ".mp3"))
        {
            File.Delete(UISupport.GetPersistentPath() + "Songs/" + GSetting.ListSong[GSetting.SelectedId].Level + ".mp3");
        }
        if (File.Exists(UISupport.GetPersistentPath() + "Songs/" + GSetting.ListSong[GSetting.SelectedId].Level + ".bin"))
        {
            File.Delete(UISupport.GetPersistentPath() + "Songs/" + GSetting.ListSong[GSetting.SelectedId].Level + ".bin");
        }
        // Removed only after both file paths have been built, since they read Level from this
        // entry.
        GSetting.ListSong.RemoveAt(GSetting.SelectedId);
        SongItemData.Instance.SaveData();
        HomeController.Instance.LoadSong(true);
        Close();
    }
}
