/*
 * Shows the level's targets on a panel that slides down, pops each target in with a staggered
 * curve, waits, then slides up and starts the level. OnShowEffectStart fills the targets, builds
 * their curves and starts slideDown. When slideDown ends, it sets the _waitDelay countdown. Update
 * runs that countdown and starts the move-out when it expires, or earlier on a tap. When slideUp
 * ends, it starts the level and hides the box.
 */
using QuabeRex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelRequirePreview : PopupPanel
{
    public Require[] Requires;
    /// <summary>
    /// Seconds of extra wait added after the last target finishes popping in.
    /// </summary>
    private const float DEFAULT_WAIT_DELAY = 0.8f;

    /// <summary>
    /// Set by a tap on the panel or its overlay. Update honours it only in the final 0.8 seconds of
    /// the countdown.
    /// </summary>
    private bool isBgTouched;

    /// <summary>
    /// Countdown in seconds. Any value of zero or below means no countdown is running.
    /// </summary>
    private float _waitDelay;

    private CurveTemplate slideDown;
    private CurveTemplate slideUp;

    private float extraY;

    /// <summary>
    /// Time after the slide-down ends until the last target's pop-in finishes. InitRequireCurves
    /// sets it.
    /// </summary>
    private float baseWaitDelay;

    public LevelRequirePreview()
    {
    }

    private void InitCurve()
    {
        // The slide distance grows with the camera height. For example, an orthographic size of 5
        // gives 5 * 100 + 250 = 750.
        this.extraY = UnityEngine.Camera.main.orthographicSize * 100f + 250f;
        this.slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        this.slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        
        this.slideDown.info.delay = 1.4f;
        this.slideDown.info.duration = 0.85f;
        this.slideUp.info.duration = 0.5f;
        
        this.slideDown.info.distanceY = this.extraY;
        this.slideUp.info.distanceY = this.extraY;

        this.slideDown.target = this.mainContent;
        this.slideUp.target = this.mainContent;

        this.slideDown.endCallBack = delegate
        {
            // The wait covers the pop-ins plus 0.8 seconds. This puts the tap window in Update at
            // after the pop-ins finish.
            this._waitDelay = this.baseWaitDelay + DEFAULT_WAIT_DELAY;
            return;
        };
        this.slideUp.endCallBack = delegate
        {
            // The level starts only after the slide-up completes, and the box is hidden after
            // that.
            LevelController.Current.LevelDoStart();
            PopupPanelManager.Current.HideLevelRequirePreviewBox(this);
            return;
        };
    }

    protected override void Awake()
    {
        base.Awake();
        this.InitCurve();
        EventTriggerListener.Get(base.gameObject).onClick = new EventTriggerListener.VoidDelegate(this.OnPanelClick);
        // -1 keeps Update idle until the slide-down's end callback starts the countdown.
        this._waitDelay = -1f;

    }

    private void OnPanelClick(GameObject obj)
    {
        this.isBgTouched = true;
    }

    public override void BoxOverlayClick()
    {
        this.isBgTouched = true;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }


    protected override void PlayShowEffectSound()
    {
        SoundManager.Instance.PopupWindowDown();
    }

    protected override void PlayHideEffectSound()
    {
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        this.SetRequire(LevelController.Current.level.targets);
        this.InitRequireCurves();

        this.slideDown.isExecute = true;
    }

    private void Update()
    {
        if(this._waitDelay > 0)
        {
            this._waitDelay -= Time.deltaTime;
            // Once the value drops below 0.8, the base wait has passed. From then on, either a tap
            // or reaching zero starts the move-out. Setting the value to -1 makes sure
            // RunMoveOutAction runs only once.
            if(this._waitDelay < 0.8f)
            {
                if(this._waitDelay <= 0 || this.isBgTouched)
                {
                    this.RunMoveOutAction();
                    this._waitDelay = -1;
                }
            }
        }
    }

    /// <summary>
    /// Only the first activeRequireCount slots get curves. This relies on SetRequire activating
    /// slots from index 0 with no gaps. baseWaitDelay keeps the value from the last loop pass, and
    /// stays 0 when there are no targets.
    /// </summary>
    private void InitRequireCurves()
    {
        int activeRequireCount = 0;
        for (int i = 0; i < this.Requires.Length; i++)
        {
            if (this.Requires[i].gameObject.activeSelf)
                activeRequireCount++;
        }

        this.baseWaitDelay = 0;

        for (int j = 0; j < activeRequireCount; j++)
        {
            CurveTemplate rCurve = AssetUtility.CreateCurveTemplate("popupJellyCurve_in");
            rCurve.target = this.Requires[j].transform.GetChild(0);
            rCurve.info.duration = 0.5f;
            // Pop-ins start after the full slide-down and are staggered 0.05 seconds apart. For
            // example, the third target, j = 2, starts 0.1 seconds after the slide-down.
            rCurve.info.delay = this.slideDown.Length + j * 0.05f;
            rCurve.isExecute = true;
            this.baseWaitDelay = j * 0.05f + rCurve.Duration;
        }

    }

    private void RunMoveOutAction()
    {
        SoundManager.Instance.PopupWindowUp();
        LevelController.Current.OnLevelPreviewMoveOut();
        // The overlay alpha is set to 0 and refreshed at once, so the background is not dimmed
        // during the slide-up.
        this.ForceToMakeOverLayFade();
        this.slideUp.isExecute = true;
    }

    private void ForceToMakeOverLayFade()
    {
        this._uiBoxOverlayInfo.alphaValue = 0;
        UIBoxOverlay.StaticUpdateView();
    }

    #region params set
    /// <summary>
    /// POP targets are left out. Every slot is hidden first, then the remaining targets fill slots
    /// in order from index 0. If none remain, every slot stays hidden.
    /// </summary>
    public void SetRequire(List<TargetModel> reqs)
    {
        List<TargetModel> modifiedReqs = new List<TargetModel>();
        for (int i = 0; i < reqs.Count; i++)
        {
            TargetModel reqInfo = reqs[i];

            if (reqInfo.type != TargetType.POP)
            {
                modifiedReqs.Add(reqInfo);
            }
        }

        for (int j = 0; j < Requires.Length; j++)
            Requires[j].gameObject.SetActive(false);

        if (modifiedReqs.Count < 1) return;

        for (int j = 0; j < modifiedReqs.Count; j++)
        {
            Requires[j].gameObject.SetActive(true);
            Requires[j].InitView(RequireType.LevelRequirePreview, modifiedReqs[j], LevelController.Current.levelSkinType);
        }
    }
    #endregion
}
