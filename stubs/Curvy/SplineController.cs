// Stand-in for Curvy's FluffyUnderware.Curvy.Controllers.SplineController (stubs/Curvy): while playing it
// moves its object along Spline by Speed (units/s) each FixedUpdate, turned along the curve, and raises
// OnControlPointReached for every control point it passes and OnEndReached at the spline's end (where it stays).
// Position is in world units (Curvy's WorldUnits mode), as the game gives it distances.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy.Controllers
{
    public class SplineController : MonoBehaviour
    {
        public CurvySplineMoveEvent OnControlPointReached = new CurvySplineMoveEvent();
        public CurvySplineMoveEvent OnEndReached = new CurvySplineMoveEvent();

        float mDistance;
        bool mPlaying;

        public CurvySpline Spline { get; set; }
        public float Speed { get; set; }
        /// <summary>Start position, in world units (kept for the scene; the game sets Position itself).</summary>
        public float InitialPosition { get; set; }

        /// <summary>Distance from the spline's start in world units.</summary>
        public float AbsolutePosition
        {
            get { return mDistance; }
            set { mDistance = value; }
        }

        /// <summary>In world units, as AbsolutePosition.</summary>
        public float Position
        {
            get { return mDistance; }
            set { mDistance = value; }
        }

        public void Play() { mPlaying = true; }
        public void Stop() { mPlaying = false; }

        /// <summary>Continues on another spline at position (world units). The game always switches
        /// at once (duration 0), so no blend is made: the object is put there.</summary>
        public void SwitchTo(CurvySpline destinationSpline, float position, float duration)
        {
            Spline = destinationSpline;
            Position = position;
            if (destinationSpline.Length > 0)
            {
                transform.position = destinationSpline.InterpolateByDistance(mDistance);
                transform.rotation = destinationSpline.GetOrientationFast(destinationSpline.DistanceToTF(mDistance));
            }
        }

        protected virtual void Update() { }

        protected virtual void FixedUpdate()
        {
            CurvySpline spline = Spline;
            if (!mPlaying || spline == null) return;
            float len = spline.Length;
            if (len <= 0) return;
            float from = mDistance;
            float to = Math.Clamp(from + Speed * Time.fixedDeltaTime, 0f, len);
            mDistance = to;
            transform.position = spline.InterpolateByDistance(to);
            transform.rotation = spline.GetOrientationFast(spline.DistanceToTF(to));

            float lo = Math.Min(from, to), hi = Math.Max(from, to);
            List<CurvySplineSegment> passed = new List<CurvySplineSegment>();
            for (int i = 0; i < spline.ControlPointCount; i++)
            {
                float d = spline.DistanceAt(i);
                if (d > lo && d <= hi) passed.Add(spline.ControlPoints[i]);
            }
            if (to < from) passed.Reverse();
            foreach (CurvySplineSegment cp in passed)
            {
                if (!mPlaying || Spline != spline) return; // a handler stopped or switched the controller
                OnControlPointReached.Invoke(new CurvySplineMoveEventArgs(cp));
            }
            if (to >= len && from < len && mPlaying && Spline == spline)
                OnEndReached.Invoke(new CurvySplineMoveEventArgs(spline.ControlPoints[spline.ControlPointCount - 1]));
        }
    }
}
