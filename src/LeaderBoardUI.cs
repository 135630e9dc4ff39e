/*
 * Runs the profile panel of the leaderboard screen. Start hooks the language-change event and
 * fills the texts, then listens for friend loading. When a user exists, it also loads their photo
 * and shows their rank on the "Total" board. OnDestroy removes both handlers. RoundTexture is a
 * separate static helper that cuts a texture to a circle.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardUI : MonoBehaviour
{
    #region Variables
    public static LeaderBoardUI instance;
    public Image profileImage;
    public Text profileText;
    public Text titleText;
    public Text diamondText;
    #endregion

    private LocalizationManager.LanguageChangeHandler handler;

    /// <summary>
    /// The last instance to wake becomes the static reference.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (LocalizationManager.instance != null)
        {
            Subscribe(LocalizationManager.instance);
            LanguageHasChanged();
        }
        CoreUser.instance.onFriendLoaded += FriendLoadedTrigger;
        if (CoreUser.instance.user != null)
        {
            SetProfilePhoto(CoreUser.instance.user.photoUrl);

            // Friends loaded before Start would not raise the event again, so the rank is filled
            // directly.
            if (CoreUser.instance.loadedFriend)
            {
                FriendLoadedTrigger();
            }
        }
    }

    public void FacebookLogin_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        CoreUser.instance.FacebookLogin();
    }

    // Update Profile photo
    public void SetProfilePhoto(string url)
    {
        if (profileImage != null)
        {
            // A null url only shows the image, keeping its current sprite.
            if (url == null)
            {
                profileImage.transform.gameObject.SetActive(true);
                return;
            }
            StartCoroutine(UpdateProfilePhoto(url));
        }
    }

    public void FriendLoadedTrigger()
    {
        // Rank on the board named "Total", written as plain text.
        profileText.text = CoreUser.instance.user.GetMyRank("Total").ToString();
    }

    // Update Profile
    IEnumerator UpdateProfilePhoto(string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            // On a download error nothing changes, and the panel keeps its previous look.
            if (www.error == null)
            {
                profileImage.transform.gameObject.SetActive(true);
                Texture2D texture = www.texture;
                // The sprite covers the whole texture with its pivot at the bottom-left corner.
                profileImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
                // The parent image is enabled and the grandparent tinted white only after a photo
                // arrives.
                profileImage.transform.parent.GetComponent<Image>().enabled = true;
                profileImage.transform.parent.parent.GetComponent<Image>().color = Color.white;
                www.Dispose();
            }
        }
    }

    public void ShowBoard(string boardID, int yourScore)
    {
        if(BoardManager.instance == null)
        {
        }
       
    }

    private void LanguageHasChanged()
    {
        // The title depends on whether a user is logged in.
        if (CoreUser.instance.user != null)
        {
            titleText.text = LocalizationManager.instance.GetString("SHARE_YOUR_FRIENDS");
        }
        else
        {
            titleText.text = LocalizationManager.instance.GetString("LOGIN_DESC");
        }
        // Replaces the text "10" with "20" inside the localized string.
        diamondText.text = LocalizationManager.instance.GetString("GET_FREE_X_DIAMONDS").Replace("10", "20");
    }

    public void Subscribe(LocalizationManager localizationManager)
    {
        // The delegate is kept in a field so OnDestroy removes the same instance it added.
        handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);
        localizationManager.OnLanguageChange += handler;
    }

    private void OnDestroy()
    {
        if (LocalizationManager.instance != null)
        {
            LocalizationManager.instance.OnLanguageChange -= handler;
        }
        CoreUser.instance.onFriendLoaded -= FriendLoadedTrigger;
    }

    // Static Function
    public static Texture2D RoundTexture(Texture2D sourceTex)
    {
        int height = sourceTex.height;
        int width = sourceTex.width;
        // Integer division, then minus 1, so a 128x128 texture gives radius 63 and centre (63,
        // 63). The radius comes from height only, so on a wide texture the circle is sized to the
        // height.
        float radius = (sourceTex.height / 2 - 1);
        float centerY = (sourceTex.height / 2 - 1);
        float centerX = (sourceTex.width / 2 - 1);

        Color[] sourcePixels = sourceTex.GetPixels(0, 0, sourceTex.width, sourceTex.height);

        Texture2D result = new Texture2D(width, height);

        for (int i = 0; i < width * height; i++)
        {
            // i walks the pixels row by row. With width 128, i = 300 gives y = 2 and x = 44.
            int y = Mathf.FloorToInt((float)i / width);
            int x = Mathf.FloorToInt(i - (y * width));

            // Pixels inside or on the circle keep their colour and all others become transparent.
            if ((radius * radius >= (x - centerX) * (x - centerX) + (y - centerY) * (y - centerY)))
            {
                result.SetPixel(x, y, sourcePixels[i]);
            }
            else
            {
                result.SetPixel(x, y, Color.clear);
            }
        }
        // SetPixel changes are not visible until Apply uploads them.
        result.Apply();
        return result;
    }
}
