/*
 * Places a trap of player-style balls on a spline point and colors them so that one lane's ball
 * can be marked with a bouncing arrow. Init must run first: it snaps the object to the point,
 * builds or reuses four ball objects under the "Body" child, and lays out three or four lanes.
 * SetLineColor then gives the chosen lane's ball the point's first color and moves the arrow over
 * it. EnableArrow starts a bounce loop that keeps restarting itself until coroutines are stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColorBallTrap : MonoBehaviour {

    public CSplinePoint point;

    /// <summary>
    /// Copied from the point in Init; selects the three-lane or four-lane layout.
    /// </summary>
    bool isFourBall;

    /// <summary>
    /// Set after the first Init, so later Init calls on the same object reuse the balls instead of
    /// creating new ones.
    /// </summary>
    bool isLoaded;
    /// <summary>
    /// The PlayerData ball id the current ball objects were built from; a different id on re-Init
    /// forces a rebuild.
    /// </summary>
    int currBall;
    GameObject ballOne;
    GameObject ballTwo;
    GameObject ballThree;
    GameObject ballFour;
    Transform arrow;
    public float timeAppear;
    TextMesh lbTimer;
    /// <summary>
    /// Local Y limits, in Body space, between which the arrow bounces.
    /// </summary>
    const float maxArrowHeight = 5;
    const float minArrowHeight = 3;

    // Use this for initialization
    public void Init()
    {
        // Init also resets the debug timer label, the arrow and the layout, so it can run again on
        // an object whose balls already exist.
        transform.position = point.position;
        transform.rotation = point.rotation;

        lbTimer = transform.Find("TimeAppear").gameObject.GetComponent<TextMesh>();
        // Outside release builds the point's appear time is shown above the trap; in release the
        // label is hidden.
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

        // Four balls are always created, even for a three-lane trap, so switching layouts on
        // re-Init only toggles the fourth ball.
        if (!isLoaded)
        {
            isLoaded = true;

            currBall = PlayerData.Instance.CurrBall;
            ballOne = InfiniteRun.Instance.CreateBall(currBall, transform.Find("Body"));
            ballTwo = InfiniteRun.Instance.CreateBall(currBall, transform.Find("Body"));
            ballThree = InfiniteRun.Instance.CreateBall(currBall, transform.Find("Body"));
            ballFour = InfiniteRun.Instance.CreateBall(currBall, transform.Find("Body"));
            InfiniteRun.Instance.CreateShadow(ballOne.transform);
            InfiniteRun.Instance.CreateShadow(ballTwo.transform);
            InfiniteRun.Instance.CreateShadow(ballThree.transform);
            InfiniteRun.Instance.CreateShadow(ballFour.transform);
        }
        else
        {
            // Balls are rebuilt only when the player's selected ball changed since they were made.
            if (currBall != PlayerData.Instance.CurrBall)
            {
                Destroy(ballOne.gameObject);
                Destroy(ballTwo.gameObject);
                Destroy(ballThree.gameObject);
                Destroy(ballFour.gameObject);

                currBall = PlayerData.Instance.CurrBall;
                ballOne = InfiniteRun.Instance.CreateBall(currBall, transform.Find("Body"));
                ballTwo = InfiniteRun.Instance.CreateBall(currBall, transform.Find("Body"));
                ballThree = InfiniteRun.Instance.CreateBall(currBall, transform.Find("Body"));
                ballFour = InfiniteRun.Instance.CreateBall(currBall, transform.Find("Body"));
                InfiniteRun.Instance.CreateShadow(ballOne.transform);
                InfiniteRun.Instance.CreateShadow(ballTwo.transform);
                InfiniteRun.Instance.CreateShadow(ballThree.transform);
                InfiniteRun.Instance.CreateShadow(ballFour.transform);
            }
        }

        // Fixed names give each ball a lane index from 0 to 3 in left-to-right order.
        ballOne.gameObject.name = "Ball_0";
        ballTwo.gameObject.name = "Ball_1";
        ballThree.gameObject.name = "Ball_2";
        ballFour.gameObject.name = "Ball_3";
        ballOne.transform.SetRotation(new Vector3(0, 90, 0), Space.World);
        ballTwo.transform.SetRotation(new Vector3(0, 90, 0), Space.World);
        ballThree.transform.SetRotation(new Vector3(0, 90, 0), Space.World);
        ballFour.transform.SetRotation(new Vector3(0, 90, 0), Space.World);

        // The arrow is kept hidden until EnableArrow is called.
        arrow = transform.Find("Body").Find("Arrow");
        arrow.gameObject.SetActive(false);

        isFourBall = point.isFourBall;
        // Three lanes sit 3.5 units apart with 1.8 colliders; four lanes sit 2.5 units apart, from
        // -3.75 to 3.75, with smaller 1.4 colliders so neighbors do not overlap.
        if (!isFourBall)
        {
            ballOne.gameObject.SetActive(true);
            ballTwo.gameObject.SetActive(true);
            ballThree.gameObject.SetActive(true);
            ballFour.gameObject.SetActive(false);

            ballOne.transform.SetLocalPosition(new Vector3(-3.5f, 0, 0));
            ballTwo.transform.SetLocalPosition(Vector3.zero);
            ballThree.transform.SetLocalPosition(new Vector3(3.5f, 0, 0));

            ballOne.GetComponent<BoxCollider>().size = new Vector3(1.8f, 1.8f, 1.8f);
            ballTwo.GetComponent<BoxCollider>().size = new Vector3(1.8f, 1.8f, 1.8f);
            ballThree.GetComponent<BoxCollider>().size = new Vector3(1.8f, 1.8f, 1.8f);
        }
        else
        {
            ballOne.gameObject.SetActive(true);
            ballTwo.gameObject.SetActive(true);
            ballThree.gameObject.SetActive(true);
            ballFour.gameObject.SetActive(true);

            ballOne.transform.SetLocalPosition(new Vector3(-3.75f, 0, 0));
            ballTwo.transform.SetLocalPosition(new Vector3(-1.25f, 0, 0));
            ballThree.transform.SetLocalPosition(new Vector3(1.25f, 0, 0));
            ballFour.transform.SetLocalPosition(new Vector3(3.75f, 0, 0));

            ballOne.GetComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 1.4f);
            ballTwo.GetComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 1.4f);
            ballThree.GetComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 1.4f);
            ballFour.GetComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 1.4f);
        }
    }

    public void SetLineColor(int line)
    {
        List<Renderer> listRender = new List<Renderer>();
        if (line == 0)
        {
            listRender.Add(ballOne.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballTwo.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballThree.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballFour.transform.GetChild(0).gameObject.GetComponent<Renderer>());
        }
        else if (line == 1)
        {
            listRender.Add(ballTwo.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballOne.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballThree.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballFour.transform.GetChild(0).gameObject.GetComponent<Renderer>());
        }
        else if (line == 2)
        {
            listRender.Add(ballThree.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballOne.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballTwo.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballFour.transform.GetChild(0).gameObject.GetComponent<Renderer>());
        }
        else if (line == 3)
        {
            listRender.Add(ballFour.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballOne.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballTwo.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballThree.transform.GetChild(0).gameObject.GetComponent<Renderer>());
        }
        else
        {
            listRender.Add(ballOne.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballTwo.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballThree.transform.GetChild(0).gameObject.GetComponent<Renderer>());
            listRender.Add(ballFour.transform.GetChild(0).gameObject.GetComponent<Renderer>());
        }

        // point.listColor needs at least four entries; in three-lane mode the hidden fourth ball
        // still gets a color.
        SetColor(listRender[0], point.listColor[0]);
        // The renderer is the ball's first child, so its parent is the ball; the arrow and the
        // balls share the Body parent, so copying localPosition puts the arrow over the ball. The
        // bounce later changes only Y.
        arrow.SetLocalPosition(listRender[0].transform.parent.localPosition);
        SetColor(listRender[1], point.listColor[1]);
        SetColor(listRender[2], point.listColor[2]);
        SetColor(listRender[3], point.listColor[3]);
    }

    void SetColor(Renderer render, Color color)
    {
        // Base color is scaled by ReduceIntensity and emission by Intensity, both on the first
        // material of the ball's renderer.
        render.materials[0].SetColor("_Color", color * GSetting.ReduceIntensity);
        render.materials[0].SetColor("_EmissionColor", color * GSetting.Intensity);

        Color setColor = color;
        // The shadow, a sibling of the renderer under the ball, takes the same hue with alpha set
        // to ShadownAlpha + 0.2.
        setColor.a = GSetting.ShadownAlpha + 0.2f;
        render.transform.parent.Find("Shadow").gameObject.GetComponent<SpriteRenderer>().color = setColor;
    }

    public void EnableArrow()
    {
        // Stopping every coroutine first keeps a single bounce loop running when EnableArrow is
        // called more than once.
        base.StopAllCoroutines();
        arrow.gameObject.SetActive(true);
        StartCoroutine(_ArrowAnimation(0.5f));
    }

    /// <summary>
    /// Each cycle snaps to minArrowHeight, rises to maxArrowHeight over timer seconds and falls
    /// back over the same time; with 0.5 a full bounce takes about one second. The coroutine then
    /// starts a fresh copy of itself to loop.
    /// </summary>
    IEnumerator _ArrowAnimation(float timer)
    {
        Vector3 pos = arrow.localPosition;
        pos.y = minArrowHeight;
        arrow.SetLocalPosition(pos);
        if (timer > 0)
        {
            // Move up
            float t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer;
                pos.y = Mathf.Lerp(minArrowHeight, maxArrowHeight, t);
                arrow.SetLocalPosition(pos);
                yield return null;
            }
            // Move down
            t = 0f;
            while (t < 1f)
            {
                t += Time.deltaTime / timer;
                pos.y = Mathf.Lerp(maxArrowHeight, minArrowHeight, t);
                arrow.SetLocalPosition(pos);
                yield return null;
            }
        }
        
        StartCoroutine(_ArrowAnimation(timer));
    }
}
