/*
 * Keeps a UI Text showing the localized string for key. The text is filled in Awake and again
 * whenever LocalizationManager raises OnLanguageChange.
 */
using UnityEngine;
using LanguageChangeHandler = LocalizationManager.LanguageChangeHandler;

public class LocalizedText : MonoBehaviour
{
    public string key;
    private UnityEngine.UI.Text text;
    private LanguageChangeHandler handler;

    private void Awake()
    {
        text = GetComponent<UnityEngine.UI.Text>();
        if (LocalizationManager.instance != null)
        {
            Subscribe(LocalizationManager.instance);
            LanguageHasChanged();
        }
    }

    private void LanguageHasChanged()
    {
        text.text = LocalizationManager.instance.GetString(key);
    }

    public void Subscribe(LocalizationManager localizationManager)
    {
        // The handler is kept in a field so that OnDestroy removes the same delegate that was
        // added.
        handler = LanguageHasChanged;
        localizationManager.OnLanguageChange += handler;
    }

    private void OnDestroy()
    {
        LocalizationManager.instance.OnLanguageChange -= handler;
    }
}
