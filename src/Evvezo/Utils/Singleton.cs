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
    public abstract class Singleton<T> where T : new()
    {
        private static T singleton;

        protected Singleton()
        {
        }

        public static T Instance
        {
            get
            {
                if (singleton == null)
                    singleton = new T();

                return singleton;
            }
        }

        public static T instance
        {
            get
            {
                if (singleton == null)
                    singleton = new T();

                return singleton;
            }
        }
    }

    public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T singleton;

        public static bool IsInstanceValid()
        {
            return (singleton != null);
        }

        void Reset()
        {
            gameObject.name = typeof(T).Name;
        }

        public static T Instance
        {
            get
            {
                if (!Application.isPlaying)
                    return null;

                if (singleton == null)
                {
                    singleton = (T)FindObjectOfType(typeof(T));

                    if (singleton == null)
                    {
                        GameObject singletonObject = new GameObject();
                        singletonObject.name = "[@" + typeof(T).Name + "]";
                        singleton = singletonObject.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }

        public static T instance
        {
            get
            {
                if (!Application.isPlaying)
                    return null;

                if (singleton == null)
                {
                    singleton = (T)FindObjectOfType(typeof(T));

                    if (singleton == null)
                    {
                        GameObject singletonObject = new GameObject();
                        singletonObject.name = "[@" + typeof(T).Name + "]";
                        singleton = singletonObject.AddComponent<T>();
                    }
                }
                return singleton;
            }
        }
    }
}
