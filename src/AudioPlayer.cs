/*
 * Plays sound clips on Android through a native SoundPool reached over the Unity JNI bridge, using
 * a fixed number of numbered channels. Load opens "<name>.mp3" from the app assets, measures its
 * length with a MediaPlayer and registers it with the SoundPool. Play stops the channel, starts
 * the clip there and records the stream id and the seconds left. Update counts those seconds down
 * each frame, and IsPlaying reports a channel as busy while its countdown is nonzero. All the
 * state is static and is set up by the first instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioPlayer : MonoBehaviour
{
    public int numChannels = 4;
    public bool sound = true;

    /// <summary>
    /// In the dictionary, id is a SoundPool sound id and time is the clip length in seconds; in
    /// streams, id is a stream id and time is the play time left.
    /// </summary>
    struct AudioPlayerData
    {
        public int id;
        public float time;
        public bool loaded;
    }

    private static AudioPlayer instance;
    private static Dictionary<string, AudioPlayerData> dictionary = null;
    private static AudioPlayerData[] streams = null;

    private static AndroidJavaObject androidSoundPool = null;
    private static AndroidJavaObject androidMediaPlayer = null;
    private static bool paused = false;

    //------------------------------------------------------------------------------

    void Awake()
    {
        // Only the first instance initializes; Update and OnDestroy ignore any later one.
        if (instance == null)
        {
            instance = this;
            Initialize();
        }
    }

    public static bool GetSound()
    {
        return instance.sound;
    }

    public static void SetSound(bool sound)
    {
        instance.sound = sound;
    }

    void Initialize()
    {
        dictionary = new Dictionary<string, AudioPlayerData>();
        // Channel indices passed to Play, Stop and IsPlaying must lie in 0..numChannels-1.
        streams = new AudioPlayerData[numChannels];

        int maxStreams = numChannels;
        int streamType = 3;     // STREAM_MUSIC
        int srcQuality = 0;

        androidSoundPool = new AndroidJavaObject("android.media.SoundPool", maxStreams, streamType, srcQuality);
        androidMediaPlayer = new AndroidJavaObject("android.media.MediaPlayer");
    }

    void OnDestroy()
    {
        // A duplicate instance must not release the shared native players.
        if (instance != this) return;
        if (androidMediaPlayer != null)
        {
            // release frees the native player; Dispose then drops the JNI reference.
            androidMediaPlayer.Call("release");
            androidMediaPlayer.Dispose();
            androidMediaPlayer = null;
        }

        if (androidSoundPool != null)
        {
            androidSoundPool.Call("release");
            androidSoundPool.Dispose();
            androidSoundPool = null;
        }

        streams = null;
        dictionary = null;
    }

    void Update()
    {
        // While sound is off or paused, the countdowns freeze.
        if (instance != this || !instance.sound || paused) return;

        float delta = Time.deltaTime;
        if (delta == 0) return;

        for (int i = 0; i < instance.numChannels; ++i)
        {
            // id 0 marks an empty channel.
            if (streams[i].id != 0)
            {
                streams[i].time -= delta;
                if (streams[i].time < 0.0f)
                {
                    // Zero is what IsPlaying treats as finished. A looping stream holds
                    // PositiveInfinity, which stays infinite after subtraction, so it never
                    // reaches zero here.
                    streams[i].time = 0.0f;
                }
            }
        }
    }

    //------------------------------------------------------------------------------

    public static void Load(string name)
    {
        // Needs Initialize to have run; a name already registered is skipped.
        if (androidSoundPool != null && androidMediaPlayer != null && !dictionary.ContainsKey(name))
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaObject am = currentActivity.Call<AndroidJavaObject>("getAssets"))
                    {
                        using (AndroidJavaObject descriptor = am.Call<AndroidJavaObject>("openFd", name + ".mp3"))
                        {
                            float time = 1.0f;

                            long startOffset = descriptor.Call<long>("getStartOffset");
                            long declaredLength = descriptor.Call<long>("getLength");

                            using (AndroidJavaObject fileDescriptor = descriptor.Call<AndroidJavaObject>("getFileDescriptor"))
                            {
                                // reset returns the MediaPlayer to its idle state so it can accept
                                // a new data source on each Load.
                                androidMediaPlayer.Call("reset");
                                androidMediaPlayer.Call("setDataSource", fileDescriptor, startOffset, declaredLength);
                                androidMediaPlayer.Call("prepare");

                                // getDuration is in milliseconds; e.g. 2350 gives 2.35 seconds.
                                int duration = androidMediaPlayer.Call<int>("getDuration");
                                time = (float)duration / 1000.0f;
                            }

                            int priority = 1;
                            // A sound id of zero means the load failed; the name is then not
                            // stored, so a later Load tries again.
                            int soundId = androidSoundPool.Call<int>("load", descriptor, priority);
                            descriptor.Call("close");
                            if (soundId != 0)
                            {
                                AudioPlayerData data;
                                data = new AudioPlayerData();
                                data.id = soundId;
                                data.time = time;
                                data.loaded = true;

                                dictionary.Add(name, data);
                            }
                        }
                    }
                }
            }
        }
    }

    public static void Play(int channel, string name, float volume = 1.0f, bool loop = false)
    {
        if (androidSoundPool != null)
        {
            // The old stream stops even if the new clip turns out not to be playable.
            Stop(channel);

            AudioPlayerData data;
            // If PlayerData.Instance.IsSoundOn is false or the clip isn't loaded, the channel
            // stays empty after Stop.
            if (PlayerData.Instance.IsSoundOn && dictionary.TryGetValue(name, out data) && data.loaded)
            {
                int priority = 0;
                int loopMode = (loop) ? -1 : 0;     // 0 is play once. -1 is loop play.
                float rate = 1.0f;

                // The same volume is used for the left and right channels.
                int streamId = androidSoundPool.Call<int>("play", data.id, volume, volume, priority, loopMode, rate);
                if (streamId != 0)
                {
                    streams[channel].id = streamId;
                    // Infinity keeps a looping channel reported as playing until Stop is called.
                    streams[channel].time = (loop) ? float.PositiveInfinity : data.time;
                }
            }
        }
    }

    public static void Stop(int channel)
    {
        // Stopping an empty channel does nothing.
        if (androidSoundPool != null && streams[channel].id != 0)
        {
            androidSoundPool.Call("stop", streams[channel].id);
            streams[channel].id = 0;
            streams[channel].time = 0.0f;
        }
    }

    public static bool IsPlaying(int channel)
    {
        // This answer comes from the countdown, not from SoundPool, so a channel whose countdown
        // Update has frozen still reports playing.
        if (androidSoundPool != null && streams[channel].time != 0.0f)
        {
            return true;
        }

        return false;
    }

    public static void Pause()
    {
        if (androidSoundPool != null)
        {
            // The flag makes repeated Pause calls no-ops and pairs each Pause with one Resume.
            if (!paused)
            {
                paused = true;
                androidSoundPool.Call("autoPause");
            }
        }
    }

    public static void Resume()
    {
        if (androidSoundPool != null)
        {
            if (paused)
            {
                paused = false;

                // If sound was turned off during the pause, every channel is stopped instead of
                // resumed.
                if (instance.sound)
                {
                    androidSoundPool.Call("autoResume");
                }
                else
                {
                    for (int i = 0; i < instance.numChannels; ++i)
                    {
                        Stop(i);
                    }
                }
            }
        }
    }
}
