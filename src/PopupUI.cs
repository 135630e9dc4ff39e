/*
 * Animates a UI popup in and out. OnEnable caches the Window child and its Image as background,
 * and when hasBtnClose is set it wires the close button to Close. ShowPopup turns on an optional
 * sibling Background and runs the show animation. For SlideInBottom the window slides from y =
 * moveY to 0 while its image fades in; otherwise the window is switched on and faded. HidePopup
 * plays the reverse and then destroys or deactivates the popup, depending on destroyOnClose.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupUI : MonoBehaviour
{
    public PopUpAnimate animate;
    [HideInInspector]
    public Transform window;
    [HideInInspector]
    public Image background;

    [HideInInspector]
    public Button btnClose;

    public bool hasBtnClose = true;
    public bool destroyOnClose = true;
    public float moveTime = 0.3f;
    /// <summary>
    /// Local y offset that the window slides in from and back out to.
    /// </summary>
    float moveY = 820f;

    GameObject blackBackground;

    // Use this for initialization
    void OnEnable()
    {
        window = transform.Find("Window");
        background = window.gameObject.GetComponent<Image>();

        if (hasBtnClose)
        {
            // The button is looked up by exact child name under Window, so hasBtnClose must be off
            // for popups that have none.
            btnClose = window.Find("0.BtnClose").gameObject.GetComponent<Button>();
            btnClose.onClick.AddListener(Close);
        }
    }

    public void ShowPopup()
    {
        // The dimming background is an optional sibling under the same parent; without it only the
        // window animates.
        blackBackground = transform.parent.Find("Background")?.gameObject;
        if(blackBackground)
        {
            blackBackground.SetActive(true);
        }

        StartCoroutine(_ShowPopup());
    }

    IEnumerator _ShowPopup()
    {
        Transform window = this.transform.Find("Window");
        if (animate == PopUpAnimate.SlideInBottom)
        {
            if (window != null)
            {
                // The canvas renderer alpha is zeroed and then cross-faded to 1 over moveTime, so
                // the background fades in while the window slides.
                background.canvasRenderer.SetAlpha(0.0f);
                background.CrossFadeAlpha(1.0f, moveTime, false);
                var pos = window.transform.localPosition;
                pos.y = moveY;
                window.transform.localPosition = pos;

                iTween.MoveTo(window.gameObject,
                              iTween.Hash("y", 0,
                                          "time", moveTime,
                                          "delay", 0f,
                                          "easetype", iTween.EaseType.easeOutExpo, "islocal", true));
            }
            else
            {
                // Without a Window child, the whole popup object slides instead.
                var pos = this.gameObject.transform.localPosition;
                pos.y = moveY;
                this.gameObject.transform.localPosition = pos;

                iTween.MoveTo(this.gameObject,
                              iTween.Hash("y", 0,
                                          "time", moveTime,
                                          "delay", 0f,
                                          "easetype", iTween.EaseType.easeOutExpo, "islocal", true));
            }
        }
        else
        {
            window.gameObject.SetActive(true);
            background.color = new Color(background.color.r, background.color.g, background.color.b, 1f);
            background.CrossFadeAlpha(1.0f, moveTime, false);
            yield return new WaitForSeconds(moveTime);
        }

        yield return null;
    }

    public void Close()
    {
        StartCoroutine(HidePopup());

        // The background is switched off at once, not after the hide animation ends.
        if (blackBackground)
        {
            blackBackground.SetActive(false);
        }
    }

    /// <summary>
    /// Same as Close, but leaves the sibling background as it is.
    /// </summary>
    public void CloseWithoutDisableBackground()
    {
        StartCoroutine(HidePopup());
    }

    /// <summary>
    /// Lerps the image colour's alpha from its current value to 0 over timer seconds, then sets 0
    /// directly, which also covers a timer of 0 or less.
    /// </summary>
    IEnumerator FadeOut(Image image, float timer)
    {
        Color color = image.color;
        float startAlpha = color.a;

        if (timer > 0)
        {
            float timeStart = 0f;
            float alpha = 0f;
            while (alpha < 1)
            {
                timeStart += Time.deltaTime / timer;
                alpha = timeStart;
                color.a = Mathf.Lerp(startAlpha, 0, alpha);
                image.color = color;
                yield return null;
            }
        }
        color.a = 0f;
        image.color = color;
    }

    public IEnumerator HidePopup()
    {
        Transform window = this.transform.Find("Window");
        if (animate == PopUpAnimate.SlideInBottom)
        {
            if (window != null)
            {
                StartCoroutine(FadeOut(background, moveTime));
                iTween.MoveTo(window.gameObject,
                              iTween.Hash("y", moveY,
                                          "time", moveTime,
                                          "delay", 0f,
                                          "easetype", iTween.EaseType.easeInExpo, "islocal", true));
                // Waiting moveTime lets the slide finish before the popup is destroyed or
                // deactivated below.
                yield return new WaitForSeconds(moveTime);
            }
            else
            {
                iTween.MoveTo(this.gameObject,
                              iTween.Hash("y", moveY,
                                          "time", moveTime,
                                          "delay", 0f,
                                          "easetype", iTween.EaseType.easeInExpo, "islocal", true));
                yield return new WaitForSeconds(moveTime);
            }
        }
        else
        {
            if (window != null)
            {
                // The window is hidden at once, and only the background fades.
                window.gameObject.SetActive(false);
            }

            StartCoroutine(FadeOut(background, moveTime));
            yield return new WaitForSeconds(moveTime);
        }

        // With destroyOnClose off the popup is only deactivated, so it can be shown again and
        // OnEnable runs once more.
        if (destroyOnClose)
        {
            Destroy(this.gameObject);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
