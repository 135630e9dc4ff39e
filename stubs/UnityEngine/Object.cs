// Stand-in for Unity's UnityEngine.Object, Component, Behaviour, MonoBehaviour and GameObject: object life, components and messages run by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = !a, bn = !b; return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object o) => Destroy(o, 0);
        public static void Destroy(Object o, float t) { if (o) EngineHost.ScheduleDestroy(o, t); }
        public static void DestroyImmediate(Object o) { if (o) EngineHost.DestroyNow(o); }
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keep = true;
        }
        public static Object FindObjectOfType(Type t) => EngineHost.Find(t, true).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object Instantiate(Object o, Vector3 pos, Quaternion rot) => EngineHost.Clone(o, pos, rot, null);
        public static T Instantiate<T>(T o, Vector3 pos, Quaternion rot) where T : Object => (T)EngineHost.Clone(o, pos, rot, null);
    }

    public class Component : Object
    {
        internal GameObject go;
        internal int fillDepth;
        internal bool filled;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set { if (go != null) go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled { get => _enabled; set { if (_enabled == value) return; _enabled = value; EngineHost.Sync(this); } }
        public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
        public void Invoke(string method, float delay) => EngineHost.AddInvoke(this, method, delay);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf_ = true, keep, asset;
        public string tag = "Untagged";
        public bool isStatic;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, EngineHost.assetDepth > 0) { }
        internal GameObject(string name, bool asAsset)
        {
            this.name = name; asset = asAsset;
            components.Add(new Transform { go = this });
            EngineHost.Register(this);
        }
        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelf_;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) { if (!t.go.activeSelf_) return false; if (t.parent == null) return !t.go.asset && !destroyed; }
                return false;
            }
        }
        public void SetActive(bool value)
        {
            if (activeSelf_ == value) return;
            activeSelf_ = value;
            EngineHost.SyncTree(this);
        }
        public Component AddComponent(Type t) => EngineHost.AddComponent(this, t);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component GetComponent(Type t)
        {
            foreach (var c in components) if (t.IsInstanceOfType(c)) return c;
            // A type not found here is added and returned when it is a concrete, non-base
            // Component type and the object is not destroyed, unlike Unity, where GetComponent
            // gives null for a missing component.
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || destroyed) return null;
            return AddComponent(t);
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            void Walk(Transform t)
            {
                if (!includeInactive && !t.go.activeInHierarchy && !t.go.asset) return;
                list.AddRange(t.go.components.OfType<T>());
                foreach (var c in t.children) Walk(c);
            }
            Walk(transform);
            return list.ToArray();
        }
        /// <summary>
        /// Any tag string is accepted here, and one on no object gives an empty array, unlike
        /// Unity, which throws a UnityException for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.AllObjects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }
}
