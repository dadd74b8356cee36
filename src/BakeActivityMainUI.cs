/*
 * Shows the baking activity's reward panel as five groups of cake slots, each slot drawn either as
 * a collected cake spine or as a brown or gray placeholder image. Awake splits the flat inspector
 * arrays into per-group arrays, and InitView redraws every slot from the user model each time the
 * panel opens. When the last level earned a cake, OnShowEffectDone starts a chain of callbacks:
 * the cake's strike animation and placeholder fade, then, if the group is full and awards are
 * cached, the award spine's strike, out, gift view and in steps. _isPlayingAnim stays true for
 * that whole chain, so ClosePanel refuses to close partway through.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;
using Spine;
using Spine.Unity;

public class BakeActivityMainUI : ActivityPopupPanel
{
	public Text rewardCountLabel;
	public GameObject normalLevelBtn;
	public GameObject bonusLevelBtn;
	public Text normalLevelBtnLabel;
	public Text bonusLevelBtnLabel;
	public SkeletonGraphic[] cakeSpines;
	public GameObject[] brownCakeImages;
	public GameObject[] grayCakeImages;
	public SkeletonGraphic[] awards;

	/// <summary>
	/// Keyed by cake group 1 to 5; each array holds that group's slots in order, so slot n of a
	/// group is at index n-1.
	/// </summary>
	private Dictionary<int, SkeletonGraphic[]> _groupedCakeSpines = new Dictionary<int, SkeletonGraphic[]>();
	private Dictionary<int, GameObject[]> _groupedBrownCakeImages = new Dictionary<int, GameObject[]>();
	private Dictionary<int, GameObject[]> _groupedGrayCakeImages = new Dictionary<int, GameObject[]>();
	private BakeActivityUserModel _userModel;
	/// <summary>
	/// Copies of the user model's last-level fields, taken in InitView; the animation callbacks
	/// keep reading these after OnShowEffectDone resets the model's own fields to zero.
	/// </summary>
	private int _lastLevelCakeGroup = 0;
	private int _lastLevelCake = 0;
	private bool _lastLevelCakeGot = false;
	/// <summary>
	/// True while the strike and award chain runs; while it is set, ClosePanel only clears the
	/// pending-action flags.
	/// </summary>
	private bool _isPlayingAnim = false;
	private bool _needShowLevelStartBox = false;
	private bool _needShowIntroUI = false;
	private bool _isAutoShow = false;

	protected override void Awake()
	{
		base.Awake();
		// Groups take consecutive runs of the flat arrays: with group counts 3 and 4, group 1 gets
		// indices 0 to 2 and group 2 gets 3 to 6. The arrays must therefore be ordered by group
		// and hold at least the sum of all five counts.
		int baseIndex = 0;
	    for (int i = 0; i < 5; i++)
	    {
	        var cakeGroup = i + 1;
	        int count = BakeActivityConfig.Current.GetCakeCount(cakeGroup);
	        var cakeSpinesInGroup = new SkeletonGraphic[count];
	        var brownCakeImagesInGroup = new GameObject[count];
	        var grayCakeImagesInGroup = new GameObject[count];
	        for (int j = 0; j < count; j++)
	        {
	            cakeSpinesInGroup[j] = cakeSpines[baseIndex + j];
	            brownCakeImagesInGroup[j] = brownCakeImages[baseIndex + j];
	            grayCakeImagesInGroup[j] = grayCakeImages[baseIndex + j];
	        }
	        _groupedCakeSpines.Add(cakeGroup, cakeSpinesInGroup);
	        _groupedBrownCakeImages.Add(cakeGroup, brownCakeImagesInGroup);
	        _groupedGrayCakeImages.Add(cakeGroup, grayCakeImagesInGroup);
            baseIndex += count;
	    }
	}

	private void UpdateRewardCountShow()
	{
	    if (_userModel != null)
	    {
	        rewardCountLabel.text = LangConfig.Current.GetLangByKey("HappyCooking_RedeemTimes") + ":" + _userModel.GetTotalRewardCount();
	    }
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
	    if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null)
	    {
	        // The popup data, when present, must be a bool; true changes the second tracker
	        // argument from 1 to 2.
	        _isAutoShow = (bool)_popupPanelAnimInfo.data;
	    }
	    _needShowLevelStartBox = false;
	    _needShowIntroUI = false;
		_userModel = userModel as BakeActivityUserModel;
		InitView();

        // The first tracker argument is 1 here, 2 in PlayLevel and 3 in ClosePanel.
        Tracker.Instance.TrackCookingRewardsPanel(1, _isAutoShow ? 2 : 1, controller != null ? controller.GetConfig().Id : 0);
	}

	private void InitView()
	{
	    bool isBonus = BonusDataManager.Instance.isBonus;
	    // Exactly one of the two play buttons is shown, chosen by the bonus flag.
	    normalLevelBtn.SetActive(!isBonus);
	    bonusLevelBtn.SetActive(isBonus);
	    normalLevelBtnLabel.text = MapUINormal.GetPlayLevelID().ToString();

	    if (_userModel != null)
	    {
	        _lastLevelCakeGroup = _userModel.lastLevelCakeGroup;
	        _lastLevelCake = _userModel.lastLevelCake;
	        _lastLevelCakeGot = _userModel.lastLevelCakeGot;

	        for (int i = 0; i < 5; i++)
	        {
	            var cakeGroup = i + 1;
	            int countInGroup = BakeActivityConfig.Current.GetCakeCount(cakeGroup);
	            // The model's count is the group's running total and rewardCount how many rewards
	            // it has had; the total divided by the slot count gives completed rounds.
	            int cakeCountInGroup = _userModel.GetCakeCount(cakeGroup);
	            int rewardCount = _userModel.GetRewardCount(cakeGroup);
	            bool isJumpAnim = false;

                //播放了落下动画，需要特殊处理
                if (_lastLevelCakeGot && _lastLevelCakeGroup == cakeGroup && _lastLevelCake > 0)
                {
                    // More completed rounds than rewards sets isJumpAnim. Example with 4 slots,
                    // total 5, rewards 0: 5/4 = 1 > 0, so it is set; the decrement then gives 4
                    // and 4 % 4 = 0, yet the loop below still shows slots 1 to 3.
                    if (cakeCountInGroup / countInGroup > rewardCount)
                    {
                        isJumpAnim = true; //上一关刚拿完蛋糕，且展示的是下一组蛋糕
                    }

                    // The decrement keeps this slot empty until OnShowEffectDone plays the strike
                    // animation in it.
                    cakeCountInGroup--; //前一关拿到的这个蛋糕需要自己做一下隐藏
                }

	            //处理余数
	            cakeCountInGroup %= countInGroup;

	            for (int j = 0; j < countInGroup; j++)
	            {
	                int cakeIndex = j + 1;
                    // A slot shows the cake spine when its 1-based index is within the remainder,
                    // or, under isJumpAnim, for every slot except the last.
                    if (cakeIndex <= cakeCountInGroup || (isJumpAnim && cakeIndex < countInGroup))
	                {
	                    _groupedCakeSpines[cakeGroup][j].gameObject.SetActive(true);
                        // A DefaultMix of 0 makes the switch to "still" immediate instead of
                        // blending from the previous animation.
                        _groupedCakeSpines[cakeGroup][j].AnimationState.Data.DefaultMix = 0;
	                    _groupedCakeSpines[cakeGroup][j].AnimationState.SetAnimation(0, "still", false);
	                    _groupedBrownCakeImages[cakeGroup][j].SetActive(false);
	                    _groupedGrayCakeImages[cakeGroup][j].SetActive(false);
	                }
	                else
	                {
                        _groupedCakeSpines[cakeGroup][j].gameObject.SetActive(false);
	                    // Empty slots show brown before the group's first reward and gray after
	                    // it.
	                    _groupedBrownCakeImages[cakeGroup][j].SetActive(rewardCount <= 0);
	                    _groupedGrayCakeImages[cakeGroup][j].SetActive(rewardCount > 0);
	                }
	            }
	        }

	    }
        UpdateRewardCountShow();
        // Closing stays blocked from here until the chain started in OnShowEffectDone ends.
        _isPlayingAnim = _lastLevelCakeGot;
    }

	protected override void OnShowEffectDone()
	{
		base.OnShowEffectDone();
	    // The strike needs a real slot, with group and cake both at least 1; otherwise the close
	    // block set by InitView is lifted at once.
	    if (_userModel != null
            && _lastLevelCakeGot
            && _lastLevelCakeGroup > 0
            && _lastLevelCake > 0
            && GameManager.Instance != null
	        && GameManager.Instance.User != null)
	    {
            // Awards are handed to the user before any animation starts; awardsCache is still read
            // later in OnCakeImageHideComplete and OnCakeStrikeComplete to decide whether the
            // award chain runs.
            if ((_userModel.awardsCache != null) && (controller != null))
            {
                (controller as BakeActivityController).AddAwardsToUser();
            }
	        // Clearing the model's fields stops the next opening from replaying the strike; the
	        // panel's own copies still drive the callbacks.
	        _userModel.lastLevelCakeGroup = 0;
	        _userModel.lastLevelCake = 0;
            _userModel.lastLevelCakeGot = false;

	        var spine = _groupedCakeSpines[_lastLevelCakeGroup][_lastLevelCake - 1];
	        spine.gameObject.SetActive(true);
            spine.AnimationState.Data.DefaultMix = 0;
	        // Both handlers remove themselves on their first call, so each runs once per strike.
	        spine.AnimationState.Start += OnCakeStrikeStart;
            spine.AnimationState.Complete += OnCakeStrikeComplete;
	        spine.AnimationState.SetAnimation(0, "strike", false);
	    }
	    else
	    {
	        _isPlayingAnim = false;
	    }
	}

    private void OnCakeStrikeStart(TrackEntry trackEntry)
    {
        var spine = _groupedCakeSpines[_lastLevelCakeGroup][_lastLevelCake - 1];
        spine.AnimationState.Start -= OnCakeStrikeStart;
        var brownCakeImage = _groupedBrownCakeImages[_lastLevelCakeGroup][_lastLevelCake - 1];
        var grayCakeImage = _groupedGrayCakeImages[_lastLevelCakeGroup][_lastLevelCake - 1];
        GameObject cakeImage = null;
        // The visible placeholder fades over 0.15 s, then a 0.52 s wait ends in
        // OnCakeImageHideComplete. The brown image fades through its own material copy, the gray
        // one through MTFadeOut. With neither active, the same 0.67 s delay runs on the panel, so
        // the chain still continues.
        if (brownCakeImage.activeSelf)
        {
            cakeImage = brownCakeImage;
            new MTSequence(
                new CakeImageFadeOut(0.15f),
                new MTDelayTime(0.52f),
                new MTCallFunc(OnCakeImageHideComplete)
            ).RunAction(cakeImage);
        }
        else if (grayCakeImage.activeSelf)
        {
            cakeImage = grayCakeImage;
            new MTSequence(
                new MTFadeOut(0.15f),
                new MTDelayTime(0.52f),
                new MTCallFunc(OnCakeImageHideComplete)
            ).RunAction(cakeImage);
        }
        else
        {
            new MTSequence(
                new MTDelayTime(0.15f + 0.52f),
                new MTCallFunc(OnCakeImageHideComplete)
            ).RunAction(gameObject);
        }
    }

    private void OnCakeImageHideComplete()
    {
        // Both placeholders are hidden, and the gray image's color is reset to opaque white so a
        // later showing is not left faded.
        _groupedBrownCakeImages[_lastLevelCakeGroup][_lastLevelCake - 1].SetActive(false);
        _groupedGrayCakeImages[_lastLevelCakeGroup][_lastLevelCake - 1].SetActive(false);
        _groupedGrayCakeImages[_lastLevelCakeGroup][_lastLevelCake - 1].GetComponent<Image>().color = Color.white;

        if (_userModel != null)
        {
            int countInGroup = BakeActivityConfig.Current.GetCakeCount(_lastLevelCakeGroup);
            int cakeCountInGroup = _userModel.GetCakeCount(_lastLevelCakeGroup);
            // A total that is a multiple of the slot count means this cake filled the group. For
            // example, 8 cakes in a 4-slot group gives remainder 0, and the award plays if awards
            // are cached.
            if ((cakeCountInGroup % countInGroup == 0) && (_userModel.awardsCache != null))
            {
                PlayAwardSpine();
            }
        }
    }

	private void OnCakeStrikeComplete(TrackEntry trackEntry)
	{
	    var spine = _groupedCakeSpines[_lastLevelCakeGroup][_lastLevelCake - 1];
        spine.AnimationState.Complete -= OnCakeStrikeComplete;
        spine.AnimationState.SetAnimation(0, "still", false);

	    // Without cached awards no award chain follows, so the strike's completion ends the
	    // sequence and allows closing again.
	    if (_userModel.awardsCache == null)
	    {
	        _isPlayingAnim = false;
	    }
	}

    private void PlayAwardSpine()
    {
        // Group n uses awards[n-1]; a group with no award spine goes straight to the next step, so
        // the chain still reaches the gift view and releases the close block.
        if (_lastLevelCakeGroup > 0 && _lastLevelCakeGroup <= awards.Length)
        {
            awards[_lastLevelCakeGroup - 1].AnimationState.Data.DefaultMix = 0;
            awards[_lastLevelCakeGroup - 1].AnimationState.Complete += OnAwardSpineStrikeComplete;
            awards[_lastLevelCakeGroup - 1].AnimationState.SetAnimation(0, "strike", false);

            // play gray cake fade in
            var images = _groupedGrayCakeImages[_lastLevelCakeGroup];
            // Every gray placeholder in the group is made transparent, then fades in over 0.3 s
            // after a 0.7 s delay.
            foreach (var image in images)
            {
                image.SetActive(true);
                var img = image.GetComponent<Image>();
                var color = img.color;
                color.a = 0f;
                img.color = color;
                new MTSequence(
                    new MTDelayTime(0.7f),
                    new MTFadeIn(0.3f)
                ).RunAction(image);
            }
        }
        else
        {
            OnAwardSpineStrikeComplete(null);
        }
    }

    private void OnAwardSpineStrikeComplete(TrackEntry trackEntry)
    {
        if (_lastLevelCakeGroup > 0 && _lastLevelCakeGroup <= awards.Length)
        {
            // The chain moves from strike to out; each handler unhooks itself before hooking the
            // next, so only one of these Complete handlers is attached at a time.
            awards[_lastLevelCakeGroup - 1].AnimationState.Complete -= OnAwardSpineStrikeComplete;
            awards[_lastLevelCakeGroup - 1].AnimationState.Complete += OnAwardSpineJumpOutComplete;
            awards[_lastLevelCakeGroup - 1].AnimationState.SetAnimation(0, "out", false);
        }
        else
        {
            OnAwardSpineJumpOutComplete(null);
        }
    }

    private void OnAwardSpineJumpOutComplete(TrackEntry trackEntry)
    {
        if (_lastLevelCakeGroup > 0 && _lastLevelCakeGroup <= awards.Length)
        {
            awards[_lastLevelCakeGroup - 1].AnimationState.Complete -= OnAwardSpineJumpOutComplete;
            awards[_lastLevelCakeGroup - 1].AnimationState.SetAnimation(0, "still_out", false);
        }
        // The rest of the chain waits for the gift view's close event; without a controller no
        // gift view opens and the sequence ends here.
        if (controller != null)
        {
            (controller as BakeActivityController).ShowOpenGiftView("jiangli_" + _lastLevelCakeGroup);
            EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
        }
        else
        {
            _isPlayingAnim = false;
        }
    }

    private void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
    {
        // Other reward sources raise the same event and are ignored, so the handler stays
        // registered until a baking-activity close arrives.
        if (sourceType == RewardBoxSourceType.BakingActivity)
        {
            EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
            PlayAwardsJumpInSpine();
        }
    }

    private void PlayAwardsJumpInSpine()
    {
        if (_lastLevelCakeGroup > 0 && _lastLevelCakeGroup <= awards.Length)
        {
            awards[_lastLevelCakeGroup - 1].AnimationState.Complete += OnAwardsJumpInComplete;
            awards[_lastLevelCakeGroup - 1].AnimationState.SetAnimation(0, "in", false);
        }
        else
        {
            OnAwardsJumpInComplete(null);
        }
    }

    private void OnAwardsJumpInComplete(TrackEntry trackEntry)
    {
        if (_lastLevelCakeGroup > 0 && _lastLevelCakeGroup <= awards.Length)
        {
            awards[_lastLevelCakeGroup - 1].AnimationState.Complete -= OnAwardsJumpInComplete;
        }
        // InitView rereads the model, whose last-level fields were cleared in OnShowEffectDone, so
        // no slot is held back this time.
        InitView();
        _isPlayingAnim = false;
    }

    public void PlayLevel()
    {
        // ClosePanel can veto the follow-up: if it refuses to close because an animation runs or
        // the panel is hiding, it clears this flag and no start box opens.
        _needShowLevelStartBox = true;
        ClosePanel();
        if (_needShowLevelStartBox)
        {
            Tracker.Instance.TrackCookingRewardsPanel(2, _isAutoShow ? 2 : 1, controller != null ? controller.GetConfig().Id : 0);
            TutorManager.Instance.TutoDone();
            SoundManager.Instance.MapLevelButtonOn();
            PopupPanelManager.Current.ShowStartBox(
                MapUINormal.GetPlayLevelID(),
                PopupPanelWayType.Normal,
                ShowStartBoxReason.fromBakeActivity
            );
            _needShowLevelStartBox = false;
        }
    }

    public void ShowIntroUI()
    {
        // Same veto pattern as PlayLevel: the intro panel opens only if ClosePanel actually
        // closed.
        _needShowIntroUI = true;
		ClosePanel();
        if (_needShowIntroUI)
        {
            PopupPanelManager.Current.ShowBakeActivityIntroUI(false);
            _needShowIntroUI = false;
        }
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.HappyCooking;
    }

    protected override void ClosePanel()
    {
        if (!_isPlayingAnim && !IsHiding())
        {
            base.ClosePanel();

            Tracker.Instance.TrackCookingRewardsPanel(3, _isAutoShow ? 2 : 1, controller != null ? controller.GetConfig().Id : 0);
        }
        else
        {
            _needShowLevelStartBox = false;
            _needShowIntroUI = false;
        }
    }

	protected override void OnUpdate ()
	{
	    // This runs every update once time is out; ClosePanel's guard delays the close until any
	    // running animation chain finishes.
	    if (userModel.timeLeft <= 0)
	    {
	        ClosePanel();
	    }
	}
}

/// <summary>
/// Fades a target's Image to transparent over its duration by animating a material; Reverse gives
/// an ordinary MTFadeIn.
/// </summary>
internal class CakeImageFadeOut : MTFiniteTimeAction
{
    public CakeImageFadeOut(float duration) : base(duration)
    {
    }

    public override MTFiniteTimeAction Reverse()
    {
        return new MTFadeIn(Duration);
    }

    protected internal override MTActionState StartAction(GameObject target)
    {
        return new CakeImageFadeOutState(this, target);
    }
}

internal class CakeImageFadeOutState : MTFiniteTimeActionState
{
    public CakeImageFadeOutState(MTFiniteTimeAction action, GameObject target) : base(action, target)
    {
        if (target != null)
        {
            var img = target.GetComponent<Image>();
            if (img != null)
            {
                // The Image's material is copied and assigned back, so changing the alpha here
                // does not affect other graphics that share the material.
                _mat = new Material(img.material);
                img.material = _mat;
                ColorFrom = _mat.color;
            }
        }
    }

    protected Color ColorFrom { get; set; }

    private Material _mat;

    public override void Update(float time)
    {
        if (_mat != null)
        {
            // Only alpha changes, falling linearly from the starting alpha to 0 as time goes from
            // 0 to 1; a start of 1 gives 0.5 at time 0.5.
            _mat.color = new Color(
                ColorFrom.r,   
                ColorFrom.g,   
                ColorFrom.b,
                ColorFrom.a + (-ColorFrom.a) * time
            );
        }
    }
}
