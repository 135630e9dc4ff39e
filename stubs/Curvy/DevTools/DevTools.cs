// Stand-in for FluffyUnderware.DevTools (stubs/Curvy/DevTools), the helper library shipped with Curvy:
// the inspector attributes the game puts on fields, a small stopwatch and a random sign.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FluffyUnderware.DevTools
{
    // Inspector hints only; the editor is not here, so they do nothing.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class PositiveAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MinAttribute : Attribute
    {
        public MinAttribute(float minValue) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SectionAttribute : Attribute
    {
        public SectionAttribute(string label, bool expanded = true, bool sorted = false, int order = 0) { }
    }

    /// <summary>Times a Start..Stop span (the game only starts and stops it; nothing reads it).</summary>
    public class TimeMeasure
    {
        readonly Stopwatch mWatch = new Stopwatch();

        public TimeMeasure(int size) { }

        public void Start() { mWatch.Restart(); }

        public void Stop() { mWatch.Stop(); }
    }

    public static class DTUtility
    {
        /// <summary>-1 or 1 with equal chance, from Unity's random generator.</summary>
        public static int RandomSign()
        {
            return UnityEngine.Random.value < 0.5f ? -1 : 1;
        }
    }
}
