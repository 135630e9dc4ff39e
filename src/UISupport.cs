using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.SceneManagement;

public class UISupport : MonoBehaviour
{
	public static UISupport Instance;

	public const string SCENE_HOME = "1.Home";
	public const string SCENE_GAME = "2.Game";

	private Image BlackBackground;
	private Text LoadingText;
	private Image TutorialBackground;
	private Image currBackground;
	private Text[] tutorialLbs;

	[SerializeField]
	public SpriteAtlas uiAtlas;
	[SerializeField]
	public SpriteAtlas bgAtlas;
	[SerializeField]
	public SpriteAtlas skyAtlas;
	[SerializeField]
	public SpriteAtlas gameAtlas;

	private bool isLoadingResource = false;
	private Image LoadingBg;
	private Image LoadingFill;
	private Image LoadingPin;
	private GameObject LbDownloading;
	private GameObject LbLoading;

	public int screenWidth;
	public int screenHeight = 1920;

	public static Vector3 rightPos;
    public static Vector3 leftPos;
    public static Vector3 topPos;
    public static Vector3 bottomPos;

    private Transform popupParent;

	public const string POPUP_PAUSE = "PauseGame";
	public const string POPUP_NOTICE = "NoticeMessage";
	public const string POPUP_CONTINUE_PLAY = "ContinuePlay";
	public const string POPUP_CHOOSE_LANGUAGE = "ChooseLanguage";
	public const string POPUP_REMOVE_ADS = "RemoveADS";
	public const string POPUP_IMPORT_MUSIC = "ImportMusic";
	public const string POPUP_CHOOSE_BTN_MODE = "ChooseBtnMode";
	public const string POPUP_DELETE_SONG = "DeleteSong";
	public const string POPUP_ACHIEVEMENT_UNLOCK = "AchievementUnlock";
	public const string POPUP_ACHIEVEMENT_NOTICE = "AchievementNotice";

	public bool isPausePopupShow = false;
	public bool isNeedGameResume = false;
	private float musicTimer = 0;

	[HideInInspector]
	public int lastMoveId = 0;

	private bool isMoveRight = true;

	void Awake()
	{
		if(Instance == null){
			Instance = this;
		}
		DontDestroyOnLoad(gameObject);
		
		rightPos = new Vector3(1080, 0, 0);
        leftPos = new Vector3(-1080, 0, 0);
		topPos = new Vector3(0, 1920, 0);
        bottomPos = new Vector3(0, -1920, 0);

		BlackBackground = transform.Find("1.BlackBackground").gameObject.GetComponent<Image>();
		LoadingText = BlackBackground.transform.Find("Loading").gameObject.GetComponent<Text>();

		TutorialBackground = transform.Find("2.TutorialBackground").gameObject.GetComponent<Image>();
		tutorialLbs = TutorialBackground.transform.Find("Label").gameObject.GetComponentsInChildren<Text>();
		LoadingBg = TutorialBackground.transform.Find("Loading").gameObject.GetComponent<Image>();
		LoadingFill = TutorialBackground.transform.Find("Loading").Find("Fill").gameObject.GetComponent<Image>();
		LoadingPin = TutorialBackground.transform.Find("Loading").Find("Pin").gameObject.GetComponent<Image>();
		LbDownloading = TutorialBackground.transform.Find("Label").Find("LbDownloading").gameObject;
		LbLoading = TutorialBackground.transform.Find("Label").Find("LbLoading").gameObject;
		LbLoading.SetActive(false);

		popupParent = transform.Find("PopupUI");

		screenWidth = (int)((float)Screen.width / (float)Screen.height * screenHeight);
	}

	void Start()
    {
		Application.targetFrameRate = 60;

		#if UNITY_ANDROID
		if (GSetting.ScreenRatio <= 1.7777778f)
        {
            BlackBackground.rectTransform.SetAnchor(AnchorPresets.HorStretchMiddle, 0, 0);
            BlackBackground.rectTransform.sizeDelta = new Vector2(0, GSetting.ScreenRatio * GSetting.ScreenHeight);

			TutorialBackground.rectTransform.SetAnchor(AnchorPresets.HorStretchMiddle, 0, 0);
            TutorialBackground.rectTransform.sizeDelta = new Vector2(0, GSetting.ScreenRatio * GSetting.ScreenHeight);
        }
        else
        {
            BlackBackground.rectTransform.SetAnchor(AnchorPresets.VertStretchCenter, 0, 0);
            BlackBackground.rectTransform.sizeDelta = new Vector2(GSetting.ScreenRatio * GSetting.ScreenWidth, 0);

			TutorialBackground.rectTransform.SetAnchor(AnchorPresets.VertStretchCenter, 0, 0);
            TutorialBackground.rectTransform.sizeDelta = new Vector2(GSetting.ScreenRatio * GSetting.ScreenWidth, 0);
        }
		#elif UNITY_IOS || UNITY_EDITOR
		if (GSetting.ScreenRatio <= 1.7777778f)
        {
            BlackBackground.rectTransform.SetAnchor(AnchorPresets.HorStretchMiddle, 0, 0);
            BlackBackground.rectTransform.sizeDelta = new Vector2(0, GSetting.ScreenRatio * GSetting.ScreenHeight);

			TutorialBackground.rectTransform.SetAnchor(AnchorPresets.HorStretchMiddle, 0, 0);
            TutorialBackground.rectTransform.sizeDelta = new Vector2(0, GSetting.ScreenRatio * GSetting.ScreenHeight);
        }
        else
        {
            BlackBackground.rectTransform.SetAnchor(AnchorPresets.VertStretchCenter, 0, 0);
            BlackBackground.rectTransform.sizeDelta = new Vector2(GSetting.ScreenRatio * GSetting.ScreenWidth, 0);

			TutorialBackground.rectTransform.SetAnchor(AnchorPresets.VertStretchCenter, 0, 0);
            TutorialBackground.rectTransform.sizeDelta = new Vector2(GSetting.ScreenRatio * GSetting.ScreenWidth, 0);
        }		
		#endif
    }

	void Update()
	{
		#if UNITY_ANDROID || UNITY_EDITOR
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			
            if (GameController.Instance != null)
            {
                if(ContinuePlay.instance == null && !EndGame.Instance.window.gameObject.activeSelf && (GameController.Instance.isPlaying || isPausePopupShow))
                {
                    if(!isPausePopupShow)
                    {
                        GameController.Instance.isPlaying = false;
                        isNeedGameResume = true;
                        musicTimer = SuperpoweredSDK.Instance.GetPosition();
                        SuperpoweredSDK.Instance.SmoothStop(0.3f);
                        InfiniteRun.Instance.StopRun();
                        
			            ShowPopup(POPUP_PAUSE, 0);
                    }
                    else if(PauseGame.instance != null)
                    {
                        isPausePopupShow = false;
                        PauseGame.instance.BtnResume_Click();
                    }
                }
            }
            else if(Application.loadedLevelName == SCENE_HOME)
			{
				if(DailyReward.Instance.window.gameObject.activeSelf)
				{
					DailyReward.Instance.BtnClose_Click();
				}
				if(HomeController.Instance.currentCenter != HomeController.Instance.homeTrans)
				{
					HomeController.Instance.BtnHome_Click();
				}
			}
		}
		#endif

		if (isLoadingResource)
		{
			SetFillAmount(FileDownloader.Instance.GetProgress());
		}
	}

    private void SetFillAmount(float amount)
	{
		LoadingFill.fillAmount = amount;
		Vector3 pos = Vector3.zero;
		pos.x = -355 + amount * 710;
		LoadingPin.transform.SetLocalPosition(pos);
	}

	public FileObject fileObjectPrefab;
	public void CreateFileObjectItem(FileObjectItem itemInfor, Transform parent, Vector3 pos, string name)
	{
		FileObject obj = fileObjectPrefab.Spawn();
		obj.name = name;
		obj.transform.SetParent(parent);
		obj.transform.SetLocalPosition(pos);
		obj.transform.SetScale(1);
		obj.gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GSetting.ScreenWidth - 50);

		obj.Init(itemInfor);

		GSetting.AllFileObject.Add(obj);
	}

    void CheckResource()
	{
		Debug.Log("CheckResource");
		isLoadingResource = true;
		LbDownloading.SetActive(true);
		LbLoading.SetActive(false);
		SetFillAmount(0f);

		FileDownloader.Instance.PrepareData(GSetting.SelectedId);
	}

	public void LoadResourceDone()
	{
		Debug.Log("LoadResourceDone");
		isLoadingResource = false;
		LbDownloading.SetActive(false);
		LbLoading.SetActive(true);
		SetFillAmount(1);
		
		Application.LoadLevel(SCENE_GAME);
	}

	public VIDEOREWARD videoReward;
	public int videoUnlockLevel;

	public void LoadLevel (string sceneName) {
		if(sceneName == SCENE_GAME){
			TutorialBackground.gameObject.SetActive(true);
			currBackground = TutorialBackground;
		}else{
			BlackBackground.gameObject.SetActive(true);
			currBackground = BlackBackground;
		}

		StartCoroutine(_LoadLevel(sceneName, 0.5f));
	}

    public GameObject objAdsSupport;


	public void LoadLevelDone () {

		if(currBackground == null)
			return;

		StartCoroutine(_LoadLevelDone(0.5f));
	}

	private IEnumerator _LoadLevel (string sceneName, float timer)
	{
		Color bgColor = currBackground.color;
		Color loadingColor = LoadingText.color;

		bgColor.a = 0;

		if(currBackground == TutorialBackground){
			SetTutorialAlpha(0);
		}else{
			currBackground.color = bgColor;
			loadingColor.a = bgColor.a;
			LoadingText.color = loadingColor;
		}

		if(timer > 0){
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;

				float fade = Mathf.Lerp(0, 1, i);
				bgColor.a = fade;

				if(currBackground == TutorialBackground){
					SetTutorialAlpha(bgColor.a);
				}else{
					currBackground.color = bgColor;
					loadingColor.a = bgColor.a;
					LoadingText.color = loadingColor;
				}

				yield return null;
			}
		}

		bgColor.a = 1;

		if(currBackground == TutorialBackground){
			SetTutorialAlpha(1);
		}else{
			currBackground.color = bgColor;
			loadingColor.a = bgColor.a;
			LoadingText.color = loadingColor;
		}

		if(sceneName == SCENE_GAME){
			CheckResource();
		}else{
			Application.LoadLevel(sceneName);
		}
	}

	private IEnumerator _LoadLevelDone (float timer)
	{
		Color bgColor = currBackground.color;
		Color loadingColor = LoadingText.color;

		bgColor.a = 1;

		if(currBackground == TutorialBackground){
			SetTutorialAlpha(1);
		}else{
			currBackground.color = bgColor;
			loadingColor.a = bgColor.a;
			LoadingText.color = loadingColor;
		}

		if(timer > 0){
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;

				float fade = Mathf.Lerp(0, 1, i);
				bgColor.a = 1 - fade;

				if(currBackground == TutorialBackground){
					SetTutorialAlpha(bgColor.a);
				}else{
					currBackground.color = bgColor;
					loadingColor.a = bgColor.a;
					LoadingText.color = loadingColor;
				}

				yield return null;
			}
		}

        bgColor.a = 0;

		if(currBackground == TutorialBackground){
			SetTutorialAlpha(0);
		}else{
			currBackground.color = bgColor;
			loadingColor.a = bgColor.a;
			LoadingText.color = loadingColor;
		}

        currBackground.gameObject.SetActive(false);
	}

	private void SetTutorialAlpha(float alpha)
	{
		for(int i = 0; i < tutorialLbs.Length; i++){
			Color color = tutorialLbs[i].color;
			color.a = alpha;
			tutorialLbs[i].color = color;
		}

		Color bgColor = TutorialBackground.color;
		bgColor.a = alpha;
		TutorialBackground.color = bgColor;
		LoadingBg.color = bgColor;
		LoadingFill.color = bgColor;
		LoadingPin.color = bgColor;
	}

	public void Resume(){
		if (GameController.Instance != null)
		{
			SuperpoweredSDK.Instance.SetPosition(musicTimer, true);
            GameController.Instance.Play();
		}
	}

	public void ShowPopup (string name, float delay)
	{
		StartCoroutine (_ShowPopup (name, delay));
	}

	public void ShowNoticeMessage (NoticeMessageId messageId)
	{
		GameObject obj;
		obj = Instantiate(Resources.Load("Prefabs/Popup/" + POPUP_NOTICE, typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent(popupParent);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		obj.transform.Find("Window").localPosition = topPos;

		NoticeMessage script = obj.GetComponent<NoticeMessage> ();
		script.Init();
		script.ShowMessage(messageId);
	}

    public void ShowAchievementNotice(Achievement achievement)
	{
		GameObject obj;
		obj = Instantiate(Resources.Load("Prefabs/Popup/" + POPUP_ACHIEVEMENT_NOTICE, typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent(popupParent);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		AchievementNotice script = obj.GetComponent<AchievementNotice> ();
		script.itemInfor = achievement;
		script.Init();
	}

	public void ShowNoticeMessage(string message)
	{
		GameObject obj;
		obj = Instantiate(Resources.Load("Prefabs/Popup/" + POPUP_NOTICE, typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent(popupParent);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		obj.transform.Find("Window").localPosition = topPos;

		NoticeMessage script = obj.GetComponent<NoticeMessage> ();
		script.Init();
		script.ShowMessage(message);
	}

	private IEnumerator _ShowPopup (string name, float delay)
	{
		yield return new WaitForSeconds (delay);
		GameObject popup;
		popup = Instantiate (Resources.Load ("Prefabs/Popup/" + name, typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		popup.transform.SetParent (popupParent);
		popup.transform.localScale = Vector3.one;
		popup.transform.localPosition = Vector3.zero;
		popup.GetComponent<RectTransform>().SetAnchor(AnchorPresets.StretchAll, 0, 0);
		popup.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);

		popup.transform.Find("Window").localPosition = topPos;

        switch(name)
		{
			case POPUP_PAUSE:
			{
				if(!isPausePopupShow)
				{
					PauseGame script = popup.GetComponent<PauseGame> ();
					script.Init ();
				}
				break;
			}
			case POPUP_CHOOSE_LANGUAGE:
			{
				if(HomeController.Instance != null)
				{
				}
				break;
			}
			case POPUP_REMOVE_ADS:
			{
				if(HomeController.Instance != null)
				{
					RemoveADS script = popup.GetComponent<RemoveADS>();
					script.Init ();
				}
				break;
			}
			case POPUP_CONTINUE_PLAY:
			{
				if(GameController.Instance != null)
				{
					ContinuePlay script = popup.GetComponent<ContinuePlay>();
					script.Init ();
				}
				break;
			}
			case POPUP_IMPORT_MUSIC:
			{
				if(HomeController.Instance != null)
				{
					ImportMusic script = popup.GetComponent<ImportMusic> ();
					script.Init ();
				}
				break;
			}
			case POPUP_DELETE_SONG:
			{
				if(HomeController.Instance != null)
				{
					DeleteSong script = popup.GetComponent<DeleteSong> ();
					script.Init ();
				}
				break;
			}
			case POPUP_ACHIEVEMENT_UNLOCK:
			{
				AchievementUnlock script = popup.GetComponent<AchievementUnlock> ();
				script.Init ();
				break;
			}
		}

        
	}

	public void PlayWithDelay (float delay)
	{
		StartCoroutine(_PlayWithDelay(delay));
	}

	private IEnumerator _PlayWithDelay (float delay)
	{
		yield return new WaitForSeconds (delay);
		SuperpoweredSDK.Instance.SmoothStop (0.5f);
		GSetting.AllFileObject.Clear ();
        PlayerData.Instance.SetLastSongId(GSetting.ListSong[GSetting.SelectedId].Level);
		Instance.LoadLevel(SCENE_GAME);
	}

	public Color GetRGBColor(float R, float G, float B, float A){
		return new Color(R/255f, G/255f, B/255f, A/255f);
	}

	public bool RandomByPercent(int percent){
		if (UnityEngine.Random.RandomRange (0, 100) < percent) {
			return true;
		}
		return false;
	}

	public float FloadRandom(float min, float max){
		return UnityEngine.Random.RandomRange(min * 100f, max * 100f) / 100f;
	}

	public void DestroyGOByTag(string tag){
		GameObject[] gameObjectArray = GameObject.FindGameObjectsWithTag(tag);

		if(gameObjectArray.Length >= 1){
			for(int i = 0; i < gameObjectArray.Length; i++){
				Destroy(gameObjectArray[i]);    
			}
		}
	}

	public void ShareScreenShot(){
		StartCoroutine(_ShareScreenshotAndroid());
	}

	private bool isProcessing = false;
	private bool isFocus = false;
	private IEnumerator _ShareScreenshotAndroid(){
		yield return null;
		isProcessing = true;
		yield return new WaitForEndOfFrame ();
		ScreenCapture.CaptureScreenshot("screenshot.png", 2);
		string destination = 
		System.IO.Path.Combine (Application.persistentDataPath, "screenshot.png");
		yield return new WaitForSecondsRealtime (0.3f);
		if (!Application.isEditor) {
			AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
			intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
			AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "file://" + destination);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), "Can you beat my score?");
			intentObject.Call<AndroidJavaObject> ("setType", "image/png");
			AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
			AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share your new score");
			currentActivity.Call ("startActivity", chooser);
			yield return new WaitForSecondsRealtime (1.0f);
		}
		yield return new WaitUntil (()=>isFocus);
		isProcessing = false;
		OnShareScreenDone();
	}

	void OnApplicationFocus(bool focus){
		isFocus = focus;
	}

	public void OnShareScreenDone(){
		AchievementData.SetInt(AchievementType.SHARE_SONG, AchievementData.GetInt(AchievementType.SHARE_SONG)+1);
	}

	public void MoveRectAnimation (RectTransform transform, Vector3 srcPos, Vector3 desPos, float timer)
	{
		StartCoroutine (_MoveRectAnimation (transform, srcPos, desPos, timer));
	}

	private IEnumerator _MoveRectAnimation(RectTransform transform, Vector3 srcPos, Vector3 desPos, float timer){
		transform.SetLocalPosition (srcPos);
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				transform.SetLocalPosition (Vector3.Lerp (srcPos, desPos, i));
				yield return null;
			}
		}
		transform.SetLocalPosition (desPos);
	}

	public void ScaleAnimation (Transform transform, Vector3 startScale, Vector3 endScale, float timer)
	{
	}

	public void Scale (Transform transform, float scaleFrom, float scaleTo, float timer)
	{
		StartCoroutine (_Scale (transform, scaleFrom, scaleTo, timer));
	}

	private IEnumerator _Scale(Transform transform, float scaleFrom, float scaleTo, float timer){
		transform.SetScale (scaleFrom);
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				float scale = Mathf.Lerp(scaleFrom, scaleTo, i);
				transform.SetScale (scale);
				yield return null;
			}
		}
		transform.SetScale (scaleTo);
	}

	public void MoveToPos (Transform trans, Vector3 pos, float timer = HomeController.switchScreenTimer)
	{
		StartCoroutine (_MoveToPos (trans, pos, timer));
	}

	private IEnumerator _MoveToPos(Transform trans, Vector3 pos, float timer){
		Vector3 oldPos = trans.localPosition;
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				trans.SetLocalPosition (Vector3.Lerp (oldPos, pos, i));
				yield return null;
			}
		}
		trans.SetLocalPosition(pos);
	}

	public void Move (Transform transform, Vector3 moveFrom, Vector3 moveTo, float timer)
	{
		StartCoroutine (_Move (transform, moveFrom, moveTo, timer));
	}

	private IEnumerator _Move(Transform transform, Vector3 moveFrom, Vector3 moveTo, float timer){
		transform.SetLocalPosition (moveFrom);
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				transform.SetLocalPosition (Vector3.Lerp (moveFrom, moveTo, i));
				yield return null;
			}
		}
		transform.SetLocalPosition(moveTo);
	}

	public void Fade(Image image, float alphaFrom, float alphaTo, float timer){
		StartCoroutine(_Fade(image, alphaFrom, alphaTo, timer));
	}

	private IEnumerator _Fade(Image image, float alphaFrom, float alphaTo, float timer){
		Color color = image.color;
		color.a = alphaFrom;
		image.color = color;
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				color.a = Mathf.Lerp(alphaFrom, alphaTo, i);
				image.color = color;
				yield return null;
			}
		}
		color.a = alphaTo;
		image.color = color;
	}

	public void FadeText(Text text, float alphaFrom, float alphaTo, float timer){
		StartCoroutine(_FadeText(text, alphaFrom, alphaTo, timer));
	}

	private IEnumerator _FadeText(Text text, float alphaFrom, float alphaTo, float timer){
		Color color = text.color;
		color.a = alphaFrom;
		text.color = color;
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				color.a = Mathf.Lerp(alphaFrom, alphaTo, i);
				text.color = color;
				yield return null;
			}
		}
		color.a = alphaTo;
		text.color = color;
	}

	public void Shake (Transform transform, float timer)
	{
		StartCoroutine (_Shake (transform, timer));
	}

	private IEnumerator _Shake(Transform transform, float timer){
		float shakeRange = 20f;
		Quaternion originalRotation = transform.rotation;
		
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				float z = UnityEngine.Random.value * shakeRange - shakeRange/2;
				transform.eulerAngles = new Vector3(originalRotation.eulerAngles.x, originalRotation.eulerAngles.y, originalRotation.eulerAngles.z + z);
				yield return null;
			}
		}
		transform.rotation = originalRotation;
	}

	public void Rotate (Transform transform, Vector3 from, Vector3 to, float timer)
	{
		StartCoroutine (_Rotate (transform, from, to, timer));
	}

	private IEnumerator _Rotate(Transform transform, Vector3 from, Vector3 to, float timer){
		transform.SetRotation (from, Space.World);
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				transform.SetRotation (Vector3.Lerp (from, to, i), Space.World);
				yield return null;
			}
		}
		transform.SetRotation (to, Space.World);
	}

	public void ChangeTextSize (Text text, int startSize, int endSize, float timer)
	{
		StartCoroutine (_ChangeTextSize (text, startSize, endSize, timer));
	}

	private IEnumerator _ChangeTextSize(Text text, int startSize, int endSize, float timer){
		text.fontSize = startSize;
		if (timer > 0) {
			float i = 0.0f;
			float rate = 1.0f / timer;
			while (i < 1.0f) {
				i += Time.deltaTime * rate;
				text.fontSize = (int)Mathf.Lerp(startSize, endSize, i);
				yield return null;
			}
		}
		text.fontSize = endSize;
	}

	public static string GetStreamingPath()
	{
		string filePath = Application.streamingAssetsPath + "/";
		#if UNITY_ANDROID
		filePath = "jar:file://" + Application.dataPath + "!/assets/";
		#endif
		return filePath;
	}

	public static string GetPersistentPath()
	{
		string filePath = Application.persistentDataPath + "/";
		#if UNITY_ANDROID
		filePath = Application.persistentDataPath + "/";
		#endif
		return filePath;
	}

	public void CopyFile (string sourcePath, string desPath)
	{
		StartCoroutine(_CopyFile(sourcePath, desPath));
	}

	private IEnumerator _CopyFile(string sourcePath, string desPath)
	{
		Debug.Log (sourcePath);

		Uri uri = new Uri (sourcePath);
		var www = new WWW(uri.AbsoluteUri);
		yield return www;
		if (www.error != null) {
			Debug.Log(www.error);
			if(ImportMusic.instance != null && ImportMusic.instance.isImporting){
				ImportMusic.instance.isImporting = false;
				ImportMusic.instance.ImportFailed();
			}
		} else {
			Debug.Log ("Copy file from " + sourcePath + " to " + desPath);
			File.WriteAllBytes (desPath, www.bytes);
			if(ImportMusic.instance != null && ImportMusic.instance.isImporting){
				if(desPath.Contains(".mp3")){
					ImportMusic.instance.isImportMp3Done = true;
				}else if(desPath.Contains(".bin")){
					ImportMusic.instance.isImportBinDone = true;
				}
			}
		}
		www.Dispose();
	}

	public void PrepareShowFileSelector(float waitTime = 0){
		StartCoroutine(ShowFileSelector(waitTime));
	}

	IEnumerator ShowFileSelector(float waitTime){
		yield return new WaitForSeconds(waitTime);
		if (Application.platform == RuntimePlatform.Android) {
			if(!AndroidPermissionsManager.IsPermissionGranted("android.permission.READ_EXTERNAL_STORAGE"))
			{
				AndroidPermissionsManager.RequestPermission(new string[]{ "android.permission.READ_EXTERNAL_STORAGE" },
					new AndroidPermissionCallback(grantedPermission=>
					{
						FileSelector.Instance.Init();
					},
					deniedPermission=>
					{
					}));
			}else{
				FileSelector.Instance.Init();
			}
		} else {
			FileSelector.Instance.Init();
		}
	}

	// ADS
	public void ShowOverlay(){
		objAdsSupport.gameObject.SetActive(true);
	}

	public void HideOverlay(){
		objAdsSupport.gameObject.SetActive(false);
	}

    // PAY
    public void OnPayFinish(ShopItem itemInfor)
    {
        if (itemInfor.PriceType == Currency.ADS && itemInfor.EarnType == Currency.GOLD)
        {
            PlayerData.Instance.SetTimeResetFreeGold();
        }
        else if (itemInfor.PriceType == Currency.ADS && itemInfor.EarnType == Currency.DIAMOND)
        {
            PlayerData.Instance.SetTimeResetFreeDiamon();
        }

        Pay(itemInfor);
        
        // Analytic
        AnalyticHelper.Item_Buy(itemInfor.Name, itemInfor.EarnType.ToString(), 0);
    }

    private void Pay(ShopItem itemInfor)
    {
       switch (itemInfor.EarnType)
        {
            case Currency.GOLD:
            {
                PlayerData.Instance.SetIntValue("PlayerGold", PlayerData.Instance.Gold + (int)itemInfor.Earn);
                break;
            }
            case Currency.DIAMOND:
            {
                PlayerData.Instance.SetIntValue("PlayerDiamon", PlayerData.Instance.Diamon + (int)itemInfor.Earn);
                break;
            }
            case Currency.LIVE:
            {   
                PlayerData.Instance.SetIntValue("PlayerLive", PlayerData.Instance.Live + (int)itemInfor.Earn);
                break;
            }
            case Currency.BALL:
            {
                PlayerData.Instance.UnlockBall((int)itemInfor.Earn);
                AchievementData.SetInt(AchievementType.BUY_BALL, AchievementData.GetInt(AchievementType.BUY_BALL)+1);
		        if(PremiumShop.Instance.window.gameObject.activeSelf && PremiumShop.Instance.isFreeShop){
			        PremiumShop.Instance.LoadFreeShop();
		        }
                break;
            }
            case Currency.ROAD:
            {
                PlayerData.Instance.UnlockRoad((int)itemInfor.Earn);
                AchievementData.SetInt(AchievementType.BUY_ROAD, AchievementData.GetInt(AchievementType.BUY_ROAD)+1);
                if(PremiumShop.Instance.window.gameObject.activeSelf && PremiumShop.Instance.isFreeShop){
			        PremiumShop.Instance.LoadFreeShop();
		        }
                break;
            }
            case Currency.NOADS:
            {
                PlayerData.Instance.SetADSOn(false);
				if(HomeController.Instance) {
					if(HomeController.Instance.currentCenter == HomeController.Instance.shopTrans && ShopManager.Instance.currentCenter == ShopManager.Instance.treasureShopTrans){
						ShopManager.Instance.LoadTreasureShop();
					}
				}
                break;
            }
            case Currency.LIVE24H:
            {
                PlayerData.Instance.SetInfinite24hLive();
                if(PremiumShop.Instance.window.gameObject.activeSelf){
				    PremiumShop.Instance.LoadShopByCurrency(Currency.LIVE);
		        }
				if(HomeController.Instance) {
					if(HomeController.Instance.currentCenter == HomeController.Instance.shopTrans  && ShopManager.Instance.currentCenter == ShopManager.Instance.treasureShopTrans){
						ShopManager.Instance.LoadTreasureShop();
					}
				}
                break;
            }
            case Currency.VIP:
            {
                PlayerData.Instance.SetVIP(true);
                if(PremiumShop.Instance.window.gameObject.activeSelf){
				    PremiumShop.Instance.LoadShopByCurrency(Currency.LIVE);
		        }
				if(HomeController.Instance) {
					if(HomeController.Instance.currentCenter == HomeController.Instance.shopTrans  && ShopManager.Instance.currentCenter == ShopManager.Instance.treasureShopTrans){
						ShopManager.Instance.LoadTreasureShop();
					}
				}
                break;
            }
        }
    }
}
