/*
 * Base behaviour for a map side button belonging to the MapButtonEntryGroup found in its parents.
 * Its visible content is its first child or, when there is none, an instance of the prefab named
 * by buttonPrafebName, created on demand with its Button wired to OnClick. Show and Hide toggle
 * that content, reorder the sibling and report to the group, and SetTargetPosX starts a horizontal
 * slide that Update eases along the group's curve.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapButtonEntry : MonoBehaviour, IComparable<MapButtonEntry> {
    public enum State {
        Hide,
        Showing
    }

    const float ContainerExpandTime = 0.6f;

    public string buttonPrafebName;
    Button _button;
    Transform _content;
    string gameObjectName;
    public MapButtonEntryGroup entryGroup;

    RectTransform _rectTrans;

    RectTransform rectTrans {
        get {
            if (_rectTrans == null) {
                _rectTrans = GetComponent<RectTransform>();
            }
            return _rectTrans;
        }
    }

    float _timePointBeforeMove = 0;
    float _posXBeforeMove = 0;
    float _targetPosX = 0;

    /// <summary>
    /// Records the start time and current x for Update; e.g. sliding from x 0 to 100, 0.3 s later
    /// percentage is 0.5 and x becomes 100 times the curve value at 0.5.
    /// </summary>
    public void SetTargetPosX(float posX) {
        _timePointBeforeMove = Time.realtimeSinceStartup;
        _posXBeforeMove = rectTrans.anchoredPosition.x;
        _targetPosX = posX;
    }

    public Transform GetContent() {
        TryInitContent();
        CreateContentIfContentNull();
        return _content;
    }

    protected virtual void Awake() {
        gameObjectName = name;
        entryGroup = GetComponentInParent<MapButtonEntryGroup>();
        TryInitContent();
        // An existing content child starts hidden and the entry moves to the end of the sibling
        // order, matching the initial Hide state.
        if (_content != null) {
            _content.gameObject.SetActive(false);
            transform.SetAsLastSibling();
        }
    }

    void TryInitContent() {
        if (_content == null && (transform.childCount > 0)) {
            _content = transform.GetChild(0);
        }
    }
    
    State _state = State.Hide;

    protected virtual void Update() {
        if (rectTrans.anchoredPosition.x != _targetPosX) {
            float posX = rectTrans.anchoredPosition.x;
            float percentage = (Time.realtimeSinceStartup - _timePointBeforeMove) / ContainerExpandTime;
            percentage = Mathf.Clamp01(percentage);
            posX = _posXBeforeMove + (_targetPosX - _posXBeforeMove) * entryGroup.containerCurveGroupExpand.Evaluate(percentage);
            // Snaps exactly to the target at the end so the inequality check above stops further
            // updates even if the curve ends short of 1.
            if (percentage == 1) {
                posX = _targetPosX;
            }
            rectTrans.anchoredPosition = new Vector2(posX, rectTrans.anchoredPosition.y);
        }
    }
    /// <summary>
    /// Repeat calls while showing return early; otherwise content is ensured, enabled, moved to the
    /// first sibling and the group notified.
    /// </summary>
    public void Show() { 
        if (_state == State.Showing) {
            return;
        }
        TryInitContent();
        CreateContentIfContentNull();
        _state = State.Showing;
        _content.gameObject.SetActive(true);
        transform.SetAsFirstSibling();
        entryGroup.OnItemShow(this);
    }

    /// <summary>
    /// Unlike Show, has no state guard and calls the group's ForceShow instead of OnItemShow.
    /// </summary>
    public void ForceShow() {
        TryInitContent();
        CreateContentIfContentNull();
        _state = State.Showing;
        _content.gameObject.SetActive(true);
        transform.SetAsFirstSibling();
        entryGroup.ForceShow();
    }

    public void Hide(bool notRemoveFromList = false) {
        // Hiding an already hidden entry does nothing, so the group only hears of real
        // transitions.
        if (state == State.Hide) {
            return;
        }
        TryInitContent();
        CreateContentIfContentNull();
        _state = State.Hide;
        _content.gameObject.SetActive(false);
        entryGroup.OnItemHide(this);
    }

    /// <summary>
    /// Parents the instantiated prefab at the local origin with unit scale and wires its Button to
    /// OnClick; logs an error and returns false when instantiation fails, leaving _content null.
    /// </summary>
    private bool CreateContentIfContentNull() {
        if (_content == null) {
            GameObject buttonPrefeb = AssetUtility.InstantiatePrefab(buttonPrafebName, true, true, true);
            if (buttonPrefeb == null) {
                MTDebug.LogError("创建右侧按钮失败：" + buttonPrafebName);
                return false;
            }
            _content = buttonPrefeb.transform;
            buttonPrefeb.name = "Content";
            buttonPrefeb.transform.SetParent(transform);
            buttonPrefeb.transform.localScale = Vector3.one;
            buttonPrefeb.transform.localPosition = Vector3.zero;
            buttonPrefeb.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            buttonPrefeb.transform.localRotation = Quaternion.identity;
            _button = buttonPrefeb.GetComponent<Button>();
            _button.onClick.AddListener(OnClick);
        }
        return true;
    }

    public virtual void OnClick() {
        entryGroup.AnyEntryTouched();
    }

    public State state {
        get { return _state; }
    }

    /// <summary>
    /// Visible entries sort before hidden ones, and a null entry sorts after this one.
    /// </summary>
    public virtual int CompareTo(MapButtonEntry comparePart) {
        if (comparePart == null) {
            return -1;
        }
        if (state == comparePart.state) {
            return 0;
        }
        if (state == State.Hide) {
            return 1;
        }
        if (comparePart.state == State.Hide) {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Empty hooks that subclasses can override to react to group or content state changes.
    /// </summary>
    public virtual void OnGroupStateChanged(MapButtonEntryGroup.State fromState, MapButtonEntryGroup.State toState) {
    }

    public virtual void OnContentStateChanged(MapButtonEntryGroupContent.State fromState, MapButtonEntryGroupContent.State toState) {
    }
}
