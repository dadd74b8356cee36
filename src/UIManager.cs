using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;

/// <summary>
/// Root of the game's UI. It keeps one holder per UIHolderType (HUD, boxes, effects, prompts),
/// the single-instance cache of UI objects, the popup dimmer, the loading overlay, and answers the
/// device's back key. It lives across scenes; the holders are lent to the current scene's canvas.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    private const string ESCAPE_TAG = "IEscape";

    private Dictionary<UIHolderType, Transform> _holders;

    /// <summary>
    /// One object per type. Objects that are not UICacheInfo (the popup panels) count as scene
    /// objects and go with ResetUIHierarchy.
    /// </summary>
    private Dictionary<Type, Component> _cacheObjects = new Dictionary<Type, Component>();

    private GameObject _loadingOverlay;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        InitHolders();
    }

    /// <summary>
    /// Builds the holders on first use, in the order of UIHolderType so later ones draw on top,
    /// and puts the popup dimmer into the box holder.
    /// </summary>
    private void InitHolders()
    {
        if (_holders != null)
        {
            return;
        }
        _holders = new Dictionary<UIHolderType, Transform>();
        foreach (UIHolderType type in Enum.GetValues(typeof(UIHolderType)))
        {
            GameObject holder = new GameObject(type.ToString());
            RectTransform rect = holder.AddComponent<RectTransform>();
            rect.SetParent(transform, false);
            Stretch(rect);
            _holders.Add(type, rect);
        }

        GameObject overlay = new GameObject("UIBoxOverlay");
        RectTransform overlayRect = overlay.AddComponent<RectTransform>();
        overlayRect.SetParent(_holders[UIHolderType.Box], false);
        Stretch(overlayRect);
        overlay.AddComponent<UIBoxOverlay>();
        // Hidden until a box asks for it.
        overlay.SetActive(false);
    }

    private static void Stretch(RectTransform rect)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;
    }

    public Transform GetHolderByType(UIHolderType type)
    {
        InitHolders();
        return _holders[type];
    }

    public void AddToHolder(UIHolderType type, Transform child, bool worldPositionStays = true)
    {
        child.SetParent(GetHolderByType(type), worldPositionStays);
    }

    /// <summary>
    /// Registers obj as the one instance of its type. Returns false when another live object of
    /// that type is already cached; registering the cached object again returns true. A UICacheInfo
    /// object is moved into its holder.
    /// </summary>
    public bool AddCacheGameObject<T>(T obj) where T : Component
    {
        return AddCacheGameObject(typeof(T), obj);
    }

    public bool AddCacheGameObject(Type type, Component obj)
    {
        Component cached;
        if (_cacheObjects.TryGetValue(type, out cached) && cached != null)
        {
            return cached == obj;
        }
        _cacheObjects[type] = obj;

        UICacheInfo info = obj as UICacheInfo;
        if (info != null)
        {
            Transform holder = GetHolderByType(info.HolderType());
            Transform cacheTransform = info.CacheGameObject().transform;
            if (cacheTransform.parent != holder)
            {
                cacheTransform.SetParent(holder, false);
            }
        }
        return true;
    }

    public T GetCacheGameObject<T>() where T : Component
    {
        return GetCacheGameObject(typeof(T)) as T;
    }

    /// <summary>
    /// Forgets obj as the cached object of its type, so that the next request for the type makes a
    /// new one.
    /// </summary>
    public void RemoveCacheGameObject(Type type, Component obj)
    {
        Component cached;
        if (_cacheObjects.TryGetValue(type, out cached) && cached == obj)
        {
            _cacheObjects.Remove(type);
        }
    }

    public Component GetCacheGameObject(Type type)
    {
        Component cached;
        if (type != null && _cacheObjects.TryGetValue(type, out cached))
        {
            if (cached != null)
            {
                return cached;
            }
            _cacheObjects.Remove(type);
        }
        return null;
    }

    /// <summary>
    /// The holders are drawn by the given scene canvas until ResetUIHierarchy takes them back.
    /// </summary>
    public void SetCanvas(Canvas canvas)
    {
        InitHolders();
        foreach (UIHolderType type in Enum.GetValues(typeof(UIHolderType)))
        {
            _holders[type].SetParent(canvas.transform, false);
        }
    }

    /// <summary>
    /// Called before the scene changes: everything in the holders that is not a global cached
    /// object is destroyed, and the holders come back under this object so the scene unload does not
    /// take them along.
    /// </summary>
    public void ResetUIHierarchy()
    {
        InitHolders();
        HashSet<GameObject> globals = new HashSet<GameObject>();
        List<Type> dropped = new List<Type>();
        foreach (KeyValuePair<Type, Component> pair in _cacheObjects)
        {
            UICacheInfo info = pair.Value as UICacheInfo;
            if (pair.Value != null && info != null && info.GlobalCache())
            {
                globals.Add(info.CacheGameObject());
            }
            else
            {
                dropped.Add(pair.Key);
            }
        }
        foreach (Type type in dropped)
        {
            _cacheObjects.Remove(type);
        }

        foreach (UIHolderType type in Enum.GetValues(typeof(UIHolderType)))
        {
            Transform holder = _holders[type];
            for (int i = holder.childCount - 1; i >= 0; i--)
            {
                GameObject child = holder.GetChild(i).gameObject;
                if (!globals.Contains(child))
                {
                    Destroy(child);
                }
            }
            holder.SetParent(transform, false);
        }
    }

    /// <summary>
    /// Blocks all input while a loading screen runs.
    /// </summary>
    public void ShowUILoadingOverlay()
    {
        if (_loadingOverlay == null)
        {
            _loadingOverlay = new GameObject("UILoadingOverlay");
            RectTransform rect = _loadingOverlay.AddComponent<RectTransform>();
            rect.SetParent(transform, false);
            Stretch(rect);
            _loadingOverlay.AddComponent<UILoadingOverlay>();
        }
        _loadingOverlay.transform.SetAsLastSibling();
        _loadingOverlay.SetActive(true);
    }

    public void HideUILoadingOverlay()
    {
        if (_loadingOverlay != null)
        {
            _loadingOverlay.SetActive(false);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnEscape();
        }
    }

    /// <summary>
    /// The back key goes to the first that takes it: a popup still loading, the topmost open box,
    /// then the other objects tagged "IEscape". When none does, the map offers to quit the game.
    /// </summary>
    private void OnEscape()
    {
        if (_loadingOverlay != null && _loadingOverlay.activeSelf)
        {
            return;
        }

        PopupPanelManager popupPanelManager = GetCacheGameObject<PopupPanelManager>();
        if (popupPanelManager != null && popupPanelManager.CanEscape())
        {
            return;
        }

        Transform boxHolder = GetHolderByType(UIHolderType.Box);
        for (int i = boxHolder.childCount - 1; i >= 0; i--)
        {
            GameObject child = boxHolder.GetChild(i).gameObject;
            if (!child.activeSelf)
            {
                continue;
            }
            PopupPanel panel = child.GetComponent<PopupPanel>();
            if (panel != null)
            {
                // The topmost box keeps the key even when it refuses it.
                panel.CanEscape();
                return;
            }
        }

        GameObject[] escapes = GameObject.FindGameObjectsWithTag(ESCAPE_TAG);
        for (int i = 0; i < escapes.Length; i++)
        {
            if (escapes[i] == null || !escapes[i].activeInHierarchy || (popupPanelManager != null && escapes[i] == popupPanelManager.gameObject))
            {
                continue;
            }
            IEscape escape = escapes[i].GetComponent<IEscape>();
            if (escape != null && escape.CanEscape())
            {
                return;
            }
        }

        if (Singleton<GameManager>.Instance.isMapScene() && popupPanelManager != null)
        {
            popupPanelManager.ShowQuitGameConfirmBox();
        }
    }
}
