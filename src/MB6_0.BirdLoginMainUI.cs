/*
 * Popup panel for a five-day login reward track. Each inspector-configured LoginStateObj row gets
 * that day's rewards from ValentineSaleConfig. It is then marked as claimed, missed or next-day,
 * based on BirdLoginController's user model. On show, OnShowEffectStart locks the background
 * button for 1.5 s and runs InitView before UpdateView, because UpdateView reads the getState
 * values that InitView sets. OnShowEffectDone then plays the bird animation and tracks the open.
 * Closing hides the panel, tracks the close and, if the panel was opened with "Yes", reopens the
 * Valentine sale panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine.Events;

public class BirdLoginMainUI : PopupPanel
{
	/// <summary>
	/// One inspector-configured day row; curDay selects both the reward set and which claim flag of
	/// the user model is read.
	/// </summary>
	[Serializable]
	public class LoginStateObj
	{
		/// <summary>
		/// Overwritten by InitView on every show for curDay 1 to 5; rows with any other curDay keep
		/// their serialized value.
		/// </summary>
		public bool getState; 
		public int curDay = 1;
		public GameObject rewardParent;
		public GameObject tormorrowStateObj,missedStateObj,alreadyGetStateObj;
		public SystemAwardItemView[] awardItemViews;
	}
	public Button bgBtn;
	public SkeletonGraphic birdSpine;
	public List<LoginStateObj> loginStateList = new List<LoginStateObj>();
	private ValentineLoveGiftPanelSource openSource = ValentineLoveGiftPanelSource.HappyCornerPanelPop;
	private bool _closeOpenSaleUI = false;
	/// <summary>
	/// Seconds the background button stays disabled after showing starts, so a stray tap can't
	/// close the panel at once; reset to 1.5 on each show.
	/// </summary>
	private float _lockTime = 1.5f;   
	private bool _refreshLockTime = false;

	public void Close()
	{
		// Uses Unity's destroyed-object comparison, so a panel already destroyed does nothing.
		if (this != null && this.gameObject != null)
		{
			PopupPanelManager.Current.HideBirdLoginMainUI(this, PopupPanelCloseType.Close);
			Track(false);
			// Set when the panel was shown with trackV4 "Yes", as the sale panel's ShowBirdUI
			// does, so closing returns the player to the sale panel.
			if (_closeOpenSaleUI)
			{
				PopupPanelManager.Current.ShowValentineSaleMainUI(PromotionValentine.Instance.Gift, "AutoPop", false);
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		bgBtn.onClick.AddListener(Close);
		_refreshLockTime = false;
	}

	private void Update()
	{
		if (_refreshLockTime)
		{
			// Unscaled time keeps the countdown running even when the game's time scale is zero.
			_lockTime -= Time.unscaledDeltaTime;
			if (_lockTime <= 0)
			{
				bgBtn.enabled = true; 
				_refreshLockTime = false;
				_lockTime = 1.5f;
			}
		}
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		// The same "Yes" flag also makes UpdateView hide every state marker.
		_closeOpenSaleUI = string.Equals(_popupPanelAnimInfo.trackV4, "Yes");
		_lockTime = 1.5f;
		bgBtn.enabled = false;
		_refreshLockTime = true;

		InitView();
		UpdateView();
	}

	protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
	{
		return PopupEffectType.NONE;
	}

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
		birdSpine.gameObject.SetActive(true);
		SpineUtil.PlayAnim(birdSpine, "in", false, 0.0f);
		SpineUtil.AddAnim(birdSpine, "still", true, 0.0f);
		
		// The panel data is cast to the source enum here, and Track reports it for both the open
		// and close events.
		openSource = (ValentineLoveGiftPanelSource)_popupPanelAnimInfo.data;
		Track(true);
	}

	private void Track(bool isOpen)
	{
		int hasGotDay = BirdLoginController.Instance.GetUserModel().HasGotNum();
		// Capped for tracking, e.g. openDay 7 is reported as "5".
		int openDay = Mathf.Min(BirdLoginController.Instance.GetUserModel().openDay, 5);
		// "1" marks an open event, "2" a close.
		string typeStr = isOpen ? "1" : "2";
		
		Tracker.Instance.TrackLovegiftPanel(typeStr,((int)openSource).ToString(), hasGotDay.ToString(),openDay.ToString());
	}

	private void InitView()
	{
		foreach (LoginStateObj eachData in loginStateList)
		{
			List<SystemAwardItem> awardList = ValentineSaleConfig.Instance.GetRewardsItemByDayCount(eachData.curDay).rewards;

			// Hide every slot first, so slots beyond the reward count stay hidden; e.g. 3 views
			// and 2 rewards leave the third hidden.
			for (int i = 0; i < eachData.awardItemViews.Length; i++)
			{
				eachData.awardItemViews[i].gameObject.SetActive(false);
			}
			
			for (int i = 0; i < awardList.Count && i < eachData.awardItemViews.Length; i++)
			{
				
				SystemAwardItemView awardItemView = eachData.awardItemViews[i];
				awardItemView.UpdateView(awardList[i]);
				awardItemView.gameObject.SetActive(true);

			}
			// Only days 1 to 5 map to a claim flag; any other curDay keeps its previous getState.
			if (eachData.curDay == 1)
			{
				eachData.getState = BirdLoginController.Instance.GetUserModel().firstGet;
			}
			else if (eachData.curDay == 2)
			{
				eachData.getState = BirdLoginController.Instance.GetUserModel().secondGet;
			}
			else if (eachData.curDay == 3)
			{
				eachData.getState = BirdLoginController.Instance.GetUserModel().thirdGet;
			}
			else if (eachData.curDay == 4)
			{
				eachData.getState = BirdLoginController.Instance.GetUserModel().fourthGet;
			}
			else if (eachData.curDay == 5)
			{
				eachData.getState = BirdLoginController.Instance.GetUserModel().fifthGet;
			}
		}
	}

	private void UpdateView()
	{ 
		// Markers appear only after the gift has been bought and only when the panel was not
		// opened from the sale panel.
		if (!BirdLoginController.Instance.GetUserModel().purchaseGift || _closeOpenSaleUI)
		{
			foreach (LoginStateObj eachData in loginStateList)
			{
				eachData.tormorrowStateObj.SetActive(false); 
				eachData.missedStateObj.SetActive(false); 
				eachData.alreadyGetStateObj.SetActive(false); 
			}
		}
		else
		{
			int openDay = BirdLoginController.Instance.GetUserModel().openDay;
			foreach (LoginStateObj eachData in loginStateList)
			{
				eachData.tormorrowStateObj.SetActive(false);
				eachData.missedStateObj.SetActive(false);
				eachData.alreadyGetStateObj.SetActive(false);
				// Priority is claimed, then next day (curDay == openDay + 1), then missed (curDay
				// < openDay). E.g. with openDay 3: day 4 shows tomorrow, unclaimed days 1 and 2
				// show missed, and an unclaimed day 3 shows nothing.
				if (eachData.getState)
				{
					eachData.alreadyGetStateObj.SetActive(true);
				}
				else if (eachData.curDay - 1 == openDay)
				{
					eachData.tormorrowStateObj.SetActive(true); 
				}
				else if (eachData.curDay < openDay)
				{
					eachData.missedStateObj.SetActive(true);
				}
			}
		}
	}
}
