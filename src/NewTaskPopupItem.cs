/*
 * One slot of the new task popup ring, run as a state machine by NewTaskPopup and by its own state
 * changes. SetState maps each state to an animator State value plus a ChangeState trigger. A Still
 * item counts its display time in Update and slides out after 2 seconds. The two-phase move states
 * hand work on to pre, the ring predecessor, so an item moving down can start the next one moving
 * or sliding in.
 */
using System.Collections;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class NewTaskPopupItem : MonoBehaviour
{
    public struct NewTaskPopupItemData
    {
        public int index;
        public string taskId;
        public Sprite taskSprite;
    }

    public enum State
    {
        None, Waiting, Still, SlideIn, MoveDownBeforeEvent1, MoveDownBeforeEvent2, MoveDownAfterEvent, SlideOutBeforeEvent, SlideOutAfterEvent
    }

    public const float SHOW_TIME = 2.0f;
    /// <summary>
    /// Subtracted from y when a move down finishes, so the item ends 240 units higher in local
    /// space.
    /// </summary>
    private const float SLIDE_DOWN_LENGTH = -240.0f;

    private const string ANIMATION_NAME_STILL = "STILL";
    private const string ANIMATION_NAME_SLIDE_IN = "SLIDE_IN";
    private const string ANIMATION_NAME_SLIDE_OUT = "SLIDE_OUT";
    private const string ANIMATION_NAME_MOVE_DOWN = "MOVE_DOWN";

    public const int ANIMATION_STATE_WAITING = 1;
    public const int ANIMATION_STATE_STILL = 2;
    public const int ANIMATION_STATE_SLIDEIN = 3;
    public const int ANIMATION_STATE_SLIDEOUT = 4;
    public const int ANIMATION_STATE_MOVEDOWN = 5;

    public Image iconImage;
    public NewTaskPopup container;
    [SerializeField] private Animator _animator;
    /// <summary>
    /// Seconds spent Still; SlideIn and None reset it to 0.
    /// </summary>
    private float passedShowTime;

    private State _preState;
    [SerializeField] private State _state;
    public NewTaskPopupItem pre;
    [SerializeField] private GameObject _rootObject;

    public void SetRemainShowTime(float remainTime)
    {
        // Sets the elapsed time so that remainTime seconds of display are left: 0.07 gives 1.93,
        // so the item slides out 0.07 s later.
        passedShowTime = SHOW_TIME - remainTime;
    }

    public void Update()
    {
        switch (_state)
        {
            case State.Still:
                passedShowTime += Time.deltaTime;
                if (passedShowTime >= SHOW_TIME)
                {
                    SetState(State.SlideOutBeforeEvent);
                }
                break;
        }
    }

    public void SetIcon(string taskKey)
    {
        TaskItem info = TaskConfig.Current.GetItem(taskKey);
        if (info != null)
        {
            iconImage.sprite = AssetUtility.CreateTaskIcon(info.icon);
        }
    }

    public void SetState(State s)
    {
        // Root visibility is applied even when the state is unchanged, and only None hides it.
        _rootObject.SetActive(s != State.None);
        // A repeated state returns early and keeps _preState from the earlier change.
        if (_state == s)
        {
            return;
        }
        _preState = _state;
        _state = s;
        switch (_state)
        {
            case State.None:
                // Resets display time and y to the container's resting position, ready for reuse.
                passedShowTime = 0f;
                Vector3 pos = transform.localPosition;
                pos.y = container.itemDefaultLocalPosY;
                transform.localPosition = pos;
                _animator.SetInteger("State", ANIMATION_STATE_WAITING);
                _animator.SetTrigger("ChangeState");
                break;

            case State.Waiting:
                _animator.SetInteger("State", ANIMATION_STATE_WAITING);
                _animator.SetTrigger("ChangeState");
                break;

            case State.Still:
                // When arriving from MoveDownAfterEvent, y is corrected after the frame ends.
                if (TestPreState(State.MoveDownAfterEvent))
                {
                    StartCoroutine(SetPosEndOfFrame());
                }
                _animator.SetInteger("State", ANIMATION_STATE_STILL);
                _animator.SetTrigger("ChangeState");
                break;

            case State.SlideIn:
                passedShowTime = 0f;
                _animator.SetInteger("State", ANIMATION_STATE_SLIDEIN);
                _animator.SetTrigger("ChangeState");
                break;

            case State.SlideOutBeforeEvent:
                _animator.SetInteger("State", ANIMATION_STATE_SLIDEOUT);
                _animator.SetTrigger("ChangeState");
                break;

            case State.MoveDownBeforeEvent1:
                _animator.SetInteger("State", ANIMATION_STATE_MOVEDOWN);
                _animator.SetTrigger("ChangeState");
                break;

            // MoveDownBeforeEvent2 and MoveDownAfterEvent change no animator value; they only pass
            // the move on to pre.
            case State.MoveDownBeforeEvent2:
                if (pre.IsStill())
                {
                    pre.SetState(State.MoveDownBeforeEvent1);
                }
                break;

            case State.MoveDownAfterEvent:
                if (pre.TestState(State.Waiting))
                {
                    pre.SetState(State.SlideIn);
                }
                break;
        }
    }

    public bool IsStill()
    {
        return TestState(State.Still);
    }

    public void SlideOutEvent()
    {
        // Acts when the front is Waiting and pre is Still: the window's oldest end steps back one
        // ring item, and pre begins moving down.
        if ((container.showingFirst != null) && container.showingFirst.Value.TestState(State.Waiting) && pre.TestState(State.Still))
        {
            container.showingLast = container.Pre(container.showingLast);
            pre.SetState(State.MoveDownBeforeEvent1);
        }
    }

    private IEnumerator SetPosEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        Vector3 pos = transform.localPosition;
        pos.y -= NewTaskPopupItem.SLIDE_DOWN_LENGTH;
        transform.localPosition = pos;
    }

    public bool TestState(State s)
    {
        return s == _state;
    }

    public bool CouldSlideOut()
    {
        // True for states already in motion, which HideAll switches to sliding out at once.
        return TestState(State.SlideIn) || TestState(State.MoveDownAfterEvent) || TestState(State.MoveDownBeforeEvent1) || TestState(State.MoveDownBeforeEvent2);
    }

    public bool TestPreState(State s)
    {
        return _preState == s;
    }

    public void OnClick()
    {
        // Hides all popups and clears the new task flag. The task view opens only when there is no
        // overlay box or blocking cutscene and area resources are ready.
        container.HideAll();
        GameManager.Instance.User.NewTaskAvailable = false;
        if (!UIBoxOverlay.HasBox() && container.cutSceneCount == 0 && MapManager.Current.AreaResouceIsOK())
        {
            HopEnvController.Current.Status = HopEnvStatus.Task;
        }

    }
}
