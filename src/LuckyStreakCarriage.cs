/*
 * Drives a Spine carriage on the map: it loops "still" on start and enable, and PlayClickAnim
 * plays "enter" once, runs the caller's callback when it completes, then loops still again. The
 * static instance lets other code clear a pending callback.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using System;

public class LuckyStreakCarriage : ActivityMapBaseController
{
    public SkeletonAnimation spine;
    public SkeletonAnimation spine1;
    public Action onClickAnimComplete;

    public static LuckyStreakCarriage instance { get; private set; }

    protected void Awake()
    {
        base.Awake();
        instance = this;
    }

    void Start()
    {
        PlayStillAnim();
    }

    void OnEnable()
    {
        PlayStillAnim();
    }

    public void PlayClickAnim(Action OnComplete)
    {
        onClickAnimComplete = OnComplete;
        spine.AnimationState.Complete += OnClickAnimComplete;
        spine.AnimationState.SetAnimation(0, "enter", false);
    }

    /// <summary>
    /// The handler unhooks itself first, so it fires once per PlayClickAnim, and it nulls the
    /// callback so it cannot run twice.
    /// </summary>
    private void OnClickAnimComplete(TrackEntry trackEntry)
    {
        spine.AnimationState.Complete -= OnClickAnimComplete;
        if (onClickAnimComplete != null)
        {
            onClickAnimComplete();
            onClickAnimComplete = null;
        }
        PlayStillAnim();
    }

    public void PlayStillAnim()
    {
        if (spine != null && spine.AnimationState != null)
            spine.AnimationState.SetAnimation(0, "still", true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }
}
