/*
 * Shows a coloured ball that sweeps sideways across the track, with a shadow that follows it and
 * an optional bobbing arrow above it. Init places the object at its CSplinePoint and reuses or
 * rebuilds the ball model to match the player's selected ball. It then sets the ball's starting
 * lane and colours it, with the point's colour or, for a fake ball, a random different one. Update
 * moves the ball back and forth between x = -4 and 4, and EnableArrow starts an arrow loop that
 * tracks the ball's x.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveBall : MonoBehaviour
{
    public CSplinePoint point;

    bool isLoaded = false;

    int currBall;
    GameObject ball;
    public SpriteRenderer shadow;
    Vector3 shadowPos = new Vector3();

    RotateObject rotateObj;

    public Color currColor;

    public bool isFakeBall;

    public bool isEarn;

    private const float maxArrowHeight = 6f;

    private const float minArrowHeight = 4f;

    /// <summary>
    /// Init does not reset this, so a reused object keeps sweeping in its last direction.
    /// </summary>
    private bool isMoveRight = true;

    private bool isFourBall = false;

    private Transform arrow;

    private BoxCollider collider;

    public float timeAppear;

    TextMesh lbTimer;


    

    // Use this for initialization
    void Start()
    {

    }

    public void Init(int line, bool fakeBall)
    {
        transform.position = point.position;
        transform.rotation = point.rotation;

        lbTimer = transform.Find("TimeAppear").gameObject.GetComponent<TextMesh>();

        if (!GSetting.IsRelease)
        {
            timeAppear = point.timeAppear;
            lbTimer.gameObject.SetActive(true);
            lbTimer.text = timeAppear.ToString();
        }
        else
        {
            lbTimer.gameObject.SetActive(false);
        }

        if (!isLoaded)
        {
            isLoaded = true;
            currBall = PlayerData.Instance.CurrBall;
            CreateBall();
        }
        else
        {
            // The model is rebuilt only when PlayerData.CurrBall differs from the type it was
            // built for; the old model is destroyed first.
            if(currBall != PlayerData.Instance.CurrBall)
            {
                Destroy(ball.gameObject);
                currBall = PlayerData.Instance.CurrBall;
                CreateBall();
            }
        }

        ball.gameObject.tag = "ColorBall";
        ball.gameObject.name = "Ball";
        ball.transform.SetParent(this.transform);
        ball.transform.SetRotation(Vector3.zero, Space.Self);
        collider.isTrigger = true;
        // The trigger is resized on each Init because a rebuilt ball brings a fresh collider from
        // its prefab.
        collider.size = Vector3.one * 1.4f;

        ball.gameObject.SetActive(true);

        shadow = transform.Find("Shadow").gameObject.GetComponent<SpriteRenderer>();
        shadow.gameObject.SetActive(true);
        // Update changes only the x of this saved position, so the shadow keeps its authored
        // height and depth.
        shadowPos = shadow.transform.localPosition;

        isFakeBall = fakeBall;
        isEarn = false;

        arrow = transform.Find("Arrow");
        arrow.gameObject.SetActive(false);

        isFourBall = point.isFourBall;

        // Three-lane points use x of -3.5, 0 and 3.5; four-lane points use -3.75, -1.25, 1.25 and
        // 3.75. Any other line leaves the ball's local position unchanged.
        if (!isFourBall)
        {
            switch (line)
            {
                case 0:
                    ball.transform.SetLocalPosition(new Vector3(-3.5f, 1f, 0));
                    break;
                case 1:
                    ball.transform.SetLocalPosition(new Vector3(0, 1f, 0));
                    break;
                case 2:
                    ball.transform.SetLocalPosition(new Vector3(3.5f, 1f, 0));
                    break;
            }
        }
        else
        {
            switch (line)
            {
                case 0:
                    ball.transform.SetLocalPosition(new Vector3(-3.75f, 1f, 0));
                    break;
                case 1:
                    ball.transform.SetLocalPosition(new Vector3(-1.25f, 1f, 0));
                    break;
                case 2:
                    ball.transform.SetLocalPosition(new Vector3(1.25f, 1f, 0));
                    break;
                case 3:
                    ball.transform.SetLocalPosition(new Vector3(3.75f, 1f, 0));
                    break;
            }
        }

        var colorTrack = new List<Color>();

        colorTrack.Add(GSetting.Colors[0]);
        colorTrack.Add(GSetting.Colors[1]);
        colorTrack.Add(GSetting.Colors[2]);
        colorTrack.Add(GSetting.Colors[3]);

        // A fake ball takes one of the four game colours other than the point's colour.
        if (isFakeBall)
        {
            colorTrack.Remove(point.listColor[0]);
            // The range is scaled by 100 and divided back; with three colours left it spans 0 to
            // 2.99, which truncates to index 0, 1 or 2. If listColor[0] is none of the four, any
            // of the four can be picked.
            var randomIndex = (int)(UnityEngine.Random.RandomRange(
                0f, colorTrack.Count * 100f - 1f) / 100f);

            // Reading materials gives this renderer its own material instance. The base colour is
            // scaled by ReduceIntensity and the emission by Intensity, while currColor keeps the
            // plain colour.
            ball.transform.GetChild(0).GetComponent<Renderer>().materials[0]
                                      .SetColor("_Color", colorTrack[randomIndex] * GSetting.ReduceIntensity);
            ball.transform.GetChild(0).GetComponent<Renderer>().materials[0]
                                      .SetColor("_EmissionColor", colorTrack[randomIndex] * GSetting.Intensity);

            currColor = colorTrack[randomIndex];
            var shadowColor = colorTrack[randomIndex];
            shadowColor.a = GSetting.ShadownAlpha;
            shadow.color = shadowColor;
        }
        else
        {
            ball.transform.GetChild(0).GetComponent<Renderer>().materials[0]
                                      .SetColor("_Color", point.listColor[0] * GSetting.ReduceIntensity);
            ball.transform.GetChild(0).GetComponent<Renderer>().materials[0]
                                      .SetColor("_EmissionColor", point.listColor[0] * GSetting.Intensity);
            currColor = point.listColor[0];

            var shadowColor = point.listColor[0];
            shadowColor.a = GSetting.ShadownAlpha;
            shadow.color = shadowColor;
        }
    }

    void CreateBall()
    {
        // Ball types are numbered from 1, so CurrBall 1 loads ballPrefabs[0].
        ball = Instantiate(
                   PrefabSupport.Instance.ballPrefabs[currBall - 1],
                   Vector3.zero,
                   Quaternion.identity);

        collider = ball.gameObject.GetComponent<BoxCollider>();

        //rotate object
        if (!GSetting.SpecialBalls.Contains(currBall))
        {
            rotateObj = ball.gameObject.AddComponent<RotateObject>();
            rotateObj.rotateSpeed = 200f;
        }
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = ball.transform.localPosition;
        if(isMoveRight)
        {
            pos.x += GSetting.RunColorTrapSpeed * Time.deltaTime;
        }
        else
        {
            pos.x -= GSetting.RunColorTrapSpeed * Time.deltaTime;
        }

        ball.transform.SetLocalPosition(pos);

        shadowPos.x = pos.x;
        shadow.transform.SetLocalPosition(shadowPos);

        // Direction flips once x passes 4 or -4, just beyond the outer four-lane position 3.75,
        // and the spin direction is switched to match; the one-frame overshoot is carried back on
        // later frames.
        if (isMoveRight && pos.x >= 4)
        {
            isMoveRight = false;

            ball.transform.SetRotation(Vector3.zero, Space.Self);
            if (!GSetting.SpecialBalls.Contains(currBall))
            {
                rotateObj.rotateType = RotateType.LEFT;
            }
        }
        else if (!isMoveRight && pos.x <= -4)
        {
            isMoveRight = true;
            if (!GSetting.SpecialBalls.Contains(currBall))
            {
                rotateObj.rotateType = RotateType.RIGHT;
            }
        }
    }

    public void EnableArrow()
    {
        StopAllCoroutines();
        arrow.gameObject.SetActive(true);
        StartCoroutine(_ArrowAnimation(0.5f));
    }

    IEnumerator _ArrowAnimation(float timer)
    {
        // The arrow starts at the ball's local position with y at 4. It rises to 6 and falls back
        // over timer seconds each way, copying the ball's current x every frame.
        Vector3 pos = ball.transform.localPosition;
        pos.y = minArrowHeight;
        arrow.SetLocalPosition(pos);

        if (timer > 0)
        {
            var timeStart = 0f;

            var alpha = 0f;

            while (alpha < 1)
            {
                timeStart += Time.deltaTime / timer;
                alpha = timeStart;
                pos.x = ball.transform.localPosition.x;
                pos.y = Mathf.Lerp(minArrowHeight, maxArrowHeight, alpha);
                arrow.SetLocalPosition(pos);
                yield return null;
            }

            timeStart = 0f;
            alpha = 0f;

            while (alpha < 1)
            {
                timeStart += Time.deltaTime / timer;
                alpha = timeStart;
                pos.x = ball.transform.localPosition.x;
                pos.y = Mathf.Lerp(maxArrowHeight, minArrowHeight, alpha);
                arrow.SetLocalPosition(pos);
                yield return null;
            }
        }

        // Each finished cycle starts a new copy, so the loop repeats until coroutines on this
        // object are stopped.
        StartCoroutine(_ArrowAnimation(timer));
    }
}
