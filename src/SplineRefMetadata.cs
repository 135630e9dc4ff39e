/*
 * Curvy metadata storing a referenced spline, control point and options text.
 */
using UnityEngine;
using FluffyUnderware.Curvy;

public class SplineRefMetadata : MonoBehaviour, ICurvyMetadata
{
    public CurvySpline Spline;

    public CurvySplineSegment CP;

    public string Options;
}
