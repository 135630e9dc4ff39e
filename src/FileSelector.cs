/*
 * Lets the player browse device storage for MP3 files to add as songs. Init turns the
 * '|'-separated external storage paths into a mainFolder list of plain paths. It then resets a
 * saved folder that is missing or unusable, and calls LoadFolder. LoadFolder recycles the previous
 * entries and decides whether a "..." parent entry is shown. It collects readable storage roots,
 * or the current folder's readable subfolders and new MP3 files, into allFileObjectItems.
 * CreateAllItem then sizes the scroll content and spawns one row per entry below the title. The
 * current folder is kept in PlayerData.CurrentFolderPath, so it persists between openings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;

public class FileSelector : SettingUI
{
    /// <summary>
    /// Set by the first Awake only.
    /// </summary>
    public static FileSelector Instance;

    RectTransform contentParent;
    const float startY = 430;
    const float stepY = 165;
    Transform title;
    Button btnCloseSub;
    const float titleDistance = 150;

    /// <summary>
    /// Filled by Init only when the storage query returns a non-empty string; otherwise any value
    /// already on the field stays.
    /// </summary>
    public string[] mainFolder; //All Path that device can access
    /// <summary>
    /// Added to by CreateAllItem for every row and never reset in the shown code.
    /// </summary>
    float positionY;

    List<FileObjectItem> allFileObjectItems;
    /// <summary>
    /// Names two recycle lists: allFileObjectItems holds entry data, while GSetting.AllFileObject
    /// holds the spawned row objects.
    /// </summary>
    string lastFolder = string.Empty;

    public string selectedSong;
    public string selectedSongPath;

    #region BuildInFunctions

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        SettingWindow();

        allFileObjectItems = new List<FileObjectItem>();

        contentParent = window.Find("1.Scroll")
                              .Find("Viewport")
                              .Find("Content")
                              .gameObject.GetComponent<RectTransform>();

        title = window.Find("1.Scroll")
                      .Find("Viewport")
                      .Find("Content")
                      .Find("Title");

        btnCloseSub = title.Find("BtnClose").gameObject.GetComponent<Button>();
        btnCloseSub.onClick.AddListener(BtnClose_Click);
    }

    #endregion

    #region PublicFunctions

    public void Init()
    {
        window.gameObject.SetActive(true);

		// The result holds one or more storage URIs separated by '|'.
		string path = Ultilities.GetAndroidExternalStoragePath();
		Debug.Log (path + " - " + PlayerData.Instance.CurrentFolderPath);
		if (!string.IsNullOrEmpty (path)) {
			mainFolder = path.Split ('|');
			for (int i = 0; i < mainFolder.Length; i++) {
				Uri uri = new Uri (mainFolder[i]);
				mainFolder[i] = uri.AbsolutePath;
				if (mainFolder [i].Contains ("%20")) {
					mainFolder [i] = mainFolder [i].Replace ("%20", " ");
				}
			}
		}

        // A saved folder of exactly "/storage/emulated" is treated as no folder, so the listing
        // restarts at the storage roots.
        if (PlayerData.Instance.CurrentFolderPath == "/storage/emulated") {
			PlayerData.Instance.SetCurrentFolderPath (null);
		}
		// A saved folder that no longer exists, or any exception while checking or loading, clears
		// the saved folder and loads again from the roots.
		try {
			if (!string.IsNullOrEmpty (PlayerData.Instance.CurrentFolderPath) && !Directory.Exists (PlayerData.Instance.CurrentFolderPath)) {
				Debug.Log ("Step 1");
				PlayerData.Instance.SetCurrentFolderPath (null);
				LoadFolder ();
			} else {
				Debug.Log ("Step 1_1");
				LoadFolder ();
			}
		} catch(Exception e) {
			Debug.Log (e.Message);
			Debug.Log ("Step 1_2");
			PlayerData.Instance.SetCurrentFolderPath (null);
			LoadFolder ();
		}
			ShowUI();
    }

    /// <summary>
    /// Rebuilds the listing for PlayerData.CurrentFolderPath. An empty path means the storage root
    /// list, except with a single root, which is opened directly.
    /// </summary>
    public void LoadFolder()
    {
        //Step 1: Destroy All Object
        for (int i = 0; i < GSetting.AllFileObject.Count; i++)
        {
            GSetting.AllFileObject[i].Recycle();
        }
        GSetting.AllFileObject.Clear();
        allFileObjectItems.Clear();

        bool hasPreviousFolder = true;

        if (string.IsNullOrEmpty(PlayerData.Instance.CurrentFolderPath))
        {
            hasPreviousFolder = false;
        }
        else
        {
            Uri uri = new Uri(PlayerData.Instance.CurrentFolderPath);
            string currentFolder = uri.LocalPath;
            if (!currentFolder.Contains("file://"))
            {
                currentFolder = currentFolder.Replace("file://", string.Empty);
            }
            // A trailing '/' is added so the path can be compared with the mainFolder entries,
            // which end with one.
            if (currentFolder[currentFolder.Length - 1].ToString() != "/")
            {
                currentFolder += "/";
            }

            // Being at a storage root clears the saved folder so no "..." entry appears. That is
            // the single root itself, or with several roots the parent of the first root, that
            // parent plus "emulated/", or that parent with "emulated/" removed.
            if (mainFolder.Length == 1 && currentFolder == mainFolder[0])
            {
                PlayerData.Instance.SetCurrentFolderPath(null);
                hasPreviousFolder = false;
            }
            else if (mainFolder.Length > 1)
            {
                string parentFolder = Ultilities.GetParentFolder(mainFolder[0]);
                if (parentFolder[parentFolder.Length - 1].ToString() != "/")
                {
                    parentFolder += "/";
                }

                Debug.Log(parentFolder + " - " + currentFolder);
                if (currentFolder == parentFolder || currentFolder == (parentFolder + "emulated/") || currentFolder == parentFolder.Replace("emulated/", string.Empty))
                {
                    PlayerData.Instance.SetCurrentFolderPath(null);
                    hasPreviousFolder = false;
                }
            }
        }

        // Get Parent Folder 
        if (hasPreviousFolder)
        {
            // The "..." entry points at the parent of the current folder and is always listed
            // first.
            CreateItem("...", Ultilities.GetParentFolder(PlayerData.Instance.CurrentFolderPath), FileObjectType.Folder);
        }

        if (string.IsNullOrEmpty(PlayerData.Instance.CurrentFolderPath) && mainFolder.Length == 1)
        {
            PlayerData.Instance.SetCurrentFolderPath(mainFolder[0]);
        }

        if (string.IsNullOrEmpty(PlayerData.Instance.CurrentFolderPath))
        {
            for (int i = 0; i < mainFolder.Length; i++)
            {
                // Get folder from main folder
                if (Ultilities.CanReadDirectory(mainFolder[i]))
                {
                    CreateItem("Storage " + i, mainFolder[i], FileObjectType.Folder);
                }
            }
            CreateAllItem();
        }
        else
        {
            // A missing folder shows a notice and stops. The previous rows were already recycled
            // above, so the list stays empty.
            if (!Directory.Exists(PlayerData.Instance.CurrentFolderPath))
            {
                UISupport.Instance.ShowNoticeMessage(NoticeMessageId.FAILED_LOAD_FOLDER);
                return;
            }

            try
            {
                // Get all sub folder in a folder
                DirectoryInfo dirInfo = new DirectoryInfo(PlayerData.Instance.CurrentFolderPath);
                DirectoryInfo[] folder = dirInfo.GetDirectories();
                for (int i = 0; i < folder.Length; i++)
                {
                    // Unreadable subfolders are left out of the list.
                    if (Ultilities.CanReadDirectory(folder[i].FullName))
                    {
                        CreateItem(folder[i].Name, folder[i].FullName, FileObjectType.Folder);
                    }
                }

                // Get all File in a folder
                FileInfo[] file = dirInfo.GetFiles();
                for (int i = 0; i < file.Length; i++)
                {
                    // Check if file is in ListSong, do not show (In case player already added before)
                    bool isShow = true;
                    foreach (var song in GSetting.ListSong)
                    {
                        if (song.Path == file[i].FullName)
                        {
                            isShow = false;
                            break;
                        }
                    }

                    if (isShow)
                    {
                        // Only add MP3 File
                        string[] nameTemp = file[i].Name.Split('.');
                        string extendFile = nameTemp[nameTemp.Length - 1];
                        if (extendFile == "mp3" || extendFile == "MP3")
                        {
                            CreateItem(file[i].Name, file[i].FullName, FileObjectType.File);
                        }
                    }
                }
                
                contentParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (positionY + 300));
                CreateAllItem();
            }
            catch (Exception e)
            {
                // Any failure while reading the folder is shown to the player as the exception
                // text.
                UISupport.Instance.ShowNoticeMessage(e.ToString());
            }
        }
    }

    void CreateItem(string name, string path, FileObjectType type)
    {
        allFileObjectItems.Add(new FileObjectItem(name, path, type));
    }

    /// <summary>
    /// Content height is (entries + 1) * 165 + 300, at least 1378, and is shifted down by half the
    /// excess so the top stays in place. With 10 entries, 11 * 165 + 300 = 2115, shifted by -(2115
    /// - 1378) / 2 = -368.5. With 5 entries the height is 1290, so it is raised to 1378 with no
    /// shift.
    /// </summary>
    void CreateAllItem()
    {
        Vector3 pos = Vector3.zero;
        float listHeight = ((allFileObjectItems.Count + 1) * stepY) + 300;
        if (listHeight < 1378)
        {
            listHeight = 1378;
        }
        else
        {
            pos.y = -(listHeight - 1378) / 2;
        }

        contentParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, listHeight);
        // Row i sits 150 below the title and 165 * i further down. With height 1378 the title is
        // at y 539, row 0 at 389 and row 1 at 224.
        title.SetLocalPosition(new Vector3(0, (listHeight / 2) - titleDistance, 0));
        contentParent.transform.localPosition = pos;

        for (int i = 0; i < allFileObjectItems.Count; i++)
        {
            Vector3 position = new Vector3(0, title.localPosition.y - (i * stepY) - titleDistance, 0);
            UISupport.Instance.CreateFileObjectItem(allFileObjectItems[i], contentParent.transform, position, i.ToString());
            positionY += stepY;
        }
    }

    #endregion
}

/// <summary>
/// Plain data for one listed entry: its display name, full path and whether it is a folder or a
/// file.
/// </summary>
public class FileObjectItem
{
    public string Name;
    public string Path;
    public FileObjectType Type;

    public FileObjectItem(string name, string path, FileObjectType type)
    {
        this.Name = name;
        this.Path = path;
        this.Type = type;
    }
}
