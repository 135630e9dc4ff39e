// Stand-in for Unity's UnityEngine.UI (Graphic, Text, Image, Button, ScrollRect, CanvasRenderer), UnityEngine.Events,
// UnityEngine.U2D.SpriteAtlas, UnityEngine.Rendering.ShadowCastingMode and the namespaces the game only imports. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    [Serializable]
    public abstract class UnityEventBase
    {
        // Persistent calls, as a scene or prefab stores them (target, method name, public or not); Instantiate points
        // a copy's calls at the copy of their target (EngineHost.AddPersistentListener).
        internal List<(Object target, string method)> persistent = new List<(Object, string)>();
        protected void InvokePersistent()
        {
            foreach (var (t, m) in persistent.ToArray())
                t.GetType().GetMethod(m, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(t, null);
        }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => calls.Add(a);
        public void Invoke() { InvokePersistent(); foreach (var a in calls.ToArray()) a(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        /// <summary>
        /// This stub does not run persistent calls here, as the parameterless Invoke does; Unity
        /// runs them for both kinds of event.
        /// </summary>
        public void Invoke(T0 arg) { foreach (var a in calls.ToArray()) a(arg); }
    }
}

namespace UnityEngine
{
    public class CanvasRenderer : Component
    {
        float alpha = 1;
        public void SetAlpha(float a) => alpha = a;
    }
}

namespace UnityEngine.UI
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        public CanvasRenderer canvasRenderer => gameObject.GetComponent<CanvasRenderer>();
        // No tweening here: the target alpha is applied at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
    }
    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1;
        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        /// <summary>
        /// An unknown name gets a new blank 2×2 sprite, which is cached under that name; Unity
        /// returns null for a sprite the atlas does not hold.
        /// </summary>
        public Sprite GetSprite(string name) => sprites.TryGetValue(name, out var s) ? s : sprites[name] = Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
    }
}

namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly } }
namespace UnityEngine.SceneManagement { internal static class Placeholder { } }
namespace UnityEngine.Networking { internal static class Placeholder { } }
namespace UnityEngine.EventSystems { internal static class Placeholder { } }
