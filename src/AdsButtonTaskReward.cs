/*
 * Drives the watch-again video ad button inside the task reward box. The ad placement string comes
 * from the user's ads config index, and every finished ad is reported to ShowOver. A successful ad
 * spends one of the user's remaining task ad views, queues the coins on the gold display, credits
 * the cash and replays the box's coin count-up. A failed ad closes the box. When the box hides, or
 * the button turns itself off, the ADS_BUTTON_HIDE event is raised so the task map and the box can
 * react.
 */
using UnityEngine;

public class AdsButtonTaskReward : AdsButton
{
	public const string ADS_BUTTON_HIDE = "ADS_BUTTON_HIDE";

	[SerializeField]
	private VideoAdsRewardBox _boxContainer;

	protected override string placement
	{
		get
		{
			// With no user, or config index 0, the placement is plain EXTRA_TASKS; index 3 gives
			// EXTRA_TASKS3.
			return "EXTRA_TASKS" + ((QuabeRex.Singleton<GameManager>.Instance.User == null || QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.adsConfigIndex == 0) ? string.Empty : QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.adsConfigIndex.ToString());
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Closes the reward box whenever the base class hides this button; OnDestroy removes the
		// same handler.
		onHide += HideContainerBox;
	}

	private void OnDestroy()
	{
		onHide -= HideContainerBox;
	}

	private void HideContainerBox()
	{
		PopupPanelManager.Current.HideVideoAdsRewardBox(_boxContainer);
		QuabeRex.EventManager.ExecuteEvent("ADS_BUTTON_HIDE");
	}

	public override void ShowOver(bool succ)
	{
		base.ShowOver(succ);
		if (succ)
		{
			QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.remainCountTask--;
			// The coins are queued on the gold display with a float.MaxValue delay;
			// VideoAdsRewardBox calls ClearDelayValues on that view before each coin flight.
			UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, VideoAdsConfig.Current.taskCoinsReward, false);
			QuabeRex.Singleton<GameManager>.Instance.User.AddCash(VideoAdsConfig.Current.taskCoinsReward, TrackGotSource.VideoAds);
			TrackReward();
			_boxContainer.DelayPlayCoinAnim();
		}
		else
		{
			HideContainerBox();
			return;
		}
		// Visibility is checked again after the count drops; if the button ends up inactive,
		// listeners hear that the ad button is gone, and the box then shows its collect button.
		CheckVisibleAndSetActive(false);
		if (!base.gameObject.activeSelf)
		{
			QuabeRex.EventManager.ExecuteEvent("ADS_BUTTON_HIDE");
		}
	}

	protected override void ShowAds()
	{
		// Taps are ignored while the box is flying coins or counting up, so one tap cannot start
		// two flights or two ads.
		if (_boxContainer.blockEvent || _boxContainer.inAnimationIsPlaying)
		{
			return;
		}
		_boxContainer.blockEvent = true;
		// The current reward flies off first; only when that flight ends is the block lifted and
		// the base ad request made.
		_boxContainer.RewardWatchAnother(delegate
		{
			_boxContainer.blockEvent = false;
			base.ShowAds();
		});
	}

	protected override bool CheckCountEnough()
	{
		// True once remainCountTask has reached zero or below.
		return QuabeRex.Singleton<GameManager>.Instance.User.videoAdsModel.remainCountTask <= 0;
	}

	public override bool CheckClosed()
	{
		return VideoAdsConfig.Current.taskShowCountMax <= 0;
	}

	public override VideoAdsTrackSource GetTrackSource()
	{
		return VideoAdsTrackSource.TaskReward;
	}

	public override string GetAward()
	{
		string systemId = UserModel.GetSystemId(SysteItemType.Diamond);
		// The award string is the diamond system id, a dot, then the reward amount.
		return systemId + "." + VideoAdsConfig.Current.taskCoinsReward;
	}

	protected override int GetUnlockLevel()
	{
		return VideoAdsConfig.Current.taskUnlockLevel;
	}
}
