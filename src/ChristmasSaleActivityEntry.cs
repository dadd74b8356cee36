/*
 * Drives the map button for the Christmas promotion. It shows or hides itself from the promotion's
 * CanShow flag and builds its icon from a prefab on first need. It picks the icon animation from
 * purchase progress and counts down the gift's remaining time. OnStateChanged refreshes all of
 * this and is called on Awake, on the promotion's state-changed event, on resume and before each
 * click. Between refreshes, Update counts time locally and asks the promotion again only when its
 * local counter runs out. A click opens either the pre-start popup or the main sale popup with the
 * gifts still to buy.
 */
using UnityEngine;
using QuabeRex;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChristmasSaleActivityEntry : MapButtonEntry
{
	#region Fields
	private Spine.Unity.SkeletonGraphic _spine;
	private Text _textTime;
    
	/// <summary>
	/// Seconds left, counted locally. Any value at or below zero makes the next Update read the
	/// time from the promotion again, and OnStateChanged sets it to -1 to force that.
	/// </summary>
	private float _leftTime = -1;
	/// <summary>
	/// Last whole-second value written to _textTime, so the label is only reformatted when the
	/// shown second changes.
	/// </summary>
	private int _lastLeftTime = -1;
	/// <summary>
	/// Reused list of gifts handed to the main sale popup, cleared and refilled on each click.
	/// </summary>
	private List<DiamondPayItem> _payItems = new List<DiamondPayItem>();
	#endregion
	
	#region Public Functions
	public ChristmasSaleActivityEntry(): base()
	{
	}
	#endregion

	#region Protected Helper Functions

	protected override void Awake()
	{
        _payItems.Clear();
		base.Awake();

		// Reads the promotion state once on wake, so the button is correct before any
		// state-changed event arrives.
		OnStateChanged();
        QuabeRex.EventManager.RegisterEvent("PromotionChristmas.StateChanged", OnStateChanged);
	}

	protected override void Update()
	{
		base.Update();
		
		if (state == State.Hide)
		{
			return;
		}

		// Whole seconds to show. Example: _leftTime 5.2 with a 0.3 s frame becomes 4.9, CeilToInt
		// gives 5 and the text stays unchanged; once _leftTime drops to 0 or below, the next frame
		// takes a fresh value from the promotion, or hides the button if that value is not
		// positive.
		int leftTime = -1;
		if (_leftTime <= 0)
		{
			leftTime = PromotionChristmas.Instance.GetGiftLeftTime();
			
			if (leftTime <= 0)
			{
				Hide(false);
				return;
			}
			
			_leftTime = leftTime;
		}
		else
		{
			// Unscaled time keeps the countdown in real seconds even when Time.timeScale is
			// changed.
			_leftTime -= Time.unscaledDeltaTime;
			leftTime = Mathf.Max(Mathf.CeilToInt(_leftTime), 0);
		}
		
		if (leftTime != _lastLeftTime)
		{
			_lastLeftTime = leftTime;
			
			_textTime.text = UserInfo.FormatUnlimitedTime(leftTime);
		}
	}

	void OnApplicationPause(bool pause)
	{
		// On resume, OnStateChanged resets _leftTime to -1, so the next Update reads the remaining
		// time from the promotion instead of continuing the local count.
		if (!pause)
		{
			OnStateChanged();
		}
	}
	
	void OnDestroy()
	{
		EventManager.UnregisterEvent("PromotionChristmas.StateChanged", OnStateChanged);
	}
	
	public override void OnClick()
	{
		base.OnClick();
		// Refreshes the state first, so a promotion that has stopped showing since the last event
		// hides the button instead of opening a popup.
		OnStateChanged();

		if (state != State.Hide)
		{
			if (PromotionChristmas.Instance.IsPreStarted())
            {
                PopupPanelManager.Current.ShowChristmasSalePreStartUI();
            }
            else
            {
                // Builds the gift list in order: each of the first three gifts is included only
                // while its purchase state is 0, and the fourth is always appended last. Example:
                // with only the first gift bought, the list is second, third, fourth.
                _payItems.Clear();
                if (PromotionChristmas.Instance != null && PromotionChristmas.Instance.CanShow)
                {
                    if (PromotionChristmas.Instance.GetModel().firstGiftPurchaseState == 0)
                    {
                        _payItems.Add(PromotionChristmas.Instance.GetInnerFirstPay());
                    }
					if (PromotionChristmas.Instance.GetModel().secondGiftPurchaseState == 0)
					{
						_payItems.Add(PromotionChristmas.Instance.GetInnerSecondPay());
					}
					if (PromotionChristmas.Instance.GetModel().thirdGiftPurchaseState == 0)
					{
						_payItems.Add(PromotionChristmas.Instance.GetInnerThirdPay());
					}
					_payItems.Add(PromotionChristmas.Instance.GetInnerFourthPay());
                    PopupPanelManager.Current.ShowChristmasSaleMainUI(_payItems, 1, false);
                }
            }
		}
	}

	/// <summary>
	/// Sorts hidden buttons after visible ones, treats two hidden buttons as equal and returns -1
	/// for a null argument. Two visible buttons follow PromotionManager's list order, lower index
	/// first. Equal orders give 1, and a button whose type maps to no promotion (order -1) always
	/// sorts after this one.
	/// </summary>
	public override int CompareTo(MapButtonEntry comparePart)
	{
		if (comparePart == null)
		{
			return -1;
		}
		
		if (this == comparePart || (state == State.Hide && comparePart.state == State.Hide))
		{
			return 0;
		}
		
		if (state == State.Hide)
		{
			return 1;
		}
		
		if (comparePart.state == State.Hide)
		{
			return -1;
		}
		
		int order = PromotionManager.Instance.GetPromotionOrder(PromotionChristmas.Instance);
		int otherOrder = PromotionManager.Instance.GetPromotionOrderByMapButtonType(comparePart.GetType());
		
		if (otherOrder != -1)
		{
			return order < otherOrder ? -1 : 1;
		}
		
		return -1;
	}
	
	/// <summary>
	/// While the promotion can show, shows the button and loops "strike" once the first three gifts
	/// all have purchase state 1, otherwise "still"; a DefaultMix of 0 switches animations without
	/// blending. Otherwise the button is hidden.
	/// </summary>
	private void OnStateChanged()
	{
        if (PromotionChristmas.Instance != null && PromotionChristmas.Instance.CanShow)
        {
			_leftTime = -1;
			Show();
			// Must run before the animation calls below, because the first call is what assigns
			// _spine.
			UpdateIcon();
            if (PromotionChristmas.Instance.GetModel().firstGiftPurchaseState == 1
                && PromotionChristmas.Instance.GetModel().secondGiftPurchaseState == 1
                && PromotionChristmas.Instance.GetModel().thirdGiftPurchaseState == 1)
            {
				_spine.AnimationState.Data.DefaultMix = 0;
				_spine.AnimationState.SetAnimation(0,"strike",true);
			} 
            else
            {
				_spine.AnimationState.Data.DefaultMix = 0;
				_spine.AnimationState.SetAnimation(0,"still",true);
			}
        } 
        else 
        {
			Hide(false);
		}
	}
	
	/// <summary>
	/// Instantiates the entry prefab only while either cached reference is missing, first removing
	/// any existing children of the content so old icons do not stack up. The prefab's root
	/// supplies the SkeletonGraphic and its "Text" child supplies the countdown label.
	/// </summary>
	private void UpdateIcon()
    {
		if (_textTime == null || _spine == null)
        {
            Transform content = GetContent();
            if (content.childCount > 0)
            {
                QuabeRex.Utils.TransformUtil.RemoveAllChildren(content);
            }

            Transform childTransform = Object.Instantiate(AssetBundleManager.Instance.LoadAsset<Transform>("Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSaleEntry.prefab"));
			childTransform.SetParent(content, false);
            _textTime = childTransform.Find("Text").GetComponent<Text>();
			_spine = childTransform.GetComponent<Spine.Unity.SkeletonGraphic>();
        }
	}
	#endregion
}
