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
    public class GlobalData : MonoBehaviour
    {
        private static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

        void Awake()
        {
            DontDestroyOnLoad(gameObject);

            if (cache.ContainsKey(name))
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                cache[name] = gameObject;
            }
        }

        void Start()
        {

        }
    }
}
