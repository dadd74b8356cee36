/*
 * Abstract level-start popup shared by the concrete start boxes. On show it reads the LevelConfig
 * from the panel data, stores its ID in a static field, resets start-prop selections, registers
 * the start tutorial objects and fills the target previews. Prop views are redrawn in Update after
 * a start-props model change or a show. Play checks level access and energy, records the chosen
 * start props on the user, loads the level and hides the box.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using QuabeRex;
using QuabeRex.Actions;


public abstract class LevelStartBase : PopupPanel {

	public UITextLanguage levelTitle;
	public Button buttonPlay;
	public Button buttonRetry;
	public Prop[] props;
	public Require[] ItemCollections;
	

	private List<StartPropType> _startPropList;

	private List<bool> _itemsSelected;

	private Prop _lastShowDesProp;

	private bool _updateProps;

	public const string TUTOR_START_NAME = "start";

	/// <summary>
	/// Static flag, read on each show to choose between the play and retry buttons and by OnClose
	/// to decide whether to leave for the map.
	/// </summary>
	public static bool IsRetry = false;

	public List<StartPropType> StartPropTypeList;

	public abstract Type GetStartBoxType();


	public static int LevelId 
	{
		get 
		{
			return _levelid;
		}
	}

	void OnTutorDone(GameObject obj){
		Singleton<TutorManager>.Instance.TutoDone();
	}

	protected override void Awake(){

		base.Awake();
		gameObject.SetActive( false );

		ModelBinder.BindProp(ModelPropKey.UserStartProps.ToString(), OnStartPropsChanged);
		ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnLevelInfoChanged);

		StartPropTypeList = new List<StartPropType>{StartPropType.Stripe, StartPropType.Square, StartPropType.ColorBomb};
	}

	protected override void OnDestroy(){
		ModelBinder.UnbindProp(ModelPropKey.UserStartProps.ToString(), OnStartPropsChanged);
		ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnLevelInfoChanged);

		base.OnDestroy();
	}

	private void OnLevelInfoChanged(object changeValue) 
	{
		levelTitle._arg = (Singleton<GameManager>.Instance.User.CurrMaxLevel + 1).ToString();
		levelTitle.Refresh ();
    }
		
	private void OnStartPropsChanged(object changeValue) 
	{
		// This only sets a flag; SetProps runs once in the next Update, so several changes in one
		// frame cause one redraw.
		_updateProps = true;
	}

	void Update() {
		if( _updateProps) {
			_updateProps = false;
			SetProps();
		}
	}

	protected override void OnShowEffectStart(){
		base.OnShowEffectStart();

		LevelConfig levelConfig = (LevelConfig)_popupPanelAnimInfo.data;
		_levelid = levelConfig.id;

		_updateProps = true;
		_startPropList = levelConfig.startPropList;
		// Start props selected in an earlier showing are cleared; _itemsSelected is rebuilt with
		// one false per StartPropTypeList entry.
		Singleton<GameManager>.Instance.User.ClearSelectedStartProp();

		_itemsSelected = new List<bool> ();
		for (int i = 0; i < StartPropTypeList.Count; ++i)
			_itemsSelected.Add (false);

		TutorObj tuto = new TutorObj(TUTOR_START_NAME);
		tuto.AddObject(TUTOR_START_NAME, buttonPlay.gameObject);
		// props must have at least three entries, in the same order as StartPropTypeList: stripe,
		// square, color bomb.
		tuto.AddObject("startStrip", props[0].gameObject);
		tuto.AddObject("startSquare", props[1].gameObject);
		tuto.AddObject("startColor", props[2].gameObject);
		Singleton<TutorManager>.Instance.Register(TUTOR_START_NAME, tuto);

		EventTriggerListener.Get(buttonPlay.gameObject).onClick += OnTutorDone;

		Singleton<TutorManager>.Instance.CheckActive(1,0.5f, _levelid, -1, false);

	

		//target&item collection
			mainContent.localScale = new Vector3(1,1,1);
		buttonPlay.gameObject.SetActive(!IsRetry);
		buttonRetry.gameObject.SetActive(IsRetry);
		// Example: 2 targets and 4 slots fill slots 0 and 1 and hide slots 2 and 3. Targets beyond
		// the slot count are not shown.
		for (int i = 0; i < levelConfig.targets.Count && i < ItemCollections.Length; i++) 
		{
			TargetConfig conf = levelConfig.targets[i];
			TargetModel target = new TargetModel(conf);
			ItemCollections[i].gameObject.SetActive(true);
			ItemCollections[i].InitView(RequireType.LevelStartPreview, target, this.GetLevelSkinType());
		}
		for (int i = levelConfig.targets.Count; i < ItemCollections.Length; i++) 
		{
			ItemCollections[i].gameObject.SetActive(false);
		}
	}

	protected virtual LevelSkinType GetLevelSkinType()
	{
		return LevelSkinType.Normal;
	}

	protected override void OnHideEffectStart(){
		base.OnHideEffectStart();
		ShowDes( null);
		TutorManager.UnRegist(TUTOR_START_NAME);
	}

	public void OnPlay(){
		UserModel user = Singleton<GameManager>.Instance.User;
		// A level more than one past the highest reached cannot be started unless this is a bonus
		// session, an activity level or an editor test level; in that case the box just closes.
		if( BonusDataManager.Instance.isBonus == false  
			&& _levelid > user.CurrMaxLevel + 1
			&& Singleton<ActivityManager>.Instance.GetLevelStatus(_levelid) == null
			&& LevelEditor.LevelEditorController.testLevelConf == null)
		{
			OnClose();
			return;
		}
		
		LevelStatus levelStatus = Singleton<GameManager>.Instance.GetLevelStatus(_levelid);
		// Main and bonus levels cost one energy. With none left, the energy box opens and this box
		// hides with way Recover and goto type Energy.
		if (levelStatus.IsMainOrBonusLevel())
		{
			if (user.EnergyStatus.Energy > 0)
			{
				user.EnergyStatus.ReduceEnergy(1);
			} 
			else 
			{
				PopupPanelManager.Current.ShowEnergyBox(new EnergyBoxInfo(typeof(LevelStartBase)), PopupPanelWayType.Normal);
				PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.Goto, LevelStartGotoType.Energy.ToString());
				return;
			}
		}

		// Locked props are skipped. A prop with unlimited time left goes into both active lists;
		// otherwise only a selected prop is added to activeStartProps.
		foreach (Prop prop in props) 
		{
			if (prop.model.locked) 
			{
				continue;
			}
			if (prop.model.unlimitedRemainTime > 0)
			{
				Singleton<GameManager>.Instance.User.activeStartProps.Add (prop.model.type);
				Singleton<GameManager>.Instance.User.activeUnlimitedStartProps.Add (prop.model.type);
			}
			else if(prop.model.isUsed )
			{
				Singleton<GameManager>.Instance.User.activeStartProps.Add (prop.model.type);
			} 
		}		

		Singleton<GameManager>.Instance.GotoLevelScene(_levelid);
		PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Recover, PopupPanelCloseType.OK, string.Empty);

		Singleton<ActivityManager>.Instance.OnLevelStart(Singleton<GameManager>.Instance.CurrLevelStatus);
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}

		this.OnClose();
		return true;
	}

	public void OnClose(){
		// On a retry, closing always returns to the map. Otherwise closing does nothing while a
		// tutorial is active, and it leaves for the map only from the level scene.
		if( IsRetry) {
			Singleton<GameManager>.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
			PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Normal, PopupPanelCloseType.Close, string.Empty);
		} else if( !TutorManager.isTutorAct() ) {
			if (Singleton<GameManager>.Instance.isLevelScene()) {
				Singleton<GameManager>.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
			} 

			PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Normal, PopupPanelCloseType.Close, string.Empty);
		}
	}

	public void SetProps() 
	{
		for (int i = 0; i < StartPropTypeList.Count; ++i) 
		{
			StartPropType type = StartPropTypeList[i];
			// Models are rebuilt on each call from the unlock state, the user's count and the
			// current selection, so a selection survives a model-driven redraw.
			bool unlocked = Singleton<GameConfig>.Instance.IsStartPropUnlock(type, _levelid);
			int num = Singleton<GameManager>.Instance.User.GetStartProp(type, true);
			StartPropModel model = new StartPropModel(type, num);
			model.locked = !unlocked;
            model.isUsed = _itemsSelected[i];

            Prop prop = props[i];
			prop.uiIndex = i;
			prop.RegistTouchHander(onPropTouch);
			prop.SetModel(model);
		}

	}

	private void ShowDes(Prop prop) {
		if( _lastShowDesProp != null ) {
			 _lastShowDesProp.description.Hide();
		}

		_lastShowDesProp = prop;
		if( prop != null ) {
			prop.description.Show(prop.model);
		}
	}

	private void onPropTouch(Prop prop) {

		// Locked props and props with unlimited time only show their description. A selected prop
		// is deselected. An unselected prop with none owned leads to the buy box. Otherwise the
		// prop is selected and the tutorial step is completed.
		if (prop.model.locked){
			ShowDes(prop);
			return;
		}

		if (prop.model.unlimitedRemainTime > 0) {
			ShowDes(prop);
			return;
		}

		//pre select
		if (_itemsSelected [prop.uiIndex] == true) {
			prop.model.isUsed = false;
			_itemsSelected [prop.uiIndex] = false;
			prop.UpdateView ();
			SoundManager.Instance.PropButtonSelect ();
		} else if (prop.model.num <= 0) {
			PopupPanelManager.Current.ShowPropBuyBox(new PropBuyInfo((int)prop.model.type, PropItem.TYPE_START_PROP, typeof(LevelStartBase)), PopupPanelWayType.Normal);
			PopupPanelManager.Current.HideStartBox(this, PopupPanelWayType.Recover,  PopupPanelCloseType.Goto, LevelStartGotoType.PropBuy.ToString());
		} else {
			prop.model.isUsed = true;
			_itemsSelected [prop.uiIndex] = true;
			prop.UpdateView ();
			Singleton<TutorManager>.Instance.TutoDone ();
			SoundManager.Instance.PropButtonSelect ();
		}
	}

	/// <summary>
	/// Static, so the ID from the last show is shared by all start boxes and returned by LevelId.
	/// </summary>
	protected static int _levelid = 0;
}
