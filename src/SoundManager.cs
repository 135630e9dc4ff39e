using UnityEngine;

/// <summary>
/// Plays the UI sound effects by key when sound is on. There is no audio output here, so a play
/// only records the key, counts it and logs it.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    [HideInInspector]
    public SoundKey lastKey;
    [HideInInspector]
    public int playCount;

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
        lastKey = key;
        playCount++;
        Debug.Log("Sound " + key);
    }
}
