/*
 * Plays the snowball level-up animation as a small state machine. Init hides the object in Waiting
 * and works out the current and next level; a caller then moves it to In. Spine completion events
 * advance In to Still and Out to Over, and those two states invoke the callbacks passed to Init,
 * so Init must run before any state change. In queues the entry clip, then a transition or power
 * clip, then a looping idle clip for the new level, while Out plays that level's exit clip.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using QuabeRex;

public class SnowBallActivityLvRewardUI : MonoBehaviour
{
    #region Enum
    public enum State
    {
        None,       //无状态
        Waiting,    //待播放
        In,         //入口动画播放
        Still,      //静止状态
        Out,        //出口动画播放
        Over,       //动画完成
    }
    #endregion

    #region var

    [SerializeField]
    Spine.Unity.SkeletonGraphic _animMachine; //动画机对象

    [SerializeField]
    CanvasGroupFade _titleFade; //标题淡入淡出
    [SerializeField]
    UITextLanguage _title; //标题

    State _state;
    Action _inOver;
    Action _outOver;

    // 雪球当前级别
    int _snowLevel;

    // 雪球下一级别
    int _newLevel;

    #endregion
    #region mono

    void Start()
    {
    }

    void OnDestroy()
    {
        _animMachine.AnimationState.Complete -= this.OnAnimCompelete;
    }

    #endregion

    public void Init(Action inOver, Action outOver)
    {
        _inOver = inOver;
        _outOver = outOver;
        // Resets the transform and zeroes the RectTransform offsets so the panel fills its
        // anchors.
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        _animMachine.AnimationState.Complete += OnAnimCompelete;
        SetState(State.Waiting);

        var con = QuabeRex.Singleton<ActivityManager>.Instance.GetController <SnowBallActivityController > (ActivityType.SnowballEvent, false);
        if (con != null && con is SnowBallActivityController )
        {
            // The level is clamped to 0..snowMaxLv, and the next level is one higher but never
            // above the maximum. Example: with snowMaxLv 4, level 4 goes to 4 and level 2 goes to
            // 3. Without a controller, both fields keep their previous values, which are zero on a
            // fresh component.
            _snowLevel = con.GetSnowLevel(true);
            if (_snowLevel < 0)
                _snowLevel = 0;
            else if ( _snowLevel > SnowBallActivityConfig .Instance .staticItem .snowMaxLv  )
                _snowLevel = SnowBallActivityConfig.Instance.staticItem.snowMaxLv;
            _newLevel = _snowLevel + 1;
            if (_newLevel > SnowBallActivityConfig.Instance.staticItem.snowMaxLv)
                _newLevel = SnowBallActivityConfig.Instance.staticItem.snowMaxLv;
        }
    }

    public void SetState(State s)
    {
        // Re-entering the current state is ignored, so clips and callbacks are not restarted.
        if (_state == s)
            return;
        _state = s;
        switch (_state)
        {
            case State.Waiting:
                //等待播放
                gameObject.SetActive(false);
                break;
            case State.In:
                //动画入场状态
                gameObject.SetActive(true);

                _titleFade.FadeInAnim(null);

                _animMachine.AnimationState.SetAnimation(0, "lv" + _snowLevel + "_In", false);
                // At level 3 the power clip replaces the level transition and the title uses key
                // tail 2. Other levels queue lvNTolvN+1 and use tail 1.
                if (_snowLevel == 3 )
                {
                    //显示皇冠动画
                    _animMachine.AnimationState.AddAnimation(0, "power", false, 0);
                    _title.langKeyTail = "2";
                    SoundManager.Instance.PlaySnowBallPower();
                }
                else
                {
                    _title.langKeyTail = "1";
                    _animMachine.AnimationState.AddAnimation(0, "lv" + _snowLevel + "Tolv" + (_snowLevel + 1), false, 0);
                }
                _animMachine.AnimationState.Event += this.OnBallDropAnimEvent;
                _animMachine.AnimationState.AddAnimation(0, "lv" + _newLevel, true, 0);
                // Updating with zero elapsed time applies the newly set clip to the skeleton at
                // once.
                _animMachine.Update(0);

                break;
            case State.Still:
                //动画已进入
                _inOver();

                break;
            case State.Out:
                //动画出场
                _titleFade.FadeOutAnim(null);

                _animMachine.AnimationState.SetAnimation(0, "lv" + _newLevel + "_Out", false);

                break;
            case State.Over:
                //动画已出场
                _outOver();
                _animMachine.gameObject.SetActive(false);

                break;
        }
    }

    void OnAnimCompelete(Spine.TrackEntry trackEntry)
    {
        // The first completion while In, which comes from the entry clip, moves to Still. Later
        // completions of the queued or looping clips are ignored in Still. The exit clip's
        // completion moves Out to Over.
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

    void OnBallDropAnimEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        //播放雪球砸落地后的音效
        SoundManager.Instance.PlaySnowBallDrop();
    }
}
