/*
 * A popup that lists the active languages. When its show effect starts, it clones a template row
 * per language code and checks the current one. After a short delay it eases the list so the
 * current row comes into view. Picking a row asks the popup manager for a confirmation box, and
 * the confirm event closes this popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageSettingBox : PopupPanel
{
    public LanguageSettingBoxItem firstItem;
    [HideInInspector]
    public List<LanguageSettingBoxItem> allItems = new List<LanguageSettingBoxItem>();

    RectTransform _itemsHolder;
    LanguageSettingBoxItem curSelectedItem;
    float _scrollTargetPosY;
    [SerializeField]
    AnimationCurve _scrollSpeedChangeCurve;

    float _stateTime;
    State _state;

    /// <summary>
    /// Escape closes the popup through the manager, but only when the base panel allows escaping.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        OnClose();
        return true;
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideLanguageSettingBox(this);
    }

    protected override void Awake()
    {
        base.Awake();
        // Registered in Awake and removed in OnDestroy, so the handler lives as long as the panel.
        QuabeRex.EventManager.RegisterEvent("LanguageSettingComfirmBox_SURE", OnSureChangeLanguage);
        _itemsHolder = firstItem.transform.parent.GetComponent<RectTransform>();
    }

    void OnSureChangeLanguage()
    {
        OnClose();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        QuabeRex.EventManager.UnregisterEvent("LanguageSettingComfirmBox_SURE", OnSureChangeLanguage);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
    }

    void Update()
    {
        _stateTime += Time.deltaTime;

        switch (_state)
        {
            case State.DelayBeforeScroll:
                // 0.12 s after the rows are built, the scroll target is computed and scrolling
                // begins.
                if (_stateTime > 0.12f)
                {
                    SetState(State.Scrolling);
                }
                break;

            case State.Scrolling:
                // Curve time runs three times faster than real time, so a curve that reaches 1 at
                // time 1 finishes in about a third of a second. The list moves from 0 toward the
                // target in proportion.
                float percent = Mathf.Clamp01(_scrollSpeedChangeCurve.Evaluate(_stateTime * 3f));
                _itemsHolder.anchoredPosition = new Vector2(_itemsHolder.anchoredPosition.x, percent * _scrollTargetPosY);
                // Scrolling ends only when the clamped curve value is exactly 1.
                if (percent == 1f)
                {
                    SetState(State.ScrollOver);
                }
                break;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Set on the template before cloning, so each Instantiate copy carries the same box
        // reference.
        firstItem.containerBox = this;
        int idx = 0;
        foreach (string langCode in LangConfig.ActiveLang)
        {
            LanguageSettingBoxItem newItem = Instantiate(firstItem);
            newItem.transform.SetParent(firstItem.transform.parent);
            newItem.transform.localScale = firstItem.transform.localScale;
            newItem.transform.localRotation = firstItem.transform.localRotation;
            newItem.transform.localPosition = Vector3.zero;
            (newItem.transform as RectTransform).pivot = (firstItem.transform as RectTransform).pivot;
            newItem.index = idx;
            idx++;

            newItem.langKeyCode = langCode;
            if (langCode == LangConfig.Current.CurLangCode)
            {
                newItem.OnSelect();
                curSelectedItem = newItem;
            }
            else
            {
                newItem.OnDeselect();
            }
        }

        firstItem.gameObject.SetActive(false);

        SetState(State.DelayBeforeScroll);
    }

    enum State
    {
        None,
        DelayBeforeScroll,
        Scrolling,
        ScrollOver
    }

    public void OnLangSelect(LanguageSettingBoxItem item)
    {
        PopupPanelManager.Current.ShowLanguageSettingComfirmBox(item.langKeyCode);
    }

    void SetState(State s)
    {
        // Re-entering the current state does nothing, so the state timer is only reset on a real
        // change.
        if (_state == s)
        {
            return;
        }
        _stateTime = 0f;
        _state = s;
        switch (_state)
        {
            case State.Scrolling:
                // The scroll target is fixed once, on entering Scrolling, and is not recomputed
                // while scrolling.
                ChangeScrollSpeed(0f);
                break;
        }
    }

    void ChangeScrollSpeed(float velocity)
    {
        float minY = 0f;
        float containerHeight = (_itemsHolder.transform.parent as RectTransform).rect.height;
        float currHeight = _itemsHolder.sizeDelta.y;
        float maxY = currHeight - containerHeight;

        RectTransform cur = curSelectedItem.GetComponent<RectTransform>();
        // The target places the selected row half a viewport from the top and is clamped to the
        // scrollable range. For a row at y -500, a 300-high viewport and 800-high content: -(-500
        // + 150) = 350, which lies inside 0..500.
        _scrollTargetPosY = -(cur.anchoredPosition.y + containerHeight * 0.5f);
        _scrollTargetPosY = Mathf.Clamp(_scrollTargetPosY, minY, maxY);
    }
}
