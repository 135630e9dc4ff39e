/*
 * Imports an mp3 chosen in FileSelector, together with the .bin at the same path with its
 * extension swapped, into the persistent "Songs/" folder under a new level id. BtnImport_Click
 * checks both sources exist, deletes any files already using the target names, and starts both
 * copies through UISupport.CopyFile. isImportMp3Done and isImportBinDone are public and are polled
 * by Update while isImporting is true. Once both are set, ImportDone registers the song and starts
 * reading the audio, and ReadAudioFileDone closes the popup with a success notice. ImportFailed
 * closes with a failure notice instead.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ImportMusic : PopupUI
{
    public static ImportMusic instance;
    private Text songName;
    private Button btnImport;
    public bool isImporting;
    public bool isImportMp3Done;
    public bool isImportBinDone;
    private int newLevel = 0;
    private GameObject rotateCircle;
    private Text lbStatus;
    public void Init()
    {
        if (instance == null)
        {
            instance = this;
        }
        songName = window.Find("3.Name").gameObject.GetComponent<Text>();
        string name = FileSelector.Instance.selectedSong;
        // Names longer than 20 characters show their first 20 plus "...".
        if (name.Length > 20)
        {
            name = name.Remove(20, name.Length - 20);
            name += "...";
        }
        songName.text = name;
        btnImport = window.Find("4.BtnImport").gameObject.GetComponent<Button>();
        // The button, spinner, close button and status text are reset on every Init.
        btnImport.gameObject.SetActive(true);
        btnImport.onClick.AddListener(BtnImport_Click);
        rotateCircle = window.Find("5.RotateCircle").gameObject;
        rotateCircle.SetActive(false);
        btnClose.gameObject.SetActive(true);
        lbStatus = window.Find("6.LbStatus").gameObject.GetComponent<Text>();
        lbStatus.text = string.Empty;
        ShowPopup();
    }

    private void Update()
    {
        // All three flags are cleared before the handlers run, so this block fires once per
        // import.
        if(isImporting && isImportMp3Done && isImportBinDone)
        {
            isImporting = false;
            isImportMp3Done = false;
            isImportBinDone = false;
            // ReadAudioFileDone runs in the same frame, right after ImportDone has started reading
            // the audio.
            ImportDone();
            ReadAudioFileDone();
        }
    }

    private void BtnImport_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        btnImport.gameObject.SetActive(false);
        isImporting = true;
        isImportMp3Done = false;
        isImportBinDone = false;
        
        // The new id is also the file name, so id 42 gives Songs/42.mp3 and Songs/42.bin.
        newLevel = SongItemData.Instance.GetNewAddId();
        lbStatus.text = "LOADING MP3 FILE...";
        if (!File.Exists(FileSelector.Instance.selectedSongPath))
        {
            Close();
            UISupport.Instance.ShowNoticeMessage("MISSING MP3 FILE!");
            return;
        }
        if(!File.Exists(Path.ChangeExtension(FileSelector.Instance.selectedSongPath, ".bin")))
        {
            Close();
            UISupport.Instance.ShowNoticeMessage("MISSING BIN FILE!");
            return;
        }
        string name = newLevel.ToString();
        // Files left over under the same name are removed before the copies start.
        if (File.Exists(UISupport.GetPersistentPath() + "Songs/" + name + ".mp3"))
        {
            File.Delete(UISupport.GetPersistentPath() + "Songs/" + name + ".mp3");
        }
        if (File.Exists(UISupport.GetPersistentPath() + "Songs/" + name + ".bin"))
        {
            File.Delete(UISupport.GetPersistentPath() + "Songs/" + name + ".bin");
        }

        UISupport.Instance.CopyFile(FileSelector.Instance.selectedSongPath, UISupport.GetPersistentPath() + "Songs/" + name + ".mp3");
        UISupport.Instance.CopyFile(Path.ChangeExtension(FileSelector.Instance.selectedSongPath, ".bin"), UISupport.GetPersistentPath() + "Songs/" + name + ".bin");
    }

    public void ImportDone()
    {
        lbStatus.text = "READING MUSIC SHEET...";
        PlayerData.Instance.UnlockLevel(newLevel);
        Song newSong = new Song();
        newSong.Level = newLevel;
        // The extension is stripped in lower or upper case, so "song.mp3" becomes "song"; a mixed
        // case such as ".Mp3" stays in the name.
        if (FileSelector.Instance.selectedSong.Contains(".mp3"))
        {
            newSong.Name = FileSelector.Instance.selectedSong.Replace(".mp3", string.Empty);
        }else if(FileSelector.Instance.selectedSong.Contains(".MP3"))
        {
            newSong.Name = FileSelector.Instance.selectedSong.Replace(".MP3", string.Empty);
        } else
        {
            
            newSong.Name = FileSelector.Instance.selectedSong;
        }
        newSong.Path = newLevel.ToString();
        newSong.Version = 1;
        GSetting.ListSong.Add(newSong);
        // The list is sorted before it is saved.
        SongItemData.Instance.Sort();
        SongItemData.Instance.SaveData();

        SongController.Instance.ReadAudioFile(UISupport.GetPersistentPath() + "Songs/" + newLevel + ".mp3", newLevel);
        rotateCircle.SetActive(true);

        // The close button is hidden while the audio is being read.
        btnClose.gameObject.SetActive(false);

        if (HomeController.Instance != null)
        {
            HomeController.Instance.LoadSong(true);
        }
    }

    public void ReadAudioFileDone()
    {
        lbStatus.text = "DONE!";
        Close();
        UISupport.Instance.ShowNoticeMessage("IMPORT FILE DONE!");
    }

    public void ImportFailed()
    {
        lbStatus.text = "FAILED!";
        Debug.Log("Import Failed!");
        Close();
        UISupport.Instance.ShowNoticeMessage(NoticeMessageId.FAILED_LOAD_FOLDER);
    }
}
