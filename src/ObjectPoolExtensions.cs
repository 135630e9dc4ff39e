/*
 * Keeps a list of inactive copies for each prefab and a map from each handed-out copy back to its
 * prefab. CreatePool fills a prefab's list up to a size. Spawn takes from the end of that list, or
 * instantiates a copy when the list has none. Recycle uses the copy-to-prefab map to put the copy
 * back; an object that map does not hold is destroyed instead. Both maps are static, so the pools
 * outlive scenes even when the copies in them do not.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pool: CreatePool makes inactive copies of a prefab, Spawn hands out a recycled copy (or a
/// new one) active, Recycle deactivates a spawned copy and keeps it for the next Spawn. Copies that
/// were destroyed with their scene are skipped.
/// </summary>
public static class ObjectPoolExtensions
{
    /// <summary>
    /// Maps a prefab to its idle, inactive copies, used as a stack: the last copy recycled is the
    /// first one spawned again.
    /// </summary>
    static readonly Dictionary<Component, List<Component>> pooled = new Dictionary<Component, List<Component>>();
    /// <summary>
    /// Maps each active copy to the prefab it came from; an entry exists only between Spawn and
    /// Recycle.
    /// </summary>
    static readonly Dictionary<Component, Component> spawned = new Dictionary<Component, Component>();

    public static void CreatePool<T>(this T prefab, int initialPoolSize) where T : Component
    {
        if (!pooled.ContainsKey(prefab)) pooled[prefab] = new List<Component>();
        List<Component> list = pooled[prefab];
        // Unity's bool conversion is false for destroyed objects, so dead copies are dropped
        // before counting; e.g. a list of 5 with 2 destroyed and a size of 8 ends up with 5 new
        // copies.
        list.RemoveAll(c => !c);
        // The list only grows: a size below the current count removes nothing.
        while (list.Count < initialPoolSize)
        {
            T obj = Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
            obj.gameObject.SetActive(false);
            list.Add(obj);
        }
    }

    public static T Spawn<T>(this T prefab) where T : Component
    {
        T obj = null;
        List<Component> list;
        if (pooled.TryGetValue(prefab, out list))
        {
            // With T a Component, == null uses Unity's equality, so entries that are destroyed or
            // not a T are popped and passed over until a live one turns up or the list is empty.
            while (obj == null && list.Count > 0)
            {
                obj = list[list.Count - 1] as T;
                list.RemoveAt(list.Count - 1);
            }
        }
        if (obj == null)
        {
            obj = Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
        }
        // Recorded for fresh copies too, so Recycle can return any spawned copy to this prefab's
        // list, creating the list if CreatePool was never called.
        spawned[obj] = prefab;
        obj.gameObject.SetActive(true);
        return obj;
    }

    public static void Recycle<T>(this T obj) where T : Component
    {
        Component prefab;
        // Finds only copies handed out by Spawn and not yet recycled; recycling the same copy a
        // second time, or passing an object that was never spawned, reaches Destroy below.
        if (spawned.TryGetValue(obj, out prefab))
        {
            spawned.Remove(obj);
            obj.gameObject.SetActive(false);
            if (!pooled.ContainsKey(prefab)) pooled[prefab] = new List<Component>();
            pooled[prefab].Add(obj);
        }
        else
        {
            // Destroys the whole GameObject, not just the component, and Unity carries it out
            // after the current frame's update.
            Object.Destroy(obj.gameObject);
        }
    }
}

/// <summary>
/// The presets SetAnchor knows; any value it does not match is treated as StretchAll.
/// </summary>
public enum AnchorPresets
{
    VertStretchCenter,
    HorStretchMiddle,
    StretchAll
}

public static class TransformExtensions
{
    public static void SetLocalPosition(this Transform trans, Vector3 pos)
    {
        trans.localPosition = pos;
    }

    public static void SetRotation(this Transform trans, Vector3 euler, Space space = Space.Self)
    {
        // Any Space other than World sets the local angles.
        if (space == Space.World) trans.eulerAngles = euler;
        else trans.localEulerAngles = euler;
    }

    public static void SetScale(this Transform trans, float scale)
    {
        trans.localScale = new Vector3(scale, scale, scale);
    }

    public static void SetScale(this Transform trans, Vector3 scale)
    {
        trans.localScale = scale;
    }

    /// <summary>Sets the anchors of a preset, the pivot at the anchors' middle and the offset as anchoredPosition.</summary>
    public static void SetAnchor(this RectTransform trans, AnchorPresets preset, int offsetX, int offsetY)
    {
        Vector2 min, max;
        switch (preset)
        {
            case AnchorPresets.VertStretchCenter:
                min = new Vector2(0.5f, 0);
                max = new Vector2(0.5f, 1);
                break;
            case AnchorPresets.HorStretchMiddle:
                min = new Vector2(0, 0.5f);
                max = new Vector2(1, 0.5f);
                break;
            default:
                min = new Vector2(0, 0);
                max = new Vector2(1, 1);
                break;
        }
        trans.anchorMin = min;
        trans.anchorMax = max;
        // Each of the three presets gives a pivot of (0.5, 0.5): e.g. HorStretchMiddle gives ((0 +
        // 1) / 2, (0.5 + 0.5) / 2).
        trans.pivot = new Vector2((min.x + max.x) / 2, (min.y + max.y) / 2);
        // The offsets are measured from the anchors to the pivot; sizeDelta is left as it was.
        trans.anchoredPosition = new Vector2(offsetX, offsetY);
    }
}
