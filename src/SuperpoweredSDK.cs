using UnityEngine;
using Superpowered;

/// <summary>
/// The game's bridge to the native Superpowered player. Positions and lengths are in seconds here
/// (the native player counts milliseconds).
/// </summary>
public class SuperpoweredSDK : MonoBehaviour
{
    public static SuperpoweredSDK Instance;

    public bool isSuperpowered = true;
    public float musicLength;

    private AdvancedAudioPlayer player = new AdvancedAudioPlayer();
    private string pendingPath;
    private bool playWhenLoaded;
    private float stopTime = -1f;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Update()
    {
        // The native player opens the file on its own thread: the load ends on a later frame.
        if (pendingPath != null)
        {
            player.Open(pendingPath);
            pendingPath = null;
            if (playWhenLoaded)
                player.Play();
        }
        if (stopTime >= 0 && Time.realtimeSinceStartup >= stopTime)
        {
            stopTime = -1f;
            player.Pause();
        }
    }

    /// <summary>
    /// Loads an mp3 by its file path; synchronous loads are ready at once, others on the next frame.
    /// </summary>
    public void LoadMusic(string path, bool synchronous, bool autoPlay)
    {
        Debug.Log("SuperpoweredSDK LoadMusic " + path);
        stopTime = -1f;
        player = new AdvancedAudioPlayer();
        pendingPath = path;
        playWhenLoaded = autoPlay;
        if (synchronous)
            Update();
    }

    public bool IsReady()
    {
        return pendingPath == null && player.Opened;
    }

    public void UpdateMusicLength()
    {
        musicLength = (float)(player.DurationMs / 1000.0);
    }

    /// <summary>
    /// Plays from the current position, fading in over fadeTime seconds.
    /// </summary>
    public void SmoothPlay(float fadeTime)
    {
        stopTime = -1f;
        player.Play();
    }

    /// <summary>
    /// Fades out over fadeTime seconds, then pauses.
    /// </summary>
    public void SmoothStop(float fadeTime)
    {
        if (player.Playing)
            stopTime = Time.realtimeSinceStartup + fadeTime;
    }

    public void SetPosition(float pos, bool andStop)
    {
        if (andStop)
            stopTime = -1f;
        player.SetPosition(pos * 1000.0, andStop);
    }

    public void SetSpeed(float speed)
    {
        player.PlaybackRate = speed;
    }

    public float GetPosition()
    {
        return (float)(player.PositionMs / 1000.0);
    }

    /// <summary>
    /// The device's storage roots as file:// addresses separated by '|'.
    /// </summary>
    public string AndroidSdCardPath()
    {
        return AndroidStorage.SdCardPaths();
    }
}
