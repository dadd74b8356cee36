/*
 * Controls the toy car activity's map layer. While this object exists, it hides one configured
 * scene object of the current map, and it asks for that object to be shown again on destroy.
 * StartCarsAnim hooks OnCarAnimComplete to the fly-car animation and, unless a start cutscene
 * plays, starts the looping car animations staggered in time. When the fly-car loop finishes under
 * normal conditions, a random roll may start one of two cutscenes. Clicks on the layer go to the
 * activity entry, and a status event restarts the car loops after a Visit.
 */
using QuabeRex.UI;
using UnityEngine;
using Spine.Unity;

public class ToyCarRacingActivityMapController : ActivityMapBaseController
{
    private const string CUTSCENE_FULL_PATH     = "Assets/Art/AbResources/Activity/DailyEventToyCar/Cutscenes/{0}.prefab";

    [SerializeField]
    private SkeletonAnimation _flyCarAnim       = null;
    [SerializeField]
    private GameObject[] _carAnims              = null;

    [SerializeField]
    private bool _playRandomEvent               = false;

    private static ToyCarRacingActivityMapController _instance  = null;
    public static ToyCarRacingActivityMapController Instance
    {
        get
        {
            return _instance;
        }
    }

    private const string _cutScenePath      = "Assets/Art/AbResources/Activity/DailyEventToyCar/Cutscenes/{0}.prefab";
    private string _carLoopAnimName         = "2_xunhuan";
    private string _carHideAnimName         = "0_kongzhen";

    private string[] _carFlyCutscene        = { "E_DailyEvent_RaceTrack_CarBoom", "E_DailyEvent_RaceTrack_CarBoom2" };
    /// <summary>
    /// The chance of a cutscene per eligible loop completion: a roll below 0.2 triggers one.
    /// </summary>
    private float _carFlyRate               = 0.2f;

    protected override void Awake()
    {
        base.Awake();

        // Registered here and removed with the same handler in OnDestroy.
        QuabeRex.EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        SetMapGOVisable(false);
        _instance = this;
        EventTriggerListener.Get(gameObject).onClick += OnClicked;
    }

    private void OnClicked(GameObject obj)
    {
        if (ToyCarRacingActivityEntry.Instance != null)
        {
            ToyCarRacingActivityEntry.Instance.OnClicked();
        }
        
    }

    public void StartCarsAnim(bool isStartCutscene)
    {
        // Each call adds one Complete subscription and OnDestroy removes one, so call this once
        // per instance.
        AddCarCompleteEvent();
        if (!isStartCutscene)
        {
            InitCarAnim();
        }
    }

    /// <summary>
    /// 给播放的飞车动画添加complete事件
    /// </summary>
    private void AddCarCompleteEvent()
    {
        if (null != _flyCarAnim && _flyCarAnim.AnimationState != null)
        {
            _flyCarAnim.AnimationState.Complete += OnCarAnimComplete;
        }
        else
        {
            MTDebug.LogError("_carAnim.AnimationState is null!!");
        }
    }

    private void InitCarAnim()
    {
        // Car group i is advanced by 0.5 s times i, so group 0 starts at 0 and group 2 at 1.0 s,
        // which puts the cars out of step.
        float time = 0.5f;
        for (int i = 0; i < _carAnims.Length; i++)
        {
            SkeletonAnimation[] animationsInChildren = _carAnims[i].GetComponentsInChildren<SkeletonAnimation>();

            for (int j = 0; j < animationsInChildren.Length; j++)
            {
                animationsInChildren[j].loop   = true;//loop为false时，完播会跳回setup pose
                // Resets to the setup pose before switching animation so the advance starts from
                // the same pose every time.
                animationsInChildren[j].Skeleton.SetToSetupPose();
                animationsInChildren[j].AnimationName = _carLoopAnimName;
                animationsInChildren[j].Update(time * i);
            }
        }
    }
    
    private void OnCarAnimComplete(Spine.TrackEntry trackEntry)
    {
        // Only the fly-car animation is subscribed. A completion counts only if it is the loop
        // animation, the env status is Normal, no overlay box is open and _playRandomEvent is
        // enabled.
        if (trackEntry.animation.name == _carLoopAnimName && HopEnvController.Current.Status == HopEnvStatus.Normal && !UIBoxOverlay.HasBox() && _playRandomEvent)  //播放下一个动画
        {
            float result  = QuabeRex.Actions.MTRandom.GetRandomFloat(0, 1);
            if (result < _carFlyRate)
            {
                int randomIndex = QuabeRex.Actions.MTRandom.GetRandomInt(0, _carFlyCutscene.Length - 1);
                // The chosen name is inserted into the cutscene path template and started as
                // OtherNoBlock.
                CutsceneManager.Current.Play(string.Format(_cutScenePath, _carFlyCutscene[randomIndex]), CutsceneStartType.OtherNoBlock, false);
            }
        }
     }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _instance = null;
        QuabeRex.EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        // Asks for the object hidden in Awake to be shown again.
        SetMapGOVisable(true);
        if (null != _flyCarAnim && _flyCarAnim.AnimationState != null)
        {
            _flyCarAnim.AnimationState.Complete -= OnCarAnimComplete;
        }
    }

    private void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        // The event payload is not used; the controller's LastStatus decides whether to restart
        // the loops.
        if(HopEnvController.Current == null)
        {
            return;
        }
        
        //播完安家动画重新初始化飞车的位置
        if (HopEnvController.Current.LastStatus == HopEnvStatus.Visit)
        {
            InitCarAnim();
        }
    }

    /// <summary>
    /// 隐藏当前地图
    /// </summary>
    /// <param name="visiable"></param>
    private void SetMapGOVisable(bool visiable)
    {
        // Returns without changes when the game manager or map manager is not available.
        if(QuabeRex.Singleton<GameManager>.Instance == null || MapManager.Current == null)
        {
            return;
        }

        // The current map id, as text, is the key into CarRacingHideMapGO. A missing key logs an
        // error, and an empty name means nothing is hidden.
        string mapId    = QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString();
        if (!MapConfig.Current.CarRacingHideMapGO.ContainsKey(mapId))
        {
            MTDebug.LogError(string.Format("玩家当前所在地图{0}对应的CarRacingHideMapGO的配置不存在", mapId));
            return;
        }
        string name     = MapConfig.Current.CarRacingHideMapGO[mapId];
        
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        // The object is looked up by name on each call, and a failed lookup changes nothing.
        GameObject Go = GameObject.Find(name);

        if (Go == null)
        {
            return;
        }

        Go.SetActive(visiable);
    }

}
