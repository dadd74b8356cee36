/*
 * Sets up the Halloween map before its entry animation. Awake caches the activity's user model and
 * controller and subscribes to the map's before-enter event; OnDestroy unsubscribes. When the
 * event fires, map points are enabled or disabled from the activity config based on the current
 * period and win count, the listed characters get skin 3, and the current period and win count are
 * broadcast on HALLOWEEN_PROGRESS_CHAGNE.
 */
using UnityEngine;
using System.Collections.Generic;

public class HalloweenActivityMapController : MonoBehaviour
{
    public static HalloweenActivityMapController Current
    {
        get { return _instance; }
    }

    /// <summary>
    /// Names of map characters whose skin SetCharactorSkin changes. The list can be edited in the
    /// inspector because the field is public.
    /// </summary>
    public string[] _charactorsName = new string[] { "C1", "C4" };

    public const string HALLOWEEN_PROGRESS_CHAGNE = "HALLOWEEN_PROGRESS_CHAGNE_EVENT";
    public const string SHOW_HALLOWEEN_SKIN = "SHOW_HALLOWEEN_SKIN_EVENT";

    private HalloweenActivityUserModel _activityModel;

    private HalloweenActivityController _activityController;

    private static HalloweenActivityMapController _instance = null;
    void Awake()
    {
        _instance = this;
        // Assumes the Halloween controller exists when the map object wakes. The user model is
        // cast from the controller's model with "as", so a model of another type becomes null.
        _activityModel = QuabeRex.Singleton<ActivityManager>.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A).GetUserModel() as HalloweenActivityUserModel;
        _activityController = QuabeRex.Singleton<ActivityManager>.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A);

        QuabeRex.EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
    }

    private void BeforeEnterLoadingAnim(bool changeScene)
    {
        UpdateTiffanyIdlePoint();
        SetCharactorSkin();

        // Broadcast after the map points and skins are set, passing the period first and the win
        // count second.
        QuabeRex.EventManager.ExecuteEvent(HALLOWEEN_PROGRESS_CHAGNE, _activityModel.period, _activityModel.winCount);
    }

    /// <summary>
    /// Disables the inactive points first and enables the active points second. A point in both
    /// lists, meaning same period and progress equal to the win count, therefore ends up enabled.
    /// Names missing from MapManager are logged and skipped.
    /// </summary>
    public void UpdateTiffanyIdlePoint()
    {
        int allTotalWinCount = _activityController.GetTotalWinCount(false);
        List<string> activeConfig = HalloweenActivityConfig.Current.GetActivePoints(_activityModel.period, _activityModel.winCount);
        List<string> unActiveConfig = HalloweenActivityConfig.Current.GetUnActivePoints(_activityModel.period, _activityModel.winCount);

        for (int i = 0; i < unActiveConfig.Count; i++)
        {
            string unActiveString = unActiveConfig[i];
            if (MapManager.Current.MapPoints.ContainsKey(unActiveString))
            {
                MapManager.Current.MapPoints[unActiveString].Enable = false;
            }
            else
            {
                MTDebug.LogError(string.Format("unActivePointsConfig{0}在MapManager里不存在", unActiveString));
            }
        }

        if (activeConfig == null)
        {
            return;
        }

        for (int i = 0; i < activeConfig.Count; i++)
        {
            string activeString = activeConfig[i];
            if (MapManager.Current.MapPoints.ContainsKey(activeString))
            {
                MapManager.Current.MapPoints[activeString].Enable = true;
            }
            else
            {
                MTDebug.LogError(string.Format("activePointsConfig{0}在MapManager里不存在", activeString));
            }
        }
    }

    private void SetCharactorSkin()
    {
        // Characters not found in the map are logged and skipped, and the rest still get the skin.
        for (int i = 0; i < _charactorsName.Length; i++)
        {
            MapCharactorObject charactorObj = MapManager.Current.GetMapCharactorObject(_charactorsName[i]);

            if (charactorObj == null)
            {
                MTDebug.LogError(string.Format("角色{0}在MapManager找不着", _charactorsName[i]));
                continue;
            }

            charactorObj.SetSkin(3);

        }
    }

    void OnDestroy()
    {
        _instance = null;
        QuabeRex.EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
    }
}
