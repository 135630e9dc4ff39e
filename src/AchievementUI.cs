/*
 * Lays out one pooled AchievementObject per entry of GSetting.ListAchievement in a vertical column
 * inside a content rect, spacing rows by item height plus gap, all scaled by GSetting.WidthRatio.
 * Awake prepares the window and a pool of 10 items; Init lays the list out and then animates the
 * window in. Calling LoadContent(false) rebuilds the rows without moving the content position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AchievementUI : SettingUI
{
    public static AchievementUI Instance;

    private Text title;
    public RectTransform viewPort;
    public RectTransform contents;
    public AchievementObject itemPrefab;

    List<AchievementObject> allItems;
    const float itemHeight = 195;
    const float itemDistance = 40; 

    private void Awake()
    {
        if (Instance == null)
            Instance = this;

        SettingWindow();

        allItems = new List<AchievementObject>();

        itemPrefab.CreatePool(10);
    }

    public void Init( )
    {
        LoadContent(true);
        ShowUI();
    }

    /// <summary>
    /// Old rows are recycled before new ones spawn, so allItems holds only the current rows.
    /// Example with WidthRatio 1 and 3 achievements: height = 235 * 3 = 705, startY = (705 - 195) /
    /// 2 = 255, rows at y 255, 20 and -215.
    /// </summary>
    public void LoadContent(bool isFirstTime)
    {
        float heightContent = (itemHeight + itemDistance) * GSetting.WidthRatio * GSetting.ListAchievement.Count;
        contents.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, heightContent );
        if (isFirstTime)
        {
            if (heightContent <= viewPort.sizeDelta.y)
            {
                contents.SetLocalPosition(Vector3.zero);
            }
            else
            {
                // Example: viewport 1000 and content 1410 gives y = 500 - 705 = -205, which lines
                // the two top edges up when both rects are centred.
                contents.SetLocalPosition(new Vector3(0f, viewPort.sizeDelta.y / 2 - heightContent / 2,0f));
            }
        }
        
        float startY = (heightContent - itemHeight * GSetting.WidthRatio )/ 2;
        for (int i = 0; i < allItems.Count; i++)
        {
            allItems[i].Recycle();
        }
        allItems.Clear();

        for (int i = 0; i < GSetting.ListAchievement.Count; i++)
        {
            AchievementObject item = itemPrefab.Spawn();

            item.transform.SetParent(this.contents.transform);
            item.transform.SetScale(Vector3.one * GSetting.WidthRatio);
            item.transform.SetLocalPosition(new Vector3(0f, startY - i * (itemHeight + itemDistance) * GSetting.WidthRatio, 0f));

            item.itemInfor = GSetting.ListAchievement[i];

            item.Init();

            allItems.Add(item);
        }
    }
}
