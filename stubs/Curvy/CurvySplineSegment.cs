// Stand-in for Curvy's FluffyUnderware.Curvy.CurvySplineSegment (stubs/Curvy): one control point, a child
// object of its CurvySpline. Moving it through these members marks the spline for re-measuring.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySplineSegment : MonoBehaviour
    {
        public CurvySpline Spline { get; internal set; }

        /// <summary>An orientation anchor for the road builder; the curve math ignores it.</summary>
        public bool OrientationAnchor { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; Changed(); }
        }

        public Vector3 localPosition
        {
            get { return transform.localPosition; }
            set { transform.localPosition = value; Changed(); }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; Changed(); }
        }

        void Changed() { if (Spline != null) Spline.SetDirty(); }

        /// <summary>Distance along the spline from its start to this control point.</summary>
        public float Distance { get { return Spline != null ? Spline.DistanceAt(Spline.ControlPoints.IndexOf(this)) : 0; } }

        /// <summary>Length of the segment that starts here (0 for the last control point).</summary>
        public float Length
        {
            get
            {
                if (Spline == null) return 0;
                int i = Spline.ControlPoints.IndexOf(this);
                return i < 0 || i >= Spline.ControlPointCount - 1 ? 0 : Spline.DistanceAt(i + 1) - Spline.DistanceAt(i);
            }
        }

        /// <summary>Removes this control point from its spline and destroys its object.</summary>
        public void Delete()
        {
            if (Spline != null) Spline.Remove(this);
            Spline = null;
            Destroy(gameObject);
        }
    }

    /// <summary>What a controller passes to its move events.</summary>
    public class CurvySplineMoveEventArgs : System.EventArgs
    {
        public readonly CurvySplineSegment ControlPoint;

        public CurvySplineMoveEventArgs(CurvySplineSegment controlPoint)
        {
            ControlPoint = controlPoint;
        }
    }

    [System.Serializable]
    public class CurvySplineMoveEvent : UnityEngine.Events.UnityEvent<CurvySplineMoveEventArgs> { }
}
