// Stand-in for Curvy's FluffyUnderware.Curvy.CurvySpline (stubs/Curvy): an open spline whose control points
// are CurvySplineSegment child objects. The curve is a uniform Catmull-Rom through every control point
// (end tangents mirrored), measured by sampling; positions are world positions of the control points.
// TF is Curvy's relative position: segment index + local parameter, divided by the segment count.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public interface ICurvyMetadata { }

    public class CurvySpline : MonoBehaviour
    {
        const int Steps = 20; // samples per segment

        readonly List<CurvySplineSegment> mControlPoints = new List<CurvySplineSegment>();
        bool mDirty = true;
        Vector3[] mCP = new Vector3[0];   // control point positions of the cache
        float[] mDist = new float[] { 0 }; // arc length at each sample, mDist[seg * Steps + s]
        int mCreated;

        public List<CurvySplineSegment> ControlPoints { get { return mControlPoints; } }
        public int ControlPointCount { get { return mControlPoints.Count; } }
        /// <summary>Number of segments (control points minus one).</summary>
        public int Count { get { return Math.Max(0, mControlPoints.Count - 1); } }
        public float Length { get { Cache(); return mDist[mDist.Length - 1]; } }

        /// <summary>Adds a control point at the end.</summary>
        public CurvySplineSegment Add() { return InsertAt(mControlPoints.Count); }

        /// <summary>Inserts a control point after controlPoint; null appends it at the end.</summary>
        public CurvySplineSegment InsertAfter(CurvySplineSegment controlPoint)
        {
            return InsertAt(controlPoint == null ? mControlPoints.Count : mControlPoints.IndexOf(controlPoint) + 1);
        }

        CurvySplineSegment InsertAt(int index)
        {
            GameObject go = new GameObject("CP" + (mCreated++).ToString("D4"));
            go.transform.SetParent(transform);
            CurvySplineSegment cp = go.AddComponent<CurvySplineSegment>();
            cp.Spline = this;
            // a new point starts where its predecessor is, until the caller places it
            if (index > 0) go.transform.position = mControlPoints[index - 1].transform.position;
            mControlPoints.Insert(index, cp);
            SetDirty();
            return cp;
        }

        internal void Remove(CurvySplineSegment cp)
        {
            mControlPoints.Remove(cp);
            SetDirty();
        }

        internal void SetDirty() { mDirty = true; }

        /// <summary>Recomputes the sampled curve.</summary>
        public void Refresh()
        {
            mDirty = true;
            Cache();
        }

        void Cache()
        {
            if (!mDirty) return;
            mDirty = false;
            int n = mControlPoints.Count;
            mCP = new Vector3[n];
            for (int i = 0; i < n; i++) mCP[i] = mControlPoints[i].transform.position;
            int segs = Math.Max(0, n - 1);
            mDist = new float[segs * Steps + 1];
            Vector3 prev = n > 0 ? mCP[0] : Vector3.zero;
            for (int k = 1; k < mDist.Length; k++)
            {
                Vector3 p = Eval((k - 1) / Steps, (float)((k - 1) % Steps + 1) / Steps);
                mDist[k] = mDist[k - 1] + Len(p - prev);
                prev = p;
            }
        }

        static float Len(Vector3 v) { return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z); }

        Vector3 P(int i)
        {
            int n = mCP.Length;
            if (i < 0) return mCP[0] * 2f - mCP[Math.Min(1, n - 1)];
            if (i >= n) return mCP[n - 1] * 2f - mCP[Math.Max(0, n - 2)];
            return mCP[i];
        }

        // point on segment seg at local parameter t (0..1)
        Vector3 Eval(int seg, float t)
        {
            Vector3 p0 = P(seg - 1), p1 = P(seg), p2 = P(seg + 1), p3 = P(seg + 2);
            float t2 = t * t, t3 = t2 * t;
            return (p1 * 2f + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * t2 + (p1 * 3f - p0 - p2 * 3f + p3) * t3) * 0.5f;
        }

        Vector3 Tangent(int seg, float t)
        {
            Vector3 p0 = P(seg - 1), p1 = P(seg), p2 = P(seg + 1), p3 = P(seg + 2);
            return ((p2 - p0) + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (2f * t) + (p1 * 3f - p0 - p2 * 3f + p3) * (3f * t * t)) * 0.5f;
        }

        // TF -> segment and local parameter
        void Split(float tf, out int seg, out float t)
        {
            int segs = Count;
            float u = Math.Clamp(tf, 0f, 1f) * segs;
            seg = Math.Min((int)Math.Floor(u), Math.Max(0, segs - 1));
            t = u - seg;
        }

        /// <summary>Arc length from the start to control point i.</summary>
        internal float DistanceAt(int i) { Cache(); return mDist[Math.Min(i * Steps, mDist.Length - 1)]; }

        /// <summary>TF of the point at the given distance along the curve.</summary>
        public float DistanceToTF(float distance)
        {
            Cache();
            if (Count == 0) return 0;
            float d = Math.Clamp(distance, 0f, mDist[mDist.Length - 1]);
            int lo = 0, hi = mDist.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (mDist[mid] <= d) lo = mid; else hi = mid;
            }
            float span = mDist[hi] - mDist[lo];
            float frac = span > 0 ? (d - mDist[lo]) / span : 0;
            return (lo + frac) / Steps / Count;
        }

        /// <summary>Position on the curve at TF.</summary>
        public Vector3 Interpolate(float tf)
        {
            Cache();
            if (mCP.Length == 0) return transform.position;
            if (mCP.Length == 1) return mCP[0];
            int seg; float t;
            Split(tf, out seg, out t);
            return Eval(seg, t);
        }

        /// <summary>Position at the given distance (world units) from the start.</summary>
        public Vector3 InterpolateByDistance(float distance) { return Interpolate(DistanceToTF(distance)); }

        /// <summary>TF of the curve point nearest to p, searched between control points startCP and endCP (-1: last).</summary>
        public float GetNearestPointTF(Vector3 p, int startCP = 0, int endCP = -1)
        {
            Cache();
            int segs = Count;
            if (segs == 0) return 0;
            int k0 = Math.Clamp(startCP, 0, segs) * Steps;
            int k1 = (endCP < 0 ? segs : Math.Clamp(endCP, 0, segs)) * Steps;
            float best = float.MaxValue, bestU = k0;
            Vector3 a = Sample(k0);
            for (int k = k0; k < k1; k++)
            {
                Vector3 b = Sample(k + 1), ab = b - a, ap = p - a;
                float l2 = ab.x * ab.x + ab.y * ab.y + ab.z * ab.z;
                float s = l2 > 0 ? Math.Clamp((ap.x * ab.x + ap.y * ab.y + ap.z * ab.z) / l2, 0f, 1f) : 0f;
                float d = Len(ap - ab * s);
                if (d < best) { best = d; bestU = k + s; }
                a = b;
            }
            return bestU / Steps / segs;
        }

        Vector3 Sample(int k) { return k % Steps == 0 && k / Steps < mCP.Length ? mCP[k / Steps] : Eval(k / Steps, (float)(k % Steps) / Steps); }

        /// <summary>Rotation looking along the curve's tangent at TF, world up kept (no roll).</summary>
        public Quaternion GetOrientationFast(float tf)
        {
            Cache();
            if (mCP.Length < 2) return Quaternion.identity;
            int seg; float t;
            Split(tf, out seg, out t);
            Vector3 d = Tangent(seg, t);
            if (Len(d) < 1e-6f) d = mCP[seg + 1] - mCP[seg];
            float yaw = (float)(Math.Atan2(d.x, d.z) * 180.0 / Math.PI);
            float pitch = (float)(-Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180.0 / Math.PI);
            return Quaternion.Euler(pitch, yaw, 0f);
        }
    }
}
