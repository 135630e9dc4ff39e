/*
 * Starts Firebase for the app: it checks dependencies and repairs them if needed, then sets the
 * database root and auth, forwards auth state changes to CoreUser, routes the messaging token and
 * starts remote config. firebaseStatus moves from INIT to READY, or to FAILED if dependencies stay
 * unavailable or setup throws. In both failure cases RemoteCfg.EndLoad is called so config loading
 * can finish without Firebase. Like CoreUser, it is a singleton kept across scene loads.
 */
using System;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class FirebaseSDK : MonoBehaviour {
    public static FirebaseSDK instance = null;
    public enum FirebaseStatus { INIT, READY, FAILED };
    public static FirebaseStatus firebaseStatus = FirebaseStatus.INIT;
    public DatabaseReference db = null;
    public FirebaseAuth auth = null;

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

    private void Start() {
        Firebase.DependencyStatus dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
        if (dependencyStatus != Firebase.DependencyStatus.Available) {
            // After the repair the check runs again, and setup only proceeds if dependencies are
            // now available.
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWithOnMainThread(task => {
                dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (dependencyStatus == Firebase.DependencyStatus.Available) {
                    InitializeFirebase();
                } else {
                    firebaseStatus = FirebaseStatus.FAILED;
                    RemoteCfg.instance.EndLoad();
                }
            });
        }
        else {
            InitializeFirebase();
        }
    }

    protected virtual void InitializeFirebase() {
        try {
            db = FirebaseDatabase.DefaultInstance.RootReference;
            auth = FirebaseAuth.DefaultInstance;
            auth.StateChanged += AuthStateChanged;
            // One direct call handles a user already signed in from an earlier session, without
            // waiting for an event.
            AuthStateChanged(this, null);

            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;

            RemoteCfg.instance.LoadRemoteConfig();
            // READY is set only after every step above succeeds.
            firebaseStatus = FirebaseStatus.READY;
        }
        catch (Exception) {
            // With auth null, CoreUser.FacebookLogin does nothing.
            auth = null;
            firebaseStatus = FirebaseStatus.FAILED;
            RemoteCfg.instance.EndLoad();
        }
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
        // Hands the messaging token to AppsFlyer.
        AppsFlyer.updateServerUninstallToken(token.Token);
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
        
    }

    // Track user sign-in state changes.
    private void AuthStateChanged(object sender, System.EventArgs eventArgs) {
        // Every state change is forwarded; CoreUser ignores those that come before a Facebook
        // token exists or after a user is loaded.
        CoreUser.instance.AuthStateChanged();
    }
}
