/*
 * Runs the energy popup. It shows either a full-energy view or a countdown to the next energy, and
 * lets the player refill energy with diamonds or ask and send energy through friends. It
 * subscribes to the user energy property in Awake and unsubscribes in OnDestroy, so any energy
 * change redraws the view while the panel exists. The EnergyBoxInfo read from the show data
 * records which screen opened the box, and CheckClose uses it to decide how to close and where to
 * return.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

/// <summary>
/// 体力购买弹窗
/// </summary>
public class EnergyBox : PopupPanel
{
    private RectTransform _mainContentRect;
    public GameObject fullView;
    public GameObject countdownView;
    public GameObject titleFull;
    public GameObject titleCountDown;
	public Text countdownText;
	public Text countdownBuyButtonCostText;
    public GameObject countdownAskButton;
    public GameObject fullSendButton;
    public FlyProp flyProp;
    /// <summary>
    /// Panel heights for the full view and the countdown view, which UpdateView applies to the main
    /// content.
    /// </summary>
    public float panelHeight1 = 809f;
    public float panelHeight2 = 930f;

    private EnergyBoxInfo _energyBoxInfo;
    [SerializeField]
    private AdsButtonEnergy _adsButton;
    
	public void OnInfoChanged(object changeValue)
	{
		UpdateView();
	}

	protected override void Awake()
	{
		base.Awake();

        _mainContentRect = mainContent as RectTransform;

		LangConfig lang = LangConfig.Current;
		// The refill price text is written once from config when the panel wakes.
		countdownBuyButtonCostText.text = string.Format("{0}", CommonConfig.diamondPriceOfFullEnergy);
		QuabeRex.ModelBinder.BindProp(ModelPropKey.UserEnergy.ToString(), OnInfoChanged);


        // Both friend buttons are shown only while the Facebook helper is active.
        bool isFacebookActive = FacebookHelper.Instance.active;
        fullSendButton.SetActive(isFacebookActive);
        countdownAskButton.SetActive(isFacebookActive);
	}

	protected override void OnDestroy()
	{
		QuabeRex.ModelBinder.UnbindProp(ModelPropKey.UserEnergy.ToString(), OnInfoChanged);
		base.OnDestroy();
	}

    /// <summary>
    /// inheritance(继承)
    /// </summary>
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _adsButton.CheckVisibleAndSetActive(true);
        flyProp.gameObject.SetActive(true);
        // _energyBoxInfo is set here, and OnBuy, the friend handlers and CheckClose all rely on
        // it.
        _energyBoxInfo = _popupPanelAnimInfo.data as EnergyBoxInfo;
        
        UpdateView();
    }

    private void UpdateView()
    {
        EnergyStatus eStatus = GameManager.Instance.User.EnergyStatus;
        LangConfig lang = LangConfig.Current;

		if(eStatus.IsFull)
        {
            fullView.SetActive(true);
            countdownView.SetActive(false);

            titleFull.SetActive(true);
            titleCountDown.SetActive(false);
            
            // Only the height changes; the width is kept from the current size.
            _mainContentRect.sizeDelta = new Vector2(_mainContentRect.sizeDelta.x, panelHeight1);
        }
        else
        {
            fullView.SetActive(false);
            countdownView.SetActive(true);

            titleFull.SetActive(false);
            titleCountDown.SetActive(true);
			countdownText.text = StringUtil.FormatTime(eStatus.lastEnergyCount);

            _mainContentRect.sizeDelta = new Vector2(_mainContentRect.sizeDelta.x, panelHeight2);
        }
    }

    public void OnBuy()
    {
        UserModel user = GameManager.Instance.User;
        int priceDiamond = CommonConfig.diamondPriceOfFullEnergy;

        // Without enough diamonds, the diamond shop opens with this box as its return type. This
        // box then hides with the Recover way type and a Diamond goto reason.
        if (priceDiamond > user.Cash)
        {
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.EnergyBox, _energyBoxInfo, typeof(EnergyBox)), false);
            PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, EnergyBoxGotoType.Diamond.ToString());
        }
        else
        {
            user.ReduceCash(priceDiamond, UseCashSourceType.EnergyBuy, "-1");
            int e_before = user.EnergyStatus.Energy;
            user.EnergyStatus.FullEnergy();

            // The fly animation shows the energy actually gained. For example, going from 2 to 5
            // flies 3.
            flyProp.item.num = user.EnergyStatus.Energy - e_before;
            flyProp.Fly();

            CheckClose(PopupPanelCloseType.OK);
        }
    }

    public void OnAskFriends()
    {
        PopupPanelManager.Current.ShowSendMessageBox(new SendMessageInfo(typeof(EnergyBox), _energyBoxInfo, FriendActionType.Ask, UserModel.GetSystemId(SysteItemType.Energy, 0), null));
        PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, EnergyBoxGotoType.AskFriend.ToString());
    }

    public void OnSendFriends()
    {
        PopupPanelManager.Current.ShowSendMessageBox(new SendMessageInfo(typeof(EnergyBox), _energyBoxInfo, FriendActionType.Send, UserModel.GetSystemId(SysteItemType.Energy, 0), null));
        PopupPanelManager.Current.HideEnergyBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, EnergyBoxGotoType.AskFriend.ToString());
    }

    private void CheckClose(PopupPanelCloseType type)
    {
        var backtype = PopupPanelWayType.Recover;
        #region 从LevelStart界面过来的情况
        // When the box came from the level start screen, the start box is shown again if the
        // player now has energy. With no energy left in a level scene, the game goes to the map
        // instead. Any other origin closes with the Normal way type.
        if (_energyBoxInfo.backType == typeof(LevelStartBase))
        {
            if (GameManager.Instance.User.EnergyStatus.Energy > 0)
            {
                PopupPanelManager.Current.ShowStartBox(LevelStartBase.LevelId, PopupPanelWayType.Recover);
            }
            else
            {
                if (GameManager.Instance.isLevelScene())
                {
                    //地图只会被打开1次, 那个popups不会被backtrace. 这里缺少地图引用. 暂不处理上次过地图的问题.
                    GameManager.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
                }
            }
        }
        else
        {
            backtype = PopupPanelWayType.Normal;
        }
        #endregion
        PopupPanelManager.Current.HideEnergyBox(this, backtype, type);
    }

    public void OnClose()
    {
        CheckClose(PopupPanelCloseType.Close);
    }

    // Android平台返回键.
    public override bool CanEscape() 
    {
        if (!base.CanEscape())
        {
            return false;
        }

        // Closing goes through CheckClose, and true then reports the escape as handled.
        OnClose();
        return true;
    }
}

/// <summary>
/// 体力购买信息
/// </summary>
public class EnergyBoxInfo
{
    public Type backType;
    public EnergyBoxInfo(Type backType_)
    {
        backType = backType_;
    }
}
