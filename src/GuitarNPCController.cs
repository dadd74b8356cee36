/*
 * Drives a wandering guitar NPC on the map. A timed state machine moves it between idle points,
 * has it sit or think there, and reacts to taps and level wins. SetState starts an animation and
 * sets _lastTime, the seconds the state lasts; Update counts that down and then moves to the next
 * state, mostly through RandomNextAction. The four direction skeletons share one slot,
 * CurrentAnim, and UpdateAnimDir picks among them from _moveDir. Init reads the animation lengths
 * before the first action, and any environment status other than Normal pauses and hides the NPC.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 吉他NPC
/// </summary>
public class GuitarNPCController : MapSortingOrderItem
{

    public enum ActionState
    {
        Hide = 1,
        StandPlay,    // 站立弹奏
        SitPlay,      // 坐姿弹奏

        Walk,       // 行走
        SitStill,    // 坐姿静立不动
        Think,      // 思考
        Sit,         // 坐着
        Stand,       // 从坐着站起来
        ClickFeedback,   // 点击反馈
    }

    /// <summary>
    /// 随机移动的点位
    /// </summary>
    public Transform[] idlePoints;

    public GameObject NPCObj;
    public GameObject NPCCollider;
    public Transform speakPoint;

    public SkeletonAnimation NPCLeftUp;
    public SkeletonAnimation NPCRightUp;
    public SkeletonAnimation NPCRight;
    public SkeletonAnimation NPCLeft;

    SkeletonAnimation _currentAnim;

    /// <summary>
    /// Setting it shows only the chosen one of the four direction skeletons and hides the rest; a
    /// value that matches none of them hides all four.
    /// </summary>
    SkeletonAnimation CurrentAnim
    {
        get
        {
            return _currentAnim;
        }
        set
        {
            NPCLeft.gameObject.SetActive (NPCLeft == value);
            NPCLeftUp.gameObject.SetActive (NPCLeftUp == value);
            NPCRight.gameObject.SetActive (NPCRight == value);
            NPCRightUp.gameObject.SetActive (NPCRightUp == value);

            _currentAnim = value;
        }
    }

    /// <summary>
    /// Without a current map nothing is hooked up. The closing call applies the present environment
    /// status at once, so the NPC starts hidden if the status is not Normal.
    /// </summary>
    void Start()
    {
        if (MapManager.Current == null) {
            return;
        }

        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
        EventManager.RegisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChange);
        Init();
        OnHopEnvStatusChange(HopEnvController.Current.Status);
    }

    /// <summary>
    /// After a map change the NPC restarts from the first idle point with the left-facing skeleton.
    /// </summary>
    void OnMapChange()
    {
        InitNPC();
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChange);
        EventManager.UnregisterEvent(HopEnvController.MapChangeFinishedEvent, OnMapChange);
    }

    public void Init()
    {
        if (MapManager.Current == null) {
            return;
        }

        // Taps on the collider object start the click feedback state.
        var listener = EventTriggerListener.Get(NPCCollider);
        listener.onDown += OnPointerDown;
        InitNPC();
    }

    SpeechBubble _bubble;
    /// <summary>
    /// Created once on speakPoint and then reused. While speakPoint is missing, every access logs
    /// and returns null, so callers must check for null.
    /// </summary>
    SpeechBubble bubble
    {
        get
        {
            if (_bubble == null) {
                if (speakPoint == null) {
                    Tracker.Instance.TrackTechLog("GuitarNPC : speakPoint cannot found!");
                    return null;
                }

                _bubble = speakPoint.gameObject.Bubble<SpeechBubble>();
            }
            return _bubble;
        }
    }

    string _standPlayAnim = "yanzou";
    string _sitPlayAnim = "zuo_yanzou";
    string _thinkAnim = "sikao";
    string _walkAnim = "zou";
    string _sitStartAnim = "zuo";
    string _sitLoopAnim = "zuo_moren";
    string _standAnim = "qi";
    string _clickFeedBackAnim = "zhaoshou";

    /// <summary>
    /// Walk speed is in world units per second. InitNPC overwrites the play, think, sit and stand
    /// times with lengths from the skeleton data; the sit-still and click feedback times stay as
    /// set here.
    /// </summary>
    float _walkspeed = 1f;
    float _PlayAnimTime = 2f;
    float _thinkAnimTime = 6.3f;
    float _sitAnimTime = 0.9f;
    float _standAnimTime = 0.8f;
    float _sitStillTime = 8f;
    float _clickFeedBackTime = 4.2f;

    void InitNPC()
    {
        CurrentAnim = NPCLeft;
        // The lengths come from the left-facing skeleton's data and serve all four directions; the
        // stand-play length also times SitPlay.
        _PlayAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(
            _standPlayAnim).Duration;
        _thinkAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(
            _thinkAnim).Duration;
        _sitAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(
            _sitStartAnim).Duration;
        _standAnimTime = CurrentAnim.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(
            _standAnim).Duration;


        // The NPC starts on point 0, so RandomNextAction finds it already at its target and picks
        // a real action rather than a walk.
        _currentPosIndex = 0;
        NPCObj.transform.position = idlePoints[_currentPosIndex].position;
        RandomNextAction();
    }

    void OnHopEnvStatusChange(HopEnvStatus status)
    {
        // Any status other than Normal pauses. Update then does nothing, so _lastTime keeps its
        // remaining value until the pause ends.
        SetPause(status != HopEnvStatus.Normal);
    }

    void SetPause(bool pause)
    {
        _isPause = pause;
        NPCObj.SetActive(!_isPause);
    }

    /// <summary>
    /// 当前状态
    /// </summary>
    ActionState _currentState = ActionState.Hide;

    void SetState(ActionState state)
    {
        // Asking for the current state again neither restarts the animation nor resets the timer;
        // for example, a second tap during ClickFeedback has no effect.
        if (state == _currentState) {
            return;
        }

        _currentState = state;
        switch (_currentState) {
            case ActionState.StandPlay:
                // 随机站立动画
                CurrentAnim.AnimationState.SetAnimation(0, _standPlayAnim, false);
                _lastTime = _PlayAnimTime;
                break;
            case ActionState.SitPlay:
                CurrentAnim.AnimationState.SetAnimation(0, _sitPlayAnim, false);
                _lastTime = _PlayAnimTime;

                break;
            case ActionState.Think:
                CurrentAnim.AnimationState.SetAnimation(0, _thinkAnim, false);
                _lastTime = _thinkAnimTime;
                break;
            case ActionState.Walk:
                CurrentAnim.AnimationState.SetAnimation(0, _walkAnim, true);
                // Walk time is distance over speed. A target 3 units away at speed 1 gives 3
                // seconds, after which Update snaps the NPC onto the point.
                _lastTime = (idlePoints[_currentPosIndex].position - NPCObj.transform.position).magnitude / _walkspeed;
                break;
            case ActionState.SitStill:
                CurrentAnim.AnimationState.SetAnimation(0, _sitLoopAnim, true);
                _lastTime = _sitStillTime;
                break;
            case ActionState.Sit:
                CurrentAnim.AnimationState.SetAnimation(0, _sitStartAnim, false);
                _lastTime = _sitAnimTime;
                break;
            case ActionState.Stand:
                CurrentAnim.AnimationState.SetAnimation(0, _standAnim, false);
                _lastTime = _standAnimTime;
                break;
            case ActionState.ClickFeedback:
                // A random key from _clickFeedbackTexts is shown in the speech bubble while the
                // animation plays.
                var index = MTRandom.GetRandomInt(0, _clickFeedbackTexts.Length - 1);
                var key = _clickFeedbackTexts[index];
                // 冒泡提示
                if (bubble != null) {
                    bubble.Speak(0, key, true, false);
                } else {
                    Tracker.Instance.TrackTechLog("GuitarNPC : bubble == null");
                }


                CurrentAnim.AnimationState.SetAnimation(0, _clickFeedBackAnim, false);
                _lastTime = _clickFeedBackTime;
                break;
            default:
                // Hide and any unlisted state play nothing and get no time. Update leaves them
                // alone, so the NPC stays put until another call changes the state.
                _lastTime = 0;
                break;
        }
    }

    /// <summary>
    /// 当前状态剩余时间
    /// </summary>
    float _lastTime;

    bool _isPause = false;

    // Update is called once per frame
    void Update()
    {
        if (_isPause) {
            return;
        }
        if (MapManager.Current == null) {
            return;
        }

        switch (_currentState) {
            case ActionState.StandPlay:
            case ActionState.SitPlay:
            case ActionState.Think:

                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0) {
                    RandomNextAction();
                }
                break;
            case ActionState.Walk:
                // The NPC moves along the _moveDir set before entering Walk; any overshoot in the
                // last frame is removed by the snap to the point below.
                NPCObj.transform.position += _walkspeed * Time.deltaTime * _moveDir;
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0) {
                    if (_currentPosIndex < 0 || _currentPosIndex >= idlePoints.Length) {
                        return;
                    }

                    NPCObj.transform.position = idlePoints[_currentPosIndex].position;
                    RandomNextAction();
                }

                break;
            case ActionState.SitStill:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0) {
                    RandomNextAction();
                }
                break;
            case ActionState.Sit:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0) {
                    // Sitting down always leads into the seated loop rather than a random choice.
                    SetState(ActionState.SitStill);
                }
                break;
            case ActionState.Stand:
                _lastTime -= Time.deltaTime;
                // In RandomNextAction, Stand only follows SitStill, and by then the new point has
                // already been chosen, so this walk heads there.
                if (_lastTime <= 0) {
                    // 入座的方向
                    _moveDir = (idlePoints[_currentPosIndex].position - NPCObj.transform.position).normalized;

                    UpdateAnimDir();

                    SetState(ActionState.Walk);
                }
                break;
            case ActionState.ClickFeedback:
                _lastTime -= Time.deltaTime;
                if (_lastTime <= 0) {
                    RandomNextAction();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Keys passed to bubble.Speak; SetState picks one at random for each click feedback.
    /// </summary>
    private string[] _clickFeedbackTexts = new string[] { "sb.Tap_on_Carlos_1", "sb.Tap_on_Carlos_2", "sb.Tap_on_Carlos_3", };

    /// <summary>
    /// A tap interrupts any state. If it lands mid-walk, RandomNextAction later resumes the walk to
    /// the same point.
    /// </summary>
    void OnPointerDown(GameObject go)
    {
        // 强行改方向
        CurrentAnim = NPCLeft;
        SetState(ActionState.ClickFeedback);
    }



    void RandomNextAction()
    {
        // A walk or a stand-up cut short by a tap or a level win leaves the NPC short of the
        // point it was heading for, so it walks on there first.
        if (NPCObj.transform.position != idlePoints[_currentPosIndex].position) {
            _moveDir = (idlePoints[_currentPosIndex].position - NPCObj.transform.position).normalized;
            UpdateAnimDir();
            SetState(ActionState.Walk);
            return;
        }

        // door 0 means leave for another point and door 1 means stay and sit or think. After
        // SitStill or Think the NPC always leaves, after arriving from a Walk it always stays, and
        // after a tap or a play animation it is a coin flip.
        var door = MTRandom.GetRandomInt(0, 1);
        if (_currentState == ActionState.SitStill || _currentState == ActionState.Think) {
            door = 0;
        } else if (_currentState == ActionState.Walk) {
            door = 1;
        }

        // 站立行走
        if (door == 0) {
            // The candidate targets are all points except the current one. With a single point the
            // list is empty, an error is logged and the index stays the same.
            List<int> indexs = new List<int>();
            for (int i = 0; i < idlePoints.Length; i++) {
                if (i == _currentPosIndex) {
                    continue;
                }

                indexs.Add(i);
            }

            if (indexs.Count > 0) {
                // door is reused here as the position in the candidate list.
                door = MTRandom.GetRandomInt(0, indexs.Count - 1);
                _currentPosIndex = indexs[door];
            } else {
                MTDebug.LogError("There is not vaild point, currentIndex : " + _currentPosIndex);
            }

            // A seated NPC first plays the stand-up animation; the Stand case in Update then
            // starts the walk to the chosen point.
            if (_currentState == ActionState.SitStill) {
                SetState(ActionState.Stand);
            } else {
                // 直接走过去
                // 入座的方向
                _moveDir = (idlePoints[_currentPosIndex].position - NPCObj.transform.position).normalized;

                UpdateAnimDir();

                SetState(ActionState.Walk);
            }
        }
        // 坐姿思考
        else {
            // A point named exactly "sit" makes the NPC sit facing that point's forward axis, and
            // any other point makes it think facing left. A typical cycle at a sit point is Walk,
            // Sit, SitStill for 8 seconds, Stand, then Walk to another point.
            if (idlePoints[_currentPosIndex].name == "sit") {
                _moveDir = idlePoints[_currentPosIndex].forward;

                UpdateAnimDir();
                // 坐下来
                SetState(ActionState.Sit);
            } else {
                // 强行改方向
                CurrentAnim = NPCLeft;
                SetState(ActionState.Think);
            }
        }
    }

    void UpdateAnimDir()
    {
        // 挂方向

        // 方向需要变换到相对父节点相同的旋转
        var dir = RotateRound(_moveDir, Vector3.zero, Vector3.up, -45);

        // Ties go to the right and upper side. For example, _moveDir (1,0,0) becomes about
        // (0.71,0,0.71), both components are non-negative, and NPCRightUp is chosen; a zero
        // direction also lands on NPCRightUp.
        if (dir.x >= 0) {
            if (dir.z >= 0) {
                // 右上
                CurrentAnim = NPCRightUp;
            } else {
                // 右下
                CurrentAnim = NPCRight;
            }
        } else {
            if (dir.z >= 0) {
                // 左上
                CurrentAnim = NPCLeftUp;
            } else {
                // 左下
                CurrentAnim = NPCLeft;
            }
        }
    }

    public void OnTriggerEnter(Collider other)
    {
    }

    /// <summary>
    /// 自动挂上Points
    /// </summary>
    [ContextMenu("自动挂上Point")]
    public void AutoFindDuckPoints()
    {
        // Editor helper that fills idlePoints with the children of the child named Point, in
        // hierarchy order, so the first child becomes the starting point used by InitNPC.
        var pointsRoot = transform.Find("Point");
        var childCount = pointsRoot.childCount;
        idlePoints = new Transform[childCount];
        for (int i = 0; i < childCount; i++) {
            idlePoints[i] = pointsRoot.GetChild(i);
        }
    }

    /// <summary>
    /// 朝向
    /// </summary>
    Vector3 _moveDir;
    /// <summary>
    /// 当前点索引
    /// </summary>
    int _currentPosIndex = 0;

    /// <summary>
    /// Rotates position about center by angle degrees around axis. For example, position (1,0,0)
    /// with a zero center, the up axis and angle 90 gives about (0,0,-1).
    /// </summary>
    public static Vector3 RotateRound(Vector3 position, Vector3 center, Vector3 axis, float angle)
    {
        Vector3 point = Quaternion.AngleAxis(angle, axis) * (position - center); // 注意：旋转的是物体与旋转中心的点

        Vector3 resultVec3 = center + point;
        return resultVec3;
    }

    public override Vector3 CheckPositon()
    {
        return transform.position;
    }

    public override void SetOrder(int order)
    {
    }

    /// <summary>
    /// Seated states switch to the sitting play animation and anything else to the standing one;
    /// when it ends, RandomNextAction picks what follows. A second call during a play state leaves
    /// it running because of the same-state check.
    /// </summary>
    public void PlayLevelSucceedAnim()
    {
        switch (_currentState) {
            case ActionState.SitStill:
            case ActionState.Sit:
                SetState(ActionState.SitPlay);
                break;
            default:
                SetState(ActionState.StandPlay);
                break;
        }
    }
}
