using System.Collections.Generic;
#if FIREBASE
using Firebase.Analytics;
#endif
#if SOOMLA
using Soomla.Highway;
#endif
using System;
#if UNITY_EDITOR
using UnityEditor;
#endif


using UnityEngine;
using UnityEngine.SceneManagement;

using URandom = UnityEngine.Random;
using SRandom = System.Random;

namespace Evvezo.Utils
{
    public class CustomEvent
    {
        public string eventName;
        public Dictionary<string, string> eventParams;

        public CustomEvent(string eventName)
        {
            this.eventName = eventName;
            this.eventParams = new Dictionary<string, string>();
        }

        public CustomEvent(string eventName, string key, string value)
        {
            this.eventName = eventName;
            this.eventParams = new Dictionary<string, string>();

            this.eventParams[key] = value;
        }

        public CustomEvent(string eventName, Dictionary<string, string> eventParams)
        {
            this.eventName = eventName;
            this.eventParams = eventParams;

            if (this.eventParams == null)
            {
                this.eventParams = new Dictionary<string, string>();
            }
        }
    }

    public class CustomEventInt
    {
        public string eventName;
        public Dictionary<string, int> eventParams;

        public CustomEventInt(string eventName)
        {
            this.eventName = eventName;
            this.eventParams = new Dictionary<string, int>();
        }

        public CustomEventInt(string eventName, string key, int value)
        {
            this.eventName = eventName;
            this.eventParams = new Dictionary<string, int>();

            this.eventParams[key] = value;
        }

        public CustomEventInt(string eventName, Dictionary<string, int> eventParams)
        {
            this.eventName = eventName;
            this.eventParams = eventParams;

            if (this.eventParams == null)
            {
                this.eventParams = new Dictionary<string, int>();
            }
        }
    }
}
