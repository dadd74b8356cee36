/*
 * Daily bonus popup. On show it removes the previous box animation, marks each cycle cell as
 * opened, current or closed, creates a fresh box whose skin marks the cycle's last day, and tracks
 * the show. Claim looks up the day's award config, claims in the model, and grants each item while
 * queuing HUD counter delay info. It then sets the next map cutscene, opens the gift view at the
 * box container, and hides the panel with close type OK.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Spine.Unity;
using Spine;
using QuabeRex;

public class HopUIDailyBonus : PopupPanel {

	const string SKIN_1 = "bao_1";
	const string SKIN_2 = "bao_2";

	[SerializeField]
	RectTransform boxAnimationContainer;
	SkeletonGraphic _boxAnimation;

	[SerializeField]
	HopUIDailyBonusCell[] _cells = new HopUIDailyBonusCell[HopDailyBonusModel.CYCLE_COUNT];

	int dayIndex;
	int dayIndexInCycle;

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();

		// Only the first child is removed, which matches the one box that ResetBoxTrans adds on
		// each show.
		if (boxAnimationContainer.transform.childCount > 0) {
			Destroy (boxAnimationContainer.transform.GetChild (0).gameObject);
		}

		RefreshCells();
		ResetBoxTrans();
		// Both values are cached so the ClaimReward and HideBox events report the day as it was
		// when the box opened.
		dayIndex = Singleton<GameManager>.Instance.User.dailybonus.dayIndex;
		dayIndexInCycle = Singleton<GameManager>.Instance.User.dailybonus.dayIndexInCycle;
		Tracker.Instance.TrackDailybonus (DailyBonusTrackAction.ShowBox, dayIndex, dayIndexInCycle, string.Empty);
	}

	protected override void OnHideEffectStart()
	{
		base.OnHideEffectStart();
		Tracker.Instance.TrackDailybonus (DailyBonusTrackAction.HideBox, dayIndex, dayIndexInCycle, string.Empty);
	}

	protected override void OnHideEffectDone()
	{
		base.OnHideEffectDone ();
		_boxAnimation = null;
	}

	void ResetBoxTrans(){
		var go = AssetUtility.InstantiatePrefab("UIRewardAnimation/DailyBonusBox", true, true, true);
		RectTransform rt = go.GetComponent<RectTransform> ();
		rt.SetParent(boxAnimationContainer);

		// The local transform is reset after SetParent so the box sits at the container's anchor
		// with no leftover rotation or scale.
		rt.anchoredPosition3D = Vector3.zero;
		rt.anchoredPosition = Vector2.zero;
		rt.localRotation = Quaternion.identity;
		rt.localScale = Vector3.one;

		_boxAnimation = go.GetComponentInChildren<SkeletonGraphic>();
		// Example: when dayIndexInCycle equals CYCLE_COUNT (the last cell, because the index is
		// 1-based), the skin is bao_2; on any other day it is bao_1.
		_boxAnimation.Skeleton.SetSkin(Singleton<GameManager>.Instance.User.dailybonus.dayIndexInCycle == HopDailyBonusModel.CYCLE_COUNT ? SKIN_2 : SKIN_1);
	}

	public void ClosePanel()
	{
		PopupPanelManager.Current.HideDailyBonus(this, PopupPanelCloseType.Close);
	}

	public void Claim(){
		

		// The config is fetched by the absolute day index before the model's Claim runs.
		HopDailyBonusConfigItem config = HopDailyBonusConfig.Current.GetAwardAtDay (Singleton<GameManager>.Instance.User.dailybonus.dayIndex);
		List<SystemAwardItem> items = config.awailableItems;

		Tracker.Instance.TrackDailybonus (DailyBonusTrackAction.ClaimReward, dayIndex, dayIndexInCycle, config.GetRewardString());

		Singleton<GameManager>.Instance.User.dailybonus.Claim(null);

		// For each kind, only the last matching item keeps its delay info. Energy and
		// UnlimitEnergy both write energyDelayInfo, into the first or the second EnergyStruct
		// field.
		PropertyViewDelayInfo<int> goldDelayInfo = null;
		PropertyViewDelayInfo<EnergyStruct> energyDelayInfo = null;
		PropertyViewDelayInfo<int> starDelayInfo = null;
		for(int i = 0; i < items.Count; ++i){
			SystemAwardItem item = items [i];

			Singleton<GameManager>.Instance.User.GetAward (item, TrackGotSource.DailyBonus);

			if (item.type == SysteItemType.Diamond) {
				goldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo (
					float.MaxValue, item.num, false);
			} else if (item.type == SysteItemType.Energy) {
				energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo (
					float.MaxValue, new EnergyStruct(item.num, 0), false);
			} else if (item.type == SysteItemType.UnlimitEnergy) {
				energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo (
					float.MaxValue, new EnergyStruct (0, item.num), false);
			} else if (item.type == SysteItemType.Star) {
				starDelayInfo = UserInfo.Current.starPropertyView.AddDelayInfo (
					float.MaxValue, item.num, false);
			}
		}

		// A HopUIDailyBonusEntry must exist in the scene, because the result is used without a
		// null check.
		FindObjectOfType<HopUIDailyBonusEntry> ().Claim();
		if (MapManager.Current != null) {
			MapManager.Current.NextCutsceneId = config.CutsceneId;
		}

		// The gift view is anchored at the box's parent, so a show must have set _boxAnimation
		// before Claim runs.
		PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(
			items,
			_boxAnimation.transform.parent,
			goldDelayInfo,
			energyDelayInfo,
			starDelayInfo,
			string.Empty,
			true,
			string.Empty,
			string.Empty,
			string.Empty,
			(Action)null
		));

		// Close type OK separates a claim from ClosePanel's Close.
		PopupPanelManager.Current.HideDailyBonus(this, PopupPanelCloseType.OK);
	}

	public void RefreshCells(){
		for (int i = 0; i < HopDailyBonusModel.CYCLE_COUNT; ++i) {
			// dayIndexInCycle is 1-based. Example: with a value of 3, cells 0 and 1 are Opened,
			// cell 2 is CurrentDaySelected and the rest are Closed.
			if (i < Singleton<GameManager>.Instance.User.dailybonus.dayIndexInCycle - 1) {
				_cells [i].SetState (HopUIDailyBonusCell.State.Opened);
			} else if (i == Singleton<GameManager>.Instance.User.dailybonus.dayIndexInCycle - 1) {
				_cells [i].SetState (HopUIDailyBonusCell.State.CurrentDaySelected);
			} else {
				_cells [i].SetState (HopUIDailyBonusCell.State.Closed);
			}
		}
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}

		this.ClosePanel();
		return true;
	}

}
