/*
 * Popup that presents the coin reward for a task. On open it counts the amount up on screen and
 * shows either the watch-again ad button or a collect button. Collecting, or escaping, flies the
 * coins to the gold display and closes the box. Watching another ad flies the current coins first
 * and then lets the ad button request its ad. blockEvent and inAnimationIsPlaying gate input while
 * a flight or count-up runs, and the box listens for ADS_BUTTON_HIDE between show and hide so it
 * can reveal the collect button.
 */
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoAdsRewardBox : PopupPanel
{
	[HideInInspector]
	public bool blockEvent;

	[HideInInspector]
	public bool inAnimationIsPlaying;

	[SerializeField]
	private FlyProp _flyProp;

	[SerializeField]
	private AdsButtonTaskReward _adsButton;

	[SerializeField]
	private GameObject _collectButton;

	[SerializeField]
	private Text _numText;

	[SerializeField]
	private SkeletonGraphic _coinAnim;

	[SerializeField]
	private GameObject _coinImg;

	public override bool CanEscape()
	{
		// During a count-up or flight, escape is reported as handled and nothing else happens;
		// otherwise a permitted escape collects the reward.
		if (inAnimationIsPlaying)
		{
			return true;
		}
		if (blockEvent)
		{
			return true;
		}
		if (!base.CanEscape())
		{
			return false;
		}
		RewardAndClose();
		return true;
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		_coinImg.SetActive(false);
		blockEvent = false;
		// Registered on each show and removed in OnHideEffectStart, so only an open box reacts to
		// the event.
		QuabeRex.EventManager.RegisterEvent("ADS_BUTTON_HIDE", OnRewardBoxAdsButtonHide);
		_adsButton.CheckVisibleAndSetActive(true);
		// The collect button shows only when the ad button hid itself, for example when no views
		// are left.
		_collectButton.SetActive(!_adsButton.gameObject.activeSelf);
		_numText.text = VideoAdsConfig.Current.taskCoinsReward.ToString();
		DelayPlayCoinAnim();
	}

	public void HideCoinAndNum()
	{
		_coinImg.SetActive(false);
		_numText.gameObject.SetActive(false);
		_coinAnim.gameObject.SetActive(false);
	}

	public void DelayPlayCoinAnim()
	{
		StartCoroutine(DelayPlayCoinAnimInner(0.2f));
	}

	private IEnumerator DelayPlayCoinAnimInner(float delay)
	{
		inAnimationIsPlaying = true;
		_coinImg.SetActive(false);
		_numText.gameObject.SetActive(false);
		_coinAnim.gameObject.SetActive(false);
		yield return new WaitForSeconds(delay);
		_numText.gameObject.SetActive(true);
		_coinAnim.gameObject.SetActive(true);
		_coinAnim.Skeleton.PoseWithAnimation("in");
		_coinAnim.AnimationState.SetAnimation(0, "in", false);
		_coinAnim.AnimationState.AddAnimation(0, "still", true, 0f);
		float gapTime = 0.04f;
		float upgradeTimes = 10f;
		// Counts up in 10 steps, 0.04 s apart, raising the text alpha along with the value.
		// Example: a reward of 25 shows 2, 5, 7, 10 and so on up to 25.
		for (int i = 0; (float)i < upgradeTimes; i++)
		{
			float percentage = (float)(i + 1) * 1f / upgradeTimes;
			_numText.text = ((int)((float)VideoAdsConfig.Current.taskCoinsReward * percentage)).ToString();
			_numText.color = new Color(_numText.color.r, _numText.color.g, _numText.color.b, percentage);
			yield return new WaitForSeconds(gapTime);
		}
		inAnimationIsPlaying = false;
	}

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
	}

	protected override void OnHideEffectStart()
	{
		QuabeRex.EventManager.UnregisterEvent("ADS_BUTTON_HIDE", OnRewardBoxAdsButtonHide);
	}

	private void OnRewardBoxAdsButtonHide()
	{
		// The event is ignored unless the box is active in the hierarchy.
		if (!(base.gameObject == null) && base.gameObject.activeInHierarchy)
		{
			_collectButton.SetActive(true);
		}
	}

	public void RewardAndClose()
	{
		// Runs at most once per opening; blockEvent stays set until the next show clears it.
		if (!inAnimationIsPlaying && !IsShowingOrHiding() && !blockEvent)
		{
			blockEvent = true;
			_coinImg.SetActive(true);
			// Queued gold display values are cleared before the coins fly.
			UserInfo.Current.goldPropertyView.ClearDelayValues();
			_flyProp.item.type = SysteItemType.Diamond;
			_flyProp.item.num = VideoAdsConfig.Current.taskCoinsReward;
			_coinAnim.AnimationState.SetAnimation(0, "out", false);
			_flyProp.Fly(delegate
			{
				_coinImg.SetActive(false);
				_numText.gameObject.SetActive(false);
				PopupPanelManager.Current.HideVideoAdsRewardBox(this);
			}, null);
		}
	}

	/// <summary>
	/// Unlike RewardAndClose, this leaves blockEvent to the caller and keeps the box open. The
	/// second callback runs flyOver and then resets the amount text for the next count-up.
	/// </summary>
	public void RewardWatchAnother(System.Action flyOver)
	{
		_coinImg.SetActive(true);
		UserInfo.Current.goldPropertyView.ClearDelayValues();
		_flyProp.item.type = SysteItemType.Diamond;
		_flyProp.item.num = VideoAdsConfig.Current.taskCoinsReward;
		_coinAnim.AnimationState.SetAnimation(0, "out", false);
		_flyProp.Fly(delegate
		{
			_coinImg.SetActive(false);
			_numText.gameObject.SetActive(false);
		}, delegate
		{
			flyOver();
			_numText.text = VideoAdsConfig.Current.taskCoinsReward.ToString();
		});
	}
}
