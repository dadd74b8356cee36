using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates the bubbles that float over map objects: each bubble type is a prefab registered under
/// its Resources path, instantiated under the bubble canvas (canvasRectTransform) and kept per
/// target object, so asking again for the same target gives the same bubble.
/// </summary>
public static class BubbleExtension
{
    private static Dictionary<Type, string> _resourcePaths = new Dictionary<Type, string>();
    private static Dictionary<Type, Dictionary<GameObject, Component>> _bubbles = new Dictionary<Type, Dictionary<GameObject, Component>>();

    /// <summary>
    /// Space kept free at the canvas edges by bubbles that use padding.
    /// </summary>
    public static RectOffset padding = new RectOffset(20, 20, 20, 20);

    /// <summary>
    /// Canvas the bubbles are laid out in; set by the UI that hosts them.
    /// </summary>
    public static RectTransform canvasRectTransform { get; set; }

    /// <summary>
    /// Bubbles go under this holder, which covers the given canvas; a holder without a
    /// RectTransform leaves the canvas itself as their parent.
    /// </summary>
    public static void SetBubbleParent(this Transform holder, Canvas canvas)
    {
        canvasRectTransform = holder as RectTransform ?? canvas.GetComponent<RectTransform>();
    }

    public static void RegisterBubbleResoucePath<T>(string path) where T : Bubble<T>
    {
        _resourcePaths[typeof(T)] = path;
    }

    public static T Bubble<T>(this GameObject target) where T : Bubble<T>
    {
        if (target == null)
        {
            return null;
        }
        Dictionary<GameObject, Component> bubbles;
        if (!_bubbles.TryGetValue(typeof(T), out bubbles))
        {
            bubbles = new Dictionary<GameObject, Component>();
            _bubbles.Add(typeof(T), bubbles);
        }
        Component cached;
        if (bubbles.TryGetValue(target, out cached))
        {
            if (cached != null)
            {
                return (T)cached;
            }
            bubbles.Remove(target);
        }

        string path;
        if (!_resourcePaths.TryGetValue(typeof(T), out path))
        {
            MTDebug.LogError("[BubbleExtension] No resource path registered for " + typeof(T).Name);
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            MTDebug.LogError("[BubbleExtension] Bubble prefab not found: " + path);
            return null;
        }
        GameObject bubbleObj = UnityEngine.Object.Instantiate(prefab);
        if (canvasRectTransform != null)
        {
            bubbleObj.transform.SetParent(canvasRectTransform, false);
        }
        T bubble = bubbleObj.GetComponent<T>();
        if (bubble == null)
        {
            bubble = bubbleObj.AddComponent<T>();
        }
        bubble.target = target;
        // Bubbles start hidden; showing one is up to its own calls.
        bubbleObj.SetActive(false);
        bubbles[target] = bubble;
        return bubble;
    }
}
