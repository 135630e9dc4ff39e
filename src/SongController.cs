/*
 * Loads a song and its note charts, then hands them to GameController. For a stored song,
 * OnLoadResourceDone builds the mp3 and bin paths and starts audio loading in SuperpoweredSDK, and
 * Update polls until the SDK is ready. In NORMAL mode, readiness triggers reading the bin file,
 * whose three difficulty charts are decoded one after another before OnLoadFileDone runs. A custom
 * MIDI song instead builds a single chart from its notes and calls OnLoadFileDone itself. In other
 * modes, isLoadBinDone lets Update finish only when the chart is already loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Evvezo.Data;
using ElnoVo;
using UnityEngine;
using UnityEngine.Networking;

public class SongController : MonoBehaviour
{
    public static SongController Instance;
    private bool isAddLastNote;
    private bool isRemoveFirstNote;
    public List<MNote> allPlayNotes;
    private List<MidiNote> midiNotes;
    private List<MidiNote> midiNotesNotFilter;
    private List<NoteData> notesDataEasy;
    private List<NoteData> notesDataNormal;
    private List<NoteData> notesDataAdvance;
    [HideInInspector]
    public bool isLoadBinDone;
    [HideInInspector]
    public bool isLoadMusicDone;
    private bool isLoadingMusic;
    public float musicLength;
    private string binFile;
    private string mp3File;
    private AudioClip audioClip;
    private bool isAudioLoadDone;
    private bool isRhythmLoadDone;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    void Update()
    {
        // Polled every frame because the SDK loads music asynchronously. The flag is cleared at
        // once so the follow-up runs only once per load.
        if (isLoadingMusic && SuperpoweredSDK.Instance.IsReady())
        {
            Debug.Log("Load Mp3 Done!");
            isLoadingMusic = false;
            isLoadMusicDone = true;
            if (GSetting.GameMode == GameMode.NORMAL)
            {
                // In NORMAL mode the chart is read only after the music is ready. In other modes
                // the chart must already be loaded; otherwise nothing further happens here.
                ReadBinFile(binFile);
            }
            else if (isLoadBinDone)
            {
                OnLoadFileDone();
            }
        }
    }
    private void OnLoadFileDone()
    {
        Debug.Log("OnLoadMusicDone");
        SuperpoweredSDK.Instance.UpdateMusicLength();
        // The song length is the appear time of the last Easy note, so the Easy list must hold at
        // least one note.
        GSetting.SongLength = notesDataEasy[notesDataEasy.Count - 1].timeAppear;
        GameController.Instance.PrepareGamePlay(notesDataEasy, notesDataNormal, notesDataAdvance);
    }
    public void OnLoadResourceDone(string fileName)
    {
        // For example, fileName "song1" gives the persistent path plus "Songs/song1.bin" and
        // "Songs/song1.mp3".
        binFile = UISupport.GetPersistentPath() + "Songs/" + fileName + ".bin";
        mp3File = UISupport.GetPersistentPath() + "Songs/" + fileName + ".mp3";
        ReadMp3File(mp3File);
    }

    public void ReadMp3File(string path)
    {
        Debug.Log("ReadMp3File");
        SuperpoweredSDK.Instance.LoadMusic(path, false, false);
        isLoadingMusic = true;
    }

    public void ReadBinFile(string path)
    {
        Debug.Log("ReadBinFile " + path);
        byte[] fileAllBytes = SongController.LoadFile(path);
        LoadContent(fileAllBytes);
    }

    /// <summary>
    /// Load a .bin file
    /// </summary>
    public void LoadContent(byte[] data)
    {
        // The difficulties are decoded in sequence: Normal is requested only inside Easy's success
        // callback, and Hard only inside Normal's. As a result, isLoadBinDone is set and
        // OnLoadFileDone runs only after all three succeed. Each error callback logs the error and
        // shows the FAILED_LOAD_FILE notice.
        NoteGeneration.LoadFileContent(data, Difficulty.Easy, (resSuccessEasy) =>
        {
            notesDataEasy = resSuccessEasy;
            Debug.Log("Easy");
            for (int i = 0; i < notesDataEasy.Count; i++)
            {
                Debug.Log("id:" + i + " - timeAppear:" + notesDataEasy[i].timeAppear + " - type:" + notesDataEasy[i].type + " - nodeID:" + notesDataEasy[i].nodeID + " - stringIndex:" +
                          notesDataEasy[i].stringIndex + " - nodeOrder:" + notesDataEasy[i].noteOrder + " - numberNoteID:" + notesDataEasy[i].numberNoteID);
            }

            NoteGeneration.LoadFileContent(data, Difficulty.Normal, (resSuccessNormal) =>
            {
                notesDataNormal = resSuccessNormal;
                Debug.Log("Normal");
                for (int i = 0; i < notesDataNormal.Count; i++)
                {
                    Debug.Log("id:" + i + " - timeAppear:" + notesDataNormal[i].timeAppear + " - type:" + notesDataNormal[i].type + " - nodeID:" + notesDataNormal[i].nodeID + " - stringIndex:" +
                              notesDataNormal[i].stringIndex + " - nodeOrder:" + notesDataNormal[i].noteOrder +
                              " - numberNoteID:" + notesDataNormal[i].numberNoteID);
                }

                NoteGeneration.LoadFileContent(data, Difficulty.Hard, (resSuccessAdvance) =>
                {
                    notesDataAdvance = resSuccessAdvance;
                    Debug.Log("Advance");
                    for (int i = 0; i < notesDataAdvance.Count; i++)
                    {
                        Debug.Log("id:" + i + " - timeAppear:" + notesDataAdvance[i].timeAppear + " - type:" + notesDataAdvance[i].type + " - nodeID:" + notesDataAdvance[i].nodeID + " - stringIndex:" +
                                  notesDataAdvance[i].stringIndex + " - nodeOrder:" + notesDataAdvance[i].noteOrder + " - numberNoteID:" +
                                  notesDataAdvance[i].numberNoteID);
                    }

                    isLoadBinDone = true;
                    OnLoadFileDone();
                }, (resError) => { Debug.LogWarning("Error:" + resError); UISupport.Instance.ShowNoticeMessage(NoticeMessageId.FAILED_LOAD_FILE); });
            }, (resError) => { Debug.LogWarning("Error:" + resError); UISupport.Instance.ShowNoticeMessage(NoticeMessageId.FAILED_LOAD_FILE); });
        }, (resError) => { Debug.LogWarning("Error:" + resError); UISupport.Instance.ShowNoticeMessage(NoticeMessageId.FAILED_LOAD_FILE); });
    }

    private IEnumerator LoadFileForAndroid(string url, System.Action<byte[]> callback)
    {
        var uri = new System.Uri(url);
        WWW www = new WWW(uri.AbsolutePath);
        yield return www;
        if (www.error != null)
            Debug.Log(www.error);
        callback(www.bytes);
    }

    public static byte[] LoadFile(string filePath)
    {
        // Returns null for a null or empty path and for a file that does not exist, instead of
        // throwing.
        if (filePath == null || filePath.Length == 0)
        {
            return null;
        }
         
        if (System.IO.File.Exists(filePath))
        {
            return System.IO.File.ReadAllBytes(filePath);
        }
        return null;
    }

    #region custom song

    /// <summary>
    ///.mid file
    /// </summary>
    /// <param name="path"></param>
    public void ReadMidiFile(string path)
    {
        StartCoroutine(_ReadMidiFile(path));
    }

    private IEnumerator _ReadMidiFile(string path)
    {
        Debug.Log(path);
        // While the file is missing, the coroutine waits half a second and starts a fresh copy of
        // itself, with no limit on retries.
        if (!System.IO.File.Exists(path))
        {
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(_ReadMidiFile(path));
        }
        else
        {
            // The path is turned into a file URI so that WWW can read the local file.
            path = "file://" + path;
            var uri = new System.Uri(path);
            WWW www = new WWW(uri.AbsoluteUri);
            yield return www;
            if (www.error != null)
                Debug.Log(www.error);
            else
            {
                midiNotesNotFilter = MidiReader.Read(www.bytes);
                Debug.Log(midiNotesNotFilter.Count);

                midiNotes = new List<MidiNote>();
                for (int i = 0; i < midiNotesNotFilter.Count; i++)
                {
                    Debug.Log(i.ToString() + " - " + midiNotesNotFilter[i].time.ToString());
                    if (i == 0)
                    {
                        midiNotes.Add(midiNotesNotFilter[i]);
                    }
                    if (i != 0)
                    {
                        // A note is kept only when it comes more than 0.05 s after the previous
                        // raw note, whether or not that note was kept. With times 1.00, 1.03 and
                        // 1.06, only 1.00 survives. The first note is always kept.
                        if (!Mathf.Approximately(midiNotesNotFilter[i].time, midiNotesNotFilter[i - 1].time) && midiNotesNotFilter[i].time - midiNotesNotFilter[i - 1].time > 0.05f)
                        {
                            midiNotes.Add(midiNotesNotFilter[i]);
                        }
                    }
                }

                //Convert midi note type: MidiReader to MNote
                allPlayNotes = new List<MNote>();
                MNote note;
                for (int i = 0; i < midiNotes.Count; i++)
                {
                    note = new MNote();
                    note.Duration = 0;

                    note.TimeAppear = midiNotes[i].time;
                    // The notes at index Count/3 and 2*Count/3 get string index 4, and the rest
                    // get tone modulo 3. With 10 notes, indices 3 and 6 get 4.
                    note.StringIndex = (i == midiNotes.Count / 3 || i == midiNotes.Count * 2 / 3) ? 4 : (int)midiNotes[i].tone % 3;
                    allPlayNotes.Add(note);
                }
                notesDataEasy = allPlayNotes.ConvertAll(n => new NoteData { timeAppear = n.TimeAppear, stringIndex = n.StringIndex });
                // Normal and Advance share one empty list, so MIDI songs have notes only on Easy.
                notesDataNormal = notesDataAdvance = new List<NoteData>();

                SuperpoweredSDK.Instance.UpdateMusicLength();
                float musicLength = SuperpoweredSDK.Instance.musicLength;
                isLoadBinDone = true;

                OnLoadFileDone();
            }
        }
    }

    #endregion

    #region audio

    public void ReadAudioFile(string path, int level)
    {
        StartCoroutine(_ReadAudioFile(path, level));
    }

    /// <summary>
    /// Loads the clip through WWW and names it after the level number. isAudioLoadDone marks
    /// success; on error, only the message is logged.
    /// </summary>
    IEnumerator _ReadAudioFile(string path, int level)
    {
        path = "file://" + path;
        WWW www = new WWW(path);
        yield return www;
        if (www.error != null)
            Debug.Log(www.error);
        else
        {
            if (www.isDone)
            {
                audioClip = www.GetAudioClip();
                audioClip.name = level.ToString();
                isAudioLoadDone = true;
            }
        }
    }
    #endregion

    private void OnRhythmLoadSongDone()
    {
        // Marks rhythm loading as done only while a GameController exists.
        if (GameController.Instance != null)
        {
            isRhythmLoadDone = true;
        }
        else if (HomeController.Instance != null)
        {
        }
    }
}
