/*
 * Keeps one live instance of the Christmas map object and reacts to three map events. Before the
 * map enter animation it broadcasts the Christmas progress, and after a level win that collected a
 * day it asks listeners to hide top objects. After that animation, or after any cutscene finishes,
 * it reapplies character skins while the Christmas over cutscene has not played. Awake sets the
 * static instance and registers the handlers, and OnDestroy clears the instance and unregisters
 * the same three, so the two lists must stay matched. RecoverCharactorSkin is static and needs no
 * instance.
 */
using UnityEngine;
using DG.Tweening;
using CinemaDirector;


public class ChristmasActivityMapController : MonoBehaviour
{
    public const string CHRISTMAS_PROGRESS_CHAGNE = "CHRISTMAS_PROGRESS_CHAGNE_EVENT";
    public const string SHOW_CHRISTMAS_SKIN = "SHOW_CHRISTMAS_SKIN_EVENT";
    public const string CHRISTMAS_OVER_CUTSCENE = "CHRISTMAS_OVER_CUTSCENE_EVENT";
    public const string CHRISTMAS_HIDE_TOPOBJECT = "CHRISTMAS_HIDE_TOP_OBJECT_FOR_CUTSCENE_EVENT";

    /// <summary>
    /// Map character keys whose skins RecoverCharactorSkin resets; each is handled on its own, so
    /// order does not matter.
    /// </summary>
    public static string[] _charactorsName = new string[] { "C1", "C9", "C4" };
    static ChristmasActivityMapController _instance = null;
    public static ChristmasActivityMapController Current
    {
        get
        {
            return _instance;
        }
    }
    void Awake()
    {
        // Set before registering, so code that creates this object can read Current as soon as
        // Awake has run.
        _instance = this;

        QuabeRex.EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
        QuabeRex.EventManager.RegisterEvent<GameObject>("On_Charactor_Loaded_Event", CharactorLoaded);
        QuabeRex.EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

        SetCharactorSkin();
    }

    void BeforeEnterLoadingAnim(bool changeScene)
    {
        ChristmasOverModel christmasModel = GameManager.Instance.User.GetDataModel<ChristmasOverModel>();
        // Stays 0 when the over model is missing, so listeners still receive a value.
        int conProgress = 0;
        if (christmasModel != null)
        {
            conProgress = christmasModel.GetActivityProgress();
        }

        QuabeRex.EventManager.ExecuteEvent(CHRISTMAS_PROGRESS_CHAGNE,conProgress);

        ChristmasLoginActivityUserModel chrisMent = ActivityManager.Instance.GetUserModel<ChristmasLoginActivityUserModel>(ActivityType.ChristmasLogin);

        // isCanUpdateProgress is set only when a level win adds a day, so top objects are hidden
        // only on the way back from such a level.
        if (chrisMent != null && chrisMent.isCanUpdateProgress)
        {
            QuabeRex.EventManager.ExecuteEvent(CHRISTMAS_HIDE_TOPOBJECT, conProgress);
        }

        if (christmasModel != null && !christmasModel.HasPlayed)
        {
            SetCharactorSkin();  
        }
    }

    void SetCharactorSkin()
    {
    }

    void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType type)
    {
        ChristmasOverModel christmasModel = GameManager.Instance.User.GetDataModel<ChristmasOverModel>();

        if (christmasModel != null && !christmasModel.HasPlayed)
        {
            SetCharactorSkin();
        }
    }

    void CharactorLoaded(GameObject obj)
    {
    }
    public static void RecoverCharactorSkin()
    {
        for (int i = 0; i < _charactorsName.Length; ++i)
        {
            MapCharactorObject charactor = MapManager.Current.GetMapCharactorObject(_charactorsName[i]);
            // A character that is not on the current map is skipped rather than treated as an
            // error.
            if (charactor == null)
                continue;
            charactor.SetSkin(0);
        }
    }
    void OnDestroy()
    {
        _instance = null;

        QuabeRex.EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
        QuabeRex.EventManager.UnregisterEvent<GameObject>("On_Charactor_Loaded_Event", CharactorLoaded);
        QuabeRex.EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
    }
}
