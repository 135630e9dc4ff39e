using UnityEngine;

/// <summary>
/// Plays the UI sound effects by key through AudioPlayer, which skips them when sound is off. A key's clip is loaded on
/// its first play (AudioPlayer ignores a name already loaded); the plays take AudioPlayer's channels in turn.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    private int channel;
    private AudioPlayer audioPlayer;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void Play(SoundKey key)
    {
        AudioPlayer.Load(key.ToString());
        AudioPlayer.Play(channel, key.ToString());
        if (audioPlayer == null)
        {
            audioPlayer = FindObjectOfType<AudioPlayer>();
        }
        channel = (channel + 1) % audioPlayer.numChannels;
    }
}
