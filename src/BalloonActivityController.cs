/*
 * Runs a daily hot-air-balloon event through its stages. After a qualifying level is won or
 * completed, the level's balloon ("bomb") count is cached in the user model. On return to the map
 * that cache is tracked and counted, and reaching the base threshold moves Period0 to PeriodOne.
 * PeriodOne grants base awards through a treasure box on the map entry, and closing that gift view
 * moves to PeriodTwo, a ranking stage against NPC entries whose icons and names come from a server
 * request. When time runs out, rank awards are granted before the close cutscene and shown after
 * it, and gold and energy delay infos are shared with the gift view until the map reloads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine.Unity;
using Spine;
using QuabeRex.Utils;

public class BalloonActivityController : ActivityController
{
	public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/MapUIBalloonBox.prefab";
	public const string FIRST_ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntryStatus1.prefab";
	public const string SECOND_ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonEntryStatus2.prefab";
	public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventBalloon/BalloonLevelIcon.png";
	public const string TREASTURE_BOX_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBalloon/TreasureBox.prefab";

	//记录一次关卡中获得的气球数，当退出关卡后检查数值从而显示获得的气球数
	private int _bombsGotInLevel = 0;
	//宝箱
	private GameObject _treasureBox = null;

	//当前宝箱的延迟数据（用来领完奖励后在活动曲线上加金币）
	public PropertyViewDelayInfo<int> currGoldDelayInfo;
	public PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo;

	/// <summary>
	/// Holds the stage as an int compared against Period values; every stage check in this class
	/// reads and writes it.
	/// </summary>
	private BalloonActivityUserModel _userModel = new BalloonActivityUserModel();
	
	public override ActivityType GetActivityType()
	{
		return ActivityType.DailyEvent_Balloon_A;
	}

	public override string GetActivityName()
	{
		return "热气球活动";
	}
	
	public override string[] GetDownloadResNames()
	{
		return new string[] { "dailyeventballoon.ab", FB_HEAD_PORTRAIT_AB_NAME, "c102.ab" };
	}

	public override bool ContainsMapEntry()
	{
		return true;
	}

	public override bool ContainsLvBtnDeco()
	{
		return true;
	}

	public override ActivityUserModel GetUserModel()
	{
		return _userModel;
	}

	public override ActivityEntry GetEntry()
	{
		return BalloonActivityEntry.Instance;
	}

	public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
	{
		return BalloonActivityLvBtnDeco.Instance;
	}


	protected override bool GetIsMapItemsReady()
	{
		return FireBalloon.instance != null;
	}
	
	protected override void OnInited()
	{
		// Resets per-run state; delay infos are removed only when one is actually held.
		_bombsGotInLevel = 0;
		if (_treasureBox != null)
		{
			GameObject.Destroy(_treasureBox);
			_treasureBox = null;
		}
		_treasureBox = null;
		if (currGoldDelayInfo != null || currEnergyDelayInfo != null)
		{
			ClearDelayInfos();
		}
	}
	
	public override void OnUserLogin(bool launch)
	{
	}

	protected override void OnUserModelDeserialized()
	{
		_userModel.RefreshRankList();
		
		// Robots are requested only once per open event; the count is a random 50–80% of the NPC
		// list, truncated, e.g. 20 NPCs at ratio 0.65 request 13.
		if(!_userModel.isClosed && !_userModel.hasGotNPCHeadIconsAndNames)
		{
			var awardRatio = UnityEngine.Random.Range(0.5f, 0.8f);
			//排行榜玩家数
			var nPCNum = (int) (_userModel.npcs.Count * awardRatio);
			GameServerHelper.Instance.GetEventCRobotsInfo(nPCNum);
		}
	}
	
	public void OnGetEventCRobotsInfoResult(List<MTJSONObject> data)
	{
		// Ignores a repeated or late response once names have been applied.
		if(_userModel == null || _userModel.hasGotNPCHeadIconsAndNames)
		{
			return;
		}
		
		_userModel.SetNPCHeadIconsAndNames(data);
		
		// UpdatePeriod was held back until this data arrived, so it is run again here before the
		// map elements are redrawn.
		UpdatePeriod();
		RefreshResidentElements();
	}

	protected override void UpdatePeriod()
	{
		// Period transitions wait until NPC icons and names are set; OnGetEventCRobotsInfoResult
		// calls this again once they are.
		if(_userModel.hasGotNPCHeadIconsAndNames)
		{
			base.UpdatePeriod();
		}
	}
	
	protected override void OnReadyToShowMapScene(MapType mapType)
	{
		// Any gold or energy still held back from an earlier gift view is released before the map
		// is rebuilt.
		ClearDelayInfos();
	}
	
	protected override void OnMapSceneShown(MapType mapType)
	{
		// The cached count is copied before CheckBombCache processes it, so the entry can still
		// show how many balloons arrived from the level.
		_bombsGotInLevel = _userModel.bombCache;
		CheckBombCache();
		if (GetPeriod() == ActivityPeriod.Started)
		{
			_userModel.RefreshRankList();
		}
		// After a reload in PeriodOne, a stage whose base awards were already granted moves on to
		// PeriodTwo; otherwise the award cache is refilled from config so CheckAwardsCache can
		// still pay it out.
		if(_userModel.period == (int)Period.PeriodOne)
		{
			if(_userModel.hasGotBaseAwards)
			{
				_userModel.period = (int) Period.PeriodTwo;
			}
			else
			{
				_userModel.periodOneAwardsCache = BalloonActivityConfig.Current.GetBaseAwards();
			}
		}
	}
	
	protected override void OnPreStarted()
	{
	}
	
	protected override void OnStarted()
	{
	}

	private void ClearDelayInfos()
	{
		// Without a current UserInfo nothing is removed and both references stay set.
		if(UserInfo.Current != null)
		{
			if(currGoldDelayInfo != null)
			{
				UserInfo.Current.goldPropertyView.RemoveDelayInfo(currGoldDelayInfo);
				currGoldDelayInfo = null;
			}
			if(currEnergyDelayInfo != null)
			{
				UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
				currEnergyDelayInfo = null;
			}
		}
	}
	
	private void CheckBombCache()
	{
		if(_userModel.bombCache != 0)
		{
			// Logs the cached amount and the running total including it, e.g. count 7 plus cache 3
			// logs "3" and "10".
			Tracker.Instance.TrackGotBalloonBomb(_userModel.playerGroup, 
			                                     _userModel.bombCache.ToString(), 
			                                     (_userModel.bombCount + _userModel.bombCache).ToString(),
			                                     GetConfig().Id.ToString());
			_userModel.OnBombCountChanged();
			// The threshold is checked after OnBombCountChanged; e.g. with a threshold of 10, a
			// count of 10 or more in Period0 moves to PeriodOne and loads the base awards.
			if(_userModel.period == (int)Period.Period0 && _userModel.bombCount >= BalloonActivityConfig.Current.baseAwawrdBombCount)
			{
				_userModel.period = (int) Period.PeriodOne;
				_userModel.periodOneAwardsCache = BalloonActivityConfig.Current.GetBaseAwards();
			}
		}
	}

	//第一、二阶段奖励领取，拆解这里的代码就只用每个阶段调用，或者合成这里的代码，获不获得什么奖励都自动处理
	private bool CheckAwardsCache()
	{
		// Returns true when a gift flow starts so the caller blocks other auto-shows; the has-got
		// flags keep each stage from paying twice.
		if(!_userModel.hasGotBaseAwards && _userModel.period == (int) Period.PeriodOne && _userModel.periodOneAwardsCache != null && _userModel.periodOneAwardsCache.Count > 0)
		{
			SendAwards(_userModel.periodOneAwardsCache);
			return true;
		}

		if(!_userModel.hasGotRankAwards && _userModel.period == (int) Period.PeriodTwo && _userModel.periodTwoAwardsCache != null && _userModel.periodTwoAwardsCache.Count > 0)
		{
			SendAwards(_userModel.periodTwoAwardsCache);
			return true;
		}

		return false;
	}

	private void SendAwards(List<SystemAwardItem> awards)
	{
		AddAwardsToUser(awards);
		ShowOpenGiftView(awards);
	}
	
	private void AddAwardsToUser(List<SystemAwardItem> awards)
	{
		if (awards != null)
		{
			// Lives and unlimited lives are summed across all awards into one energy delay info,
			// e.g. awards of 3 and 2 lives give EnergyStruct(5, 0).
			int energyNum = 0;
			int unlimitEnergyNum = 0;
			foreach (var award in awards)
			{
				// Each award is granted even when UserInfo.Current is null; only the delay infos
				// depend on it.
				QuabeRex.Singleton<GameManager>.Instance.User.GetAward(award, TrackGotSource.BalloonActivity);
				if (UserInfo.Current != null)
				{
					if (award.type == SysteItemType.Diamond)
					{
						// The delay info holds back the visible gold and energy counters until the
						// gift view plays its fly-in. Using float.MaxValue means it never expires
						// on its own; ClearDelayInfos or the view must remove it. Each new gold
						// award overwrites the stored reference; lives and unlimited lives share
						// one energy delay info.
						currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, award.num, true);
					}
					else if (award.type == SysteItemType.Energy)
					{
						energyNum += award.num;
					}
					else if (award.type == SysteItemType.UnlimitEnergy)
					{
						unlimitEnergyNum += award.num;
					}
				}
			}
			if (UserInfo.Current != null && (energyNum > 0 || unlimitEnergyNum > 0))
			{
				currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(energyNum, unlimitEnergyNum), true);
			}
		}

		// The stage flag is set even when the award list is null, so the stage cannot pay out
		// again.
		if(_userModel.period == (int) Period.PeriodOne)
		{
			_userModel.hasGotBaseAwards = true;
		}
		else if(_userModel.period == (int) Period.PeriodTwo)
		{
			_userModel.hasGotRankAwards = true;
		}
		//log
		string actionType = _userModel.period == (int)Period.PeriodOne ? "0" : "1" ;
		string groupType = "0";
		//等级奖励组 1-a 2-b 3-c 4-d 5-others
		if(actionType == "0")//第一阶段
		{
			groupType = BalloonActivityConfig.Current.baseAwardsGroupId.ToString();
		}
		else//第二阶段
		{
			// Rank to log group: 1 gives "2", 2 gives "3", 3 gives "4", other ranks up to 15 give
			// "5", higher ranks "6"; e.g. rank 9 logs "5".
			int rank = _userModel.selfRankListItemData.rank;
			if(rank == 1)
			{
				groupType = "2";
			}
			else if(rank == 2)
			{
				groupType = "3";
			}
			else if(rank == 3)
			{
				groupType = "4";
			}
			else if(rank <= 15)
			{
				groupType = "5";
			}
			else
			{
				groupType = "6";
			}
		}
		Tracker.Instance.TrackGotBalloonRewards(_userModel.playerGroup, 
		                                        actionType, 
		                                        groupType,
		                                        GetConfig().Id.ToString());
	}
	
	private void ShowOpenGiftView(List<SystemAwardItem> awards)
	{
		if(awards != null)
		{
			// A new box is instantiated on each call, and _treasureBox points at the latest one.
			GameObject pf = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(TREASTURE_BOX_PREFAB);
			_treasureBox = UnityEngine.Object.Instantiate(pf);

			if(_userModel.period == (int) Period.PeriodOne)
			{
				// In PeriodOne the box sits in the map entry content, and the gift view opens only
				// when the strike animation completes.
				_treasureBox.transform.SetParent(BalloonActivityEntry.Instance.content);
				_treasureBox.transform.localPosition = new Vector3(47, -47, 0);
				_treasureBox.transform.localScale = new Vector3(0.17f, 0.17f);
				_treasureBox.transform.localEulerAngles = Vector3.zero;
				
				SkeletonGraphic treasureBoxSkeleton = _treasureBox.transform.Find("Spine").GetComponent<SkeletonGraphic>();
				// The handler is attached before the animation starts so its completion is not
				// missed.
				treasureBoxSkeleton.AnimationState.Complete += OnPeriodOneTreasureBoxShakeFinish;
				//震动，还用垃圾雷的动画，所以播放的动画名字是strike
				treasureBoxSkeleton.AnimationState.SetAnimation(0, "strike", false);
				
			}
			else if(_userModel.period == (int) Period.PeriodTwo)
			{
				// In PeriodTwo the box is placed under the effect holder and the gift view opens
				// at once without the strike animation.
				_treasureBox.transform.SetParent(QuabeRex.Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Effect));
				_treasureBox.transform.localPosition = Vector3.zero;
				_treasureBox.transform.localScale = Vector3.one * 0.45f;
				_treasureBox.transform.localEulerAngles = Vector3.zero;
				// DestroyImmediate removes the component now, not at frame end, so it is already
				// gone when the gift view is created below in the same frame.
				UnityEngine.Object.DestroyImmediate(_treasureBox.GetComponent<CurveTemplate>());
				
				SkeletonGraphic treasureBoxSkeleton = _treasureBox.transform.Find("Spine").GetComponent<SkeletonGraphic>();
				treasureBoxSkeleton.transform.localScale = Vector3.one;
				//震动不用，因为轨迹移动会把宝箱转过去，spine动画和本身轨迹会冲突
				if(_userModel.selfRankListItemData.rank == 1)
				{
					treasureBoxSkeleton.Skeleton.SetSkin("bao_1");
				}
				else if(_userModel.selfRankListItemData.rank == 2)
				{
					treasureBoxSkeleton.Skeleton.SetSkin("bao_2");
				}
				else if(_userModel.selfRankListItemData.rank == 3)
				{
					treasureBoxSkeleton.Skeleton.SetSkin("bao_3");
				}
				else
				{
					treasureBoxSkeleton.Skeleton.SetSkin("bao_4");
				}
				// Zero mix times make the strike, still1 and shou animations switch without
				// blending.
				treasureBoxSkeleton.AnimationState.Data.DefaultMix = 0f;
				treasureBoxSkeleton.AnimationState.Data.SetMix("strike", "still1", 0f);  
				treasureBoxSkeleton.AnimationState.Data.SetMix("still1", "shou", 0f);
				
				// The current delay infos go to the view so it can release the held-back gold and
				// energy counters.
				PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(awards,
				                                                                 _treasureBox.transform,
				                                                                 currGoldDelayInfo,
				                                                                 currEnergyDelayInfo));
				// The close handler unregisters itself only when the closing view belongs to this
				// activity.
				QuabeRex.EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
			}
		}
	}

	private void OnPeriodOneTreasureBoxShakeFinish(TrackEntry trackEntry)
	{
		// Complete fires for any finished track entry; unsubscribing first makes sure the gift
		// view opens only once.
		SkeletonGraphic treasureBoxSkeleton = _treasureBox.transform.Find("Spine").GetComponent<SkeletonGraphic>();
		treasureBoxSkeleton.AnimationState.Complete -= OnPeriodOneTreasureBoxShakeFinish;
		treasureBoxSkeleton.AnimationState.Data.DefaultMix = 0f;
		treasureBoxSkeleton.AnimationState.Data.SetMix("strike", "still1", 0f);  
		treasureBoxSkeleton.AnimationState.Data.SetMix("still1", "shou", 0f);
		
		
		// Uses periodOneAwardsCache rather than the list passed to ShowOpenGiftView; both are the
		// same list on the PeriodOne path.
		PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(_userModel.periodOneAwardsCache,
		                                                                 _treasureBox.transform,
		                                                                 currGoldDelayInfo,
		                                                                 currEnergyDelayInfo));
		QuabeRex.EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
	}
	
	private void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
	{
		// Gift views from other sources raise the same event; they are ignored and the listener
		// stays registered.
		if (sourceType == RewardBoxSourceType.BalloonActivity)
		{
			QuabeRex.EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
			//开启，看到第二阶段的主UI，隐藏气球入口
			if(_userModel.period == (int)Period.PeriodOne)
			{
				_userModel.periodOneAwardsCache = null;
				PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
				//log
				Tracker.Instance.TrackBalloonPanel("1", "2", _userModel.selfRankListItemData.rank.ToString(), _userModel.timeLeft.ToString(), GetConfig().Id.ToString());
				// The stage moves to PeriodTwo only after the cache is cleared and the main UI is
				// shown; RefreshResidentElements then redraws the map items for the new stage.
				_userModel.period = (int)Period.PeriodTwo;
				RefreshResidentElements();
			}
			else if(_userModel.period == (int)Period.PeriodTwo)
			{
				// Clearing this cache is what lets IsEverythingFinished return true after the
				// close cutscene.
				_userModel.periodTwoAwardsCache = null;
				//如果是关闭，获得奖励后就显示关闭的主UI，不是就不显示，等牌子UI关彩蛋来显示
				if(_userModel.isClosed)
				{
					PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
				}
			}
		}
	}
	
	public void OnMainUIClosed()
	{
		// Final cleanup runs only once the close cutscene has finished and, in PeriodTwo, the rank
		// awards have been shown.
		if(IsEverythingFinished())
		{
			OnEverythingFinshed();
		}
	}

	protected override void UpdateMapItemsStatus(HopEnvStatus status)
	{
		// Off the main map, or while visiting, the map balloon is hidden and nothing else is
		// updated.
		if (!QuabeRex.Singleton<GameManager>.Instance.IsMainMapScene() || 
		    status == HopEnvStatus.Visit)
		{
			if (FireBalloon.instance != null)
			{
				FireBalloon.instance.gameObject.SetActive(false);
			}
			return;
		}
		
		// Between start and close, until the close cutscene finishes, a missing map balloon is
		// created from per-map path and name templates; its visibility then follows whether the
		// open cutscene was triggered.
		if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
		{
			if(FireBalloon.instance == null && !QuabeRex.Singleton<GameManager>.Instance.IsActivityMap())
			{
				var mapItemPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_Balloon_A), QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString());
				var mapItemName = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_Balloon_A), QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString());
				GameObject prefab = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(mapItemPath);
				if(prefab != null)
				{
					GameObject balloonInMap = GameObject.Instantiate(prefab);
					balloonInMap.name = mapItemName;
					EventTriggerListener.Get(balloonInMap).onClick += OnMapBalloonClicked;
				}
			}

			if (FireBalloon.instance != null)
			{
				FireBalloon.instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
			}
		}
		else
		{
			// Outside that window the map balloon is destroyed immediately.
			if (FireBalloon.instance != null)
			{
				GameObject.DestroyImmediate(FireBalloon.instance.gameObject);
			}
		}
	}

	private void OnMapBalloonClicked(GameObject go)
	{
		// Opens the main UI without the first-show flag only when the balloon reports it can be
		// clicked.
		if(FireBalloon.instance.IsCanClick())
		{
			PopupPanelManager.Current.ShowBalloonActivityMainUI(false);
		}
	}

	protected override string GetStartCutscenePath(MapType mapType)
	{
		switch (mapType)
		{
			case MapType.House:
				return BalloonActivityConfig.Current.staticItem.beginCutscenePath_House;
			case MapType.Island:
				return BalloonActivityConfig.Current.staticItem.beginCutscenePath_Island;
			case MapType.Downtown:
				return BalloonActivityConfig.Current.staticItem.beginCutscenePath_Downtown;
			default:
				return null;
		}
	}
	
	protected override string GetCloseCutscenePath(MapType mapType)
	{
		switch (mapType)
		{
			case MapType.House:
				// Period0 means the base threshold was never reached and uses the perion0 ending;
				// any other stage uses the perion2 ending.
				return _userModel.period == (int)Period.Period0 ? BalloonActivityConfig.Current.staticItem.perion0EndCutscenePath_House : BalloonActivityConfig.Current.staticItem.perion2EndCutscenePath_House;
			case MapType.Island:
				return _userModel.period == (int)Period.Period0 ? BalloonActivityConfig.Current.staticItem.perion0EndCutscenePath_Island : BalloonActivityConfig.Current.staticItem.perion2EndCutscenePath_Island;
			case MapType.Downtown:
				return _userModel.period == (int)Period.Period0 ? BalloonActivityConfig.Current.staticItem.perion0EndCutscenePath_Downtown : BalloonActivityConfig.Current.staticItem.perion2EndCutscenePath_Downtown;
			default:
				return null;
		}
	}
	
	protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
	{
		// Paths are recomputed for the current map, so the close path is matched against the
		// period as it is when the cutscene completes.
		if(cutscenePath == GetStartCutscenePath(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap))
		{
			if (GetPeriod() == ActivityPeriod.Started)
			{
				PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
				//log
				Tracker.Instance.TrackBalloonPanel("0", "0", _userModel.selfRankListItemData.rank.ToString(), _userModel.timeLeft.ToString(), GetConfig().Id.ToString());

			}
		}
		else if (cutscenePath == GetCloseCutscenePath(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap))
		{
			//动画后如果是关闭的第二阶段，展示奖励
			if(_userModel.hasGotRankAwards)
			{
	            // hasGotRankAwards was set in CheckBlockMapSceneAutoShow before this cutscene
	            // played, so the rank box is shown here.
	            ShowOpenGiftView(_userModel.periodTwoAwardsCache);
			}
		}
	}


	//NoBlockMapSceneAutoShow三个相关函数执行过程
	//1、在BalloonActivityController.OnMapSceneShown检测缓冲区是否有气球，有就赋值给_bombsGotInLevel，执行CheckBombCache
	//2、执行CheckNoBlockMapSceneAutoShow，这里用了_bombsGotInLevel值来专门显示获得气球的TopFlowUI
	//3、执行CheckBlockMapSceneAutoShow，第一个if用来在没有阶段动画的时候领取第一阶段奖励，第二个if用来判断是否从关卡里返回，刷新排名数据后显示 "排名变化===重新提示" UI
	public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
	{
		// The count is consumed once; it is zeroed on every map type, though only House and Island
		// display it.
		if(_bombsGotInLevel > 0)
		{
			if(mapType == MapType.House || mapType == MapType.Island)
			{
				if(GetIsCanShowMapEntry())
				{
					BalloonActivityEntry entry = GetEntry() as BalloonActivityEntry;
					if(entry != null)
					{
						entry.ShowBombCount(_bombsGotInLevel);
					}
				}
				if(FireBalloon.instance != null)
				{
					FireBalloon.instance.PlayVictoryAnim();
				}
			}
			_bombsGotInLevel = 0;
		}
	}

	public override bool CheckBlockMapSceneAutoShow(MapType mapType)
	{
		// Checks run in a fixed order: start cutscene, then PeriodOne awards and rank change, then
		// the close cutscene; the first match returns true and blocks other popups.
		if(CheckPlayStartCutscene() != null)
		{
			Tracker.Instance.TrackOpenBalloon(_userModel.playerGroup, 
			                                  BalloonActivityConfig.Current.baseAwardsGroupId.ToString(),
			                                  GetConfig().Id.ToString());
			return true;
		}
		
		if(QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene())
		{
			// PeriodOne awards wait while the visible map entry is playing its animation, so the
			// box does not appear mid-animation.
			if(_userModel.period == (int)Period.PeriodOne && (!GetIsCanShowMapEntry() || !GetEntry().isPlayingAnim))
			{
				if(CheckAwardsCache())
				{
					return true;
				}
			}
			// A lower rank number than the last one shown is an improvement, e.g. last shown 8 and
			// now 5 reopens the main UI; this needs no pending balloon cache and time left.
			if(_userModel.bombCache == 0 &&
			   _userModel.selfRankListItemData.rank < _userModel.lastShownRank &&
			   _userModel.timeLeft > 0d && _userModel.period == (int) Period.PeriodTwo)
			{
				PopupPanelManager.Current.ShowBalloonActivityMainUI(true);
				//log
				Tracker.Instance.TrackBalloonPanel("1", "3", _userModel.selfRankListItemData.rank.ToString(), _userModel.timeLeft.ToString(), GetConfig().Id.ToString());
				return true;
			}
		}

		if(CheckPlayCloseCutscene() != null)
		{
			if(_userModel.period == (int) Period.PeriodTwo)
			{
				_userModel.RefreshRankList();
				// The rank list is refreshed first, so the awards match the final rank.
				_userModel.periodTwoAwardsCache = BalloonActivityConfig.Current.GetRankAwards(_userModel.selfRankListItemData.rank);
				
                // Rank rewards are granted here once, before the close cutscene plays, and
                // hasGotRankAwards is set at that point. OnCutsceneCompleted only shows the box
                // afterwards, so the cache must stay filled until the gift view closes.
				if(!_userModel.hasGotRankAwards)
				{
					AddAwardsToUser(_userModel.periodTwoAwardsCache);
				}

				if(FireBalloon.instance != null)
				{
					// Balloon skin follows rank: 1 gives "b", 2 gives "c", 3 gives "d", any other
					// rank "a".
					if(_userModel.selfRankListItemData.rank == 1)
					{
						FireBalloon.instance.SetSpineSkin("b");
					}
					else if(_userModel.selfRankListItemData.rank == 2)
					{
						FireBalloon.instance.SetSpineSkin("c");
					}
					else if(_userModel.selfRankListItemData.rank == 3)
					{
						FireBalloon.instance.SetSpineSkin("d");
					}
					else
					{
						FireBalloon.instance.SetSpineSkin("a");
					}
				}
			}
			// Returns true whenever a close cutscene starts, including in Period0 where no awards
			// are granted.
			return true;
		}
		
		return false;
	}

	public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
	{
		// In cheat mode, other level types also count for the event.
		if (QuabeRex.Singleton<GameManager>.Instance.IsCheat)
		{
			return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
		}
		else
		{
			return levelStatus != null && levelStatus.IsMainOrBonusLevel();
		}
	}
	
	public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
	{
		return false;
	}
	
	public override void OnEnteredLevelScene(LevelStatus levelStatus)
	{
	}
	
	protected override void OnLevelStarted(LevelStatus levelStatus)
	{
	}
	
	protected override void OnLevelWined(LevelStatus levelStatus)
	{
		CheckBombsAfterLevel(levelStatus);
	}
	
	public override void OnLevelCompleted(LevelStatus levelStatus)
	{
		CheckBombsAfterLevel(levelStatus);
	}
	
	private void CheckBombsAfterLevel(LevelStatus levelStatus)
	{
		if(IsCanGetAwardsInLevel(levelStatus))
		{
			// The cache is overwritten with the level log count, not added to it; win and
			// completion both call this and write the same value.
			_userModel.bombCache = LevelController.Current.levelLog.bombGenerateCountForEventC;
		}
	}
	
	public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
	{
	}

	protected override bool GetIsCanClose()
	{
		// Closing is allowed only after time runs out, and not while PeriodOne awards are pending,
		// balloons from a level are still to be shown, or the visible entry is animating.
		if(_userModel.timeLeft <= 0d)
		{
			if(_userModel.period == (int) Period.PeriodOne)
			{
				return false;
			}
			if(_bombsGotInLevel > 0)
			{
				return false;
			}
			if(GetIsCanShowMapEntry() && GetEntry().isPlayingAnim)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	protected override void OnClosed(bool byServer)
	{
		
	}
	
	protected override void OnKilled()
	{
	}
	
	protected override bool IsEverythingFinished()
	{
		// In PeriodTwo the event finishes only once the rank award cache is empty; other periods
		// finish as soon as the close cutscene has finished.
		if(_userModel.isCloseCutsceneFinished)
		{
			if(_userModel.period == (int) Period.PeriodTwo)
			{
				return _userModel.periodTwoAwardsCache == null || _userModel.periodTwoAwardsCache.Count == 0;
			}
			return true;
		}
		return false;
	}
	
	public static void DelayOption()
	{
		// data[0] holds the last closed config and data[1] the matching user data.
		MTJSONObject[] data = QuabeRex.Singleton<ActivityManager>.Instance.GetLastCloseConfigAndUserData(ActivityType.DailyEvent_Balloon_A);
		if (data != null)
		{
			MTJSONObject configData = data[0];
			MTJSONObject userData = data[1];

			// The local mail is sent at most once, and only when the stored refresh time falls on
			// an earlier local day; the flag is written back to the closed user data.
			if (!userData.GetBool("hasSentMail"))
			{
				long time = userData.GetLong("lastRefreshTime");
				if (TimeManager.IsCrossDayLocal(time, false))//对话框点太久(跨天)
				{
					MailManager.current.AddLocalMail("Localmail_Balloon");
					userData.Set("hasSentMail", true);
				}
			}

			//兼容当前活动已关闭的情况
			BalloonActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BalloonActivityController>(ActivityType.DailyEvent_Balloon_A, false);
			// This marks the running controller only when the mail was sent and it belongs to the
			// same activity instance as the closed data.
			if (controller != null && userData.GetBool("hasSentMail") && controller.GetConfig().Id == configData.GetInt("activityID"))
				controller.GetUserModel().hasSentMail = true;
		}
	}
}
