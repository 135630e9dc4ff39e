using UnityEngine;

/// <summary>
/// Plays the UI sound effects by key when sound is on. There is no audio output here, so a play
/// only logs the key.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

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
        if (!PlayerData.Instance.IsSoundOn) return;
        Debug.Log("Sound " + key);
    }
}
