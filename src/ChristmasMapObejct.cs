/*
 * Switches one map object between skin 0 and skin 1 in response to Christmas activity events, with
 * _progress as the threshold at which it takes skin 1. A progress event also saves the chosen skin
 * in the user's skin status, while the show-skin event changes only what is displayed. Activity
 * start and the over-cutscene event both reset to skin 0 and toggle the Skins child. Start sets
 * the Skins child's visibility from ChristmasOverModel and then calls RecoverSkin.
 */
using DG.Tweening;
using QuabeRex;
using UnityEngine;
using QuabeRex.Utils;

public class ChristmasMapObejct : MonoBehaviour
{
    private const string ActivityStartEvent = "ActivityManager.EVT_ACTIVITY_START";
    private const string ProgressChangeEvent = "CHRISTMAS_PROGRESS_CHAGNE_EVENT";
    private const string ShowSkinEvent = "SHOW_CHRISTMAS_SKIN_EVENT";
    private const string HideTopObjectEvent = "CHRISTMAS_HIDE_TOP_OBJECT_FOR_CUTSCENE_EVENT";
    private const string OverCutsceneEvent = "CHRISTMAS_OVER_CUTSCENE_EVENT";

    [SerializeField]
    private int _progress;

    private MapEnviromentObject _mapObject;
    private GameObject _skinsObj;

    private void Awake()
    {
        EventManager.RegisterEvent<ActivityType>(ActivityStartEvent, OnActivityStart);
        EventManager.RegisterEvent<int>(ProgressChangeEvent, OnProgressChange);
        EventManager.RegisterEvent<int>(ShowSkinEvent, OnShowChristmasSkin);
        EventManager.RegisterEvent<int>(HideTopObjectEvent, HideObject);
        EventManager.RegisterEvent(OverCutsceneEvent, OnActivityEnd);

        // A missing MapEnviromentObject or "Skins" child is only logged.
        _mapObject = GetComponent<MapEnviromentObject>();
        if (_mapObject == null)
        {
            MTDebug.LogError("The MapEnviromentObject script is not exist!");
        }

        Transform skins = transform.Find("Skins");
        if (skins == null)
        {
            MTDebug.LogError("child skins is null!");
        }
        else
        {
            _skinsObj = skins.gameObject;
        }
    }

    public void OnProgressChange(int progress)
    {
        if (progress >= _progress && _mapObject != null)
        {
            _mapObject.SetSkin(1);
            SetSavedSkin(1);
        }
        else
        {
            SetSavedSkin(0);
            _mapObject.SetSkin(0);
        }
    }

    public void OnShowChristmasSkin(int progress)
    {
        if (progress >= _progress && _mapObject != null)
        {
            _mapObject.SetSkin(1);
        }
        else
        {
            _mapObject.SetSkin(0);
        }
    }

    private void HideObject(int progress)
    {
        // Only the object whose threshold equals the progress exactly is deactivated, not every
        // object at or below it.
        if (progress == _progress)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent<ActivityType>(ActivityStartEvent, OnActivityStart);
        EventManager.UnregisterEvent<int>(ProgressChangeEvent, OnProgressChange);
        EventManager.UnregisterEvent<int>(ShowSkinEvent, OnShowChristmasSkin);
        EventManager.UnregisterEvent<int>(HideTopObjectEvent, HideObject);
        EventManager.UnregisterEvent(OverCutsceneEvent, OnActivityEnd);
    }

    private void OnActivityStart(ActivityType type)
    {
        if (type != ActivityType.ChristmasLogin)
        {
            return;
        }
        _skinsObj.SetActive(true);
        SetSavedSkin(0);
        _mapObject.SetSkin(0);
    }

    private void OnActivityEnd()
    {
        _skinsObj.SetActive(false);
        SetSavedSkin(0);
        _mapObject.SetSkin(0);
    }

    private void SetSavedSkin(int skin)
    {
        // Writes the skin into the user's saved skin status, looked up by the object's skinId.
        SkinStatus status = MapManager.Current.User.GetSkinStatus(_mapObject.MapObjectItem.skinId, true);
        status.CurrSkin = skin;
    }

    private void Start()
    {
        _skinsObj.SetActive(NeedShow());
        MapObject mapObject = GetComponent<MapObject>();
        if (mapObject != null)
        {
            mapObject.RecoverSkin();
        }
    }

    public bool NeedShow()
    {
        if (Singleton<GameManager>.Instance.User == null)
        {
            return false;
        }
        ChristmasOverModel overModel = Singleton<GameManager>.Instance.User.GetDataModel<ChristmasOverModel>();
        // The skins stay shown until ChristmasOverModel.HasPlayed is set.
        return !overModel.HasPlayed;
    }
}
