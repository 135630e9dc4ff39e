/*
 * Cycles a runner through the Curvy splines in ListSplines in order. SwitchSpline advances
 * TrackSpline to the next entry, wrapping from the last back to the first, and moves the shared
 * RunnerController onto it. CSplinePoint is the placement record that spawned items read. Instance
 * is set by the first InfiniteTest to wake.
 */
using UnityEngine;
using System.Collections.Generic;
using FluffyUnderware.Curvy;

public class CSplinePoint
{
    public int roadId = 0;

    public int roadType = 0;

    public float timeAppear = 0;

    public float distance = 0;

    public Vector3 position;

    public bool isRightSide;

    public Quaternion rotation;

    public int line = 0;

    public bool isFourBall = false;

    /// <summary>
    /// Ball Init reads index 0 as the ball's true colour, so this list needs at least one entry
    /// before those balls are set up.
    /// </summary>
    public List<Color> listColor = new List<Color>();

    public ObstascleType obstascleType;
}

public class SwitchLineNumber
{
    public float StartDistance;

    public int LineNumber;
}

public class SwitchColor
{
    public float Distance = 0f;

    public List<Color> Colors = new List<Color>();

    public bool isSwitched = false;
}

public class SplineSetting
{
    public float StartTime;
    public float EndTime;
    public float JumpTime;
    public float StartDistance;
    public float EndDistance;
    public float CurvationX;
    public float CurvationY;
    public float CurvationZ;
    public float CPStepSize;
    public int HeadCP;
    public int TailCP;
    public int TotalCP;
    public int Sections;
    public int SectionCPCount;
}

public class InfiniteTest : MonoBehaviour
{
    public static InfiniteTest Instance;

    //list cac Spline
    public List<CurvySpline> ListSplines;
    public CurvySpline TrackSpline;
    public RunnerController Controller;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    //Return Next Spline
    CurvySpline GetNextSpline(CurvySpline currSpline)
    {
        // A spline not in the list gives -1, which is advanced to 0, so the first spline is used;
        // with three splines, index 2 wraps to 0.
        int index = ListSplines.IndexOf(currSpline);

        if (index != ListSplines.Count - 1)
        {
            Debug.Log("Case 1");
            index++;
        }
        else
        {
            Debug.Log("Case 2");
            index = 0;
        }

        return ListSplines[index];
    }

    CSplinePoint GetStartPoint(CurvySpline spline)
    {
        CSplinePoint point = new CSplinePoint();
        Vector3 position = spline.InterpolateByDistance(0f);
        // Searches the whole spline for the TF nearest the distance-0 position, which is the
        // parameter the orientation lookup needs.
        float tf = spline.GetNearestPointTF(position, 0, -1);
        Quaternion orient = spline.GetOrientationFast(tf);
        point.position = position;
        point.rotation = orient;
        point.distance = 0;
        return point;
    }

    public void SwitchSpline()
    {
        TrackSpline = GetNextSpline(TrackSpline); //Update Current Spline
        CSplinePoint p = GetStartPoint(TrackSpline);

        RunnerController.Instance.SwitchTo(TrackSpline, 0f, 0f);

        Debug.Log(RunnerController.Instance.transform.position);
    }
}
