/*
 * Base class for popup windows that slide or fade in and out. SettingWindow must run first,
 * normally from a subclass's Awake: it finds the "Window" child, optionally resizes its background
 * to the screen, places the window at the GSetting position named by windowStartPos, adds an
 * AniFade for FADE windows and wires the close buttons. ShowUI brings the window to the local
 * origin by lerp, background fade or AniFade according to windowAnimation, and HideUI, reached
 * through BtnClose_Click, reverses it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SettingUI : MonoBehaviour 
{
	[HideInInspector]
	public Image background;

	[HideInInspector]
	public Transform window;

	public WAnimation windowAnimation;

	public WStartPos windowStartPos;

	/// <summary>
	/// Duration in seconds for the coroutine moves and fades; zero or less makes them snap straight
	/// to their end state.
	/// </summary>
	public float moveTime = 0.2f;

	public bool hasBtnClose;
    public bool hasBtnCloseGround;
    public bool needSetAnchor = false;
    Vector3 startPos;
	Vector3 endPos;

	[HideInInspector]
	public Button btnClose;
    [HideInInspector]
    public Button btnCloseGround;

    public bool isLoaded = false;

	[HideInInspector]
	public AniFade aniFade;

	public void SettingWindow()
	{
		window = this.transform.Find("Window");
		background = window.gameObject.GetComponent<Image> ();

        // A Simple background is stretched across one axis and sized along the other by
        // GSetting.WidthRatio, depending on whether GSetting.ScreenRatio is below 1.77777779; a
        // Sliced background is sized to the full screen width and height.
        if (needSetAnchor)
        {
            Debug.Log("ScreenRatio: " + GSetting.ScreenRatio);
            if (background.type == Image.Type.Simple)
            {
                if (GSetting.ScreenRatio < 1.77777779f)
                {
                    background.rectTransform.SetAnchor(AnchorPresets.HorStretchMiddle, 0, 0);
                    background.rectTransform.sizeDelta = new Vector2(0f, GSetting.WidthRatio * GSetting.ScreenHeight);
                }
                    
                else
                {
                    background.rectTransform.SetAnchor(AnchorPresets.VertStretchCenter, 0, 0);
                    background.rectTransform.sizeDelta = new Vector2((1f / GSetting.WidthRatio) * GSetting.ScreenWidth, 0f);
                }
                    
            }
            else if (background.type == Image.Type.Sliced)
            {
                Debug.Log("W: " + GSetting.ScreenWidth);
                Debug.Log("H: " + GSetting.ScreenHeight);

                background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GSetting.ScreenWidth);
                background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, GSetting.ScreenHeight);
            }
        }

        // The window starts at startPos and returns there when a MOVE or FADE_MOVE window hides.
        switch (windowStartPos)
		{
		case WStartPos.TOP:
			window.localPosition = GSetting.TopPos;
			startPos = GSetting.TopPos;
			endPos = GSetting.BottomPos;
			break;

		case WStartPos.BOTTOM:
			window.localPosition = GSetting.BottomPos;
			startPos = GSetting.BottomPos;
			endPos = GSetting.TopPos; 
			break;

		case WStartPos.LEFT:
			window.localPosition = GSetting.LeftPos;
			startPos = GSetting.LeftPos;
			endPos = GSetting.RightPos;
			break;

		case WStartPos.RIGHT:
			window.localPosition = GSetting.RightPos;
			startPos = GSetting.RightPos;
			endPos = GSetting.LeftPos; 
			break;
		}

		// The null check keeps repeated SettingWindow calls from adding a second AniFade.
		if(windowAnimation == WAnimation.FADE && aniFade == null)
		{
			aniFade = window.gameObject.AddComponent<AniFade>().Init ();
		}

		if (hasBtnClose) 
		{
			btnClose = this.window.Find ("0.BtnClose").gameObject.GetComponent<Button> ();
			btnClose.onClick.AddListener(BtnClose_Click);
		}
        if(hasBtnCloseGround)
        {
            // The close-ground button is the Button on the window object itself, so a tap on the
            // window's own graphic closes the panel.
            btnCloseGround = window.gameObject.GetComponent<Button>();
            btnCloseGround.onClick.AddListener(BtnClose_Click);
        }
	}
    
    public void BtnClose_Click()
	{
        SoundManager.instance.Play(SoundKey.CLICK);
        HideUI ();
	}

	public void ShowUI()
	{
		this.window.gameObject.SetActive (true);
		switch (windowAnimation) 
		{
		case WAnimation.MOVE:
			StartCoroutine (_MoveIn (moveTime));			
			break;

		// Background alpha is zeroed first so the fade starts from transparent while the window
		// slides in.
		case WAnimation.FADE_MOVE:
			StartCoroutine (_MoveIn (moveTime));
			Color alpha = background.color;
			alpha.a = 0;
			background.color = alpha;
			StartCoroutine (_FadeIn (moveTime));
			break;
				
		case WAnimation.FADE:
			FadeInAll ();
			break;
				
		default:
			break;
		}
	}

	void HideUI()
	{
		switch (windowAnimation)
		{
		case WAnimation.MOVE:
			StartCoroutine (_MoveOut (moveTime));
			break;

		case WAnimation.FADE_MOVE:
			StartCoroutine (_MoveOut (moveTime));
			StartCoroutine (_FadeOut (moveTime));
			break;

		case WAnimation.FADE:
			FadeOutAll ();
			break;

		// Any other windowAnimation value does nothing here.
		default:
			break;
		}
	}

	void FadeInAll()
	{
		aniFade.SetAlpha (0f);

		window.SetLocalPosition (Vector3.zero);

		aniFade.Fade(0f, 1f, this.moveTime, ActionAfterFade.NONE, Vector3.zero);

	}

	void FadeOutAll()
	{
		// Passes SET_POSITION with GSetting.RightPos to AniFade; FadeInAll puts the window back at
		// the origin before the next fade in.
		aniFade.Fade(1f, 0f, this.moveTime, ActionAfterFade.SET_POSITION, GSetting.RightPos);
	}

    /// <summary>
    /// Lerps from wherever the window is now to the local origin; t grows by deltaTime / timer, so
    /// a 0.2 s move at 60 fps takes about 12 frames. The final assignment places it exactly, since
    /// t usually ends past 1.
    /// </summary>
    IEnumerator _MoveIn(float timer)
	{
		Vector3 currPos = this.window.transform.localPosition;

		if (timer > 0)
		{
			float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / timer;
                this.window.transform.localPosition = Vector3.Lerp(currPos, Vector3.zero, t);
                yield return null;
            }
        }
        this.window.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Same stepping as _MoveIn, but it ends at startPos and then deactivates the window.
    /// </summary>
    IEnumerator _MoveOut(float timer)
	{
        Vector3 currPos = this.window.transform.localPosition;
        if (timer > 0)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / timer;
                this.window.transform.localPosition = Vector3.Lerp(currPos, startPos, t);
                yield return null;
            }
        }
        this.window.transform.localPosition = startPos;
        this.window.gameObject.SetActive(false);
    }

    /// <summary>
    /// Raises background alpha from its current value to 1 with the same stepping as the moves,
    /// then sets it to exactly 1.
    /// </summary>
    IEnumerator _FadeIn(float timer)
	{
        Color currColor = background.color;
        float currApha = background.color.a;
        if (timer > 0)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / timer;
                
                float alpha = Mathf.Lerp(currApha, 1, t);

                currColor.a = alpha;
                background.color = currColor;

                yield return null;
            }
        }
        currColor.a = 1f;
        background.color = currColor;
    }

    IEnumerator _FadeOut(float timer)
	{
        Color currColor = background.color;
        float currApha = background.color.a;
        if (timer > 0)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / timer;

                float alpha = Mathf.Lerp(currApha, 0, t);

                currColor.a = alpha;
                background.color = currColor;

                yield return null;
            }
        }
        currColor.a = 0f;
        background.color = currColor;
        window.gameObject.SetActive(false);
    }
}
