/*
 * Pins a UI bubble over a world-space target: each frame it maps the target into canvas units,
 * places itself there plus an offset, and, with padding on, keeps its background image inside the
 * canvas. Optional delay and show timers gate ShowAnim and HideAnim, hooks that subclasses
 * override; changing IsActive toggles the object and destroys uncached bubbles on deactivation.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Bubble<T> : MonoBehaviour where T : Bubble<T>
{
    public bool isCache = true;

    public GameObject content;
    public GameObject target;
    [SerializeField]
    protected Vector2 _offset;

    // 更新组件
    protected RectTransform _rectTransform;
    protected RectTransform _backgroundImageRectTransform;

    // 状态
    protected float _delayTime = -1;
    protected float _showTime = -1;
    protected bool _usePadding;

    /// <summary>
    /// The authored background offset is saved in Awake so each clamp starts from it and clamps
    /// don't pile up from frame to frame.
    /// </summary>
    private Vector2 _backgroundImagePositionBak;
    private bool _isActive;
    private bool _pause;

   
    public bool IsBackgroundImageOnLeftOfTarget
    {
        get
        {
            return _rectTransform.anchoredPosition.x + _backgroundImageRectTransform.anchoredPosition.x + _backgroundImageRectTransform.sizeDelta.x / 2 < TargetScreenPosition.x;
        }
    }

    private Vector2 TargetScreenPosition
    {
        get
        {
            // Viewport coordinates run from 0 to 1, so scaling by the canvas rect gives canvas
            // units: viewport (0.5, 0.25) on a 1080x1920 canvas gives (540, 480).
            Vector3 screenPosition = Camera.main.WorldToViewportPoint(target.transform.position);
            screenPosition.z = 0;
            Rect canvasRectTransform = BubbleExtension.canvasRectTransform.rect;
            screenPosition.x *= canvasRectTransform.width;
            screenPosition.y *= canvasRectTransform.height;

            return screenPosition;
        }
    }

    public Vector2 DirectionToTarget
    {
        get
        {
            Vector2 screenPosition = _backgroundImageRectTransform.anchoredPosition + _rectTransform.anchoredPosition + _backgroundImageRectTransform.sizeDelta / 2;
            return TargetScreenPosition - screenPosition;
        }
    }

    protected bool IsActive
    {
        get { return _isActive; }
        set
        {
            if (_isActive != value)
            {
                _isActive = value;
                // Timers reset on every change, so a subclass must set _delayTime or _showTime
                // after activating, not before.
                _delayTime = -1;
                _showTime = -1;
                _pause = false;

                gameObject.SetActive(_isActive);

                if (!_isActive && !isCache)
                {
                    GameObject.Destroy(gameObject);
                }
            }
        }
    }

    public virtual void PauseOrResume(bool pause)
    {
        if (IsActive && _pause != pause)
        {
            _pause = pause;
        }
    }

    // 生命周期函数
    protected virtual void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _backgroundImageRectTransform = content.transform.Find("BackgroundImage").GetComponent<RectTransform>();

        _backgroundImagePositionBak = _backgroundImageRectTransform.anchoredPosition;
    }

    // 核心代码
    protected virtual void Update()
    {
        if (target == null)
        {
            // A lost or destroyed target deactivates the bubble, which also destroys it when
            // isCache is false.
            IsActive = false;

            return;
        }

        if (_pause)
        {
            content.gameObject.SetActive(false);

            return;
        }

        if (_delayTime > 0)
        {
            // E.g. with a delay of 0.5 and 0.3 s frames, 0.2 keeps the content hidden, then -0.1
            // runs ShowAnim once and falls through to show it; a delay of -1 skips this block.
            _delayTime -= Time.deltaTime;
            if (_delayTime > 0)
            {
                content.gameObject.SetActive(false);

                return;
            }
            else
            {
                ShowAnim();
            }
        }

        content.gameObject.SetActive(true);

        UpdateViews();

        // A show time of zero or less means no auto-hide; on expiry it is set to -1 so HideAnim
        // fires only once.
        if (_showTime > 0)
        {
            _showTime -= Time.deltaTime;
            if (_showTime <= 0)
            {
                _showTime = -1;

                HideAnim();
            }
        }
    }

    protected virtual void UpdateViews()
    {
        UpdatePosition();
        UpdateBackgroundImagePosition();
    }

    protected virtual void ShowAnim()
    {
        
    }

    protected virtual void HideAnim()
    {
        IsActive = false;
    }

    public virtual void Stop()
    {
        HideAnim();
    }

    private void UpdatePosition()
    {
        _rectTransform.anchoredPosition = TargetScreenPosition + _offset;
    }

    private void UpdateBackgroundImagePosition()
    {
        Vector2 screenPosition = _rectTransform.anchoredPosition + _backgroundImagePositionBak;
        if (_usePadding)
        {
            // Keeps the whole background inside the padded canvas: canvas width 1080, padding 20
            // on each side and background width 300 clamp x to 20..760.
            screenPosition.x = Mathf.Clamp(screenPosition.x, BubbleExtension.padding.left, BubbleExtension.canvasRectTransform.sizeDelta.x - BubbleExtension.padding.right - _backgroundImageRectTransform.sizeDelta.x);
            screenPosition.y = Mathf.Clamp(screenPosition.y, BubbleExtension.padding.bottom, BubbleExtension.canvasRectTransform.sizeDelta.y - BubbleExtension.padding.top - _backgroundImageRectTransform.sizeDelta.y);
        }

        // Stored back relative to the bubble, e.g. bubble x 900 with a zero saved offset is
        // clamped to 760, giving an offset of -140.
        _backgroundImageRectTransform.anchoredPosition = screenPosition - _rectTransform.anchoredPosition;
    }
}
