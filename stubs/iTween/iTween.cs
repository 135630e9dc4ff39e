// Stand-in for the free iTween tweening script (stubs/iTween), global namespace: MoveTo adds an iTween
// component to the target that, after "delay" seconds, moves it to "position" (or the given "x"/"y"/"z";
// the rest stays) over "time" seconds (default 1) in world or, with "islocal", local space, eased by
// "easetype" (default easeOutExpo), then removes itself. A new MoveTo on the same object replaces a running one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInExpo, easeOutExpo }

    static readonly Dictionary<GameObject, iTween> sRunning = new Dictionary<GameObject, iTween>();

    Hashtable mArgs;
    float mTime = 1f, mDelay, mElapsed;
    bool mLocal, mStarted;
    EaseType mEase = EaseType.easeOutExpo;
    Vector3 mFrom, mTo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable h = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween old;
        if (sRunning.TryGetValue(target, out old) && old != null) old.Stop();
        iTween tween = target.AddComponent<iTween>();
        tween.mArgs = args;
        if (args.Contains("time")) tween.mTime = Convert.ToSingle(args["time"]);
        if (args.Contains("delay")) tween.mDelay = Convert.ToSingle(args["delay"]);
        if (args.Contains("islocal")) tween.mLocal = Convert.ToBoolean(args["islocal"]);
        if (args.Contains("easetype"))
        {
            object e = args["easetype"];
            tween.mEase = e is EaseType ? (EaseType)e : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
        }
        sRunning[target] = tween;
    }

    void Stop()
    {
        if (sRunning.ContainsKey(gameObject) && sRunning[gameObject] == this) sRunning.Remove(gameObject);
        enabled = false;
        Destroy(this);
    }

    Vector3 Current
    {
        get { return mLocal ? transform.localPosition : transform.position; }
        set { if (mLocal) transform.localPosition = value; else transform.position = value; }
    }

    void Update()
    {
        if (mArgs == null) return;
        if (mDelay > 0) { mDelay -= Time.deltaTime; return; }
        if (!mStarted)
        {
            mStarted = true;
            mFrom = Current;
            mTo = mArgs.Contains("position") ? (Vector3)mArgs["position"] : mFrom;
            if (mArgs.Contains("x")) mTo.x = Convert.ToSingle(mArgs["x"]);
            if (mArgs.Contains("y")) mTo.y = Convert.ToSingle(mArgs["y"]);
            if (mArgs.Contains("z")) mTo.z = Convert.ToSingle(mArgs["z"]);
        }
        mElapsed += Time.deltaTime;
        float t = mTime > 0 ? Math.Min(1f, mElapsed / mTime) : 1f;
        if (t >= 1f)
        {
            Current = mTo;
            Stop();
            return;
        }
        Current = Vector3.Lerp(mFrom, mTo, Ease(t));
    }

    float Ease(float t)
    {
        switch (mEase)
        {
            case EaseType.easeInExpo: return (float)Math.Pow(2, 10 * (t - 1));
            case EaseType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
            default: return t;
        }
    }
}
