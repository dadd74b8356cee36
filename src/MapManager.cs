using System;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// Root of a loaded home map (the HopEnv prefab). It finds the map's areas, objects, characters and
/// points, shows them as the map's user has them (the player, or the friend being visited), keeps
/// the map paused while something else has the screen, sends the controlled character to tapped
/// points and plays the cutscene queued for when the map is free again.
/// </summary>
public class MapManager : MonoBehaviour
{
    public const string TUTOR_NAME = "map";
    private const int TUTOR_SCENE = 0;
    private const float TUTOR_DELAY = 0.5f;

    public static MapManager Current { get; set; }

    public MapCamera mapCamera;

    public Transform visitMapCameraViewPoint;

    public string currControlCharactorId = "C1";

    public Dictionary<string, MapArea> mapArea = new Dictionary<string, MapArea>();

    public Dictionary<string, MapEnviromentObject> MapObjects = new Dictionary<string, MapEnviromentObject>();

    public Dictionary<string, MapCharactorObject> Charactors = new Dictionary<string, MapCharactorObject>();

    public Dictionary<string, MapPoint> MapPoints = new Dictionary<string, MapPoint>();

    private UserModel _user;
    private bool _loaded;
    private bool _pause;
    private string _nextCutsceneId = string.Empty;
    private MapPoint _nextPoints;
    private List<MapSortingOrderItem> _sortingOrderItems = new List<MapSortingOrderItem>();

    /// <summary>
    /// Whose map is shown; changing it after loading redraws the map for the new user.
    /// </summary>
    public UserModel User
    {
        get { return _user; }
        set
        {
            _user = value;
            if (_loaded)
            {
                UpdateViews();
            }
        }
    }

    /// <summary>
    /// Cutscene to play as soon as the map is free (no popup, cutscene or tutorial).
    /// </summary>
    public string NextCutsceneId
    {
        get { return _nextCutsceneId; }
        set { _nextCutsceneId = value == null ? string.Empty : value; }
    }

    /// <summary>
    /// Point the controlled character walks to next; disabled points are ignored.
    /// </summary>
    public MapPoint NextPoints
    {
        get { return _nextPoints; }
        set
        {
            _nextPoints = value;
            if (_nextPoints == null || !_nextPoints.Enable)
            {
                return;
            }
            MapCharactorObject charactor = GetMapCharactorObject(currControlCharactorId);
            if (charactor != null)
            {
                charactor.MoveTo(_nextPoints.transform.position);
            }
        }
    }

    private void Awake()
    {
        Current = this;
    }

    /// <summary>
    /// Collects everything the map holds and shows it for User; progress goes from 0 to 1.
    /// </summary>
    public IEnumerator LoadResouce(Action<float> onProcess, Action onLoaded)
    {
        _loaded = false;
        if (onProcess != null)
        {
            onProcess(0f);
        }
        yield return null;

        mapArea.Clear();
        MapArea[] areas = GetComponentsInChildren<MapArea>(true);
        for (int i = 0; i < areas.Length; i++)
        {
            mapArea[areas[i].id] = areas[i];
            areas[i].UpdateView(_user);
            if (onProcess != null)
            {
                onProcess(0.8f * (i + 1) / areas.Length);
            }
        }
        yield return null;

        LoadDataOfGameObject(gameObject, false);
        UpdateViews();
        _loaded = true;
        if (onProcess != null)
        {
            onProcess(1f);
        }
        if (onLoaded != null)
        {
            onLoaded();
        }
    }

    /// <summary>
    /// Runs when the map has become the shown one: redraws it and offers its objects to the
    /// tutorials of the map.
    /// </summary>
    public void Init()
    {
        UpdateViews();

        TutorObj tuto = new TutorObj(TUTOR_NAME);
        foreach (KeyValuePair<string, MapEnviromentObject> pair in MapObjects)
        {
            tuto.AddObject(pair.Key, pair.Value.gameObject);
        }
        foreach (KeyValuePair<string, MapCharactorObject> pair in Charactors)
        {
            tuto.AddObject(pair.Key, pair.Value.gameObject);
        }
        Singleton<TutorManager>.Instance.Register(TUTOR_NAME, tuto);
        if (IsSelfMap() && _user != null)
        {
            Singleton<TutorManager>.Instance.CheckActive(TUTOR_SCENE, TUTOR_DELAY, _user.CurrMaxLevel + 1, -1, false);
        }
    }

    /// <summary>
    /// Registers the map objects, characters and points found under obj, e.g. an event object put
    /// on the map; with updateView they show the user's skins at once.
    /// </summary>
    public void LoadDataOfGameObject(GameObject obj, bool updateView)
    {
        if (obj == null)
        {
            return;
        }
        MapEnviromentObject[] objects = obj.GetComponentsInChildren<MapEnviromentObject>(true);
        for (int i = 0; i < objects.Length; i++)
        {
            MapObjects[objects[i].id] = objects[i];
            if (updateView)
            {
                objects[i].RecoverSkin();
            }
        }
        MapCharactorObject[] charactors = obj.GetComponentsInChildren<MapCharactorObject>(true);
        for (int i = 0; i < charactors.Length; i++)
        {
            Charactors[charactors[i].id] = charactors[i];
        }
        MapPoint[] points = obj.GetComponentsInChildren<MapPoint>(true);
        for (int i = 0; i < points.Length; i++)
        {
            MapPoints[points[i].id] = points[i];
        }
    }

    public void UpdateViews()
    {
        foreach (KeyValuePair<string, MapArea> pair in mapArea)
        {
            if (pair.Value != null)
            {
                pair.Value.UpdateView(_user);
            }
        }
        foreach (KeyValuePair<string, MapEnviromentObject> pair in MapObjects)
        {
            if (pair.Value != null)
            {
                pair.Value.RecoverSkin();
            }
        }
        // The wishing trees show the taps of the map's user.
        EventManager.ExecuteEvent(MapWishingTree.WISHTREE_REFRUSH_EVENT);
    }

    public bool IsSelfMap()
    {
        return _user != null && _user == Singleton<GameManager>.Instance.User;
    }

    public bool IsPause()
    {
        return _pause;
    }

    public void SetPause(bool pause)
    {
        _pause = pause;
    }

    /// <summary>
    /// True when every area open for the user has its resources.
    /// </summary>
    public bool AreaResouceIsOK()
    {
        foreach (KeyValuePair<string, MapArea> pair in mapArea)
        {
            if (pair.Value != null && pair.Value.IsActive(_user) && !pair.Value.IsResourceOK())
            {
                return false;
            }
        }
        return true;
    }

    public MapEnviromentObject GetMapEnviromentObject(string id)
    {
        MapEnviromentObject obj;
        if (!string.IsNullOrEmpty(id) && MapObjects.TryGetValue(id, out obj) && obj != null)
        {
            return obj;
        }
        return null;
    }

    public MapCharactorObject GetMapCharactorObject(string id)
    {
        MapCharactorObject charactor;
        if (!string.IsNullOrEmpty(id) && Charactors.TryGetValue(id, out charactor) && charactor != null)
        {
            return charactor;
        }
        return null;
    }

    public MapPoint GetPoint(string id)
    {
        MapPoint point;
        if (!string.IsNullOrEmpty(id) && MapPoints.TryGetValue(id, out point) && point != null)
        {
            return point;
        }
        return null;
    }

    public void AddSortingOrderItem(MapSortingOrderItem item)
    {
        if (!_sortingOrderItems.Contains(item))
        {
            _sortingOrderItems.Add(item);
        }
    }

    public void RemoveSortingOrderItem(MapSortingOrderItem item)
    {
        _sortingOrderItems.Remove(item);
    }

    private void Update()
    {
        if (!_loaded || string.IsNullOrEmpty(_nextCutsceneId) || !IsSelfMap())
        {
            return;
        }
        if (!Singleton<GameManager>.Instance.CanShowNoticeBox() || TutorialManager.Current.Tutorial != null)
        {
            return;
        }
        string cutsceneId = _nextCutsceneId;
        _nextCutsceneId = string.Empty;
        CutsceneManager.Current.Play(cutsceneId, CutsceneStartType.OtherNoBlock, true);
    }

    /// <summary>
    /// Items higher up the map are further away, so they get the lower orders.
    /// </summary>
    private void LateUpdate()
    {
        _sortingOrderItems.RemoveAll(item => item == null);
        if (_sortingOrderItems.Count == 0)
        {
            return;
        }
        _sortingOrderItems.Sort((a, b) => b.CheckPositon().y.CompareTo(a.CheckPositon().y));
        for (int i = 0; i < _sortingOrderItems.Count; i++)
        {
            _sortingOrderItems[i].SetOrder(i);
        }
    }
}
