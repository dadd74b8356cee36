using System;
using System.Collections;
using UnityEngine;
using QuabeRex;

/// <summary>
/// Base of every popup box. PopupPanelManager loads a panel for each showing and UIManager caches
/// it by type while it lives; a show asked for while it is still up reuses it. When its hide ends
/// it is destroyed, so the next showing is a fresh copy of the prefab. Showing and hiding
/// each run an effect on mainContent chosen from the way type, with hooks at start and end. While
/// shown, the panel sits on top of the box holder with the shared dimmer behind it and asks the HUD
/// to show userInfoParams.
/// </summary>
public class PopupPanel : MonoBehaviour
{
    private const float SHOW_EFFECT_TIME = 0.3f;
    private const float HIDE_EFFECT_TIME = 0.2f;
    private const float SLIDE_DISTANCE = 2000f;

    /// <summary>
    /// The part the show and hide effects move; the child "Content" or, without one, this
    /// transform.
    /// </summary>
    public Transform mainContent;

    /// <summary>
    /// HUD items (gold, energy, star) shown while this panel is up.
    /// </summary>
    public UserInfoParams userInfoParams = new UserInfoParams(false);

    public event Action OnShowDone;
    public event Action OnHideDone;

    /// <summary>
    /// The request of the last ShowPopupPanel or HidePopupPanel call.
    /// </summary>
    protected PopupPanelAnimInfo _popupPanelAnimInfo;
    protected UIBoxOverlayInfo _uiBoxOverlayInfo;

    private float _overlayAlpha;
    private bool _isShowing;
    private bool _isHiding;
    private bool _userInfoShown;

    private PopupEffectType _effectType = PopupEffectType.NONE;
    private Coroutine _effectCoroutine;
    private Vector3 _originalPos;
    private Vector3 _originalScale;
    private CanvasGroup _fadeGroup;

    protected virtual void Awake()
    {
        if (mainContent == null)
        {
            mainContent = transform.Find(UIElementEffect.UIElementEffectDefaultEffectViewName);
            if (mainContent == null)
            {
                mainContent = transform;
            }
        }
        UpdateOriginalPos();
        _originalScale = mainContent.localScale;

        _uiBoxOverlayInfo = GetComponent<UIBoxOverlayInfo>();
        if (_uiBoxOverlayInfo == null)
        {
            _uiBoxOverlayInfo = gameObject.AddComponent<UIBoxOverlayInfo>();
        }
        _uiBoxOverlayInfo.boxOverlayClickHandler = BoxOverlayClick;
        _overlayAlpha = _uiBoxOverlayInfo.alphaValue;

        Singleton<UIManager>.Instance.AddCacheGameObject(GetType(), this);
    }

    protected virtual void OnDestroy()
    {
        if (_userInfoShown && UserInfo.Current != null)
        {
            UserInfo.Current.Hide(userInfoParams);
        }
    }

    /// <summary>
    /// Opens the panel for the request: on top of the other boxes, with its data, then the show
    /// effect. A hide still running is cut short.
    /// </summary>
    public void ShowPopupPanel(PopupPanelAnimInfo info)
    {
        StopAnim();
        _popupPanelAnimInfo = info;
        _isHiding = false;
        _isShowing = true;

        _uiBoxOverlayInfo.alphaValue = _overlayAlpha;
        if (transform.parent == Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Box))
        {
            transform.SetAsLastSibling();
        }
        if (gameObject.activeSelf)
        {
            UIBoxOverlay.StaticUpdateView();
        }
        else
        {
            gameObject.SetActive(true);
        }

        _effectType = GetEffectTypeByWayType(info.wayType);
        PlayShowEffectSound();
        OnShowEffectStart();
        info.InvokeOnLoadDone(this);
        StartEffect(true);
    }

    /// <summary>
    /// Closes the panel with the request's way type; it turns inactive and is destroyed when the
    /// hide effect ends. A hide asked for again while one runs (panels close themselves from
    /// Update) lets that one end.
    /// </summary>
    public void HidePopupPanel(PopupPanelAnimInfo info)
    {
        if (_isHiding)
        {
            return;
        }
        StopAnim();
        _popupPanelAnimInfo = info;
        _isShowing = false;
        _isHiding = true;

        _effectType = GetEffectTypeByWayType(info.wayType);
        PlayHideEffectSound();
        OnHideEffectStart();
        StartEffect(false);
    }

    public bool IsShowing()
    {
        return _isShowing;
    }

    public bool IsHiding()
    {
        return _isHiding;
    }

    public bool IsShowingOrHiding()
    {
        return _isShowing || _isHiding;
    }

    /// <summary>
    /// The back key is refused while an effect runs; panels that accept it close themselves in
    /// their override.
    /// </summary>
    public virtual bool CanEscape()
    {
        return !IsShowingOrHiding();
    }

    /// <summary>
    /// Called when the dimmer behind this panel is tapped.
    /// </summary>
    public virtual void BoxOverlayClick()
    {
    }

    /// <summary>
    /// Takes mainContent's current place as the resting place the slide effects return to.
    /// </summary>
    public void UpdateOriginalPos()
    {
        if (mainContent != null)
        {
            _originalPos = mainContent.localPosition;
        }
    }

    /// <summary>
    /// Stops a running effect and puts mainContent back at rest.
    /// </summary>
    public void StopAnim()
    {
        if (_effectCoroutine == null)
        {
            return;
        }
        StopCoroutine(_effectCoroutine);
        _effectCoroutine = null;
        ApplyEffect(_effectType, true, 1f);
    }

    protected virtual PopupEffectType GetEffectTypeByWayType(PopupPanelWayType wayType)
    {
        switch (wayType)
        {
            case PopupPanelWayType.Recover:
                return PopupEffectType.FADE;
            case PopupPanelWayType.SLIDE_UP:
                return PopupEffectType.SLIDE_UP;
            case PopupPanelWayType.SLIDE_DOWN:
                return PopupEffectType.SLIDE_DOWN;
            case PopupPanelWayType.SLIDE_LEFT:
                return PopupEffectType.SLIDE_LEFT;
            case PopupPanelWayType.SLIDE_RIGHT:
                return PopupEffectType.SLIDE_RIGHT;
            default:
                return PopupEffectType.JELLY;
        }
    }

    protected virtual void PlayShowEffectSound()
    {
        SoundManager.Instance.PopupWindowDown();
    }

    protected virtual void PlayHideEffectSound()
    {
        SoundManager.Instance.PopupWindowUp();
    }

    protected virtual void OnShowEffectStart()
    {
        if (UserInfo.Current != null)
        {
            UserInfo.Current.Show(userInfoParams);
            _userInfoShown = true;
        }
    }

    protected virtual void OnShowEffectDone()
    {
        _isShowing = false;
        if (OnShowDone != null)
        {
            OnShowDone();
        }
    }

    protected virtual void OnHideEffectStart()
    {
        if (_userInfoShown && UserInfo.Current != null)
        {
            UserInfo.Current.Hide(userInfoParams);
        }
        _userInfoShown = false;
    }

    protected virtual void OnHideEffectDone()
    {
        _isHiding = false;
        gameObject.SetActive(false);
        // This panel goes at the end of the frame: a box of its type asked for from now on (e.g.
        // by a listener of its closing) is a new one.
        Singleton<UIManager>.Instance.RemoveCacheGameObject(GetType(), this);
        if (OnHideDone != null)
        {
            OnHideDone();
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// NONE ends at once and DIY is left to the panel, which calls the done hook itself. The effect
    /// runs as a coroutine so that panels with their own Update keep it.
    /// </summary>
    private void StartEffect(bool show)
    {
        if (_effectType == PopupEffectType.DIY)
        {
            return;
        }
        if (_effectType == PopupEffectType.NONE || mainContent == null || !gameObject.activeInHierarchy)
        {
            FinishEffect(show);
            return;
        }
        _effectCoroutine = StartCoroutine(RunEffect(show));
    }

    private IEnumerator RunEffect(bool show)
    {
        float duration = show ? SHOW_EFFECT_TIME : HIDE_EFFECT_TIME;
        float time = 0f;
        ApplyEffect(_effectType, show, 0f);
        while (time < duration)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            ApplyEffect(_effectType, show, Mathf.Clamp01(time / duration));
        }
        _effectCoroutine = null;
        // A hidden panel is put back at rest for its next showing.
        if (!show)
        {
            ApplyEffect(_effectType, true, 1f);
        }
        FinishEffect(show);
    }

    private void FinishEffect(bool show)
    {
        if (show)
        {
            OnShowEffectDone();
        }
        else
        {
            OnHideEffectDone();
        }
    }

    /// <summary>
    /// Poses mainContent at percent (0 to 1) of the show or hide effect.
    /// </summary>
    private void ApplyEffect(PopupEffectType effectType, bool show, float percent)
    {
        // How far the content is from its resting place: 1 off screen (or invisible), 0 at rest.
        float away = show ? 1f - percent : percent;
        switch (effectType)
        {
            case PopupEffectType.SLIDE_UP:
                mainContent.localPosition = _originalPos + Vector3.down * (SLIDE_DISTANCE * away * away);
                break;
            case PopupEffectType.SLIDE_DOWN:
                mainContent.localPosition = _originalPos + Vector3.up * (SLIDE_DISTANCE * away * away);
                break;
            case PopupEffectType.SLIDE_LEFT:
                mainContent.localPosition = _originalPos + Vector3.right * (SLIDE_DISTANCE * away * away);
                break;
            case PopupEffectType.SLIDE_RIGHT:
                mainContent.localPosition = _originalPos + Vector3.left * (SLIDE_DISTANCE * away * away);
                break;
            case PopupEffectType.FADE:
                if (_fadeGroup == null)
                {
                    _fadeGroup = mainContent.GetComponent<CanvasGroup>();
                    if (_fadeGroup == null)
                    {
                        _fadeGroup = mainContent.gameObject.AddComponent<CanvasGroup>();
                    }
                }
                _fadeGroup.alpha = 1f - away;
                break;
            case PopupEffectType.JELLY:
                float scale;
                if (show)
                {
                    // Grows past full size and settles back: 0.6 -> 1.08 -> 1.
                    scale = percent < 0.7f ? Mathf.Lerp(0.6f, 1.08f, percent / 0.7f) : Mathf.Lerp(1.08f, 1f, (percent - 0.7f) / 0.3f);
                }
                else
                {
                    scale = Mathf.Lerp(1f, 0.6f, percent);
                }
                mainContent.localScale = _originalScale * scale;
                break;
        }
    }
}
