/*
 * Fades the alpha of the Image and Text components found on this object and its children, then
 * optionally removes this component, deactivates or destroys the object, or moves it. Init must
 * run first: it captures those graphics into listImage and listText, which SetAlpha walks. Fade
 * sets the start alpha at once and hands the interpolation to a coroutine running on this
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class AniFade : MonoBehaviour
{
    Image[] sprList;
    Text[] lbList;

    public List<Image> listImage;
    public List<Text> listText;

    public AniFade Init()
    {
        // Without the includeInactive argument, inactive children are skipped, so graphics
        // activated after Init are not faded unless Init runs again.
        sprList = gameObject.GetComponentsInChildren<Image>();
        lbList = gameObject.GetComponentsInChildren<Text>();

        listImage = new List<Image>();
        listText = new List<Text>();

        for (int i = 0; i < sprList.Length; i++)
        {
            listImage.Add(sprList[i]);
        }
        for (int i = 0; i < lbList.Length; i++)
        {
            listText.Add(lbList[i]);
        }

        // Returning this lets a caller chain Init() straight into Fade.
        return this;
    }

    public void SetAlpha(float alpha)
    {
        for (int i = 0; i < listImage.Count; i++)
        {
            // Color is a struct, so the whole value is rebuilt and reassigned, keeping RGB and
            // replacing only alpha.
            listImage[i].color = new Color(listImage[i].color.r, listImage[i].color.g, listImage[i].color.b, alpha);
        }
        for (int i = 0; i < listText.Count; i++)
        {
            listText[i].color = new Color(listText[i].color.r, listText[i].color.g, listText[i].color.b, alpha);
        }
    }

    public void Fade(float start, float end, float timer, ActionAfterFade action, Vector3 newPos)
    {
        SetAlpha(start);
        StartCoroutine(_Fade(start, end, timer, action, newPos));
    }

    IEnumerator _Fade(float start, float end, float timer, ActionAfterFade action, Vector3 newPos)
    {
        // When timer is zero or negative the loop is skipped, which avoids dividing by zero, and
        // the alpha jumps to end.
        if (timer > 0)
        {
            float t = 0.0f;
            while (t < 1.0f)
            {
                // t grows by this frame's share of timer; e.g. timer 0.5 at 60 fps adds about
                // 0.033 per frame, so about 30 frames. Lerp clamps t, so the last overshoot is
                // harmless.
                t += Time.deltaTime / timer;
                SetAlpha(Mathf.Lerp(start, end, t));
                yield return null;
            }
        }

        SetAlpha(end);

        //==========AFTER_FADE===========//
        if (action == ActionAfterFade.REMOVE_COMPONENT)
        {
            Destroy(GetComponent<AniFade>());
        }
        else if (action == ActionAfterFade.DISABLE_OBJECT)
        {
            Destroy(GetComponent<AniFade>());
            gameObject.SetActive(false);
        }
        else if (action == ActionAfterFade.REMOVE_OBJECT)
        {
            Destroy(gameObject);
        }
        else if (action == ActionAfterFade.SET_POSITION)
        {
            transform.SetLocalPosition(newPos);
        }
    }
}
