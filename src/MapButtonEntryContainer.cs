/*
 * Arranges the child MapButtonEntryGroup objects as a vertical stack. It tracks which groups are
 * active, gives each a Y slot by its rank among active groups, and staggers their slide-in and
 * slide-out timing. When the environment status or the overlay-box state changes visibility, it
 * shows or hides all active groups. On wide screens it also scales the whole stack between 1 and
 * 0.8, depending on whether more than four groups are active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapButtonEntryContainer : MonoBehaviour
{
    public bool debug = true;

    enum State
    {
        None,
        Expanding,
        Shrinking,
        SmallStay,
        BigStay
    }

    const int BIG_STAY_MAX_ITEM_COUNT = 4;
    public float poxXInScreen;
    public float posXOutScreen = -350f;
    public float itemHeight = 100f;
    public AnimationCurve inCurveAction;
    public AnimationCurve outCurveAction;
    public AnimationCurve upCurveAction;

    bool _isShowing;
    State _state;
    /// <summary>
    /// The order of this list decides the stacking used by GetY. After Awake it is changed only by
    /// SetAsFirstItem.
    /// </summary>
    LinkedList<MapButtonEntryGroup> items = new LinkedList<MapButtonEntryGroup>();
    public float gapTime = 0.07f;
    /// <summary>
    /// Earliest realtimeSinceStartup at which the next hide or show may start. At -1 every
    /// comparison with the clock fails, so the first call gets no delay.
    /// </summary>
    float nextHideTime = -1;
    float nextShowTime = -1;
    float _shrinkOrExpandTime;
    float _maxScale = 1f;
    float _minScale = 0.8f;
    float _scaleChangeSpeed = 1f;

    float _curScale;
    bool _alwaysBigStay;

    int _preTouchCount;

    bool _cancleByTouch;

    void Awake()
    {
        // Groups are visible only while the environment status is Normal and no overlay box is
        // open; UpdateView reapplies the same rule on each event.
        _isShowing = HopEnvController.Current.Status == HopEnvStatus.Normal && !UIBoxOverlay.HasBox();

        QuabeRex.EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        QuabeRex.EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, UpdateView);
        _state = State.BigStay;
        _curScale = _maxScale;
        transform.localScale = new Vector3(_curScale, _curScale, _curScale);

        // Aspect ratios of 1.5 or less, such as 1920x1280, keep the stack at full size and make
        // Update return at once. 2436x1125 (about 2.17) enables shrinking.
        _alwaysBigStay = Screen.width * 1.0 / Screen.height <= 1.5;

        // Groups are added in child order, which sets their initial vertical order in GetY.
        for (var i = 0; i < transform.childCount; i++)
        {
            var group = transform.GetChild(i).GetComponent<MapButtonEntryGroup>();
            if (group != null)
            {
                group.Init(i);
                items.AddLast(transform.GetChild(i).GetComponent<MapButtonEntryGroup>());
                var grectTrans = group.GetComponent<RectTransform>();
                // Only X is changed; each group keeps its Y from the scene until a move target is
                // set.
                grectTrans.anchoredPosition = new Vector2(poxXInScreen, grectTrans.anchoredPosition.y);
            }
        }
    }

    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        QuabeRex.EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, UpdateView);
    }

    bool _entryTouchedThisFrame;

    public void AnyEntryTouched()
    {
        // Cleared in LateUpdate, so the flag reads true only for the rest of the frame in which an
        // entry reported a touch.
        _entryTouchedThisFrame = true;
    }

    void LateUpdate()
    {
        _entryTouchedThisFrame = false;
    }

    private void Collapse()
    {
        foreach (var item in items)
        {
            if (item.isActive)
            {
                item.Collapse();
            }
        }
    }

    private void UnFold()
    {
        foreach (var item in items)
        {
            if (item.isActive)
            {
                item.UnFold();
            }
        }
    }

    public AnimationCurve groupExpandCurve;

    void Update()
    {
        if (_alwaysBigStay)
        {
            return;
        }
        // With five active groups, BigStay goes to Shrinking. At 1 scale unit per second, going
        // from 1 to 0.8 takes 0.2 s, then the stack settles in SmallStay. When the count drops to
        // four, it reverses through Expanding back to BigStay. Both moving states share _curScale,
        // so reversing mid-way causes no jump.
        var activeCount = GetActiveCount();
        switch (_state)
        {
            case State.SmallStay:
                if (activeCount <= BIG_STAY_MAX_ITEM_COUNT)
                {
                    BeginExpand();
                }
                break;
            case State.BigStay:
                if (activeCount > BIG_STAY_MAX_ITEM_COUNT)
                {
                    BeginShrink();
                }
                break;
            case State.Expanding:
                if (activeCount > BIG_STAY_MAX_ITEM_COUNT)
                {
                    BeginShrink();
                }
                else
                {
                    _curScale += Time.deltaTime * _scaleChangeSpeed;
                    _curScale = Mathf.Clamp(_curScale, _minScale, _maxScale);
                    transform.localScale = new Vector3(_curScale, _curScale, _curScale);
                    if (_curScale >= _maxScale)
                    {
                        _state = State.BigStay;
                    }
                }
                break;
            case State.Shrinking:
                if (activeCount <= BIG_STAY_MAX_ITEM_COUNT)
                {
                    BeginExpand();
                }
                else
                {
                    _curScale -= Time.deltaTime * _scaleChangeSpeed;
                    _curScale = Mathf.Clamp(_curScale, _minScale, _maxScale);
                    transform.localScale = new Vector3(_curScale, _curScale, _curScale);
                    if (_curScale <= _minScale)
                    {
                        _state = State.SmallStay;
                    }
                }
                break;
        }
    }

    void BeginExpand()
    {
        // A running or finished expansion is not restarted.
        if (_state == State.Expanding || _state == State.BigStay)
        {
            return;
        }
        _state = State.Expanding;
    }

    void BeginShrink()
    {
        if (_state == State.Shrinking || _state == State.SmallStay)
        {
            return;
        }
        _state = State.Shrinking;
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        UpdateView();
    }

    private void UpdateView()
    {
        var oldShowing = _isShowing;
        _isShowing = HopEnvController.Current.Status == HopEnvStatus.Normal && !UIBoxOverlay.HasBox();

        // Only a change of visibility triggers ShowAll or HideAll, so repeated events with the
        // same outcome do nothing.
        if (oldShowing != _isShowing)
        {
            if (_isShowing)
            {
                ShowAll();
            }
            else
            {
                HideAll();
            }
        }
    }

    public void OnItemShow(MapButtonEntryGroup item)
    {
        if (_isShowing)
        {
            OnItemForceShow(item);
        }
        else
        {
            // While hidden, the group is only marked active, so the next ShowAll brings it in with
            // the rest.
            item.isActive = true;
        }
    }

    public int GetActiveCount()
    {
        var result = 0;
        foreach (var item in items)
        {
            if (item.isActive)
            {
                result++;
            }
        }
        return result;
    }

    public void SetAsFirstItem(MapButtonEntryGroup item)
    {
        if (_isShowing)
        {
            // Reordering happens only while the stack is hidden. Afterwards every group in the
            // list, inactive ones included, gets a new move target.
            return;
        }
        if (!items.Contains(item))
        {
            items.AddFirst(item);
        }
        else
        {
            items.Remove(item);
            items.AddFirst(item);
        }
        foreach (var i in items)
        {
            i.SetMoveTargetY(GetY(i));
        }
    }

    public void OnItemForceShow(MapButtonEntryGroup item)
    {
        item.isActive = true;
        float delayTime;
        // A call arriving before nextShowTime waits out the remainder, and each call pushes
        // nextShowTime a further gapTime. Three calls at t = 10 with gapTime 0.07 get delays of 0,
        // 0.07 and 0.14. Real time keeps this independent of Time.timeScale.
        if (Time.realtimeSinceStartup < nextShowTime)
        {
            delayTime = nextShowTime - Time.realtimeSinceStartup;
        }
        else
        {
            delayTime = 0f;
        }
        nextShowTime = Time.realtimeSinceStartup + delayTime + gapTime;
        // The group is already active when GetY runs, so it is counted in its own slot.
        item.SetMoveTargetY(GetY(item));
        item.delayTimeSlideInOut = delayTime;
        item.SetState(MapButtonEntryGroup.State.SlideIn);

        foreach (var i in items)
        {
            i.TryMoveUpOrDown();
        }
    }

    /// <summary>
    /// Rank among active items up to this one in list order. The first item sits at 0, and the
    /// third at -200 with the default height of 100.
    /// </summary>
    public float GetY(MapButtonEntryGroup item)
    {
        var idx = 0;
        foreach (var i in items)
        {
            if (i.isActive)
            {
                idx++;
            }
            if (i == item)
            {
                break;
            }
        }
        // An inactive item takes the slot of the last active item before it. When no active item
        // precedes it, it gets +itemHeight (idx 0 gives -(-1) * 100 = 100).
        return -(idx - 1) * itemHeight;
    }

    public void OnItemSlideOut(MapButtonEntryGroup item)
    {
        float delayTime;
        // Same staggering as for showing, but on its own clock, so hides and shows do not delay
        // each other.
        if (Time.realtimeSinceStartup < nextHideTime)
        {
            delayTime = nextHideTime - Time.realtimeSinceStartup;
        }
        else
        {
            delayTime = 0f;
        }
        nextHideTime = Time.realtimeSinceStartup + gapTime + delayTime;
        item.delayTimeSlideInOut = delayTime;
    }

    public void OnItemHide(MapButtonEntryGroup item)
    {
        // Groups flagged notRemoveFromList stay active and keep their slot, so the others do not
        // close the gap.
        if (!item.notRemoveFromList)
        {
            item.isActive = false;
        }
        foreach (var i in items)
        {
            i.TryMoveUpOrDown();
        }
    }

    public void ShowAll()
    {
        foreach (var item in items)
        {
            if (item.isActive)
            {
                item.Show(true);
            }
        }
    }

    public void HideAll()
    {
        foreach (var item in items)
        {
            if (item.isActive)
            {
                item.Hide(true);
            }
        }
    }
}
