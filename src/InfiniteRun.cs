/*
 * Builds and runs a three-road rhythm-runner track from three note charts. StartGamePlay splits
 * the song into roads at marker notes in the easy chart. The SetupSpline coroutine then builds the
 * spline and mesh generators for ListSplines 0, 1 and 2 in turn. After the last road is built it
 * turns all three charts into one distance-sorted obstacle list, gives each obstacle its color
 * set, and places the runner. During play FixedUpdate turns elapsed time into a track distance
 * (currPosition), and LateUpdate uses it to spawn pooled obstacles ahead and to end the song or
 * start a faster endless round. SwitchSpline and Jump carry the runner from one road's spline to
 * the next along an arc.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator;
using FluffyUnderware.Curvy.Generator.Modules;
using FluffyUnderware.Curvy.Shapes;
using FluffyUnderware.DevTools;
using Evvezo.Data;

public partial class InfiniteRun : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only while it is still null, so the first instance to wake keeps it.
    /// </summary>
    public static InfiniteRun Instance;

    /// <summary>
    /// Entry i is the spline for road i and pairs with ListSplineSettings[i]; SetupSpline builds
    /// only indices 0, 1 and 2.
    /// </summary>
    public List<CurvySpline> ListSplines;
    /// <summary>
    /// Rebuilt by StartGamePlay; each entry holds one road's time range, its track-distance range
    /// and the shape parameters that SetupSpline copies into the fields below.
    /// </summary>
    public List<SplineSetting> ListSplineSettings;

    /// <summary>
    /// The spline being extended or meshed; addTrackCP, the anchoring pass and buildGenerator all
    /// read it, so SetupSpline points it at the road under construction first.
    /// </summary>
    public CurvySpline TrackSpline;
    /// <summary>
    /// The road the runner is on; its index in ListSplines selects the jump time, the continue
    /// point and which stored score is restored.
    /// </summary>
    public CurvySpline CurrSpline;

    public RunnerController Controller;

    /// <summary>
    /// Read by buildGenerator when each generator is created, so SetRoad has to run before the
    /// splines are built for the mesh to use it.
    /// </summary>
    private Material RoadMaterial;

    /// <summary>
    /// Largest random pitch in degrees per control point in addTrackCP; SetupSpline overwrites all
    /// three axes from the road's settings.
    /// </summary>
    public float CurvationX = 10;
    public float CurvationY = 10;
    public float CurvationZ = 10;

    /// <summary>
    /// Distance between successive control points; also the length of each straight and ramp step.
    /// </summary>
    [Positive]
    public float CPStepSize = 20;

    /// <summary>
    /// Control points left out of orientation anchoring at the far end (HeadCP) and near end
    /// (TailCP); the road settings set both to 0.
    /// </summary>
    [Positive]
    public int HeadCP = 3;
    [Positive]
    public int TailCP = 2;

    /// <summary>
    /// Number of mesh generators per spline, each meshing one run of SectionCPCount control points.
    /// </summary>
    [Min(3)]
    public int Sections = 6;
    /// <summary>
    /// Control points per generator section and the stride of the anchoring pass.
    /// </summary>
    [Min(1)]
    [HideInInspector]
    public int SectionCPCount = 2;

    /// <summary>
    /// StartGamePlay starts building the splines only while this is 0.
    /// </summary>
    int mInitState = 0;
    /// <summary>
    /// Reassigned for every spline SetupSpline builds, so once setup ends it holds the generators
    /// of the last spline built.
    /// </summary>
    CurvyGenerator[] mGenerators;
    /// <summary>
    /// Round-robin index into mGenerators used by advanceSections.
    /// </summary>
    int mCurrentGen;
    float lastSectionEndV;
    /// <summary>
    /// Running travel direction; addTrackCP rotates it cumulatively, so each bend builds on all the
    /// earlier ones.
    /// </summary>
    Vector3 mDir;

    /// <summary>
    /// Timer around advanceTrack's control point removal and insertion.
    /// </summary>
    TimeMeasure timeSpline = new TimeMeasure(30);
    TimeMeasure timeCG = new TimeMeasure(1);

    /// <summary>
    /// Index in listObstasclePos of the last obstacle spawned; -1 means none yet. LoadColorTrap
    /// resumes from the next index.
    /// </summary>
    private int loadedObstascleId = -1;

    /// <summary>
    /// Parsed chart for the easy tier; it supplies the road markers and the color traps, gold,
    /// gates and troll gates.
    /// </summary>
    List<NoteData> dataNoteEasy;
    List<NoteData> dataNoteNormal;
    List<NoteData> dataNoteAdvance;

    private List<CSplinePoint> listDiamondPos = new List<CSplinePoint>();
    /// <summary>
    /// Every obstacle planned for the song, sorted by distance, with roadId equal to its index
    /// after sorting.
    /// </summary>
    private List<CSplinePoint> listObstasclePos = new List<CSplinePoint>();
    /// <summary>
    /// Sorted by StartDistance; each entry marks where the lane count changes to LineNumber (3 or
    /// 4).
    /// </summary>
    public List<SwitchLineNumber> listSwitchLineNumber;
    /// <summary>
    /// Color set per stretch of track: entry 0 starts at distance 0, and each color gate adds one
    /// entry at its distance.
    /// </summary>
    private List<SwitchColor> listSwitchColor;

    public float speedDefault;
    /// <summary>
    /// Look-ahead in track units: an obstacle is spawned once its distance is less than
    /// currPosition plus this.
    /// </summary>
    const float viewDistance = 200;
    /// <summary>
    /// Seconds of play in the current round, reset by ResetValue, ContinuePlay, InitNextRound and
    /// Replay.
    /// </summary>
    public float positionTimer = 0;
    /// <summary>
    /// Distance offset of time zero: every note sits at initPosition + timeAppear * speedDefault.
    /// </summary>
    const float initPosition = 50;
    /// <summary>
    /// Distance of the song's end at default speed, set by GenerateSpeedStep.
    /// </summary>
    float endPosition;
    /// <summary>
    /// Runner's distance along the whole track, derived from positionTimer rather than read from
    /// the runner.
    /// </summary>
    public float currPosition;
    private bool isCanGenerateNextSpeedStep = true;

    const float bonusTimer = 7f;

    private Transform obstascleParent;
    public GoldItem goldItemPrefab;
    public ColorGate colorGatePrefab;
    public ColorBallTrap colorTrapPrefab;
    public StaticBall staticBallTrapPrefab;
    public MoveBall moveBallTrapPrefab;
    public MisteryBox misteryBoxPrefab;
    public BallExplore ballExplorePrefab;

    public List<GoldItem> allGoldItems;
    public List<ColorGate> allColorGates;
    public List<ColorBallTrap> allColorTraps;
    public List<StaticBall> allStaticBallTraps;
    public List<MoveBall> allMoveBallTraps;
    public List<MisteryBox> allMisteryBoxs;
    public List<BallExplore> allBallExplores;

    private int currSpeedStep = 0;
    /// <summary>
    /// Fraction added to speed per endless round: step 2 plays at 1 + 2 * 0.2 = 1.4 times speed.
    /// advanceTrack also uses it as its Invoke delay in seconds.
    /// </summary>
    public const float speedIncrease = 0.2f;

    private int colorIndex = 0;
    private int generatorCount = 0;
    private float controllerSpeed = 0;
    private int totalCP = 0;

    /// <summary>
    /// How far past a road's start ContinuePlay places the runner when resuming on road 1 or 2.
    /// </summary>
    const float continueBonusDistance = 15f;

    /// <summary>
    /// Random order of the first GSetting.ColorCount colors; entry 0 is the ball's starting color.
    /// </summary>
    private List<Color> listStartColor;
    /// <summary>
    /// Working copy of the previous color set while GenerateColor builds the set for the next gate.
    /// </summary>
    private List<Color> listCurrColor;

    public Material[] mats;

    [SerializeField]
    private Material[] roadMaterials;

    public UnityEngine.UI.Image roundSupport;
    private bool isPrepareRound = false;

    private float pitchRate = 1f;
    public float colorSpeed = 2f;

    /// <summary>
    /// Score captured as the runner passes the end of road 0 and road 1; ContinuePlay restores one
    /// of them when resuming on road 1 or 2.
    /// </summary>
    private int[] roadScores;
    private bool[] isSetRoadScores;

    /// <summary>
    /// Registers the singleton, finds the obstacle parent, pre-fills one object pool per prefab
    /// with the given counts, and creates the score slots for the two road ends.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // Spawned obstacles are parented under this child so they move with the track object.
        obstascleParent = transform.Find("Obstascle");

        ObjectPoolExtensions.CreatePool<GoldItem>(goldItemPrefab, 10);
        ObjectPoolExtensions.CreatePool<ColorGate>(colorGatePrefab, 4);
        ObjectPoolExtensions.CreatePool<ColorBallTrap>(colorTrapPrefab, 5);
        ObjectPoolExtensions.CreatePool<StaticBall>(staticBallTrapPrefab, 5);
        ObjectPoolExtensions.CreatePool<MoveBall>(moveBallTrapPrefab, 5);
        ObjectPoolExtensions.CreatePool<MisteryBox>(misteryBoxPrefab, 3);
        ObjectPoolExtensions.CreatePool<BallExplore>(ballExplorePrefab, 5);

        allGoldItems = new List<GoldItem>();
        allColorGates = new List<ColorGate>();
        allColorTraps = new List<ColorBallTrap>();
        listObstasclePos = new List<CSplinePoint>();

        // Two slots only, because only the ends of roads 0 and 1 record a score.
        roadScores = new int[2];
        isSetRoadScores = new bool[2];
        isSetRoadScores[0] = false;
        isSetRoadScores[1] = false;
    }

    /// <summary>
    /// Advances the run clock at the fixed step and records the score once as each of the first two
    /// road ends is passed.
    /// </summary>
    private void FixedUpdate()
    {
        if (GameController.Instance && GameController.Instance.isPlaying)
        {
            positionTimer += Time.fixedDeltaTime;
            // Position comes from elapsed time times the current speed, so spawning follows the
            // song clock. Example: speed 20 after 3 s gives 50 + 60 = 110.
            currPosition = initPosition + (Controller.Speed * positionTimer);

            // The flags keep each capture to once per round; PrepareData and InitNextRound clear
            // them.
            if (currPosition > ListSplineSettings[0].EndDistance && !isSetRoadScores[0])
            {
                isSetRoadScores[0] = true;
                roadScores[0] = GameController.Instance.GetScore();
            }
            else if (currPosition > ListSplineSettings[1].EndDistance && !isSetRoadScores[1])
            {
                isSetRoadScores[1] = true;
                roadScores[1] = GameController.Instance.GetScore();
            }
        }
    }

    /// <summary>
    /// Runs after movement: ends the song once the runner has gone past endPosition, otherwise
    /// spawns any obstacles that came into view.
    /// </summary>
    void LateUpdate()
    {
        if (GameController.Instance && GameController.Instance.isPlaying)
        {
            // 2 * speedDefault is two seconds of travel at default speed beyond the song's end.
            // isPrepareRound stops a second NextRound while the round transition coroutine is
            // still running.
            if (currPosition >= endPosition + (2f * speedDefault) && !isPrepareRound)
            {
                GameController.Instance.OnEndSong();
                if (GSetting.IsDisableEndlessMode)
                {
                    GameController.Instance.ShowEndGame();
                }
                else
                {
                    isPrepareRound = true;
                    NextRound();
                }
            }
            else
            {
                // Obstacles are spawned only on frames where the song is not ending.
                LoadColorTrap();
            }

            // Passing the end of the first road counts as finishing the tutorial, and this is
            // recorded once.
            if (GSetting.IsFirstPlay && currPosition > ListSplineSettings[0].EndDistance)
            {
                AnalyticHelper.Tutorial_Finish();
                GSetting.IsFirstPlay = false;
            }
        }
    }

    /// <summary>
    /// Stores the three charts, resets speed and clock, splits the song into roads from the easy
    /// chart, then starts building spline 0. The rest of setup continues in the SetupSpline chain.
    /// </summary>
    public void StartGamePlay(List<NoteData> easy, List<NoteData> normal, List<NoteData> advance)
    {
        this.dataNoteEasy = easy;
        this.dataNoteNormal = normal;
        this.dataNoteAdvance = advance;

        ResetValue();

        //phan chia doan
        ListSplineSettings = new List<SplineSetting>();

        int tempIndex = 0;

        float oriSpeed = speedDefault;

        // A road boundary is the first note of a new time with stringIndex 4; later notes sharing
        // that time are skipped. Example: markers at 30 s and 60 s in a 120 s song give roads
        // 0–29.5, 30.5–59.5 and 60.5–127 s, with stars at 0.25, 0.5 and 1. Three roads exist only
        // with at least two markers, and markers after the second are ignored.
        for (int i = 0; i < dataNoteEasy.Count; i++)
        {
            if (dataNoteEasy[i].stringIndex == 4 && (i == 0 || !Mathf.Approximately(dataNoteEasy[i].timeAppear, dataNoteEasy[i - 1].timeAppear)))
            {
                if (ListSplineSettings.Count == 0)
                {
                    tempIndex = i;
                    // The 0.5 s trimmed on each side of a marker leaves a gap between roads that
                    // the jump covers; JumpTime 1 sets the jump duration out of roads 0 and 1.
                    CreateSplineSetting(0, dataNoteEasy[i].timeAppear - 0.5f, oriSpeed, 1.0f);
                    GameController.Instance.SetStarPosition(0, (dataNoteEasy[i].timeAppear / GSetting.SongLength));
                }
                else if (ListSplineSettings.Count == 1)
                {
                    CreateSplineSetting(dataNoteEasy[tempIndex].timeAppear + 0.5f, dataNoteEasy[i].timeAppear - 0.5f, oriSpeed, 1.0f);
                    // The last road runs 7 s past the song's end and has JumpTime 0, so its jump
                    // back to spline 0 is instant.
                    CreateSplineSetting(dataNoteEasy[i].timeAppear + 0.5f, GSetting.SongLength + 7f, oriSpeed, 0.0f);
                    GameController.Instance.SetStarPosition(1, (dataNoteEasy[i].timeAppear / GSetting.SongLength));
                    GameController.Instance.SetStarPosition(2, 1f);
                }
            }
        }

        Debug.Log("Setting Count: " + ListSplineSettings.Count);

        for (int i = 0; i < ListSplineSettings.Count; i++)
        {
            Debug.Log("Road " + i + ": " + ListSplineSettings[i].StartTime + " - " + ListSplineSettings[i].EndTime + " - " + ListSplineSettings[i].JumpTime);
        }

        // SetupSpline builds road 0 and then starts itself for roads 1 and 2.
        if (mInitState == 0)
            StartCoroutine(SetupSpline(ListSplines[0]));
    }

    /// <summary>
    /// Turns a time range into one road's distances and track shape. Example: road 0 from 0 to 29.5
    /// s at speed 20 gives totalTime 590 + 50 = 640, so 640 / 250 = 2 + 1 = 3 points, raised to 7.
    /// That gives CPStepSize 91.4, curvation about 3.7 / 11 / 3.7 degrees, TotalCP 8, and
    /// SectionCPCount 7 / 3 + 1 = 3.
    /// </summary>
    private void CreateSplineSetting(float startTime, float endTime, float speed, float jumpTime)
    {
        // Despite its name, totalTime is a distance: seconds times speed.
        float totalTime = (endTime - startTime) * speed;
        if (Mathf.Approximately(startTime, 0))
        {
            // Road 0 also covers the initPosition run-up before time zero.
            totalTime += initPosition;
        }
        // One control point per 250 units, plus one, with at least 7 points.
        int temp = (int)(totalTime / 250) + 1;
        if (temp < 7)
        {
            temp = 7;
        }

        SplineSetting setting = new SplineSetting();

        setting.StartTime = startTime;
        setting.EndTime = endTime;
        setting.JumpTime = jumpTime;

        if (Mathf.Approximately(startTime, 0))
        {
            setting.StartDistance = 0;
        }
        else
        {
            // The same time-to-distance mapping as the notes, so obstacle distances fall inside
            // the right road's range. Road 0 starts at 0 so it includes the run-up.
            setting.StartDistance = (startTime * speed) + initPosition;
        }
        setting.EndDistance = (endTime * speed) + initPosition;

        //CPstep
        setting.CPStepSize = totalTime / temp;

        //curvation
        setting.CurvationX = 10 * (setting.CPStepSize / 250);
        // Curvation scales with the step size, so longer steps allow larger turns per point and
        // the bend per unit distance stays alike between roads.
        setting.CurvationY = 30 * (setting.CPStepSize / 250);
        setting.CurvationZ = 10 * (setting.CPStepSize / 250);

        //headCP
        setting.HeadCP = 0;
        setting.TailCP = 0;

        // One more than the step count; SetupSpline adds TotalCP + 1 control points on every road.
        setting.TotalCP = temp + 1;

        setting.Sections = 3;
        // Steps rounded, split over 3 generators, plus one so the sections cover every step.
        setting.SectionCPCount = (Mathf.RoundToInt(totalTime / setting.CPStepSize) / setting.Sections) + 1;

        Debug.Log("SectionCPCount " + SectionCPCount);

        ListSplineSettings.Add(setting);
    }

    /// <summary>
    /// Restarts from the beginning of the same track: recycles spawned obstacles, resets speed and
    /// clock, revives the ball, and places it at the start. Spline geometry and the obstacle plan
    /// are reused.
    /// </summary>
    public void Replay()
    {
        Clear();
        ResetValue();
        BallController.Instance.Revive();

        PrepareData();
    }

    /// <summary>
    /// Resumes after a failure at the start of the current road: road 0 restarts from the run-up,
    /// later roads resume continueBonusDistance into the road with audio, obstacles, ball color and
    /// score matched.
    /// </summary>
    public void ContinuePlay()
    {
        // Read before Clear so the road index is taken from the spline the runner was on.
        int id = ListSplines.IndexOf(CurrSpline);

        Clear();

        BallController.Instance.Revive();

        // Clearing every switch flag lets the color restore below apply afresh.
        for (int i = 0; i < listSwitchColor.Count; i++)
        {
            listSwitchColor[i].isSwitched = false;
        }

        if (id == 0)
        {
            positionTimer = 0;
            currPosition = initPosition;
            loadedObstascleId = -1;

            Controller.Position = initPosition;

            CSplinePoint initPos = GetCSplinePoint(false, currPosition, 0);
            Controller.transform.position = initPos.position;
            Controller.transform.rotation = initPos.rotation;

            SuperpoweredSDK.Instance.SetPosition(0, false);
            BallController.Instance.SetColor(listStartColor[0]);
        }
        else
        {
            // Seconds needed to cover continueBonusDistance at the current speed.
            float time = (continueBonusDistance / Controller.Speed);

            // StartTime is in song seconds; dividing by the speed multiplier gives play seconds at
            // this round's speed. Example: StartTime 30.5 at step 0 and speed 20 gives 30.5 + 0.75
            // = 31.25 s and currPosition 675, which is the road's StartDistance 660 plus 15.
            positionTimer = ListSplineSettings[id].StartTime / (1 + speedIncrease * currSpeedStep) + time;
            currPosition = initPosition + (Controller.Speed * positionTimer);

            //reset ObstasclePos
            for (int i = 0; i < listObstasclePos.Count; i++)
            {
                // Finds the last obstacle at or before the road start whose successor is at or
                // after it, so LoadColorTrap respawns from the next one on. If no pair straddles
                // the start, the earlier value is kept.
                if (i < listObstasclePos.Count - 1)
                {
                    if (listObstasclePos[i].distance <= ListSplineSettings[id].StartDistance && listObstasclePos[i + 1].distance >= ListSplineSettings[id].StartDistance)
                    {
                        loadedObstascleId = i;
                        break;
                    }
                }
            }

            // Each road's spline starts at local distance 0 at its StartDistance, so the runner's
            // local position is just the bonus distance.
            Controller.Position = time * Controller.Speed;

            Vector3 position = ListSplines[id].InterpolateByDistance(Controller.Position);
            float tf = ListSplines[id].GetNearestPointTF(position);
            Quaternion rotation = ListSplines[id].GetOrientationFast(tf);
            Controller.transform.position = position;
            Controller.transform.rotation = rotation;

            // Converts play seconds back to song seconds for the audio position.
            SuperpoweredSDK.Instance.SetPosition(positionTimer * (1 + speedIncrease * currSpeedStep), false);

            // Sets the ball to the first color of the color stretch that holds currPosition,
            // matching what the last gate passed would have given. It changes only when the color
            // differs.
            if (listSwitchColor.Count >= 1)
            {
                for (int i = 0; i < listSwitchColor.Count; i++)
                {
                    if (!listSwitchColor[i].isSwitched)
                    {
                        if (i != listSwitchColor.Count - 1)
                        {
                            if (currPosition >= listSwitchColor[i].Distance && currPosition < listSwitchColor[i + 1].Distance)
                            {
                                if (BallController.Instance.currColor != listSwitchColor[i].Colors[0])
                                {
                                    listSwitchColor[i].isSwitched = true;
                                    BallController.Instance.SetColor(listSwitchColor[i].Colors[0]);
                                }
                            }
                        }
                        else
                        {
                            if (currPosition >= listSwitchColor[i].Distance)
                            {
                                if (BallController.Instance.currColor != listSwitchColor[i].Colors[0])
                                {
                                    listSwitchColor[i].isSwitched = true;
                                    BallController.Instance.SetColor(listSwitchColor[i].Colors[0]);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Puts the ball back at its rest height on the runner.
        BallController.Instance.transform.localPosition = new Vector3(0, 1, 0);
        LoadColorTrap();

        GameController.Instance.UpdateProgress();
        GameController.Instance.PrepareGamePlayDone();

        // Resuming on road 1 or 2 restores the score held at the end of the previous road.
        if (id == 1)
        {
            Debug.Log("Set Score " + roadScores[0]);
            GameController.Instance.SetScore(roadScores[0]);
        }
        else if (id == 2)
        {
            Debug.Log("Set Score " + roadScores[1]);
            GameController.Instance.SetScore(roadScores[1]);
        }
    }

    public int GetSpeedStep()
    {
        return currSpeedStep;
    }

    /// <summary>
    /// Stops play and the runner, then hands the round change to the InitNextRound coroutine;
    /// isPlaying false halts the clock in FixedUpdate and the checks in LateUpdate.
    /// </summary>
    private void NextRound()
    {
        GameController.Instance.isPlaying = false;
        StopRun();
        StartCoroutine(InitNextRound());
    }

    /// <summary>
    /// Fades the screen to black over 0.5 s, raises the speed step, resets clock, runner, ball and
    /// obstacles at the start of road 0, holds for 2 s, fades back, and restarts the audio at the
    /// matching speed.
    /// </summary>
    private IEnumerator InitNextRound()
    {
        isSetRoadScores[0] = false;
        isSetRoadScores[1] = false;

        float timer = 0.5f;
        roundSupport.gameObject.SetActive(true);

        currSpeedStep += 1;

        // Step 1 runs at 1.2 times speedDefault. Since endPosition stays at the default-speed song
        // length, the end is reached after SongLength / 1.2 seconds, which matches audio played
        // 1.2 times faster.
        Controller.Speed = speedDefault * (1 + currSpeedStep * speedIncrease);

        float t = 0;
        Color color = Color.black;
        color.a = 0;
        roundSupport.color = color;

        while (t < 1)
        {
            // t goes from 0 to 1 in timer seconds, whatever the frame rate.
            t += Time.deltaTime / timer;
            color.a = Mathf.Lerp(0, 1, t);
            roundSupport.color = color;
            yield return null;
        }

        GameController.Instance.ShowEndlessMode();
        // Spawned objects are cleared only while the screen is fully black.
        Clear();

        for (int i = 0; i < listSwitchColor.Count; i++)
        {
            listSwitchColor[i].isSwitched = false;
        }

        currPosition = initPosition;
        positionTimer = 0;
        loadedObstascleId = -1;
        CurrSpline = ListSplines[0];
        Controller.Spline = CurrSpline;
        Controller.Position = initPosition;
        CSplinePoint initPos = GetCSplinePoint(false, initPosition, 0);
        Controller.transform.position = initPos.position;
        Controller.transform.rotation = initPos.rotation;

        BallController.Instance.transform.localPosition = new Vector3(0, 1, 0);

        BallController.Instance.SetColor(listStartColor[0]);

        LoadColorTrap();

        yield return new WaitForSeconds(2f);

        t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / timer;
            color.a = Mathf.Lerp(1, 0, t);
            roundSupport.color = color;
            yield return null;
        }
        roundSupport.gameObject.SetActive(false);

        // Audio speed has to match the new runner speed, or notes and obstacles drift apart.
        SuperpoweredSDK.Instance.SetSpeed(1 + (currSpeedStep * speedIncrease));
        SuperpoweredSDK.Instance.SetPosition(0, true);

        GameController.Instance.Play();

        // Lets LateUpdate detect the end of this round.
        isPrepareRound = false;
    }

    /// <summary>
    /// Returns to round zero: clock, obstacle cursor, default runner speed and normal audio speed.
    /// </summary>
    void ResetValue()
    {
        positionTimer = 0;
        loadedObstascleId = -1;

        Controller.Speed = speedDefault;
        currSpeedStep = 0;

        SuperpoweredSDK.Instance.SetSpeed(1f);
    }

    /// <summary>
    /// Returns each spawned obstacle of every tracked kind to its pool and empties the tracking
    /// lists. The plan in listObstasclePos is kept, so callers also reset loadedObstascleId to
    /// spawn them again.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < allColorGates.Count; i++)
        {
            allColorGates[i].Recycle();
        }
        allColorGates.Clear();

        for (int i = 0; i < allColorTraps.Count; i++)
        {
            allColorTraps[i].Recycle();
        }
        allColorTraps.Clear();

        for (int i = 0; i < allStaticBallTraps.Count; i++)
        {
            allStaticBallTraps[i].Recycle();
        }
        allStaticBallTraps.Clear();

        for (int i = 0; i < allMoveBallTraps.Count; i++)
        {
            allMoveBallTraps[i].Recycle();
        }
        allMoveBallTraps.Clear();

        for (int i = 0; i < allGoldItems.Count; i++)
        {
            allGoldItems[i].Recycle();
        }
        allGoldItems.Clear();

        for (int i = 0; i < allMisteryBoxs.Count; i++)
        {
            allMisteryBoxs[i].Recycle();
        }
        allMisteryBoxs.Clear();

        for (int i = 0; i < allBallExplores.Count; i++)
        {
            allBallExplores[i].Recycle();
        }
        allBallExplores.Clear();
    }

    public void StartRun()
    {
        Controller.Play();
    }

    public void StopRun()
    {
        Controller.Stop();
    }

    /// <summary>
    /// Song fraction played in the first round, for example 30 s of 120 s gives 0.25. From the
    /// second round on it is always 1; in the first round currSpeedStep is 0, so the multiplier is
    /// 1.
    /// </summary>
    public float GetProgress()
    {
        float progress = 0;
        if (currSpeedStep > 0)
        {
            progress = 1;
        }
        else
        {
            progress = (positionTimer / GSetting.SongLength) * (1 + currSpeedStep * speedIncrease);
        }
        return progress;
    }

    /// <summary>
    /// roadId is 1-based: road 1 selects roadMaterials[0].
    /// </summary>
    public void SetRoad(int roadId)
    {
        RoadMaterial = PrefabSupport.Instance.roadMaterials[roadId - 1];
    }

    /// <summary>
    /// Places the runner at initPosition on spline 0, sets the ball's starting color, spawns the
    /// first visible obstacles, clears score and color flags, then reports readiness. It does
    /// nothing without a GameController, and the clock and obstacle cursor are reset by its
    /// callers.
    /// </summary>
    void PrepareData()
    {
        if (GameController.Instance)
        {
            Debug.Log("initPos: " + initPosition);
            currPosition = initPosition;

            CurrSpline = ListSplines[0];
            Controller.Spline = CurrSpline;
            Controller.Position = initPosition;
            CSplinePoint initPos = GetCSplinePoint(false, initPosition, 0);
            Controller.transform.position = initPos.position;
            Controller.transform.rotation = initPos.rotation;

            BallController.Instance.transform.localPosition = new Vector3(0, 1, 0);

            BallController.Instance.SetColor(listStartColor[0]);

            LoadColorTrap();

            isSetRoadScores[0] = false;
            isSetRoadScores[1] = false;

            for (int i = 0; i < listSwitchColor.Count; i++)
            {
                listSwitchColor[i].isSwitched = false;
            }

            GameController.Instance.PrepareGamePlayDone();
        }
    }

    /// <summary>
    /// Sets the audio speed for the current step, rewinds it to zero and starts it with a 0.5 s
    /// smooth start.
    /// </summary>
    void NextStep()
    {
        SuperpoweredSDK.Instance.SetSpeed(1 + (currSpeedStep * speedIncrease));
        SuperpoweredSDK.Instance.SetPosition(0, true);
        SuperpoweredSDK.Instance.SmoothPlay(0.5f);
    }

    /// <summary>
    /// Starts at speed step 0, builds the obstacle and lane plan from the charts, and sets the
    /// song's end distance at default speed.
    /// </summary>
    void GenerateSpeedStep()
    {
        Debug.Log("GenerateSpeedStep");

        currSpeedStep = 0;
        GenerateColorTrap();

        // Example: a 120 s song at speed 20 ends at 50 + 2400 = 2450.
        endPosition = initPosition + (GSetting.SongLength * speedDefault);
        Debug.Log("endPos: " + endPosition + " - currSpeedStep: " + currSpeedStep);
    }

    /// <summary>
    /// Parses the three charts into the obstacle plan and the lane-count switches, then sorts the
    /// plan and marks each obstacle as on a three-lane or four-lane stretch. Easy notes give color
    /// traps, gold and gates, normal notes give fake balls, and advance notes give real balls,
    /// mystery boxes and lane switches.
    /// </summary>
    private void GenerateColorTrap()
    {
        listObstasclePos.Clear();

        string strNoteMoveAppear = string.Empty;
        float lastTime = 0;

        List<string> easyNoteMoveAppear = new List<string>();

        // Each note joins the group of the note just before it when their times match
        // approximately, giving strings like "10|0|1|2" for three notes at 10 s. A chart with no
        // notes or with a single note yields no groups, since the last group is added only in the
        // else branch.
        for (int i = 0; i < dataNoteEasy.Count; i++)
        {
            if (i == 0)
            {
                strNoteMoveAppear = dataNoteEasy[i].timeAppear + "|";
                strNoteMoveAppear += dataNoteEasy[i].stringIndex.ToString();
                lastTime = dataNoteEasy[i].timeAppear;
            }
            else
            {
                if (Mathf.Approximately(dataNoteEasy[i].timeAppear, lastTime))
                {
                    strNoteMoveAppear = strNoteMoveAppear + "|" + dataNoteEasy[i].stringIndex.ToString();
                }
                else
                {
                    easyNoteMoveAppear.Add(strNoteMoveAppear);
                    strNoteMoveAppear = dataNoteEasy[i].timeAppear + "|";
                    strNoteMoveAppear += dataNoteEasy[i].stringIndex.ToString();
                    lastTime = dataNoteEasy[i].timeAppear;
                }

                if (i == dataNoteEasy.Count - 1)
                {
                    easyNoteMoveAppear.Add(strNoteMoveAppear);
                }
            }
        }

        List<string> normalNoteMoveAppear = new List<string>();

        for (int i = 0; i < dataNoteNormal.Count; i++)
        {
            if (i == 0)
            {
                strNoteMoveAppear = dataNoteNormal[i].timeAppear + "|";
                strNoteMoveAppear += dataNoteNormal[i].stringIndex.ToString();
                lastTime = dataNoteNormal[i].timeAppear;
            }
            else
            {
                if (Mathf.Approximately(dataNoteNormal[i].timeAppear, lastTime))
                {
                    strNoteMoveAppear = strNoteMoveAppear + "|" + dataNoteNormal[i].stringIndex.ToString();
                }
                else
                {
                    normalNoteMoveAppear.Add(strNoteMoveAppear);
                    strNoteMoveAppear = dataNoteNormal[i].timeAppear + "|";
                    strNoteMoveAppear += dataNoteNormal[i].stringIndex.ToString();
                    lastTime = dataNoteNormal[i].timeAppear;
                }

                if (i == dataNoteNormal.Count - 1)
                {
                    normalNoteMoveAppear.Add(strNoteMoveAppear);
                }
            }
        }

        List<string> advanceNoteMoveAppear = new List<string>();

        for (int i = 0; i < dataNoteAdvance.Count; i++)
        {
            if (i == 0)
            {
                strNoteMoveAppear = dataNoteAdvance[i].timeAppear + "|";
                strNoteMoveAppear += dataNoteAdvance[i].stringIndex.ToString();
                lastTime = dataNoteAdvance[i].timeAppear;
            }
            else
            {
                if (Mathf.Approximately(dataNoteAdvance[i].timeAppear, lastTime))
                {
                    strNoteMoveAppear = strNoteMoveAppear + "|" + dataNoteAdvance[i].stringIndex.ToString();
                }
                else
                {
                    advanceNoteMoveAppear.Add(strNoteMoveAppear);
                    strNoteMoveAppear = dataNoteAdvance[i].timeAppear + "|";
                    strNoteMoveAppear += dataNoteAdvance[i].stringIndex.ToString();
                    lastTime = dataNoteAdvance[i].timeAppear;
                }

                if (i == dataNoteAdvance.Count - 1)
                {
                    advanceNoteMoveAppear.Add(strNoteMoveAppear);
                }
            }
        }

        #region color Trap

        for (int i = 0; i < easyNoteMoveAppear.Count; i++)
        {
            string[] spearator2 = { "|" };

            var temp = easyNoteMoveAppear[i].Split(spearator2, System.StringSplitOptions.RemoveEmptyEntries);

            // temp[0] is the group's time; the group's string indexes follow, so Length is 1 plus
            // the number of notes at that time.
            float time = float.Parse(temp[0]);

            CSplinePoint itemPoint = new CSplinePoint();
            itemPoint.distance = initPosition + (time * speedDefault);
            itemPoint.timeAppear = time;

            // A single note on string 0–3 is a three-ball color trap on that line.
            if (temp.Length == 2)
            {
                //clolor
                int line = int.Parse(temp[1]);
                itemPoint.line = line;
                if (line == 0 || line == 1 || line == 2 || line == 3)
                {
                    itemPoint.obstascleType = ObstascleType.THREE_BALL;
                    listObstasclePos.Add(itemPoint);

                }
            }
            // Two notes where the second is string 4 place gold on the first note's line.
            if (temp.Length == 3)
            {
                //gold trap
                int line = int.Parse(temp[1]);
                int typeNote = int.Parse(temp[2]);

                if (line == 0 || line == 1 || line == 2 || line == 3)
                {
                    if (typeNote == 4)
                    {
                        itemPoint.line = line;
                        itemPoint.obstascleType = ObstascleType.GOLD;
                        listObstasclePos.Add(itemPoint);
                    }
                }
            }
            // Notes on exactly 0, 1 and 2 make a color gate; the same set plus 3 below makes a
            // troll gate.
            if (temp.Length == 4)
            {
                //color gate Easy
                //line
                int temp1 = int.Parse(temp[1]);
                int temp2 = int.Parse(temp[2]);
                int temp3 = int.Parse(temp[3]);

                if (temp1 == 0 && temp2 == 1 && temp3 == 2)
                {
                    itemPoint.line = 0;
                    itemPoint.obstascleType = ObstascleType.COLOR_GATE;
                    listObstasclePos.Add(itemPoint);
                }
            }
            if (temp.Length == 5)
            {
                //line
                int temp1 = int.Parse(temp[1]);
                int temp2 = int.Parse(temp[2]);
                int temp3 = int.Parse(temp[3]);
                int temp4 = int.Parse(temp[4]);

                if (temp1 == 0 && temp2 == 1 && temp3 == 2 && temp4 == 3)
                {
                    itemPoint.line = 0;
                    itemPoint.obstascleType = ObstascleType.TROLL_GATE;
                    listObstasclePos.Add(itemPoint);
                }
            }
        }

        #endregion

        #region enemy trap static

        for (int i = 0; i < normalNoteMoveAppear.Count; i++)
        {
            string[] spearator2 = { "|" };

            var temp = normalNoteMoveAppear[i].Split(spearator2, System.StringSplitOptions.RemoveEmptyEntries);

            float time = float.Parse(temp[0]);

            CSplinePoint itemPoint = new CSplinePoint();
            itemPoint.distance = initPosition + (time * speedDefault);
            itemPoint.timeAppear = time;

            // A single note on strings 0–3 in the normal chart is a static fake ball; a note plus
            // string 4 is a moving fake ball.
            if (temp.Length == 2)
            {
                //enemy trap static
                int line = int.Parse(temp[1]);
                if (line == 0 || line == 1 || line == 2 || line == 3)
                {
                    itemPoint.line = line;
                    itemPoint.obstascleType = ObstascleType.STATIC_FAKE_BALL;
                    listObstasclePos.Add(itemPoint);
                }
            }
            if (temp.Length == 3)
            {
                //enemy trap moving
                int line = int.Parse(temp[1]);
                int typeNote = int.Parse(temp[2]);

                if (line == 0 || line == 1 || line == 2 || line == 3)
                {
                    if (typeNote == 4)
                    {
                        itemPoint.line = line;
                        itemPoint.obstascleType = ObstascleType.MOVE_FAKE_BALL;
                        listObstasclePos.Add(itemPoint);
                    }
                }
            }
        }

        #endregion

        #region enemy trap moving

        listSwitchLineNumber = new List<SwitchLineNumber>();

        for (int i = 0; i < advanceNoteMoveAppear.Count; i++)
        {
            string[] spearator2 = { "|" };

            var temp = advanceNoteMoveAppear[i].Split(spearator2, System.StringSplitOptions.RemoveEmptyEntries);

            float time = float.Parse(temp[0]);

            CSplinePoint itemPoint = new CSplinePoint();
            itemPoint.distance = initPosition + (time * speedDefault);
            itemPoint.timeAppear = time;

            // In the advance chart a single note on 0–3 is a static real ball, and a single
            // string-4 note is a mystery box.
            if (temp.Length == 2)
            {
                //enemy trap static
                int line = int.Parse(temp[1]);
                if (line == 0 || line == 1 || line == 2 || line == 3)
                {
                    itemPoint.line = line;
                    itemPoint.obstascleType = ObstascleType.STATIC_REAL_BALL;
                    listObstasclePos.Add(itemPoint);
                }
                else if (line == 4)
                {
                    // The box goes to the road whose range strictly holds its distance and only
                    // when that road's box is enabled; line then holds the road index, not a lane.
                    for (int j = 0; j < ListSplineSettings.Count; j++)
                    {
                        if (itemPoint.distance > ListSplineSettings[j].StartDistance && itemPoint.distance < ListSplineSettings[j].EndDistance)
                        {
                            if (GameController.Instance.misteryBox[j])
                            {
                                itemPoint.obstascleType = ObstascleType.MISTERY_BOX;
                                itemPoint.line = j;
                                listObstasclePos.Add(itemPoint);
                            }
                        }
                    }
                }
            }
            if (temp.Length == 3)
            {
                int line = int.Parse(temp[1]);
                int typeNote = int.Parse(temp[2]);

                // Strings 0 and 1 together switch to 3 lanes and 0 and 2 to 4 lanes; these pairs
                // are caught before the moving-ball check, so string 0 with type 1 or 2 never
                // makes a ball.
                if (line == 0 && typeNote == 1)
                {
                    SwitchLineNumber temp1 = new SwitchLineNumber();
                    temp1.StartDistance = initPosition + (time * speedDefault);
                    temp1.LineNumber = 3;
                    listSwitchLineNumber.Add(temp1);
                }
                else if (line == 0 && typeNote == 2)
                {
                    SwitchLineNumber temp3 = new SwitchLineNumber();
                    temp3.StartDistance = initPosition + (time * speedDefault);
                    temp3.LineNumber = 4;
                    listSwitchLineNumber.Add(temp3);
                }
                else if (line == 0 || line == 1 || line == 2 || line == 3)
                {
                    //enemy trap moving
                    if (typeNote == 4)
                    {
                        itemPoint.line = line;
                        itemPoint.obstascleType = ObstascleType.MOVE_REAL_BALL;
                        listObstasclePos.Add(itemPoint);
                    }

                }
            }
        }

        Debug.Log("listSwitchLineNumber count " + listSwitchLineNumber.Count);

        listSwitchLineNumber.Sort((SwitchLineNumber x, SwitchLineNumber y) => { return x.StartDistance.CompareTo(y.StartDistance); });

        // Adds an entry at initPosition with the opposite lane count of the first switch, so the
        // stretch before it has a defined count. Example: first switch to 3 lanes at 400 gives 4
        // lanes from 50 to 400.
        if (listSwitchLineNumber.Count > 0)
        {
            if (listSwitchLineNumber[0].LineNumber == 3)
            {
                SwitchLineNumber temp4 = new SwitchLineNumber();
                temp4.StartDistance = initPosition;
                temp4.LineNumber = 4;
                listSwitchLineNumber.Add(temp4);
            }
            else if (listSwitchLineNumber[0].LineNumber == 4)
            {
                SwitchLineNumber temp5 = new SwitchLineNumber();
                temp5.StartDistance = initPosition;
                temp5.LineNumber = 3;
                listSwitchLineNumber.Add(temp5);
            }

            listSwitchLineNumber.Sort((SwitchLineNumber x, SwitchLineNumber y) => { return x.StartDistance.CompareTo(y.StartDistance); });
        }

        // The sorted order is what LoadColorTrap's cursor and the roadId names depend on.
        listObstasclePos.Sort(SortByDistance);

        for (int i = 0; i < listObstasclePos.Count; i++)
        {
            listObstasclePos[i].roadId = i;
            Debug.Log(i + " - " + listObstasclePos[i].timeAppear + " - " + listObstasclePos[i].obstascleType.ToString() + " - " + listObstasclePos[i].line.ToString());

            bool isCheckFourBall = false;

            //set Four line
            for (int j = 0; j < listSwitchLineNumber.Count; j++)
            {
                
                // An obstacle is four-lane when it lies strictly inside a 4-lane interval; the
                // last interval has no upper end. With no switches, or exactly on a switch
                // distance, it stays false.
                if (j != listSwitchLineNumber.Count - 1)
                {
                    if (listObstasclePos[i].distance > listSwitchLineNumber[j].StartDistance && listObstasclePos[i].distance < listSwitchLineNumber[j + 1].StartDistance)
                    {
                        if (listSwitchLineNumber[j].LineNumber == 3)
                        {
                            isCheckFourBall = false;
                        }
                        else
                        {
                            isCheckFourBall = true;
                        }

                        break;
                    }
                }
                else
                {
                    if (listObstasclePos[i].distance > listSwitchLineNumber[j].StartDistance)
                    {
                        if (listSwitchLineNumber[j].LineNumber == 3)
                        {
                            isCheckFourBall = false;
                        }
                        else
                        {
                            isCheckFourBall = true;
                        }

                        break;
                    }
                    
                }
            }

            listObstasclePos[i].isFourBall = isCheckFourBall;
        }

        #endregion
    }

    /// <summary>
    /// Ascending by distance, for List.Sort.
    /// </summary>
    static int SortByDistance(CSplinePoint p1, CSplinePoint p2)
    {
        return p1.distance.CompareTo(p2.distance);
    }

    /// <summary>
    /// Builds the color schedule: a random start order, then at each color gate a new order whose
    /// last color is the previous first color and whose other colors are reshuffled. Every obstacle
    /// then gets the order in force at its distance. It reads the color gates, so it runs after
    /// GenerateColorTrap.
    /// </summary>
    private void GenerateColor()
    {
        List<Color> tempColor = new List<Color>();

        for (int i = 0; i < GSetting.ColorCount; i++)
        {
            tempColor.Add(GSetting.Colors[i]);
        }

        listStartColor = new List<Color>();

        int index = 0;

        for (int i = 0; i < GSetting.ColorCount - 1; i++)
        {
            // Picks an index in 0..Count-1: with 4 colors the range 0–399 divided by 100 and
            // truncated gives 0 to 3.
            index = (int)(Random.RandomRange(0f, tempColor.Count * 100f - 1f) / 100f);
            listStartColor.Add(tempColor[index]);
            tempColor.Remove(tempColor[index]);
        }
        listStartColor.Add(tempColor[0]);

        listSwitchColor = new List<SwitchColor>();

        //roat xuat phat - 0
        SwitchColor curSwitchColor1 = new SwitchColor();
        curSwitchColor1.Distance = 0;

        for (int i = 0; i < GSetting.ColorCount; i++)
        {
            curSwitchColor1.Colors.Add(listStartColor[i]);
        }

        listSwitchColor.Add(curSwitchColor1);

        for (int i = 0; i < listObstasclePos.Count; i++)
        {
            if (listObstasclePos[i].obstascleType == ObstascleType.COLOR_GATE)
            {
                SwitchColor tempSwitchColor = new SwitchColor();
                tempSwitchColor.Distance = listObstasclePos[i].distance;

                List<Color> curColor = new List<Color>();

                listCurrColor = new List<Color>();

                // Starts from the most recent set, which is the one before this gate since gates
                // are visited in distance order.
                for (int j = 0; j < listSwitchColor[listSwitchColor.Count - 1].Colors.Count; j++)
                {
                    listCurrColor.Add(listSwitchColor[listSwitchColor.Count - 1].Colors[j]);
                }

                Color changeColor = listSwitchColor[listSwitchColor.Count - 1].Colors[0];

                listCurrColor.Remove(changeColor);

                // Example: [R,G,B,Y] drops R, draws two of G,B,Y at random, adds the remaining
                // one, then R, giving for instance [B,Y,G,R]. With 3 or more colors the new first
                // color is never the old one; with 2 they swap.
                for (int j = 0; j < GSetting.ColorCount - 2; j++)
                {
                    index = (int)(Random.RandomRange(0f, listCurrColor.Count * 100f - 1f) / 100f);
                    curColor.Add(listCurrColor[index]);
                    listCurrColor.Remove(listCurrColor[index]);
                }

                curColor.Add(listCurrColor[0]);
                curColor.Add(changeColor);

                tempSwitchColor.Colors = curColor;

                listSwitchColor.Add(tempSwitchColor);
            }
        }

        for (int i = 0; i < listObstasclePos.Count; i++)
        {
            SetColor(listObstasclePos[i]);
        }
    }

    /// <summary>
    /// Appends to point.listColor the colors of the color stretch holding point.distance, with the
    /// last stretch open-ended. Obstacle distances are at least initPosition, so the stretch
    /// starting at 0 always matches. It appends rather than replaces, so each point is given its
    /// colors once.
    /// </summary>
    private void SetColor(CSplinePoint point)
    {
        for (int i = 0; i < listSwitchColor.Count; i++)
        {
            if (i < listSwitchColor.Count - 1)
            {
                if (point.distance >= listSwitchColor[i].Distance && point.distance < listSwitchColor[i + 1].Distance)
                {
                    for (int j = 0; j < listSwitchColor[i].Colors.Count; j++)
                    {
                        point.listColor.Add(listSwitchColor[i].Colors[j]);
                    }
                    break;
                }
            }
            else
            {
                if (point.distance >= listSwitchColor[i].Distance)
                {
                    for (int j = 0; j < listSwitchColor[i].Colors.Count; j++)
                    {
                        point.listColor.Add(listSwitchColor[i].Colors[j]);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Spawns, in distance order, each planned obstacle after the cursor that is within
    /// viewDistance ahead, posing it on the right road's spline and advancing loadedObstascleId
    /// past it.
    /// </summary>
    private void LoadColorTrap()
    {
        for (int i = loadedObstascleId + 1; i < listObstasclePos.Count; i++)
        {
            if (currPosition + viewDistance > listObstasclePos[i].distance)
            {
                int splineId = 0;

                // Picks the last road whose distance range holds the obstacle. A distance in the
                // gap between roads matches none and falls back to road 0.
                for (int j = 0; j < ListSplineSettings.Count; j++)
                {
                    if (listObstasclePos[i].distance >= ListSplineSettings[j].StartDistance && listObstasclePos[i].distance <= ListSplineSettings[j].EndDistance)
                    {
                        splineId = j;
                    }
                }

                if (splineId == 0)
                {
                    listObstasclePos[i].position = ListSplines[splineId].InterpolateByDistance(listObstasclePos[i].distance);
                    float tf = ListSplines[splineId].GetNearestPointTF(listObstasclePos[i].position);
                    listObstasclePos[i].rotation = ListSplines[splineId].GetOrientationFast(tf);
                }
                else
                {
                    // Later roads' splines start at their StartDistance, so the local distance is
                    // the offset into the road. Example: 700 on a road starting at 660 is 40 along
                    // spline 1.
                    float dis = listObstasclePos[i].distance - ListSplineSettings[splineId].StartDistance;
                    listObstasclePos[i].position = ListSplines[splineId].InterpolateByDistance(dis);
                    float tf = ListSplines[splineId].GetNearestPointTF(listObstasclePos[i].position);
                    listObstasclePos[i].rotation = ListSplines[splineId].GetOrientationFast(tf);
                }

                if (listObstasclePos[i].obstascleType == ObstascleType.GOLD)
                {
                    CreateGold(listObstasclePos[i]);
                }
                else if (listObstasclePos[i].obstascleType == ObstascleType.THREE_BALL)
                {
                    CreateThreeBallTrap(listObstasclePos[i]);
                }
                else if (listObstasclePos[i].obstascleType == ObstascleType.STATIC_FAKE_BALL)
                {
                    CreateStaticBallTrap(listObstasclePos[i], true);
                }
                else if (listObstasclePos[i].obstascleType == ObstascleType.MOVE_FAKE_BALL)
                {
                    CreateMoveBallTrap(listObstasclePos[i], true);
                }
                else if (listObstasclePos[i].obstascleType == ObstascleType.STATIC_REAL_BALL)
                {
                    CreateStaticBallTrap(listObstasclePos[i], false);
                }
                else if (listObstasclePos[i].obstascleType == ObstascleType.MOVE_REAL_BALL)
                {
                    CreateMoveBallTrap(listObstasclePos[i], false);
                }
                else if (listObstasclePos[i].obstascleType == ObstascleType.COLOR_GATE)
                {
                    CreateColorGate(listObstasclePos[i], false);
                }
                else if (listObstasclePos[i].obstascleType == ObstascleType.TROLL_GATE)
                {
                    CreateColorGate(listObstasclePos[i], true);
                }
                else if (listObstasclePos[i].obstascleType == ObstascleType.MISTERY_BOX)
                {
                    // line holds the road index for mystery boxes, so this checks that road's box
                    // is still enabled at spawn time.
                    if (GameController.Instance.misteryBox[listObstasclePos[i].line])
                    {
                        CreateMisteryBox(listObstasclePos[i]);
                    }
                }

                loadedObstascleId = i;
            }
        }
    }

    /// <summary>
    /// Replaces only the easy chart; the other two are set by StartGamePlay.
    /// </summary>
    public void SetNoteData(List<NoteData> noteData)
    {
        this.dataNoteEasy = noteData;
    }

    /// <summary>
    /// Builds a pose at distance on the road whose range holds it. The distance is used unchanged
    /// as the spline's local distance, which matches the track only on road 0 where StartDistance
    /// is 0; the callers shown pass initPosition.
    /// </summary>
    private CSplinePoint GetCSplinePoint(bool isRightSide, float distance, int roadType)
    {
        CSplinePoint userPoint = new CSplinePoint();

        int splineId = 0;

        for (int i = 0; i < ListSplineSettings.Count; i++)
        {
            if (distance >= ListSplineSettings[i].StartDistance && distance <= ListSplineSettings[i].EndDistance)
            {
                splineId = i;
            }
        }

        Debug.Log("SplineId: " + splineId);

        Vector3 position = ListSplines[splineId].InterpolateByDistance(distance);
        float tf = ListSplines[splineId].GetNearestPointTF(position);
        Quaternion rotation = ListSplines[splineId].GetOrientationFast(tf);

        userPoint.roadType = roadType;
        userPoint.isRightSide = isRightSide;
        userPoint.position = position;
        userPoint.rotation = rotation;
        userPoint.distance = distance;
        return userPoint;
    }
    /// <summary>
    /// Returns the spline after currSpline, wrapping from the last back to the first. A spline not
    /// in the list gives index -1, which also steps to 0.
    /// </summary>
    private CurvySpline GetNextSpline(CurvySpline currSpline)
    {
        int id = ListSplines.IndexOf(currSpline);
        if (id != ListSplines.Count - 1)
        {
            id++;
        }
        else
        {
            id = 0;
        }

        return ListSplines[id];
    }

    public int GetCurrSplineId()
    {
        return ListSplines.IndexOf(CurrSpline);
    }

    /// <summary>
    /// Pose at local distance 0 of the given spline, used as the jump's landing orientation.
    /// </summary>
    private CSplinePoint GetStartPoint(CurvySpline spline)
    {
        CSplinePoint userPoint = new CSplinePoint();

        Vector3 position = spline.InterpolateByDistance(0);
        float tf = spline.GetNearestPointTF(position);
        Quaternion rotation = spline.GetOrientationFast(tf);

        userPoint.position = position;
        userPoint.rotation = rotation;
        userPoint.distance = 0;

        return userPoint;
    }

    /// <summary>
    /// Starts the jump to the next road. The jump lasts the current road's JumpTime shortened by
    /// the speed step, for example 1 s at step 1 gives 0.83 s. It lands on the next spline's first
    /// control point from an arc 25 units high.
    /// </summary>
    public void SwitchSpline()
    {
        int id = ListSplines.IndexOf(CurrSpline);

        float animationTimer = ListSplineSettings[id].JumpTime / (1 + currSpeedStep * speedIncrease);
        Debug.Log("animationTimer " + animationTimer);

        Controller.Stop();

        // CurrSpline is switched before the jump starts, so Jump reads the landing rotation from
        // the new road.
        CurrSpline = GetNextSpline(CurrSpline);

        CSplinePoint startPoint = GetStartPoint(CurrSpline);
        StartCoroutine(Jump(Controller.transform.position, CurrSpline.ControlPoints[0].position, 25, animationTimer));
    }

    /// <summary>
    /// Moves the runner along a parabola while blending its rotation to the landing pose, then
    /// snaps to endPos and hands control back to the runner at the start of CurrSpline. A timer of
    /// 0 skips the arc, so the last road's jump is instant.
    /// </summary>
    private IEnumerator Jump(Vector3 startPos, Vector3 endPos, float height, float timer)
    {
        Quaternion startRot = Controller.transform.rotation;
        Quaternion endRot = GetStartPoint(CurrSpline).rotation;

        BallController.Instance.Jump();

        if (timer > 0)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime / timer;
                Controller.transform.position = MathParabola.Parabola(startPos, endPos, height, t);
                Controller.transform.rotation = Quaternion.Lerp(startRot, endRot, t);
                yield return null;
            }
        }
        BallController.Instance.StopJump();
        // t can pass 1 on the final frame, so the position is set exactly afterwards.
        Controller.transform.position = endPos;
        Controller.Play();
        RunnerController.Instance.SwitchTo(CurrSpline, 0f, 0f);
    }

    /// <summary>
    /// Spawns a pooled gold item at the planned point and tracks it for Clear. The name carries the
    /// obstacle's index in the plan.
    /// </summary>
    private GoldItem CreateGold(CSplinePoint trans)
    {
        GoldItem item = ObjectPoolExtensions.Spawn(goldItemPrefab);
        item.tag = "GoldItem";
        item.name = trans.roadId.ToString() + "-golditem";
        item.transform.parent = obstascleParent;
        item.transform.localScale = Vector3.one;

        item.customTrans = trans;

        item.Init();

        allGoldItems.Add(item);
        return item;
    }

    private MisteryBox CreateMisteryBox(CSplinePoint trans)
    {
        Debug.Log("CreateMisteryBox ");

        MisteryBox item = ObjectPoolExtensions.Spawn(misteryBoxPrefab);
        item.tag = "MisteryBox";
        item.name = trans.roadId.ToString() + "-mistery";
        item.transform.parent = obstascleParent;
        item.transform.localScale = Vector3.one;

        item.customTrans = trans;

        item.Init();

        allMisteryBoxs.Add(item);
        return item;
    }

    private ColorGate CreateColorGate(CSplinePoint trans, bool isTrollGate)
    {
        ColorGate item = ObjectPoolExtensions.Spawn(colorGatePrefab);
        item.tag = "ColorGate";
        item.name = trans.roadId.ToString() + "-colorgate";
        item.transform.parent = obstascleParent;
        item.transform.localScale = Vector3.one;
        item.point = trans;

        // The gate receives the current run distance along with its troll flag.
        item.Init(isTrollGate, currPosition);

        allColorGates.Add(item);
        return item;
    }

    private ColorBallTrap CreateThreeBallTrap(CSplinePoint trans)
    {
        ColorBallTrap item = ObjectPoolExtensions.Spawn(colorTrapPrefab);
        item.tag = "ColorTrap";
        item.name = trans.roadId.ToString() + "-colorball";
        item.transform.parent = obstascleParent;
        item.transform.localScale = Vector3.one;
        item.point = trans;

        item.Init();
        item.SetLineColor(trans.line);

        // First-time players get guide arrows on traps within the first road.
        if (GSetting.IsFirstPlay && trans.distance < ListSplineSettings[0].EndDistance)
        {
            item.EnableArrow();
        }
        allColorTraps.Add(item);

        return item;
    }

    private StaticBall CreateStaticBallTrap(CSplinePoint trans, bool isFakeBall)
    {
        StaticBall item = ObjectPoolExtensions.Spawn(staticBallTrapPrefab);
        item.tag = "StaticBall";
        item.name = trans.roadId.ToString() + "-staticball";
        item.transform.parent = obstascleParent;
        item.transform.localScale = Vector3.one;
        item.point = trans;

        item.Init(trans.line, isFakeBall);

        // Arrows appear only on real balls, and only during the first road of a first play.
        if (GSetting.IsFirstPlay && trans.distance < ListSplineSettings[0].EndDistance && !isFakeBall)
        {
            item.EnableArrow();
        }

        allStaticBallTraps.Add(item);

        return item;
    }

    private MoveBall CreateMoveBallTrap(CSplinePoint trans, bool isFakeBall)
    {
        MoveBall item = ObjectPoolExtensions.Spawn(moveBallTrapPrefab);
        item.tag = "MoveBall";
        item.name = trans.roadId.ToString() + "-moveball";
        item.transform.parent = obstascleParent;
        item.transform.localScale = Vector3.one;
        item.point = trans;

        item.Init(2, isFakeBall);

        if (GSetting.IsFirstPlay && trans.distance < ListSplineSettings[0].EndDistance && !isFakeBall)
        {
            item.EnableArrow();
        }
        allMoveBallTraps.Add(item);

        return item;
    }

    /// <summary>
    /// Spawns a pooled burst effect at the given local position and color under the obstacle parent
    /// and returns it to the caller.
    /// </summary>
    public BallExplore CreateBallExplore(CSplinePoint trans, Vector3 localPos, Color color)
    {
        BallExplore item = ObjectPoolExtensions.Spawn(ballExplorePrefab);
        item.tag = "BallExplore";
        item.name = trans.roadId.ToString() + "-explore";
        item.transform.parent = obstascleParent;
        item.transform.localScale = Vector3.one;
        item.point = trans;

        item.Init(localPos, color);

        return item;
    }

    /// <summary>
    /// Builds one road's spline and meshes, then either starts itself for the next road or, after
    /// road 2, generates the obstacle and color plan and places the runner. It yields once before
    /// starting, so each road begins building at least a frame later than the one before.
    /// </summary>
    private IEnumerator SetupSpline(CurvySpline spline)
    {
        yield return true;

        TrackSpline = spline;

        int id = ListSplines.IndexOf(spline);

        // Only roads 0–2 are built; any other spline ends the coroutine.
        if (id == 0 || id == 1 || id == 2)
        {
            // Copies the road's shape settings into the fields that addTrackCP, the anchoring pass
            // and the section split read.
            CurvationX = ListSplineSettings[id].CurvationX;
            CurvationY = ListSplineSettings[id].CurvationY;
            CurvationZ = ListSplineSettings[id].CurvationZ;

            CPStepSize = ListSplineSettings[id].CPStepSize;

            HeadCP = ListSplineSettings[id].HeadCP;
            TailCP = ListSplineSettings[id].TailCP;

            Sections = ListSplineSettings[id].Sections;
            SectionCPCount = ListSplineSettings[id].SectionCPCount;

            if (id == 0)
            {
                // Road 0 begins with two control points along +Z, then TotalCP - 4 more (the first
                // three straight, the rest random), then three ramp points, 2 + (TotalCP - 4) + 3
                // = TotalCP + 1 in all.
                TrackSpline.Add().position = Vector3.zero;
                TrackSpline.Add().position = new Vector3(0, 0, CPStepSize);
                mDir = Vector3.forward;

                for (int n = ListSplineSettings[id].TotalCP - 4, i = 0; i < n; i++)
                    if (i < 3)
                    {
                        addStraightTrackCP();
                    }
                    else
                    {
                        addTrackCP();
                    }

                var lastCPosition = ListSplines[id].ControlPoints[ListSplines[id].ControlPoints.Count - 1].position;

                var tmp1Position = new Vector3(0, 0, 1) * ListSplineSettings[id].CPStepSize;
                // Each ramp step turns a further -10, -20 and -30 degrees about X, which tilts the
                // step upward, so the road ends climbing at 60 degrees for the jump.
                var tmp2Position = Quaternion.Euler(-10, 0, 0) * tmp1Position;

                var resultPosition = lastCPosition + tmp2Position;
                TrackSpline.Add().position = resultPosition;

                var tmp3Position = Quaternion.Euler(-20, 0, 0) * tmp2Position;
                var resultPosition1 = resultPosition + tmp3Position;
                TrackSpline.Add().position = resultPosition1;

                var tmp4Position = Quaternion.Euler(-30, 0, 0) * tmp3Position;
                var resultPosition2 = resultPosition1 + tmp4Position;
                TrackSpline.Add().position = resultPosition2;
            }
            else
            {
                // Later roads start one jump length ahead and 20 units below the previous road's
                // second-to-last control point. Example: JumpTime 1 at speed 20 puts the start 20
                // units forward.
                var jumpOffset = new Vector3(0, 0, 1) * ListSplineSettings[id - 1].JumpTime * speedDefault;
                var superOffset = new Vector3(0, 0, 1) * ListSplineSettings[id].CPStepSize;

                var lastCPosition = ListSplines[id - 1].ControlPoints[ListSplines[id - 1].ControlPoints.Count - 2].position;
                lastCPosition.y -= 20;

                if (id == 2)
                {
                    Debug.Log("StartPos line 3: " + (lastCPosition + jumpOffset));
                }

                // Four straight control points give a flat landing before random bends start.
                TrackSpline.Add().position = lastCPosition + jumpOffset;
                TrackSpline.Add().position = lastCPosition + jumpOffset + superOffset;
                TrackSpline.Add().position = lastCPosition + jumpOffset + superOffset * 2;
                TrackSpline.Add().position = lastCPosition + jumpOffset + superOffset * 3;

                mDir = Vector3.forward;

                if (id == 1)
                {
                    // Road 1 has 4 straight + (TotalCP - 6) random + 3 ramp = TotalCP + 1 points
                    // and ends climbing like road 0.
                    for (int n = ListSplineSettings[id].TotalCP - 6, i = 0; i < n; i++)
                        addTrackCP();

                    var lastCPosition2 = ListSplines[id].ControlPoints[ListSplines[id].ControlPoints.Count - 1].position;

                    var tmp1Position = new Vector3(0, 0, 1) * ListSplineSettings[id].CPStepSize;
                    var tmp2Position = Quaternion.Euler(-10, 0, 0) * tmp1Position;

                    var resultPosition = lastCPosition2 + tmp2Position;
                    TrackSpline.Add().position = resultPosition;

                    var tmp3Position = Quaternion.Euler(-20, 0, 0) * tmp2Position;
                    var resultPosition1 = resultPosition + tmp3Position;
                    TrackSpline.Add().position = resultPosition1;

                    var tmp4Position = Quaternion.Euler(-30, 0, 0) * tmp3Position;
                    var resultPosition2 = resultPosition1 + tmp4Position;
                    TrackSpline.Add().position = resultPosition2;
                }

                else
                {
                    // Road 2 has 4 straight + (TotalCP - 3) random points and no ramp.
                    for (int n = ListSplineSettings[id].TotalCP - 3, i = 0; i < n; i++)
                        addTrackCP();
                }
            }            

            // Anchor every last CP of every SectionCPCount (if not within head / tail)
            {
                // Example: TailCP 0, SectionCPCount 3 and 9 control points anchor indices 0, 3 and
                // 6.
                int i = TailCP;
                while (i < TrackSpline.ControlPointCount - HeadCP)
                {
                    TrackSpline.ControlPoints[i].OrientationAnchor = true;
                    i += SectionCPCount;
                }
            }

            // SPLINE SECTIONS        
            mGenerators = new CurvyGenerator[Sections];
            // Each generator meshes TrackSpline as it stands now, so TrackSpline must already
            // point at this road.
            for (int i = 0; i < Sections; i++)
            {
                mGenerators[i] = buildGenerator();
                mGenerators[i].name = "Generator " + i;
                mGenerators[i].gameObject.isStatic = true;
            }
            // Wait for all generators to be initialized
            {
                int i = 0;
                while (i < Sections)
                {
                    // The sections cannot be assigned before every generator reports initialized,
                    // so this waits frame by frame.
                    while (!mGenerators[i].IsInitialized)
                        yield return 0;
                    ++i;
                }
            }

            for (int i = 0; i < Sections; i++)
            {
                // Section i spans control points i * SectionCPCount + TailCP to the next section's
                // start; the last runs to TotalCP - 1 + TailCP. Example: 3 sections of 3 with
                // TotalCP 8 give 0–3, 3–6 and 6–7.
                if (i + 1 < Sections)
                    updateSectionGenerator(mGenerators[i], i * SectionCPCount + TailCP, (i + 1) * SectionCPCount + TailCP);
                else
                    updateSectionGenerator(mGenerators[i], i * SectionCPCount + TailCP, ListSplineSettings[id].TotalCP - 1 + TailCP);
            }


            // Puts the runner's start on the control point after the tail.
            Controller.AbsolutePosition = TrackSpline.ControlPoints[TailCP + 1].Distance;
            Controller.InitialPosition = TrackSpline.ControlPoints[TailCP + 1].Distance;
            mCurrentGen = 0;

            if (id < 2)
            {
                StartCoroutine(SetupSpline(ListSplines[id + 1]));
            }
            else
            {
                // Points TrackSpline back at road 0 once all three roads are built. The obstacle
                // plan must exist before GenerateColor reads its gates, and PrepareData needs the
                // start colors.
                TrackSpline = ListSplines[0];

                GenerateSpeedStep();
                GenerateColor();

                PrepareData();
            }
        }
        else
        {
            yield break;
        }


    }

    /// <summary>
    /// Creates a generator that sweeps a flat 11.5 by 0.01 rectangle along TrackSpline and builds a
    /// mesh with the road material, no collider and no shadows. AutoRefresh is off, so it only
    /// rebuilds when updated.
    /// </summary>
    private CurvyGenerator buildGenerator()
    {
        CurvyGenerator generator = CurvyGenerator.Create();
        generator.AutoRefresh = false;
        InputSplinePath path = generator.AddModule<InputSplinePath>();
        InputSplineShape shape = generator.AddModule<InputSplineShape>();
        BuildShapeExtrusion extrude = generator.AddModule<BuildShapeExtrusion>();
        BuildVolumeMesh vmesh = generator.AddModule<BuildVolumeMesh>();
        CreateMesh mesh = generator.AddModule<CreateMesh>();
        path.gameObject.isStatic = true;
        shape.gameObject.isStatic = true;
        extrude.gameObject.isStatic = true;
        vmesh.gameObject.isStatic = true;
        mesh.gameObject.isStatic = true;

        // The module chain runs from path and cross shape, through extrusion and volume mesh, to
        // the final mesh.
        path.OutputByName["Path"].LinkTo(extrude.InputByName["Path"]);
        shape.OutputByName["Shape"].LinkTo(extrude.InputByName["Cross"]);
        extrude.OutputByName["Volume"].LinkTo(vmesh.InputByName["Volume"]);
        vmesh.OutputByName["VMesh"].LinkTo(mesh.InputByName["VMesh"]);
        path.Spline = TrackSpline;
        path.UseCache = true;
        CSRectangle s = shape.SetManagedShape<CSRectangle>();
        s.Width = 11.5f;
        s.Height = 0.01f;
        extrude.Optimize = false;
        vmesh.Split = false;
        vmesh.SetMaterial(0, RoadMaterial);
        // Texture V scales with length so the road material keeps its aspect along the track.
        vmesh.MaterialSetttings[0].KeepAspect = CGKeepAspectMode.ScaleV;
        mesh.Collider = CGColliderEnum.None;
        mesh.CastShadows = UnityEngine.Rendering.ShadowCastingMode.Off;
        mesh.ReceiveShadows = false;
        return generator;
    }

    /// <summary>
    /// Drops SectionCPCount control points from the front and appends as many at the end, pulling
    /// the runner's absolute position back by the removed length so it stays in place. The section
    /// meshes are rebuilt after a 0.2 s delay.
    /// </summary>
    private void advanceTrack()
    {
        timeSpline.Start();
        // Shorten by one section, by using first 1+SectionCPCount,SectionCPCount CPs
        float absPos = Controller.AbsolutePosition;
        for (int i = 0; i < SectionCPCount; i++)
        {
            // The length is read before the control point is deleted; after the delete, index 0 is
            // the next point.
            absPos -= TrackSpline.ControlPoints[0].Length;
            TrackSpline.ControlPoints[0].Delete();
        }

        // Add one section
        for (int i = 0; i < SectionCPCount; i++)
            addTrackCP();
        TrackSpline.Refresh();
        TrackSpline.ControlPoints[TrackSpline.ControlPointCount - 1].OrientationAnchor = true;
        TrackSpline.Refresh();


        Controller.AbsolutePosition = absPos;
        timeSpline.Stop();

        Invoke("advanceSections", speedIncrease);
    }

    /// <summary>
    /// Rebuilds the next generator in turn over the SectionCPCount control points just before the
    /// head, wrapping back to the first generator after the last one.
    /// </summary>
    void advanceSections()
    {
        CurvyGenerator next = mGenerators[mCurrentGen++];


        int mStart = TrackSpline.ControlPointCount - HeadCP - 1;
        updateSectionGenerator(next, mStart - SectionCPCount, mStart);

        if (mCurrentGen == Sections)
        {
            mCurrentGen = 0;
        }
    }
    /// <summary>
    /// Appends a control point one CPStepSize ahead of the last one along the unchanged mDir,
    /// giving a straight piece.
    /// </summary>
    private void addStraightTrackCP()
    {
        // Set direction
        float x = 0f;
        float y = 0f;

        //  Moving Forward
        Transform source = TrackSpline.ControlPoints[TrackSpline.ControlPointCount - 1].transform;

        {
            mDir = Quaternion.Euler(x, y, 0f) * mDir;
            CurvySplineSegment nextCP = TrackSpline.InsertAfter(null);
            nextCP.localPosition = source.position + mDir * CPStepSize;
            nextCP.rotation = Quaternion.Euler(x, y, 0f);
        }
    }

    /// <summary>
    /// Appends a control point one CPStepSize ahead after turning mDir by random pitch, yaw and
    /// roll, each up to its Curvation in either direction. Example: CurvationY 11 allows up to ±11
    /// degrees of yaw per point.
    /// </summary>
    private void addTrackCP()
    {
        // Set direction
        float x = -Random.value * CurvationX * DTUtility.RandomSign();
        float y = Random.value * CurvationY * DTUtility.RandomSign();
        float z = Random.value * CurvationZ * DTUtility.RandomSign(); //roll left/right

        //  Moving Forward
        Transform source = TrackSpline.ControlPoints[TrackSpline.ControlPointCount - 1].transform;


        // move cp along random direction per CP step
        {
            mDir = Quaternion.Euler(x, y, z) * mDir;
            CurvySplineSegment nextCP = TrackSpline.InsertAfter(null);
            // Anchoring each random point lets its own orientation set the road's twist there.
            nextCP.OrientationAnchor = true;
            nextCP.localPosition = source.position + mDir * CPStepSize;
        }
    }

    /// <summary>
    /// Instantiates ball prefab number currBall (1-based) under parent, tags it, turns it 90
    /// degrees about its local Y and centres it on the parent.
    /// </summary>
    public GameObject CreateBall(int currBall, Transform parent)
    {
        GameObject myBall = Instantiate(PrefabSupport.Instance.ballPrefabs[currBall - 1], Vector3.zero, Quaternion.identity);
        myBall.tag = "ColorBall";
        myBall.transform.SetParent(parent);
        myBall.transform.SetRotation(new Vector3(0, 90, 0), Space.Self);
        myBall.transform.SetLocalPosition(Vector3.zero);

        return myBall;
    }

    /// <summary>
    /// Instantiates the shadow prefab under parent, turned 90 degrees about X and offset to sit
    /// below and beside the parent's origin.
    /// </summary>
    public void CreateShadow(Transform parent)
    {
        GameObject obj = Instantiate(PrefabSupport.Instance.shadowPrefab, Vector3.zero, Quaternion.identity);
        obj.name = "Shadow";
        obj.transform.SetParent(parent);
        obj.transform.SetScale(1f);
        obj.transform.SetRotation(new Vector3(90, 0, 0), Space.Self);
        obj.transform.SetLocalPosition(new Vector3(1.25f, -0.88f, 0));
    }
}
