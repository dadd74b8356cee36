/*
 * Animates the width of a group's content strip over 0.6 s. The width runs between one item width
 * when collapsed and active count × item width when expanded, using the curves given to Init. Each
 * state change is reported back to the owning MapButtonEntryGroup. Init must run first; it sets
 * the width to one item and the state to None, and the states Collapsing and Expanding are the
 * only ones animated in Update.
 */
using UnityEngine;

public class MapButtonEntryGroupContent : MonoBehaviour 
{
    public enum State
    {
        None,
        Collapsed,
        Collapsing,
        Expanding,
        Expanded,
    }

    public State state { get; private set; }


    /// <summary>
    /// The length of each expand or collapse animation, in seconds.
    /// </summary>
    private const float CHANGE_TIME = 0.6f;

    private RectTransform _rectTrans;
    private float _itemWidth;

    private float _targetWidth;
    private float _widthBeforeChange;

    private AnimationCurve _collapseSpeedCurve;
    private AnimationCurve _expandSpeedCurve;

    private MapButtonEntryGroup _group;

    private float _stateTime;

    public void Init(MapButtonEntryGroup group,float itemWidth, AnimationCurve collapseSpeedCurve, AnimationCurve expandSpeedCurve)
    {
        _rectTrans = GetComponent<RectTransform>();
        state = State.None;
        _group = group;
        _collapseSpeedCurve = collapseSpeedCurve;
        _expandSpeedCurve = expandSpeedCurve;
        _itemWidth = itemWidth;
        _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, itemWidth);
    }

    void Update()
    {
        _stateTime += Time.deltaTime;

        float stateValue = 0;
        float widthValue = 0;

        switch (state)
        {
            case State.Collapsing:
            {
                
                // When the width does not need to change, it snaps to the target and finishes at
                // once without running the curve.
                if (Mathf.Abs(_widthBeforeChange - _targetWidth) < 0.001f)
                {
                    _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _targetWidth);
                    SetState(State.Collapsed);
                    break;
                }
                stateValue = _stateTime / CHANGE_TIME;
                // The collapse uses 1 − curve. For example, going from 390 to 130 with a curve
                // value of 0.25 gives 390 − 260 × 0.75 = 195.
                widthValue = _widthBeforeChange + ((_targetWidth - _widthBeforeChange) * (1.0f - _collapseSpeedCurve.Evaluate(stateValue)));
                _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, widthValue);

                // Once the time is up, the width is set to the exact target, so the curve's end
                // value does not leave it short.
                if (stateValue >= 1)
                {
                    _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _targetWidth);
                    SetState(State.Collapsed);
                }
                break;
			}
            case State.Expanding:
            {
                if (Mathf.Abs(_widthBeforeChange - _targetWidth) < 0.001f)
                {
                    _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _targetWidth);
                    SetState(State.Expanded);
                    break;
                }
                stateValue = _stateTime / CHANGE_TIME;
                // The expand uses the curve directly. For example, going from 130 to 390 with a
                // curve value of 0.5 gives 260.
                widthValue = _widthBeforeChange + ((_targetWidth - _widthBeforeChange) * _expandSpeedCurve.Evaluate(stateValue));
                _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, widthValue);

                if (stateValue >= 1)
                {
                    _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _targetWidth);
                    SetState(State.Expanded);
                }
                break;
            }
        }

    }


    /// <summary>
    /// Setting the same state again is ignored, so the timer of a running animation is not
    /// restarted. A real change resets the timer and notifies the group.
    /// </summary>
    public void SetState(State s)
    {
        if (state == s)
            return;

        var prevState = state;

        state = s;
        _stateTime = 0;

        _group.OnContentStateChanged(prevState, state);
    }

    public bool TestState(State s)
    {
        return state == s;
    }

    /// <summary>
    /// Ignored while collapsed or collapsing. Otherwise, even from Expanded, the width animates
    /// from its current value to the new count, for example 3 × 130 = 390.
    /// </summary>
    public void RefreshAfterActiveEntriesChanged(int childCount)
    {
        if (state == State.Collapsed || state == State.Collapsing)
            return;

        _targetWidth = childCount * _itemWidth;
        _widthBeforeChange = _rectTrans.rect.width;
        SetState(State.Expanding);
    }

    public void Collapse()
    {
        if (state == State.Collapsed || state == State.Collapsing)
            return;

        // The collapsed width is one item, so the first entry stays visible.
        _targetWidth = _itemWidth;
        _widthBeforeChange = _rectTrans.rect.width;
        SetState(State.Collapsing);
    }

    /// <summary>
    /// Ignored while already expanding or expanded; later count changes go through
    /// RefreshAfterActiveEntriesChanged instead.
    /// </summary>
    public void Expand(int childCount)
    {
        if (state == State.Expanding || state == State.Expanded)
            return;

        _targetWidth = childCount * _itemWidth;
        _widthBeforeChange = _rectTrans.rect.width;
        SetState(State.Expanding);
    }

}
