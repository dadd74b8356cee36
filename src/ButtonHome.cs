/*
 * Shows a caution marker on the home button when the user has a new task. On enable the marker is
 * hidden. If a task is pending, it waits a quarter second, plays a one-shot entry animation, then
 * loops an idle one. Clicking clears the pending flag, plays the exit animation and invokes a
 * model binder.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonHome : MonoBehaviour
{
    public const string CAUSION_ANIM_IN = "in";
    public const string CAUSION_ANIM_STILL = "still";
    public const string CUASION_ANIM_OUT = "out";

    enum State
    {
        WaitingBeforeInAnimation,
        In,
        Still
    }

    Button _button;
    public Spine.Unity.SkeletonGraphic caution;
    float _waitBeforeInTime = 0.25f;
    float _inAnimationTime;

    State _state;

    void Awake()
    {
        _button = GetComponent<Button>();
    }

    void OnEnable()
    {
        // Scale zero keeps the marker invisible. With no pending task it stays that way, because
        // only the switch into In restores scale one.
        caution.transform.localScale = Vector3.zero;

        if (GameManager.Instance.User.NewTaskAvailable)
        {
            // Reset on each enable, so the delay restarts every time the button reappears.
            _waitBeforeInTime = 0.25f;
            _state = State.WaitingBeforeInAnimation;
        }
        else
        {
            _state = State.Still;
        }
    }

    void Update()
    {
        switch (_state)
        {
            case State.WaitingBeforeInAnimation:
                _waitBeforeInTime -= Time.deltaTime;

                if (_waitBeforeInTime < 0f)
                {
                    _state = State.In;
                    caution.transform.localScale = Vector3.one;
                    caution.AnimationState.SetAnimation(0, CAUSION_ANIM_IN, false);
                    // Reads the length of the track entry just set on track 0, so the In state
                    // lasts one play of the entry animation.
                    _inAnimationTime = caution.AnimationState.GetCurrent(0).Animation.Duration;
                }

                break;
            case State.In:
                _inAnimationTime -= Time.deltaTime;
                if (_inAnimationTime < 0f)
                {
                    _state = State.Still;
                    caution.AnimationState.SetAnimation(0, CAUSION_ANIM_STILL, true);
                }
                break;

            case State.Still:
                break;
        }
    }

    public void OnClick()
    {
        if (GameManager.Instance.User.NewTaskAvailable && caution.AnimationState != null)
        {
            GameManager.Instance.User.NewTaskAvailable = false;
            caution.AnimationState.SetAnimation(0, CUASION_ANIM_OUT, false);
            QuabeRex.ModelBinder<string>.Invoke("HIDE_NEW_TASK_POPUP");
        }
    }
}
