/*
 * Places a box at a spline point and bobs its Box child up and down without end. Init copies
 * position and rotation from customTrans and takes its lane as boxId. Outside release builds it
 * shows the appear time on a label. It then starts the bobbing loop, which runs until coroutines
 * on this object are stopped.
 */
using UnityEngine;
using System.Collections;

public class MisteryBox : MonoBehaviour
{
    public CSplinePoint customTrans;

    public Transform boxTrans;

    public int boxId;

    public float timeAppear;

    TextMesh lbTimer;

    public ParticleSystem explore;

    private const float maxBoxHeight = 3f;

    private const float minBoxHeight = 1f;

    public void Init()
    {
        boxId = customTrans.line;

        transform.position = customTrans.position;
        transform.rotation = customTrans.rotation;

        explore = transform.Find("Explore").gameObject.GetComponent<ParticleSystem>();

        lbTimer = transform.Find("TimeAppear").gameObject.GetComponent<TextMesh>();

        if (!GSetting.IsRelease)
        {
            timeAppear = customTrans.timeAppear;
            lbTimer.gameObject.SetActive(true);
            lbTimer.text = timeAppear.ToString();
        }
        else
        {
            lbTimer.gameObject.SetActive(false);
        }

        boxTrans = transform.Find("Box");

        boxTrans.gameObject.SetActive(true);

        // Stops a loop left from an earlier Init, so a reused box does not run two bobbing loops
        // at once.
        StopAllCoroutines();
        StartCoroutine(_BoxAnimation(0.5f));
    }

    IEnumerator _BoxAnimation(float timer)
    {
        Vector3 pos = boxTrans.localPosition;
        pos.y = minBoxHeight;
        boxTrans.SetLocalPosition(pos);

        if (timer > 0)
        {
            var timeStart = 0f;

            var alpha = 0f;

            while (alpha < 1)
            {
                // With timer 0.5 and 0.02 s frames, alpha grows by 0.04 a frame, so the rise takes
                // about 25 frames; Lerp clamps any overshoot past 1.
                timeStart += Time.deltaTime / timer;
                alpha = timeStart;
                pos.y = Mathf.Lerp(minBoxHeight, maxBoxHeight, alpha);
                boxTrans.SetLocalPosition(pos);
                yield return null;
            }

            timeStart = 0f;
            alpha = 0f;

            while (alpha < 1)
            {
                timeStart += Time.deltaTime / timer;
                alpha = timeStart;
                pos.y = Mathf.Lerp(maxBoxHeight, minBoxHeight, alpha);
                boxTrans.SetLocalPosition(pos);
                yield return null;
            }
        }

        // After a full rise and fall this loop ends and a fresh copy starts.
        StartCoroutine(_BoxAnimation(timer));
    }
}
