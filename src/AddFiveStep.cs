/*
 * Runs the popup that offers extra moves in a level, priced by AddMovesConfig from the level's
 * failure count and paid with cash or, through a child ad button, a watched video. Showing reads a
 * boolean from the popup data, fills the targets and price, and runs the slideDown curve, whose
 * end callback starts the countdown; hiding runs slideUp, whose end tells LevelController the box
 * is gone. The confirmed flag blocks repeat taps once moves are granted, and closeTemp suppresses
 * that hide notice when closing hands off to an activity quit prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class AddFiveStep : PopupPanel
{
  public Text moneyCostLabel;
  public Text LabelCountdown;
  /// <summary>
  /// One view slot per level target; UpdateRequires needs the array to be at least as long as the
  /// target list and hides the unused slots.
  /// </summary>
  public Require[] Requires;
  /// <summary>
  /// Set by UpdateFailedTime on every show and read when paying, granting moves and hiding, so it
  /// is only valid after the popup has been shown.
  /// </summary>
  private AddMovesData addMovesData;
  public GameObject Add5Info;
  public GameObject Add5Icon;
  public SkeletonGraphic CatSpine;

  private CurveTemplate slideDown;
  private CurveTemplate slideUp;
  private float extraY;

  /// <summary>
  /// Set once moves are granted by cash or ad; from then on OnClose, OnAdd5Moves and OnAdd5MovesAds
  /// return at once.
  /// </summary>
  private bool confirmed;
  private bool showFromLevelFailed;
  private bool closeTemp;


  // for animation
  private void InitCurve()
  {
    // The slide distance grows with the camera's orthographic size: a size of 5 gives 5 × 100 +
    // 670 = 1170.
    extraY = Camera.main.orthographicSize * 100f + 670f;

    slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
    slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");

    slideDown.info.duration = 0.85f;
    slideUp.info.duration = 0.60f;

    slideDown.info.distanceY = extraY;
    slideUp.info.distanceY = extraY;

    // Both curves move mainContent, and their end callbacks call OnShowEffectDone and
    // OnHideEffectDone, so those steps run only when a slide finishes.
    slideDown.target = mainContent;
    slideUp.target = mainContent;

    slideDown.endCallBack = () =>
    {
      OnShowEffectDone();
    };

    slideUp.endCallBack =  () =>
    {
      OnHideEffectDone();
    };
  }

  protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
  {
    return PopupEffectType.DIY;
  }

  protected override void PlayShowEffectSound()
  {
    SoundManager.Instance.PopupWindowDown();
  }

  protected override void PlayHideEffectSound()
  {
    SoundManager.Instance.PopupWindowUp();
  }

  protected override void Awake()
  {
    InitCurve();

    base.Awake();

    // Each close event, named after an activity prompt, routes to CloseSelf, which hides the box
    // with closeTemp false so the hide notice still runs; OnDestroy removes the same handlers.
    QuabeRex.EventManager.RegisterEvent("BalloonCollectPromptAddFive_CLOSE_EVENT", CloseSelf);
    QuabeRex.EventManager.RegisterEvent("LuckyStreakPomptAddFive_CLOSE_EVENT", CloseSelf);
    QuabeRex.EventManager.RegisterEvent("GuitarStreakPomptAddFive_CLOSE_EVENT", CloseSelf);
    QuabeRex.EventManager.RegisterEvent("SummerPromptQuitLevel_CLOSE_EVENT", CloseSelf);
    QuabeRex.EventManager.RegisterEvent("HalloweenPromptQuitLevel_CLOSE_EVENT", CloseSelf);
  }
  protected override void OnDestroy()
  {
    base.OnDestroy();
    QuabeRex.EventManager.UnregisterEvent("BalloonCollectPromptAddFive_CLOSE_EVENT", CloseSelf);
    QuabeRex.EventManager.UnregisterEvent("LuckyStreakPomptAddFive_CLOSE_EVENT", CloseSelf);
    QuabeRex.EventManager.UnregisterEvent("GuitarStreakPomptAddFive_CLOSE_EVENT", CloseSelf);
    QuabeRex.EventManager.UnregisterEvent("SummerPromptQuitLevel_CLOSE_EVENT", CloseSelf);
    QuabeRex.EventManager.UnregisterEvent("HalloweenPromptQuitLevel_CLOSE_EVENT", CloseSelf);  }
  private void CloseSelf()
  {
    // Unity's null check catches a destroyed object, and an inactive panel is left alone, so an
    // event arriving in either case hides nothing.
    if (this == null || this.gameObject == null || !this.gameObject.activeInHierarchy)
    {
      return;
    }

    PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
  }

  protected override void OnShowEffectStart()
  {
    // Cleared on every show so an earlier hand-off close does not suppress the next hide notice.
    closeTemp = false;

    // The popup data must be a boxed bool; any other value makes this unboxing cast throw.
    showFromLevelFailed = (bool)_popupPanelAnimInfo.data;
    UpdateRequires();
    // Must run before any purchase: it loads addMovesData, which OnAdd5Moves and the hide step
    // read.
    UpdateFailedTime();

    slideDown.isExecute = true;

    // When opened from a failed level the background music stops now and the extra-moves music
    // starts once the slide has finished.
    if (showFromLevelFailed)
      SoundManager.Instance.StopBGMusic();

    base.OnShowEffectStart();

    // A mix of zero switches animations with no blend; still_1 plays once and still_2 is queued to
    // loop after it.
    CatSpine.AnimationState.Data.DefaultMix = 0;
    CatSpine.AnimationState.SetAnimation(0, "still_1", false);
    CatSpine.AnimationState.AddAnimation(0, "still_2", true, 0);
  }

  protected override void OnShowEffectDone()
  {
    base.OnShowEffectDone();

    if (showFromLevelFailed)
      SoundManager.Instance.PlayAdd5MovesBGM();

    StartCoroutine(Countdown());
  }

  protected override void OnHideEffectStart()
  {
    slideUp.isExecute = true;

    base.OnHideEffectStart();
  }

  protected override void OnHideEffectDone()
  {
    base.OnHideEffectDone();

    // Skipped for hand-off closes, where an activity quit prompt takes over instead of the level
    // flow.
    if (!closeTemp)
      LevelController.Current.OnAddFiveLevelHide(addMovesData);
  }

  public override bool CanEscape()
  {
    if (!base.CanEscape())
      return false;

    OnClose();
    return true;
  }

  public void OnClose()
  {
    // Ignored while sliding or after moves were granted, so a close cannot race a purchase.
    if (IsShowingOrHiding() || confirmed)
      return;
    // Only the first matching activity acts; each hand-off sets closeTemp before hiding, then sets
    // that prompt's quit source and shows it.
    if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.ToyCarEvent, GameManager.Instance.CurrLevelStatus))
    {
      closeTemp = true;
      PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
      ToyCarRacingLevelQuitConfirm.quitSource = ToyCarRacingLevelQuitConfirm.QuitSource.GameFailedQuit;
      PopupPanelManager.Current.ShowToyCarRacingLevelQuitConfirm();
    }
    else if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking, GameManager.Instance.CurrLevelStatus))
    {
      closeTemp = true;
      PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
      BakeEventLevelQuitConfirm.quitSource = BakeEventLevelQuitConfirm.QuitSource.GameFailedQuit;
      PopupPanelManager.Current.ShowBakeEventLevelQuitConfirm();
    }
    else
    {
      // snowBall 活动类型 定制化处理
      SnowBallActivityController snowBallActivityController = ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent, false);
      if (snowBallActivityController != null && snowBallActivityController.GetSnowLevel(true) > 0 && ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.SnowballEvent, GameManager.Instance.CurrLevelStatus))
      {
        closeTemp = true;
        PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
        SnowBallPomptAddFive.quitSource = SnowBallPomptAddFive.QuitSource.GameFailedQuit;
        PopupPanelManager.Current.ShowSnowBallPomptAddFive();
      }
      else
      {
        TimeLimitedDecorActivityController decorController = ActivityManager.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        if (decorController != null && ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.TimeLimitedDecor, GameManager.Instance.CurrLevelStatus) && LevelController.Current.levelLog.inspiration > 0)
        {
          closeTemp = true;
          PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
          TimeLimitedDecoAddFive.quitSource = TimeLimitedDecoAddFive.QuitSource.GameFailedQuit;
          PopupPanelManager.Current.ShowTimeLimitedDecoAddFive();
        }
        else
        {
          // When a prompt is shown the box stays open for now; CloseSelf can hide it later.
          if (TryShowToastBeforeClose())
          {
            return;
          }
          PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.Close);
        }
      }
    }
  }
  /// <summary>
  /// Only the first activity whose awards are obtainable is examined; for the two streak activities
  /// a streak count of zero returns false, so the box simply hides.
  /// </summary>
  private bool TryShowToastBeforeClose()
  {
    if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_Balloon_A, GameManager.Instance.CurrLevelStatus))
    {
      PopupPanelManager.Current.ShowBalloomPromptAddFive();
      return true;
    }
    else if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_GuitarStreak, GameManager.Instance.CurrLevelStatus))
    {
      GuitarStreakActivityController guitarStreak = ActivityManager.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak, false);

      if (guitarStreak.GetStreakCount(true) > 0)
      {
        GuitarStreakPomptAddFive.quitSource = GuitarStreakPomptAddFive.QuitSource.GameFailedQuit;
        PopupPanelManager.Current.ShowGuitarStreakPomptAddFive();
        return true;
      }
    }
    else if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_LuckyStreak, GameManager.Instance.CurrLevelStatus))
    {

      LuckyStreakActivityController luckyStreak = ActivityManager.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak, false);
      if (luckyStreak.GetStreakCount(true) > 0)
      {
        LuckyStreakPomptAddFive.quitSource = LuckyStreakPomptAddFive.QuitSource.GameFailedQuit;
        PopupPanelManager.Current.ShowLuckyStreakPomptAddFive();
        return true;
      }

    }
    else if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.Summer_Event_A, GameManager.Instance.CurrLevelStatus))
    {
      PopupPanelManager.Current.ShowSummerPromptQuitLevel(true);
      return true;
    }
    else if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A, GameManager.Instance.CurrLevelStatus))
    {
      PopupPanelManager.Current.ShowHalloweenPromptQuitLevel(true);
      return true;
    }
    return false;
  }
  public void OnAdd5Moves()
  {
    if (IsShowingOrHiding() || confirmed)
      return;

    // A cost equal to the balance is allowed; only a larger one opens the diamond shop, leaving
    // the box open and nothing charged, e.g. cost 900 with cash 899.
    int cost = addMovesData.Cost;
    if (cost > GameManager.Instance.User.Cash)
    {
      PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.AddFiveStep, null, null), false);
      return;
    }

    GameManager.Instance.User.ReduceCash(cost, UseCashSourceType.AddFiveMoves, "-1");
    SoundManager.Instance.AddFiveStep();
    SoundManager.Instance.PlayLevelContinue();

    // 动画
    PlayAdd5Animation();

    confirmed = true;
  }

  /// <summary>
  /// Called by AdsButtonColdDownAdd5 after a successful video; same as OnAdd5Moves without the
  /// charge.
  /// </summary>
  public void OnAdd5MovesAds()
  {
    if (IsShowingOrHiding() || confirmed)
      return;

    SoundManager.Instance.AddFiveStep();
    SoundManager.Instance.PlayLevelContinue();

    // 动画
    PlayAdd5Animation();

    confirmed = true;
  }

  private void PlayAdd5Animation()
  {
    // The level receives addMovesData first; then the top bar label is set to 0, its animation
    // starts at the icon's position, and the box hides with OK.
    LevelController.Current.OnConfirmAddFive(addMovesData);
    LevelTopBar.Current.StepLeftLabel.text = "0";
    LevelTopBar.Current.PlayAdd5Animation(Add5Icon.transform.position);
    PopupPanelManager.Current.HideAdd5Box(this, PopupPanelCloseType.OK);
  }

  private IEnumerator Countdown()
  {
    // Shows 10 down to 0, eleven values one second apart, reusing one WaitForSeconds; it only
    // updates the label.
    int t = 10;
    WaitForSeconds second = new WaitForSeconds(1);
    while (t >= 0)
    {
      LabelCountdown.text = t.ToString();
      yield return second;
      t--;
    }
  }

  public void UpdateRequires()
  {
    var targets = LevelController.Current.level.targets;

    // Example: 2 targets and 4 slots show slots 0 and 1 and hide 2 and 3.
    for (int i = 0; i < targets.Count; i++)
    {
      Requires[i].gameObject.SetActive(true);
      Requires[i].InitView(RequireType.LevelAddFive, targets[i], LevelController.Current.levelSkinType);
    }

    for (int i = targets.Count; i < Requires.Length; i++)
    {
      Requires[i].gameObject.SetActive(false);
    }
  }

  void UpdateFailedTime()
  {

    int failedTime = LevelController.Current.levelLog.failedCount;
    addMovesData = AddMovesConfig.Instance.GetAddMovesData(failedTime);
    moneyCostLabel.text = string.Format("{0}", addMovesData.Cost);

    Text addInfo = Add5Icon.GetComponentInChildren<Text>();
    addInfo.text = "+" + addMovesData.AddMove;

    float ContentSize = 0;


    GameObject itemGo = Add5Info.transform.Find("AwardItem").gameObject;
    GameObject plusGo = Add5Info.transform.Find("PlusText").gameObject;
    // With no boosters both the plus sign and the item are hidden and ContentSize stays 0, leaving
    // the row at x = 0.
    if (addMovesData.AddBoosters.Length == 0)
    {
      plusGo.SetActive(false);
      itemGo.SetActive(false);
    }
    else
    {
      bool isFirst = false;
      for (int i = 0; i < addMovesData.AddBoosters.Length; i++)
      {
        SystemAwardItem itemData = addMovesData.AddBoosters[i];

        if (itemData.num == 0)
          continue;

        GameObject parent = null;
        if (isFirst)
        {
          parent = UnityEngine.Object.Instantiate(itemGo, itemGo.transform.parent);
        }
        else
        {
          parent = itemGo;
          isFirst = true;
        }
        Image img = parent.transform.Find("Content/Image").GetComponent<Image>();
        img.sprite = AssetUtility.CreateSystemItem(itemData.type, itemData.subType);
        img.SetNativeSize();
        // A count of 1 hides the number label; larger counts show numToString with best-fit text.
        if (itemData.num == 1)
          parent.transform.Find("Content/num").gameObject.SetActive(false);
        else
        {
          Text num = parent.transform.Find("Content/num").GetComponent<Text>();
          num.text = itemData.numToString();
          num.resizeTextForBestFit = true;
        }
      }
      // Width is the plus sign plus one item width per AddBoosters entry: plus 40, item 100 and
      // two entries give 240, moving the row to x = -120.
      ContentSize += plusGo.GetComponent<RectTransform>().sizeDelta.x;
      float itemWidth = itemGo.GetComponent<RectTransform>().sizeDelta.x;
      ContentSize += itemWidth * (addMovesData.AddBoosters.Length);
    }

    RectTransform rt = Add5Info.GetComponent<RectTransform>();
    rt.anchoredPosition = new Vector2(-ContentSize / 2, rt.anchoredPosition.y);
  }
}
