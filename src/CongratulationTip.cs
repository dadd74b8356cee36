/*
 * Level-clear banner that slides down on show, waits, then slides up and hides itself. Two curve
 * animations drive the motion in place of the base popup effect. _waitDelay acts as the state: -1
 * means idle, the slide-down end sets it to 1, and Update counts it down. After the first 0.2
 * seconds of that wait, a background tap or the end of the second starts the slide-up. The
 * slide-up's end hides the panel, and the hide completion tells the level controller.
 */
using QuabeRex;
using UnityEngine;

/// <summary>
/// 通关弹板
/// </summary>
public class CongratulationTip : PopupPanel
{
    /// <summary>
    /// Tip滑出后地等待时间
    /// </summary>
    private const float BASIC_WAIT_DELAY = 0.2f;

    /// <summary>
    /// Tip滑出后地等待时间
    /// </summary>
    private const float DEFAULT_WAIT_DELAY = 0.8f;

    /// <summary>
    /// 是否点了背景
    /// </summary>
    private bool isBgTouched = false;

    /// <summary>
    /// 是否可以滑出
    /// </summary>
    private float _waitDelay;

    CurveTemplate slideDown;
    CurveTemplate slideUp;

    private void InitCurve()
    {
        // The slide distance grows with the camera: an orthographic size of 5 gives 5*100+250 =
        // 750.
        float off_y = Camera.main.orthographicSize * 100 + 250;

        slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");

        slideDown.info.duration = 0.85f;
        slideUp.info.duration = 0.5f;
		
		slideDown.info.distanceY = off_y;
		slideUp.info.distanceY = off_y;

        slideDown.target = mainContent;
        slideUp.target = mainContent;

        slideDown.endCallBack = () =>
        {
            _waitDelay = 1f;
        };

        slideUp.endCallBack = () =>
        {
            PopupPanelManager.Current.HideCongratulationTip(this);
        };

    }

    protected override void Awake()
    {
        base.Awake();

        InitCurve();

        EventTriggerListener.Get(gameObject).onClick = OnPanelClick;

        // Starts idle, so Update does nothing until the slide-down finishes.
        _waitDelay = -1;
    }

    private void OnPanelClick(GameObject obj)
    {
        isBgTouched = true;
    }

    public override void BoxOverlayClick()
    {
        isBgTouched = true;
    }
    /// <summary>
    /// No built-in show or hide effect or sound; the curves supply the motion.
    /// </summary>
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    protected override void PlayShowEffectSound()
    {
    }

    protected override void PlayHideEffectSound()
    {
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        slideDown.isExecute = true;
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        LevelController.Current.OnHideCongratulationTip();
    }

    void Update()
    {
        if (_waitDelay > 0)
        {
            _waitDelay -= Time.deltaTime;

            // While the delay is still 0.8 or more nothing happens; a tap recorded earlier, even
            // during the slide-down, still counts once this window opens, since isBgTouched stays
            // set.
            if (_waitDelay < DEFAULT_WAIT_DELAY)
            {
				if (_waitDelay <= 0 || isBgTouched)
                {
                    slideUp.isExecute = true;
                    // Back to idle so the slide-up is started only once.
                    _waitDelay = -1;
                }
            }
        }
    }
}
