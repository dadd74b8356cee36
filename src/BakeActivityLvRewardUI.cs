/*
 * Drives the Spine animation of the cake reward through a small state machine. Init resets the
 * transform and enters Waiting with the animation hidden. A caller then sets In, which shows it,
 * picks the cake skin and plays "in". Spine completion events move In to Still, which calls the in
 * callback and loops "still", and Out to Over, which calls the out callback and hides the
 * animation. Both callbacks passed to Init must be non-null before Still or Over is reached.
 */
using UnityEngine;
using Spine.Unity;

public class BakeActivityLvRewardUI : MonoBehaviour
{
    public enum State
    {
        None,	        //•初始化时
        Waiting,	    //时间节点未到
        In,		        //进入时的动画播放
        Still,		    //进入后的静止状态
        Out,	        //离开动画的播放
        Over,           //一切结束可以reset
    }

#pragma warning disable 0649
    /// <summary>
    /// Spine graphic; its completion event is hooked in Start and unhooked in OnDestroy.
    /// </summary>
    [SerializeField] private SkeletonGraphic _anim;
#pragma warning restore 0649

    private State _state;

    private System.Action _inOver = null; //弹出动画播放完成
    private System.Action _outOver = null; //消失动画播放完成

    private void Start()
    {
        _anim.AnimationState.Complete += OnAnimCompelete;
        _state = State.None;
    }

    private void OnDestroy()
    {
        _anim.AnimationState.Complete -= OnAnimCompelete;
    }

    public void Init(System.Action inOver, System.Action outOver)
    {
        _inOver = inOver;
        _outOver = outOver;

        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        // Zero offsets put the rect's edges exactly on its anchors.
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        SetState(State.Waiting);
    }

    private void InitAnimSkin()
    {
        // The skin changes only when the current level can earn HappyCooking rewards and the
        // controller is a BakeActivityController; otherwise the skeleton keeps its current skin.
        if (QuabeRex.Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking, QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus)) {
            ActivityController activityController = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.HappyCooking, false);
            if (activityController != null && activityController is BakeActivityController)
            {
                BakeActivityController controller = (BakeActivityController)activityController;
                string cakeSkin = controller.GetLevelCakeSkin();
                if(!string.IsNullOrEmpty(cakeSkin))
                {
                    // A skin name the skeleton lacks makes SetSkin throw; the catch logs it and
                    // the current skin stays.
                    try
                    {
                        if (_anim.Skeleton == null)
                        {
                            MTDebug.LogError("BakeActivityLvRewardUI::_anim.Skeleton 为空");
                            return;
                        }
                        _anim.Skeleton.SetSkin(cakeSkin);
                    }
                    catch
                    {
                        MTDebug.LogError("BakeActivityLvRewardUI::找不到糕点皮肤：" + cakeSkin);
                    }
                }
                else
                {
                    MTDebug.LogError("BakeActivityLvRewardUI::找不到糕点皮肤：(空)");
                }
            }
        }
    }

    public void SetState(State s)
    {
        // Setting the current state again does nothing, so each callback and animation fires once
        // per transition.
        if (_state == s)
            return;

        _state = s;
        switch (_state)
        {
            case State.Waiting:
                _anim.gameObject.SetActive(false);
                break;
            case State.In:
                _anim.gameObject.SetActive(true);
                InitAnimSkin();
                // "in" plays once; its completion moves the state to Still.
                _anim.AnimationState.SetAnimation(0, "in", false);
                break;
            case State.Still:
                _inOver();
                _anim.AnimationState.SetAnimation(0, "still", true);
                break;
            case State.Out:
                // Out is reached only through an outside call; its completion leads to Over.
                _anim.AnimationState.SetAnimation(0, "out", false);
                break;
            case State.Over:
                _outOver();
                _anim.gameObject.SetActive(false);
                break;
        }
    }

    private void OnAnimCompelete(Spine.TrackEntry trackEntry)
    {
        // Spine also raises Complete at the end of each loop of "still", and those events are
        // ignored while in Still.
        switch (_state)
        {
            case State.In:
                SetState(State.Still);
                break;
            case State.Still:
                break;
            case State.Out:
                SetState(State.Over);
                break;
            case State.Over:
                break;
        }
    }

}
