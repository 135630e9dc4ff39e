/*
 * Places a gold pickup and its particle effect on a spline point, moving the gold child into one
 * lane at height 2 using the same lane offsets as the ball traps, for three or four lanes. Outside
 * release builds it also shows the point's appear time.
 */
using UnityEngine;

public class GoldItem : MonoBehaviour {

    public CSplinePoint customTrans;

    Transform goldTrans;
    bool isFourBall;
    public float timeAppear;
    TextMesh lbTimer;
    public ParticleSystem explore;

    // Use this for initialization
    public void Init()
    {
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

        isFourBall = customTrans.isFourBall;
        // The first child is the gold object; it is re-enabled on every Init so the item can be
        // placed again.
        goldTrans = transform.GetChild(0);
        goldTrans.gameObject.SetActive(true);

        // Three lanes use X -3.5, 0 and 3.5; four lanes use -3.75 to 3.75 in steps of 2.5. A line
        // with no matching case keeps the child's previous position.
        if (!isFourBall)
        {
            switch (customTrans.line)
            {
                case 0:
                    goldTrans.transform.SetLocalPosition(new Vector3(-3.5f, 2f, 0));
                    break;
                case 1:
                    goldTrans.transform.SetLocalPosition(new Vector3(0f, 2f, 0));
                    break;
                case 2:
                    goldTrans.transform.SetLocalPosition(new Vector3(3.5f, 2f, 0));
                    break;
            }
        }
        else
        {
            switch (customTrans.line)
            {
                case 0:
                    goldTrans.transform.SetLocalPosition(new Vector3(-3.75f, 2f, 0));
                    break;
                case 1:
                    goldTrans.transform.SetLocalPosition(new Vector3(-1.25f, 2f, 0));
                    break;
                case 2:
                    goldTrans.transform.SetLocalPosition(new Vector3(1.25f, 2f, 0));
                    break;
                case 3:
                    goldTrans.transform.SetLocalPosition(new Vector3(3.75f, 2f, 0));
                    break;
            }
        }
        // The particle effect is moved onto the gold's final position so it plays where the gold
        // is.
        explore.transform.localPosition = goldTrans.transform.localPosition;
    }
}
