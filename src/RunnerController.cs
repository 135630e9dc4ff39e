/*
 * Extends Curvy's SplineController with a shared Instance and a control-point hook that moves the
 * runner to the next track spline near the end of the current one.
 */
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using FluffyUnderware.DevTools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunnerController : SplineController {

    public static RunnerController Instance;

    [Section("Jump", true, false, 100)]




    public float JumpHeight = 20f;
    public float JumpSpeed = 0.5f;
    public AnimationCurve JumpCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public float Gravity = 10f;
    

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Called by Unity
    /// </summary>
    protected override void Update()
    {
    }

    IEnumerator _Jump()
    {
        yield return null;
    }

    /// <summary>
    /// Is called after a Spline went past a ControlPoint.
    /// </summary>
    /// <param name="e"></param>
    public void OnCPReached(CurvySplineMoveEventArgs e)
    {
        // The switch fires at the second-to-last control point, so a spline with 10 points
        // triggers it at index 8, before the end is reached.
        var index = Spline.ControlPoints.IndexOf(e.ControlPoint);
        if(index == Spline.ControlPoints.Count - 2)
        {
            InfiniteRun.Instance.SwitchSpline();
        }
    }

    public void OnEndCPReached(CurvySplineMoveEventArgs e)
    {
    }
    
}
