/*
 * UI widgets that each show one bound game property. Awake subscribes to the key from
 * GetPropertyKey so that every change calls UpdateView, and OnDestroy removes that subscription
 * with the same key. An optional UIElementEffect on the same object plays the show and hide
 * animations, and its finish callback goes to an overridable hook. GetPropFlyTargetPos gives the
 * world point that fly effects aim at, corrected for any offset the effect has applied.
 */
using UnityEngine;
using System;
using QuabeRex;

/// <summary>
/// 通用资源显示类
/// </summary>
public abstract class CommonPropertyView<T> : PropertyView<T>, ICommonPropertyView
{
    [SerializeField]
    protected UIElementEffect _effectView;
    public Transform icon;

    public Action OnDelayInfoChangedEvent
    {
        get { return onDelayInfoChanged; }
        // Appends rather than replaces. Null is ignored, so assigning this property never removes
        // handlers already attached.
        set
        {
            if (value != null)
            {
                onDelayInfoChanged += value;
            }
        }
    }

    public Action OnDelayCompleteEvent
    {
        get { return onDelayComplete; }
        set
        {
            if (value != null)
            {
                onDelayComplete += value;
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // GetPropertyKey must return the same key here and in OnDestroy, or the unbind will not
        // match this bind.
        ModelBinder.BindProp(GetPropertyKey(), OnInfoChanged);

        _effectView = GetComponent<UIElementEffect>();
        if (_effectView != null)
        {
            _effectView.actionFinishCallback += EffectActionFinishCallback;
        }

        // Draws the current value at start instead of waiting for the first change notification.
        UpdateView();
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp(GetPropertyKey(), OnInfoChanged);

        if (_effectView != null)
        {
            _effectView.actionFinishCallback -= EffectActionFinishCallback;
        }

        base.OnDestroy();
    }

    protected void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

	public abstract void UpdateView();

	public abstract string GetPropertyKey();

	public abstract CommonPropertyViewType GetPropertyViewType();
	
	bool ICommonPropertyView.HasDelayInfo
    {
        get { return HasDelayInfo; }
    }

    public void PlayShowAnim()
    {
        if (_effectView != null)
            _effectView.ShowAnim();
    }

    public void PlayHideAnim()
    {
        if (_effectView != null)
            _effectView.HideAnim();
    }

    protected virtual void EffectActionFinishCallback(bool interrupt)
    {
    }

    /// <summary>
    /// 获取飞钱对象的位置，用于做飞钱特效的终点
    /// fly prop target position
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPropFlyTargetPos()
    {
        // 使用上一个状态的位置，不然隐藏后再使用会找不到位置
        var position = icon.localPosition;
        // Subtracts the displacement the effect currently adds (current minus original local
        // position). The result is the icon's resting place even while it is hidden or
        // mid-animation.
        if (_effectView != null)
            position -= _effectView.EffectViewCurrLocalPosition - _effectView.EffectViewOriginalLocalPosition;
        return icon.parent.TransformPoint(position);
    }
}
