/*
 * Signs the player in with Facebook, swaps the Facebook token for a Firebase sign-in, and keeps
 * one persistent object holding the signed-in player and the friends who also play. Start
 * initializes Facebook; a login result becomes a Firebase credential, and the Firebase auth state
 * change that FirebaseSDK forwards calls AuthStateChanged, which builds the player entry once both
 * a Firebase user and a Facebook token exist. It then saves or reads the stored profile and asks
 * Facebook for /me/friends. Friends are resolved through the Links node (Facebook id to auth id)
 * and then their Users records. When every lookup has answered, onFriendLoaded is raised.
 * UserEntry mirrors one Users record, writes multi-path updates to Users, Links and LeaderBoards,
 * and gets ranks by sorting the player and friends by score.
 */
using System;
using UnityEngine;
using Facebook.Unity;
using Firebase.Auth;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Firebase.Database;
using Firebase.Extensions;
using System.Collections;

public class CoreUser : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to wake; FirebaseSDK and UserEntry reach this object through it.
    /// </summary>
    public static CoreUser instance;
    /// <summary>
    /// Null until AuthStateChanged sees both a Firebase user and a Facebook token, and set back to
    /// null if reading the stored profile fails.
    /// </summary>
    public UserEntry user = null;
    [HideInInspector]
    public bool loadedFriend;
    public delegate void FriendLoadedHandler();
    public event FriendLoadedHandler onFriendLoaded;
    public delegate void LoggedHandler();
    public event LoggedHandler onLogged;

    /// <summary>
    /// Friends found through Links; replaced by a new list on each successful friends response and
    /// filled by asynchronous callbacks.
    /// </summary>
    List<UserEntry> friendList = new List<UserEntry>();

    /// <summary>
    /// Keeps the first CoreUser across scene loads and destroys the whole GameObject of any later
    /// copy, so one object receives the login callbacks.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            if (instance != null) {
                Destroy(gameObject);
            }
        }
    }

    void Start() {
        InitializeFacebook();
    }

    private void InitializeFacebook() {
        FB.Init(OnInitFacebookComplete, OnFacebookHideUnity);
    }

    /// <summary>
    /// Does nothing unless Firebase auth is ready and nobody is signed in yet; user_friends is the
    /// permission the later /me/friends request depends on.
    /// </summary>
    public void FacebookLogin() {
        if (FirebaseSDK.instance.auth != null && FirebaseSDK.instance.auth.CurrentUser == null) {
            var perms = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(perms, FacebookLoginHandleResult);
        }
    }

    /// <summary>
    /// On success only the token string goes on to Firebase; a cancelled or failed Facebook login
    /// is left without action here.
    /// </summary>
    protected void FacebookLoginHandleResult(IResult result) {
        if (FB.IsLoggedIn) {
            FacebookLoginFireBase(AccessToken.CurrentAccessToken.TokenString);
        } else {
            
        }
    }

    /// <summary>
    /// A token kept from an earlier session goes straight to AuthStateChanged, which still waits
    /// for a Firebase current user.
    /// </summary>
    private void OnInitFacebookComplete() {
        if (AccessToken.CurrentAccessToken != null) {
            AuthStateChanged();
        }
    }

    private void OnFacebookHideUnity(bool isGameShown) {

    }

    /// <summary>
    /// Success is not handled in this callback: Firebase raises its state-changed event, which
    /// FirebaseSDK forwards to AuthStateChanged. Cancel or fault only hides the overlay.
    /// </summary>
    private void FacebookLoginFireBase(string accessToken) {
        Firebase.Auth.Credential credential =
                Firebase.Auth.FacebookAuthProvider.GetCredential(accessToken);
        FirebaseSDK.instance.auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task => {
            if (task.IsCanceled || task.IsFaulted) {
                UISupport.Instance.HideOverlay();
                return;
            }
        });
    }

    public void AuthStateChanged() {
        // Once user is set, later state-change events pass through with nothing done, so the entry
        // is built once per session unless a failed read resets it.
        if(user == null && FirebaseSDK.instance.auth != null && FirebaseSDK.instance.auth.CurrentUser != null && AccessToken.CurrentAccessToken != null) {
            // The flag is 0 until this branch runs once on the device, and it is set before the
            // read finishes, so later launches take the else branch even if that read fails.
            bool first = PlayerPrefs.GetInt("bonus_fb_login", 0) == 0;
            user = new UserEntry(FirebaseSDK.instance.auth.CurrentUser, AccessToken.CurrentAccessToken.UserId);
            if (first) {
                PlayerPrefs.SetInt("bonus_fb_login", 1);
                // Reads Users/<auId>; an existing record replaces the entry built from the auth
                // user, and a missing one means a new player.
                FirebaseSDK.instance.db.Child("Users").Child(user.auId).GetValueAsync().ContinueWithOnMainThread(task => {
                    if (task.IsFaulted) {
                        // No friends are requested on failure; the reset to null lets a later
                        // AuthStateChanged try the whole branch again.
                        user = null;
                        UISupport.Instance.ShowNoticeMessage("Can't load the user. Please restart the game!");
                    }
                    else if (task.IsCompleted) {
                        DataSnapshot snapshot = task.Result;
                        if (snapshot.Value != null) {
                            // Values come from the stored record where present, so name and fbId
                            // may differ from the auth user, and the photo URL uses the normal
                            // size.
                            user = new UserEntry(snapshot);
                            user.RestoreGameData();
                            ReloadUI();
                        }
                        else {
                            // New player: the profile is saved a frame later, and createdDate is
                            // stamped so that Backup writes it once.
                            StartCoroutine(UpdateMyScores());
                            user.createdDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            user.Backup();
                        }
                        FB.API("/me/friends", HttpMethod.GET, HandleLoadFriends);
                    }
                });
            } else {
                // On later launches the profile built from the auth user is written without first
                // reading the stored record.
                StartCoroutine(UpdateMyScores());
                FB.API("/me/friends", HttpMethod.GET, HandleLoadFriends);
            }
            // Raised right away, before the asynchronous read in the first-launch branch
            // completes, so handlers see the entry built from the auth user, which that read may
            // replace.
            if (onLogged != null) {
                onLogged();
            }
        }
    }

    void ReloadUI() {
    }

    /// <summary>
    /// Waits one frame, then writes the current user's profile; since it runs on this MonoBehaviour
    /// it stops if the object is destroyed.
    /// </summary>
    IEnumerator UpdateMyScores() {
        yield return null;
        user.SaveProfiles();
    }

    /// <summary>
    /// An error leaves friendList as it was and finishes at once. Otherwise one Links lookup per
    /// friend maps the Facebook id to an auth id, and after the last answer ReloadFriends(true)
    /// fetches their records. Example: 3 friends, one read faults and one has no link; friendList
    /// gets 1 entry, and the reload starts on the third answer.
    /// </summary>
    void HandleLoadFriends(IGraphResult result) {
        if (string.IsNullOrEmpty(result.Error)) {
            friendList = new List<UserEntry>();
            IDictionary<string, object> info = result.ResultDictionary;
            // Expects "data" to be a list of dictionaries, each carrying an "id".
            List<object> friends = (List<object>)info["data"];
            if (friends.Count == 0) {
                CompletedLoadFriend();
            }
            else {
                int counter = 0;
                foreach (object entry in friends) {
                    Dictionary<string, object> dict = (Dictionary<string, object>)entry;
                    FirebaseSDK.instance.db.Child("Links").Child(dict["id"].ToString()).GetValueAsync().ContinueWithOnMainThread(task => {
                        // Callbacks run on the main thread, so counter is not raced. Faulted reads
                        // count as well, so one failure does not stall completion.
                        counter++;
                        if (task.IsFaulted) {
                        }
                        else if (task.IsCompleted) {
                            DataSnapshot snapshot = task.Result;
                            if(snapshot != null && snapshot.Value != null) {
                                UserEntry userEntry = new UserEntry();
                                userEntry.fbId = snapshot.Key;
                                userEntry.auId = snapshot.Value.ToString();
                                friendList.Add(userEntry);
                            }
                        }
                        if (counter == friends.Count) {
                            ReloadFriends(true);
                        }
                    });
                }
            }
        } else {
            CompletedLoadFriend();
        }
    }

    /// <summary>
    /// Without force it only runs after a first load has completed. It binds each friend's Users
    /// record onto the existing entry, and the answer that brings idx up to the list size calls
    /// CompletedLoadFriend.
    /// </summary>
    public void ReloadFriends(bool force = false) {
        if (loadedFriend || force) {
            int idx = 0;
            if (friendList.Count > 0) {
                foreach (UserEntry friend in friendList) {
                    FirebaseSDK.instance.db.Child("Users").Child(friend.auId).GetValueAsync().ContinueWithOnMainThread(task => {
                        idx++;
                        if (task.IsFaulted) {
                        } else if (task.IsCompleted) {
                            DataSnapshot snapshot = task.Result;
                            if (snapshot.Value != null) {
                                // Bind keeps the existing field values for any children the record
                                // lacks.
                                friend.Bind(snapshot);
                            }
                        }
                        if (idx == friendList.Count) {
                            CompletedLoadFriend();
                        }
                    });
                }
            } else {
                CompletedLoadFriend();
            }
        }
    }

    /// <summary>
    /// Also reached for error responses and empty lists, so listeners hear back and the overlay is
    /// hidden in those cases too.
    /// </summary>
    public void CompletedLoadFriend() {
        UISupport.Instance.HideOverlay();
        loadedFriend = true;
        if (onFriendLoaded != null) {
            onFriendLoaded();
        }
    }

    /// <summary>
    /// The total is the new score plus the stored scores of every other board, skipping "Total".
    /// Example: scores {A:100, B:50, Total:150}, reporting A=120 gives 120+50 = 170. Nothing
    /// happens without a user.
    /// </summary>
    public void ReportScore(int score, string songID) {

        if (user != null) {
            int total = score;
            foreach (KeyValuePair<string, int> pair in user.scores) {
                if (pair.Key != "Total" && pair.Key != songID) {
                    total += pair.Value;
                }
            }
            user.SaveScores(songID, score, total);
        }
    }

    /// <summary>
    /// Takes the player and each friend that has a score on boardId, sorts them high to low, and
    /// writes 1-based ranks into each entry's ranks. Example: player 300, friends 500 and 200 gives
    /// ranks 2, 1, 3. List.Sort is unstable, so the order of tied scores is not fixed.
    /// </summary>
    public List<UserEntry> GetFriendList(string boardId) {
        List<UserEntry> result = new List<UserEntry>();
        if(user != null && user.scores != null && user.scores.ContainsKey(boardId)) {
            result.Add(user);
        }
        for (int i = 0; i < friendList.Count; i++) {
            if (friendList[i].scores != null && friendList[i].scores.ContainsKey(boardId)) {
                result.Add(friendList[i]);
            }
        }
        // Negating CompareTo turns the default ascending sort into descending.
        result.Sort((x, y) => -1 * x.scores[boardId].CompareTo(y.scores[boardId]));
        for (int i = 0; i < result.Count; i++) {
            result[i].ranks[boardId] = i + 1;
        }
        return result;
    }

    /// <summary>
    /// On pause, PlayerPrefs are flushed and game data is backed up; quitting only flushes
    /// PlayerPrefs.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            PlayerPrefs.Save();
            if (user != null) {
                user.Backup();
            }
        }
    }

    private void OnApplicationQuit() {
        PlayerPrefs.Save();
    }
}

/// <summary>
/// One player's record, stored at Users/&lt;auId&gt;, with per-board scores and locally computed
/// ranks.
/// </summary>
public class UserEntry {
    public string auId;
    public string fbId;
    public string name;
    public string photoUrl;
    public string gameData;
    public string createdDate;
    public string lastDate;
    public string lang;
    public string version;
    public string profileKey;
    /// <summary>
    /// Keyed by board id; "Total" holds the sum over the other boards.
    /// </summary>
    public Dictionary<string, int> scores = new Dictionary<string, int>();
    /// <summary>
    /// 1-based positions among the player and friends; a missing key or 0 means not computed yet.
    /// </summary>
    public Dictionary<string, long> ranks = new Dictionary<string, long>();

    public UserEntry() {
        
    }

    /// <summary>
    /// Built from a leaderboard child, whose key is the auth id and whose value is the score;
    /// int.Parse throws if that value is not numeric.
    /// </summary>
    public UserEntry(DataSnapshot snapshot, string boardid, long rank ) {
        this.auId = snapshot.Key;
        ranks[boardid] = rank;
        scores[boardid] = int.Parse(snapshot.Value.ToString());
    }

    /// <summary>
    /// profileKey and the large-size photo URL are derived here; the URL is also pushed to
    /// LeaderBoardUI when it exists.
    /// </summary>
    public UserEntry(FirebaseUser user, string fbId) {
        this.auId = user.UserId;
        this.fbId = fbId;
        this.name = user.DisplayName;
        this.profileKey = "/Users/" + auId;
        this.photoUrl = "https://graph.facebook.com/" + fbId + "/picture?type=large";
        if(LeaderBoardUI.instance != null) {
            LeaderBoardUI.instance.SetProfilePhoto(this.photoUrl);
        }
    }

    public UserEntry(DataSnapshot snapshot) {
        Bind(snapshot);
    }

    /// <summary>
    /// Copies only children that are present, so binding onto an existing entry keeps its other
    /// values. Score values that fail to parse are skipped one by one.
    /// </summary>
    public void Bind(DataSnapshot snapshot) {
        if(snapshot.Value != null) {
            auId = snapshot.Key;
            profileKey = "/Users/" + auId;
            if (snapshot.Child("fbId").Value != null) {
                fbId = snapshot.Child("fbId").Value.ToString();
                photoUrl = "https://graph.facebook.com/" + fbId + "/picture?type=normal";
            }
            if (snapshot.Child("name").Value != null) {
                name = snapshot.Child("name").Value.ToString();
            }
            if (snapshot.Child("score").Value != null) {
                // Firebase returns a map node as Dictionary<string, object>.
                Dictionary<string,object> dict = (Dictionary<string,object>)snapshot.Child("score").Value;
                foreach(KeyValuePair<string,object> pair in dict) {
                    try {
                        scores[pair.Key] = int.Parse(pair.Value.ToString());
                    }
                    catch { }
                }
            }
            if (snapshot.Child("gameData").Value != null) {
                gameData = snapshot.Child("gameData").Value.ToString();
            }
            if (snapshot.Child("lastDate").Value != null) {
                lastDate = snapshot.Child("lastDate").Value.ToString();
            }
            if (snapshot.Child("createdDate").Value != null) {
                createdDate = snapshot.Child("createdDate").Value.ToString();
            }
            if (snapshot.Child("lang").Value != null) {
                lang = snapshot.Child("lang").Value.ToString();
            }
            if (snapshot.Child("version").Value != null) {
                version = snapshot.Child("version").Value.ToString();
            }
        }
    }

    /// <summary>
    /// Sends one multi-path update. Example: auId u1, fbId f1, scores {A:10} writes Users/u1/name,
    /// Users/u1/fbId, Links/f1 = u1 (the link HandleLoadFriends reads back), LeaderBoards/A/u1 = 10
    /// and Users/u1/score = {A:10}. Nothing is written without auId.
    /// </summary>
    public void SaveProfiles() {
        if (auId != null) {
            Dictionary<string, object> newChild = new Dictionary<string, object>();
            newChild[profileKey + "/name"] = name;
            if (fbId != null) {
                newChild[profileKey + "/fbId"] = fbId;
                newChild["/Links/" + fbId] = auId;
            }
            if(scores != null) {
                Dictionary<string, object> scoresChild = new Dictionary<string, object>();
                foreach (KeyValuePair<string,int> pair in scores) {
                    scoresChild[pair.Key] = pair.Value;
                    newChild["/LeaderBoards/" + pair.Key + "/" + auId] = pair.Value;
                }
                newChild[profileKey + "/score"] = scoresChild;
            }
            FirebaseSDK.instance.db.UpdateChildrenAsync(newChild);
        }
    }

    /// <summary>
    /// Removes the profile, the Total board entry and one entry per song, with boards keyed by each
    /// song's Level.
    /// </summary>
    public void Delete() {
        if(auId != null) {
            FirebaseSDK.instance.db.Child(profileKey).RemoveValueAsync();
            FirebaseSDK.instance.db.Child("/LeaderBoards/Total/" + auId).RemoveValueAsync();
            foreach (Song song in GSetting.ListSong) {
                FirebaseSDK.instance.db.Child("/LeaderBoards/" + song.Level + "/" + auId).RemoveValueAsync();
            }
        }
    }

    /// <summary>
    /// Updates the local scores first, so the two rank recomputations below sort with the new
    /// values; four paths are sent in one update.
    /// </summary>
    public void SaveScores(string boardId, int score, int total) {
        scores[boardId] = score;
        scores["Total"] = total;
        Dictionary<string, object> newValues = new Dictionary<string, object>();
        newValues["/LeaderBoards/" + boardId + "/" + auId] = score;
        newValues["/LeaderBoards/Total/" + auId] = total;
        newValues[profileKey + "/score/" + boardId] = score;
        newValues[profileKey + "/score/Total"] = total;
        FirebaseSDK.instance.db.UpdateChildrenAsync(newValues);
        SetMyRank(boardId);
        SetMyRank("Total");
    }

    /// <summary>
    /// createdDate is cleared after it is queued, so only the first backup after creating a profile
    /// writes it.
    /// </summary>
    public void Backup() {
        Dictionary<string, object> newValues = new Dictionary<string, object>();
        newValues[profileKey + "/gameData"] = GetGameData();
        newValues[profileKey + "/lastDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        newValues[profileKey + "/version"] = Application.version;
        if (createdDate != null) {
            newValues[profileKey + "/createdDate"] = createdDate;
            createdDate = null;
        }
        FirebaseSDK.instance.db.UpdateChildrenAsync(newValues);
    }

    /// <summary>
    /// Recomputes when the rank is missing or 0; it still returns 0 if the player has no score on
    /// that board.
    /// </summary>
    public long GetMyRank(string boardID) {
        if (!ranks.ContainsKey(boardID) || ranks[boardID] == 0) {
            SetMyRank(boardID);
        }
        if (ranks.ContainsKey(boardID)) {
            return ranks[boardID];
        }
        return 0;
    }

    /// <summary>
    /// The returned list is discarded; the call is made for the ranks it writes into each entry.
    /// </summary>
    public void SetMyRank(string boardID) {
        CoreUser.instance.GetFriendList(boardID);
    }

    /// <summary>
    /// Serializes an empty dictionary, so gameData is saved as an empty JSON object.
    /// </summary>
    string GetGameData() {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        return Facebook.Unity.Utilities.ToJson(dict);
    }

    public void RestoreGameData() {
    }

    /// <summary>
    /// Stores the value as a PlayerPrefs int only when it parses; other values are ignored.
    /// </summary>
    void DataUpdate_Int(KeyValuePair<string, object> pair) {
        int value = 0;
        if (int.TryParse(pair.Value.ToString(), out value)) {
            PlayerPrefs.SetInt(pair.Key, value);
        }
    }
}
