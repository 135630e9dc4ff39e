/*
 * Runs one play session of a lane game in Unity, with the camera placed from remote config values.
 * After PrepareGamePlayDone shows the play button (and, on a first play, a fading tutorial), the
 * first press in Update calls BtnPlay_Click, which starts the audio, InfiniteRun and the ball.
 * While isPlaying is true, Update drags the ball sideways from the pointer and LateUpdate follows
 * it with the camera. Score, combo, gold and mistery counts build up through public Add methods,
 * and ShowEndGame or _ShowEndGame later choose between the continue popup and the end screen.
 * Coroutines drive all label, button and tutorial fades.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Evvezo.Data;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to wake, so other scripts reach that instance through
    /// GameController.Instance.
    /// </summary>
    public static GameController Instance;

    public bool isPlaying = false;
    public BallController ball;
    bool isStartMoveBall = false;
    /// <summary>
    /// mouseCenterX is the screen x the drag is measured from and can shift while the ball is held
    /// at an edge; mouseCenterXOriginal keeps the x where the press began.
    /// </summary>
    float mouseCenterX, mouseCenterXOriginal;
    /// <summary>
    /// centerX is the ball's local x at press time; destination is the target x recomputed every
    /// frame the pointer is held.
    /// </summary>
    float centerX, destination;
    /// <summary>
    /// Continues taken this session, compared with the number of '|'-separated entries in the
    /// Continues remote string.
    /// </summary>
    int continuePlayCount;
    public Button btnPlay;
    public Button btnNextAction;

    public GameObject endlessMode;
    Image endlessModeBg;
    Text endlessModeLb;

    public GameObject progressBar;
    Image progressBarFill;

    public Image[] stars;

    public Text scoreLb;
    public bool isWin = false;

    int totalScore, totalGold;
    /// <summary>
    /// Capped at 20 in AddScore and reset to 0 by Replay and ContinuePlay; comboMax keeps the
    /// highest value reached.
    /// </summary>
    public int combo;
    int comboMax, misteryCount;
    /// <summary>
    /// Counts non-miss status requests so that only every fourth one is shown.
    /// </summary>
    int countScoreStatus = 0;
    public Text lbScoreStatus;
    /// <summary>
    /// Bounds of the y range the status label rises through in the first phase of _ShowScoreStatus.
    /// </summary>
    const float scoreStatusMin = 500f;
    const float scoreStatusMax = 650f;
    public bool isShowEndGame = false;
    /// <summary>
    /// Three box flags rolled by GenerateMisteryBox; misteryBoxBackup holds the rolled result so
    /// Replay can restore it.
    /// </summary>
    public bool[] misteryBox;
    public bool[] misteryBoxBackup;
    /// <summary>
    /// Multiplies the per-frame drag step in Update.
    /// </summary>
    public float timeScale = 1f;
    public Transform tutorialTrans;
    public Image sprTutorialBg;
    public Image sprTutorial;
    public Button btnGo;
    /// <summary>
    /// isLoadedTutorial stops the tutorial from being set up twice; isSendStartTutorial stops the
    /// tutorial-start analytic from being sent twice.
    /// </summary>
    bool isLoadedTutorial, isSendStartTutorial;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public Camera mainCamera;
    Vector3 mainCameraPos;
    float cameraMoveSpeed = 0.01f;
    void Start()
    {
        Application.targetFrameRate = 60;
        btnPlay.gameObject.SetActive(false);
        endlessModeBg = endlessMode.GetComponent<Image>();
        endlessModeLb = endlessMode.transform.GetChild(0).gameObject.GetComponent<Text>();
        endlessMode.SetActive(false);
        // The fill image under the child "fill" shows InfiniteRun progress from 0 to 1.
        progressBarFill = progressBar.transform.Find("fill").gameObject.GetComponent<Image>();
        progressBarFill.fillAmount = 0;
        // Replaces any array set in the inspector with the three images under the "stars" child,
        // in child order, so SetStarPosition can index 0 to 2.
        stars = new Image[3];
        stars[0] = progressBar.transform.Find("stars").GetChild(0).gameObject.GetComponent<Image>();
        stars[1] = progressBar.transform.Find("stars").GetChild(1).gameObject.GetComponent<Image>();
        stars[2] = progressBar.transform.Find("stars").GetChild(2).gameObject.GetComponent<Image>();
        btnNextAction.onClick.AddListener(_ShowEndGame);
        btnNextAction.gameObject.SetActive(false);
        // Must run before the logs below, because it allocates misteryBox.
        GenerateMisteryBox();

        Debug.Log(misteryBox[0]);
        Debug.Log(misteryBox[1]);
        Debug.Log(misteryBox[2]);
        mainCamera.transform.SetLocalPosition(new Vector3(RemoteCfg.GetFloat(RemoteKey.CameraPosX), RemoteCfg.GetFloat(RemoteKey.CameraPosY), RemoteCfg.GetFloat(RemoteKey.CameraPosZ)));

        mainCamera.transform.SetRotation(new Vector3(RemoteCfg.GetFloat(RemoteKey.CameraRotX), 0, 0));
        mainCamera.fieldOfView = RemoteCfg.GetInt(RemoteKey.CameraViewField);

        // Cached so LateUpdate and the recentering code keep the remote y and z while changing
        // only x.
        mainCameraPos = mainCamera.transform.localPosition;

        InfiniteRun.Instance.SetRoad(PlayerData.Instance.CurrRoad);

        RenderSettings.skybox = PrefabSupport.Instance.skyboxMaterials[GSetting.ListSong[GSetting.SelectedId].Theme];
        // The selected song's path is passed to SongController with ".mp3" removed.
        SongController.Instance.OnLoadResourceDone(GSetting.ListSong[GSetting.SelectedId].Path.Replace(".mp3", string.Empty));
        btnGo.onClick.AddListener(BtnGo_Click);
    }
    void Update() {
        if (isPlaying)
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseCenterX = Input.mousePosition.x;
                mouseCenterXOriginal = mouseCenterX;
                centerX = ball.transform.localPosition.x;
            }
            if (Input.GetMouseButton(0))
            {
                // Pointer travel is scaled by FingerSpeed per screen width; for example centerX 0,
                // a 100 px drag on a 1000 px screen and FingerSpeed 10 give 0 + 100 * 10 / 1000 =
                // 1.
                destination = centerX + (Input.mousePosition.x - mouseCenterX) * RemoteCfg.GetFloat(RemoteKey.FingerSpeed) / Screen.width;

                // The ball covers only part of the gap each frame: with the ball at 0, destination
                // 1, timeScale 1 and FingerSensitivity 4, it moves 0.25.
                float distanceMove = timeScale * (destination - BallController.Instance.transform.localPosition.x) / RemoteCfg.GetFloat(RemoteKey.FingerSensitivity);
                Vector3 pos = BallController.Instance.transform.localPosition + Vector3.right * distanceMove;
                // The ball is clamped to [-4.75, 4.75]; at a wall the anchor moves to sweetPointX
                // if that lies beyond it on that side, e.g. original 500 and pos.x 5 give 500.25,
                // raising an anchor of 500.
                float sweetPointX = (mouseCenterXOriginal + pos.x) - 4.75f;
                if (pos.x > 4.75f)
                {
                    if (sweetPointX > mouseCenterX)
                        mouseCenterX = sweetPointX;
                    pos.x = 4.75f;
                }
                if (pos.x < -4.75f)
                {
                    if (sweetPointX < mouseCenterX)
                        mouseCenterX = sweetPointX;
                    pos.x = -4.75f;
                }
                BallController.Instance.transform.localPosition = pos;
            }
        }
        else
        {
            // The press sets the same anchors as a press during play, because GetMouseButtonDown
            // will not fire again once _Play sets isPlaying, and the held branch goes on from
            // these values.
            if (btnPlay.gameObject.activeSelf && !tutorialTrans.gameObject.activeSelf)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    mouseCenterX = Input.mousePosition.x;
                    mouseCenterXOriginal = mouseCenterX;
                    centerX = ball.transform.localPosition.x;
                    this.BtnPlay_Click();
                }

                // Sits inside the branch that needs the tutorial hidden, so on a first play the
                // start analytic is sent once, after the tutorial has been closed.
                if (GSetting.IsFirstPlay && isLoadedTutorial && !isSendStartTutorial)
                {
                    isSendStartTutorial = true;
                    AnalyticHelper.Tutorial_Start();
                }
            }
        }
    }

    void LateUpdate()
    {
        if (isPlaying == true)
        {
            // Runs after Update has moved the ball, so the progress bar and camera use this
            // frame's position.
            UpdateProgress();

            Vector3 playerPos = BallController.Instance.transform.localPosition;

            if (Mathf.Approximately(Time.timeScale, 0))
                playerPos -= 4 * Vector3.forward;

            mainCameraPos = mainCamera.transform.localPosition;

            // Only x follows, by half the gap times CameraFollowSpeed: ball x 2, camera x 0 and
            // speed 0.5 move the camera 0.5.
            float cameraDistanceMove = (playerPos.x - mainCamera.transform.localPosition.x) * RemoteCfg.GetFloat(RemoteKey.CameraFollowSpeed);
            cameraDistanceMove /= 2f;

            mainCameraPos.x += cameraDistanceMove;
            mainCamera.transform.SetLocalPosition(mainCameraPos);
        }
    }

    /// <summary>
    /// In LineMode.Random nothing is handed to InfiniteRun here.
    /// </summary>
    public void PrepareGamePlay(List<NoteData> easy, List<NoteData> normal, List<NoteData> advance)
    {
        if (GSetting.LineMode != LineMode.Random)
        {
            InfiniteRun.Instance.StartGamePlay(easy, normal, advance);
        }
    }

    /// <summary>
    /// Shows and blinks the play button, syncs the progress bar and recenters the camera x to 0
    /// before any tutorial appears.
    /// </summary>
    public void PrepareGamePlayDone()
    {
        btnPlay.gameObject.SetActive(true);
        this.BtnPlayAnimation();
        UpdateProgress();
        UISupport.Instance.LoadLevelDone();

        mainCameraPos = mainCamera.transform.localPosition;
        mainCameraPos.x = 0;
        mainCamera.transform.SetLocalPosition(mainCameraPos);

        if (GSetting.IsFirstPlay && !isLoadedTutorial)
        {
            isLoadedTutorial = true;
            isSendStartTutorial = false;
            // The tutorial parts start fully transparent so _ShowTutorial can fade them in.
            tutorialTrans.SetLocalPosition(Vector3.zero);
            Color cl = Color.white;
            cl.a = 0f;
            sprTutorialBg.color = cl;
            sprTutorial.color = cl;
            btnGo.gameObject.GetComponent<Image>().color = cl;
            tutorialTrans.gameObject.SetActive(true);
            ShowTutorial();
        }
        else
        {
            tutorialTrans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Leaves combo and comboMax alone; Replay clears them itself.
    /// </summary>
    public void ResetValue()
    {
        totalScore = 0;
        totalGold = 0;
        isWin = false;
        isShowEndGame = false;
    }

    public void Play()
    {
        StartCoroutine(_Play());
    }

    /// <summary>
    /// Starts the audio fade first, then waits 0.125 s when isSuperpowered is false (none
    /// otherwise) before setting isPlaying and starting the run and ball.
    /// </summary>
    IEnumerator _Play()
    {
        float delay = 0;
        if (!SuperpoweredSDK.Instance.isSuperpowered)
        {
            delay = 0.125f;
        }

        SuperpoweredSDK.Instance.SmoothPlay(0.5f);

        yield return new WaitForSeconds(delay);
        isPlaying = true;
        if (InfiniteRun.Instance)
            InfiniteRun.Instance.StartRun();
        BallController.Instance.Run();
    }

    /// <summary>
    /// Restoring misteryBox from the backup keeps the same box rolls across replays instead of
    /// rolling again.
    /// </summary>
    public void Replay()
    {
        isPlaying = false;
        combo = 0;
        comboMax = 0;
        ResetValue();

        continuePlayCount = 0;

        SuperpoweredSDK.Instance.SetPosition(0, true);
        misteryBox[0] = misteryBoxBackup[0];
        misteryBox[1] = misteryBoxBackup[1];
        misteryBox[2] = misteryBoxBackup[2];
        if (InfiniteRun.Instance)
            InfiniteRun.Instance.Replay();
    }

    /// <summary>
    /// The counter rises before the check: with "a|b|c" the limit is 3, so the first and second
    /// calls continue and the third opens the end screen; comboMax is kept.
    /// </summary>
    public void ContinuePlay()
    {
        isPlaying = false;
        combo = 0;
        continuePlayCount++;
        int maxCount = RemoteCfg.GetString(RemoteKey.Continues).Split('|').Length;
        if (continuePlayCount < maxCount)
        {
            if (InfiniteRun.Instance)
                InfiniteRun.Instance.ContinuePlay();

            mainCameraPos = mainCamera.transform.localPosition;
            mainCameraPos.x = 0;
            mainCamera.transform.SetLocalPosition(mainCameraPos);
        }
        else
        {
            isShowEndGame = true;
            EndGame.Instance.Init();
        }
    }

    public void ShowEndlessMode()
    {
        endlessModeLb.text = LocalizationManager.instance.GetString("ENDLESS_MODE")+" "+LocalizationManager.instance.GetString("ROUND")+" "+InfiniteRun.Instance.GetSpeedStep().ToString();
        StartCoroutine(_ShowEndlessMode(1.0f));
    }

    /// <summary>
    /// Fades background and label in to alpha 0.8 over timer seconds, out again over the same time,
    /// then hides them; a timer of 0 only hides them.
    /// </summary>
    IEnumerator _ShowEndlessMode(float timer)
    {
        Color color1 = endlessModeBg.color; color1.a = 0;
        endlessModeBg.color = color1;
        Color color2 = endlessModeLb.color; color2.a = 0;
        endlessModeLb.color = color2;
        endlessMode.SetActive(true);

        if (timer > 0)
        {
            float t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer;
                color1.a = Mathf.Lerp(0f, 0.8f, t);
                endlessModeBg.color = color1;

                color2.a = Mathf.Lerp(0, 0.8f, t);
                endlessModeLb.color = color2;
                yield return null;
            }

            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer;
                color1.a = Mathf.Lerp(0.8f, 0f, t);
                endlessModeBg.color = color1;
                color2.a = Mathf.Lerp(0.8f, 0f, t);
                endlessModeLb.color = color2;
                yield return null;
            }
        }

        endlessMode.SetActive(false);
    }

    /// <summary>
    /// Each call runs one white-then-GSetting.Colors[0] cycle of 0.1 s each, and the coroutine
    /// calls this again while the button is active.
    /// </summary>
    void BtnPlayAnimation()
    {
        Color color1 = Color.white;
        Color color2 = GSetting.Colors[0];
        StartCoroutine(_BtnPlayAnimation(color1, color2, 0.1f));
    }

    IEnumerator _BtnPlayAnimation(Color color_1, Color color_2, float timer)
    {
        Text lb = btnPlay.transform.GetChild(0).gameObject.GetComponent<Text>();
        lb.color = color_1;
        yield return new WaitForSeconds(timer);
        lb.color = color_2;
        yield return new WaitForSeconds(timer);
        // Once btnPlay is hidden by BtnPlay_Click the blink stops scheduling itself.
        if (btnPlay.gameObject.activeSelf)
            this.BtnPlayAnimation();
    }

    /// <summary>
    /// Only marks the win; ShowEndGame, _ShowEndGame and GetStar read isWin.
    /// </summary>
    public void OnEndSong()
    {
        Debug.Log("Win");
        isWin = true;
    }

    public void ShowEndGame()
    {
        isPlaying = false;
        BallController.Instance.StopRun();
        if (InfiniteRun.Instance)
            InfiniteRun.Instance.StopRun();

        SuperpoweredSDK.Instance.SmoothStop(0.5f);

        // With endless mode disabled the result is decided here after a delay; otherwise
        // btnNextAction is shown and its click runs _ShowEndGame.
        if (GSetting.IsDisableEndlessMode)
        {
            int currSpline = InfiniteRun.Instance.GetCurrSplineId();
            if (isWin == false)
            {
                // A loss on spline 0 always goes to the end screen without offering a continue.
                if (currSpline == 0)
                {
                    this.StartCoroutine(_ShowEndGameDelay());
                }
                else
                {
                    int playCount = RemoteCfg.GetString(RemoteKey.Continues).Split('|').Length;
                    // With three continue entries, continuePlayCount 2 goes to the end screen,
                    // while 0 or 1 opens the continue popup.
                    if ((continuePlayCount + 1) == playCount)
                    {
                        this.StartCoroutine(_ShowEndGameDelay());
                    }
                    else
                    {
                        this.StartCoroutine(_ShowContinueDelay());
                    }
                }
            }
            else
            {
                // Only a win raises the SONG_END achievement count, before the end screen.
                AchievementData.SetInt(AchievementType.SONG_END, AchievementData.GetInt(AchievementType.SONG_END) + 1);
                this.StartCoroutine(_ShowEndGameDelay());
            }
        }
        else
        {
            btnNextAction.gameObject.SetActive(true);
        }
    }

    IEnumerator _ShowEndGameDelay()
    {
        // The wait is 2 s, or 1 s when GSetting.IsRelease is true; _ShowContinueDelay uses the
        // same rule.
        float delay = 2f;
        if (GSetting.IsRelease)
        {
            delay = 1f;
        }
        yield return new WaitForSeconds(delay);
        isShowEndGame = true;
        EndGame.Instance.Init();
    }

    IEnumerator _ShowContinueDelay()
    {
        float delay = 2f;
        if (GSetting.IsRelease)
        {
            delay = 1f;
        }
        yield return new WaitForSeconds(delay);
        UISupport.Instance.ShowPopup("ContinuePlay", 0);
    }

    /// <summary>
    /// Same loss rules as ShowEndGame but with no delay; a win here can still open the continue
    /// popup unless this is the last allowed continue, and no achievement is counted.
    /// </summary>
    public void _ShowEndGame()
    {
        btnNextAction.gameObject.SetActive(false);
        int playCount = RemoteCfg.GetString(RemoteKey.Continues).Split('|').Length;
        if (isWin == false)
        {
            int currSpline = InfiniteRun.Instance.GetCurrSplineId();
            if (currSpline == 0)
            {
                isShowEndGame = true;
                EndGame.Instance.Init();
            }
            else
            {
                if ((continuePlayCount + 1) == playCount)
                {
                    isShowEndGame = true;
                    EndGame.Instance.Init();
                }
                else
                {
                    UISupport.Instance.ShowPopup("ContinuePlay", 0);
                }
            }
        }
        else
        {
            if ((continuePlayCount + 1) == playCount)
            {
                isShowEndGame = true;
                EndGame.Instance.Init();
            }
            else
            {
                UISupport.Instance.ShowPopup("ContinuePlay", 0);
            }
        }
    }

    #region #Buttons EventHandle
    void BtnPlay_Click()
    {
        // Hiding the button first ends the blink loop and blocks Update's press-to-play path.
        btnPlay.gameObject.SetActive(false);
        this.Play();
    }

    void BtnContinuePlay_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        this.ContinuePlay();
    }
    #endregion

    /// <summary>
    /// Boxes are rolled in order, each only while the MaxBox budget lasts, and a success uses one
    /// unit; with MaxBox 1, a first success skips the rest, while a failure rolls box two.
    /// </summary>
    void GenerateMisteryBox()
    {
        misteryBox = new bool[3];
        misteryBox[0] = false;
        misteryBox[1] = false;
        misteryBox[2] = false;

        int maxBox = GSetting.ListSong[GSetting.SelectedId].MaxBox;
        if (maxBox >= 1)
        {
            bool isGenerate = UISupport.Instance.RandomByPercent(GSetting.ListSong[GSetting.SelectedId].BoxPercent1);
            if (isGenerate)
            {
                misteryBox[0] = true;
                maxBox--;
            }

            if (maxBox >= 1)
            {
                isGenerate = UISupport.Instance.RandomByPercent(GSetting.ListSong[GSetting.SelectedId].BoxPercent2);
                if (isGenerate)
                {
                    misteryBox[1] = true;
                    maxBox--;
                }

                if (maxBox >= 1)
                {
                    isGenerate = UISupport.Instance.RandomByPercent(GSetting.ListSong[GSetting.SelectedId].BoxPercent3);
                    if (isGenerate)
                    {
                        misteryBox[2] = true;
                    }
                }
            }
        }

        // When IsRelease is false all three boxes are forced on, and a song of Level 0 always gets
        // the first box.
        if (!GSetting.IsRelease)
        {
            misteryBox[0] = true;
            misteryBox[1] = true;
            misteryBox[2] = true;
        }

        if (GSetting.ListSong[GSetting.SelectedId].Level == 0)
        {
            misteryBox[0] = true;
        }

        // The backup is taken after the overrides, so Replay restores the final flags.
        misteryBoxBackup = new bool[3];
        misteryBoxBackup[0] = misteryBox[0];
        misteryBoxBackup[1] = misteryBox[1];
        misteryBoxBackup[2] = misteryBox[2];
    }

    public void UpdateProgress()
    {
        progressBarFill.fillAmount = InfiniteRun.Instance.GetProgress();
    }

    /// <summary>
    /// Ids outside 0 to 2 are ignored; the star's y is percent times 430, so 0.5 gives 215.
    /// </summary>
    public void SetStarPosition(int id, float percent)
    {
        if (id > 2 || id < 0)
            return;

        Image star = stars[id];
        Vector3 pos = new Vector3(0, percent * 430, 0);
        star.transform.SetLocalPosition(pos);
    }

    /// <summary>
    /// Replaces the total without touching combo.
    /// </summary>
    public void SetScore(int value)
    {
        totalScore = value;
        scoreLb.text = totalScore.ToString();
    }

    public void AddScore(int value)
    {
        // Each hit adds the current combo, so hits at combo 1, 2 and 3 add 6; once capped, every
        // hit adds 20.
        combo++;
        if (combo > 20)
            combo = 20;

        if (combo > comboMax)
            comboMax = combo;

        BallController.Instance.ShowScore(combo);
        // The integer RandomRange excludes its upper bound, so ids 1 to 12 are drawn, all of them
        // non-miss texts.
        ShowScoreStatus(UnityEngine.Random.RandomRange(1, 13));
        this.totalScore += combo;
        scoreLb.text = this.totalScore.ToString();
    }

    public int GetScore()
    {
        return totalScore;
    }

    public void ShowScoreStatus(int textId)
    {
        // Id 0 is always shown and leaves the counter unchanged; other ids are shown only on every
        // fourth request, which resets the counter; ids above 12 show nothing.
        if (textId != 0)
        {
            countScoreStatus++;
            if (countScoreStatus != 4)
                return;

            countScoreStatus = 0;
        }

        float timer = 0.3f;
        switch (textId)
        {
            case 0:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Miss");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 1:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Good");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));

                }
                break;
            case 2:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Awesome");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 3:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Wonderful");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 4:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Marvellous");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 5:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Perfect");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 6:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Incredible");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 7:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Fantastic");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 8:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Amazing");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 9:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Outstanding");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 10:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Excellent");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 11:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Exciting");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
            case 12:
                {
                    lbScoreStatus.text = LocalizationManager.instance.GetString("Brilliant");
                    StartCoroutine(_ShowScoreStatus(timer, Color.white));
                }
                break;
        }
    }

    /// <summary>
    /// Three phases of timer seconds each: rise from 500 to 650 while scaling 0.7 to 1, drop to 600
    /// while scaling to 0.8, then fade out; the label is finally parked at 600 with scale 0 and
    /// alpha 0.
    /// </summary>
    IEnumerator _ShowScoreStatus(float timer, Color color)
    {
        lbScoreStatus.transform.SetLocalPosition(new Vector3(0, scoreStatusMin, 0));
        lbScoreStatus.transform.SetScale(0.7f);
        Color cl = color; cl.a = 1f;
        lbScoreStatus.color = cl;
        float des = 600;
        if (timer > 0)
        {
            float t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / (timer);
                lbScoreStatus.transform.SetLocalPosition(new Vector3(0, Mathf.Lerp(scoreStatusMin, scoreStatusMax, t), 0));
                lbScoreStatus.transform.SetScale(Mathf.Lerp(0.7f, 1f, t));
                yield return null;
            }
            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / (timer);
                lbScoreStatus.transform.SetLocalPosition(new Vector3(0, Mathf.Lerp(scoreStatusMax, des, t), 0));
                lbScoreStatus.transform.SetScale(Mathf.Lerp(1f, 0.8f, t));
                yield return null;
            }
            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / (timer);
                cl.a = Mathf.Lerp(1f, 0f, t);
                lbScoreStatus.color = cl;
                yield return null;
            }
        }
        lbScoreStatus.transform.SetLocalPosition(new Vector3(0, des, 0));
        lbScoreStatus.transform.SetScale(0f);
        cl.a = 0;
        lbScoreStatus.color = cl;
    }

    public int GetComboMax()
    {
        return comboMax;
    }

    public void AddMistery(int value)
    {
        this.misteryCount += value;
    }

    public int GetMistery()
    {
        return misteryCount;
    }

    /// <summary>
    /// A delay of exactly 0 checks at once; any other value waits that long first; the reward opens
    /// only when misteryCount is above 0.
    /// </summary>
    public void CheckMisteryReward(float delay)
    {
        Debug.Log("Mistery Count: " + misteryCount.ToString());

        if (delay == 0)
        {
            if (misteryCount > 0)
            {
                MisteryBoxReward.Instance.Init();
            }
        }
        else
        {
            StartCoroutine(_CheckMisteryReward(delay));
        }
    }

    IEnumerator _CheckMisteryReward(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (misteryCount > 0)
        {
            MisteryBoxReward.Instance.Init();
        }
    }

    public void AddGold(int value)
    {
        this.totalGold += value;
    }

    public int GetGold()
    {
        return totalGold;
    }

    /// <summary>
    /// Speed step -1 gives 0 stars and any positive step gives 3; at step 0 a win gives 3,
    /// otherwise the position within spline 1 or 2 decides 1 or 2, and anything else gives 0.
    /// </summary>
    public int GetStar()
    {
        int star = 0;
        int speedStep = InfiniteRun.Instance.GetSpeedStep();
        if (speedStep == -1)
        {
            star = 0;
        }
        else if (speedStep == 0)
        {
            if (isWin)
            {
                star = 3;
            }
            else
            {
                // Spline 1's window excludes its start and includes its end, while spline 2's
                // excludes both ends; ListSplineSettings needs at least three entries here.
                if ((InfiniteRun.Instance.positionTimer > InfiniteRun.Instance.ListSplineSettings[1].StartTime) && (InfiniteRun.Instance.positionTimer <= InfiniteRun.Instance.ListSplineSettings[1].EndTime))
                {
                    star = 1;
                }
                else if ((InfiniteRun.Instance.positionTimer > InfiniteRun.Instance.ListSplineSettings[2].StartTime) && (InfiniteRun.Instance.positionTimer < InfiniteRun.Instance.ListSplineSettings[2].EndTime))
                {
                    star = 2;
                }
            }
        }
        else if (speedStep > 0)
        {
            star = 3;
        }

        return star;
    }

    public int GetContinueCount()
    {
        return continuePlayCount;
    }

    void ShowTutorial()
    {
        AnalyticHelper.Tutorial();
        // The fade starts after 0.5 s and lasts 0.5 s.
        StartCoroutine(_ShowTutorial(0.5f, 0.5f));
    }

    /// <summary>
    /// The image and Go button go to white alpha 1 and the backdrop to black alpha 0.6, with exact
    /// final values set after the loop because t can overshoot 1.
    /// </summary>
    IEnumerator _ShowTutorial(float timer, float delay)
    {
        yield return new WaitForSeconds(delay);

        Color cl = Color.white;
        if (timer > 0)
        {
            float t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / (timer);
                cl = Color.white;
                cl.a = Mathf.Lerp(0, 1, t);
                sprTutorial.color = cl;
                btnGo.gameObject.GetComponent<Image>().color = cl;
                cl = Color.black;
                cl.a = Mathf.Lerp(0, 0.6f, t);
                sprTutorialBg.color = cl;
                yield return null;
            }
        }
        cl = Color.white;
        cl.a = 1;
        sprTutorial.color = cl;
        btnGo.gameObject.GetComponent<Image>().color = cl;
        cl = Color.black;
        cl.a = 0.6f;
        sprTutorialBg.color = cl;
    }

    void HideTutorial()
    {
        StartCoroutine(_HideTutorial(0.5f));
    }

    /// <summary>
    /// Reverses the fade, then deactivates tutorialTrans, which lets Update's press-to-play path
    /// run again.
    /// </summary>
    IEnumerator _HideTutorial(float timer)
    {
        Color cl = Color.white;
        if (timer > 0)
        {
            float t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / (timer);
                cl = Color.white;
                cl.a = Mathf.Lerp(1, 0, t);
                sprTutorial.color = cl;
                btnGo.gameObject.GetComponent<Image>().color = cl;
                cl = Color.black;
                cl.a = Mathf.Lerp(0.6f, 0, t);
                sprTutorialBg.color = cl;
                yield return null;
            }
        }
        cl = Color.white;
        cl.a = 0;
        sprTutorial.color = cl;
        btnGo.gameObject.GetComponent<Image>().color = cl;
        // The backdrop ends as white with alpha 0, which is fully transparent like the black it
        // faded from.
        sprTutorialBg.color = cl;
        tutorialTrans.gameObject.SetActive(false);
    }

    void BtnGo_Click()
    {
        SoundManager.instance.Play(SoundKey.CLICK);
        HideTutorial();
    }

    /// <summary>
    /// Waits one second, then presses play as if the button had been clicked.
    /// </summary>
    IEnumerator _StartTutorial()
    {
        yield return new WaitForSeconds(1);
        BtnPlay_Click();
    }
}
