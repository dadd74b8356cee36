/*
 * Main race screen for the toy car event. On show, it fills in player and NPC avatars, the three
 * personal award boxes, a score progress bar and the car positions from the user model. When the
 * show animation ends, the cars start racing and pending awards are handed out one at a time. Each
 * award waits for the gift view to close before the next one is checked. Update closes the panel
 * when time runs out, but only after it has fully shown and no award is in progress.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class ToyCarRacingActivityMainUI : PopupPanel
{
	public Image myHeadIcon;
	public Image[] headIcons;
	public GameObject[] playerHeadIconFrames;
	public ToyCarRacingActivityCar[] cars;
	public SkeletonGraphic[] giftBoxes;
	public Text[] giftNums;
	public GameObject[] giftChecks;
	public ProgressBar progressBar;
	public GameObject[] progressBarSeprators;
	public Text timeLabel;
	public Text scoreLabel;
	
	private ToyCarRacingActivityUserModel _userModel;
	private ToyCarRacingActivityController _controller;
	
	/// <summary>
	/// Set only in OnShowEffectDone; until then Update must not auto-close on expired time.
	/// </summary>
	private bool _isShown = false;
	/// <summary>
	/// True while a claimed award's gift view is open; it keeps Update from closing the panel
	/// mid-reward.
	/// </summary>
	private bool _isSendingAwards = false;
	
	private double _lastTimeLeft = -1.0;
	
	/// <summary>
	/// Width of each award segment on the progress bar; the three sum to 1.0.
	/// </summary>
	private float[] awardProgresPerents =  {0.185f, 0.32f, 0.495f};
	
	protected override void OnShowEffectStart()
	{
		_isShown = false;
		_isSendingAwards = false;
		
		base.OnShowEffectStart();

		_controller = Singleton<ActivityManager>.Instance.GetController<ToyCarRacingActivityController>(ActivityType.ToyCarEvent);
		_userModel = Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
		if (_userModel == null)
		{
			ClosePanel();
			return;
		}
		
		myHeadIcon.sprite = FacebookHelper.Instance.GetUserHeadPortrait();
		int npcIndex = 0;
		// Slot carId-1 gets the player's avatar and the other slots take NPCs in order. With carId
		// 3 and five slots, slots 0 and 1 get npcs[0] and npcs[1], slot 2 gets the player, and
		// slots 3 and 4 get npcs[2] and npcs[3].
		for (int i=0; i<headIcons.Length; i++)
		{
			if (i == _userModel.carId - 1)
			{
				headIcons[i].sprite = myHeadIcon.sprite;
				playerHeadIconFrames[i].SetActive(true);
			}
			else
			{
				headIcons[i].sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(_userModel.npcs[npcIndex].headPicPath);
				playerHeadIconFrames[i].SetActive(false);
				npcIndex++;
			}
		}
		
		for (int i=0; i<ToyCarRacingActivityUserModel.PERSONAL_AWARD_COUNT; i++)
		{		
			giftNums[i].text = _userModel.personalAwardConfs[i].score.ToString();
			// Award log value 2 shows the check mark and 1 plays the looping "strike" animation.
			// Any other value shows the still box.
			giftChecks[i].SetActive(_userModel.awardsGotLog[i] == 2);
			if (_userModel.awardsGotLog[i] == 1)
			{
				giftBoxes[i].AnimationState.SetAnimation(0, "strike", true);
			}
			else
			{
				giftBoxes[i].AnimationState.SetAnimation(0, "still1", true);
			}
		}
		
		// Refreshes the NPCs before their scores are read for the car positions below.
		_userModel.RefreshNPCs();
		
		// Piecewise fill between award thresholds. With thresholds 100, 300 and 600 and a score of
		// 200, percent is (200-100)/(300-100) = 0.5, so the bar is 0.185 + 0.32*0.5 = 0.345.
		// Scores above the last threshold fill the bar.
		if (_userModel.score <= _userModel.personalAwardConfs[0].score)
			progressBar.SetValueImmedia(awardProgresPerents[0] * _userModel.score / _userModel.personalAwardConfs[0].score);
		else if (_userModel.score <= _userModel.personalAwardConfs[1].score)
		{
			float percent = (float)(_userModel.score - _userModel.personalAwardConfs[0].score) / (_userModel.personalAwardConfs[1].score - _userModel.personalAwardConfs[0].score);
			progressBar.SetValueImmedia(awardProgresPerents[0] +  awardProgresPerents[1] * percent);
		}
		else if (_userModel.score <= _userModel.personalAwardConfs[2].score)
		{
			float percent = (float)(_userModel.score - _userModel.personalAwardConfs[1].score) / (_userModel.personalAwardConfs[2].score - _userModel.personalAwardConfs[1].score);
			progressBar.SetValueImmedia(awardProgresPerents[0] +  awardProgresPerents[1] + awardProgresPerents[2] * percent);
		}
		else
		{
			progressBar.SetValueImmedia(1.0f);
		}
		
		progressBarSeprators[0].SetActive(_userModel.awardsGotLog[0] > 0);
		progressBarSeprators[1].SetActive(_userModel.awardsGotLog[1] > 0);
		
		scoreLabel.text = _userModel.score.ToString();
		
		// Both bounds start at the player's score, so despite its name minNpcScore is the minimum
		// over everyone.
		int minNpcScore = _userModel.score;
		int maxScore = _userModel.score;
		foreach (ToyCarRacingActivityUserModel.NPCModel npc in _userModel.npcs)
		{
			minNpcScore = Mathf.Min(minNpcScore, npc.score);
			maxScore = Mathf.Max(maxScore, npc.score);
		}
		// Integer midpoint: with a minimum of 0 and a maximum of 100 it is 50.
		int halfScore = (maxScore + minNpcScore) / 2;
		
		npcIndex = 0;
		float xPos = 0;
		int score = 0;
		int rank = 0;
		foreach (ToyCarRacingActivityCar car in cars)
		{
			if (car.id == _userModel.carId)
			{
				score = _userModel.score;
				rank = _userModel.rank;
			}
			else
			{
				score = _userModel.npcs[npcIndex].score;
				rank = _userModel.npcs[npcIndex].rank;
				npcIndex++;
			}
			
			if (minNpcScore == maxScore)
			{
				// When every score is equal, the denominator above would be zero, so all cars
				// share one position: 350 when everyone is at 0, otherwise 500.
				xPos = (maxScore == 0) ? 350 : 500;
			}
			else
			{
				// Maps scores around the midpoint to 350 ± 300. With min 0, max 100 and half 50, a
				// score of 100 gives 650, 50 gives 350 and 0 gives 50.
				xPos = 350 + (score - halfScore) * 1.0f / (maxScore - halfScore) * 300;
			}

			car.Show(score, xPos);
		}
	}
	
	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
		
		foreach (ToyCarRacingActivityCar car in cars)
		{
			car.StartRace();
		}
		
		_userModel.isMainUIRaceStarted = true;
		// Records the score the race was shown with and marks the race started on the shared
		// model.
		_userModel.lastMainUIShowScore = _userModel.score;
		_isShown = true;
		
		CheckSendAwards();
	}
	
	private void CheckSendAwards()
	{
		for (int index = 0; index < ToyCarRacingActivityUserModel.PERSONAL_AWARD_COUNT; index ++)
		{
			// Stops at the first award actually sent, so only one gift view is open at a time. The
			// listener resumes the scan when that view closes.
			if (CheckSendAwards(index, giftBoxes[index].transform))
			{
				_isSendingAwards = true;
				EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);
				break;
			}
		}
	}
	
	private void OnGotAwards(RewardBoxSourceType sourceType)
	{
		// Ignores gift views from other sources; only this event's closing triggers the next award
		// check.
		if (sourceType == RewardBoxSourceType.ToyCarActivity)
		{
			_isSendingAwards = false;
			EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);
			
			CheckSendAwards();
		}
	}
	
	private bool CheckSendAwards(int index, Transform giftBoxStartContainer)
	{
		if (_controller == null)
			return false;
		
		if (_controller.CheckSendAwards(index, true, giftBoxStartContainer))
		{
			// Marks the box claimed locally so it matches the award just sent.
			giftChecks[index].SetActive(true);
			giftBoxes[index].AnimationState.SetAnimation(0, "still1", true);
			return true;
		}
		
		return false;
	}
	
	public void OnCloseBtnClicked()
	{
		ClosePanel();
	}

	void Update()
	{
		if (_userModel == null)
		{
			ClosePanel();
			return;
		}
		
		// Expired time closes the panel only after the show finished and no award is pending, so a
		// reward in progress is never cut off.
		if (_userModel.timeLeft <= 0 && _isShown && !_isSendingAwards)
		{
			ClosePanel();
			return;
		}
		
		if(timeLabel != null && _lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
	}
	
	public void ClosePanel()
	{
		if (!IsHiding())
		{
			PopupPanelManager.Current.HideToyCarRacingActivityMainUI(this);
		}
	}

    public override bool CanEscape()
    {
		if (!base.CanEscape())
			return false;
			
        ClosePanel();
        return true;
    }
	
	protected override void OnHideEffectDone()
	{
		base.OnHideEffectDone();
		
		// Drops the gift view listener in case the panel hides while an award is still pending.
		EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnGotAwards);
	}
}
