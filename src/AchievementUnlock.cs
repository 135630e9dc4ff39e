/*
 * Popup that registers itself as instance if none is set, then shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUnlock : PopupUI
{
    public static AchievementUnlock instance;

    public void Init()
    {
        if (instance == null)
        {
            instance = this;
        }
        ShowPopup();
    }
}
