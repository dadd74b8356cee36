/*
 * Runs the bottom prop bar, which maps each child item by prop type and refreshes them all
 * whenever the user's props change. Press selects a prop, shows the mask and a highlight, and a
 * second Press cancels it. While a prop is selected, grid taps reach UsingProps, which applies
 * tutorial gating and then passes the tap to OnPropsUse. OnPropsUse asks the engine to apply the
 * prop and takes one from the inventory only on success. CancelPropState clears the selection and
 * every visual it created.
 */
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Actions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///  关卡底部道具栏
/// </summary>
public class LevelBottomBar : MonoBehaviour
{
	public GameObject PropIntroBox;
	public Text PropContent;
	public GameObject PropMask;//用来遮蔽当前点击道具外其余道具

	/// <summary>
	/// The most recently awakened bar; it is cleared in OnDestroy.
	/// </summary>
	private static LevelBottomBar current;
	public static LevelBottomBar Current {
		get {
			return current;
		}
	}

	/// <summary>
	/// None means no prop is selected, and UsingProps ignores taps in that state.
	/// </summary>
	private PropsType activeProp;//当前点击道具类型，判断是否点击了道具后才换块

	private Dictionary<PropsType, LevelBottomBarItem> items = new Dictionary<PropsType, LevelBottomBarItem>();

	private GameObject _activeHolo;

	void Awake ()
	{
		current = this;

		// The local array hides the field, so the field is reached through this.items;
		// Dictionary.Add throws if two children share a type.
		LevelBottomBarItem[] items =  gameObject.GetComponentsInChildren<LevelBottomBarItem>();
		for (int i = 0; i < items.Length; i++) {
			this.items.Add(items[i].type, items[i]);
		}
		ModelBinder.BindProp (ModelPropKey.UserProps.ToString (), OnPropsChanged);
        
    }


	void OnDestroy ()
	{
		current = null;
		// Unbinds the same key and handler bound in Awake so that prop changes stop reaching a
		// destroyed bar.
		ModelBinder.UnbindProp (ModelPropKey.UserProps.ToString (), OnPropsChanged);
	}

	public void Init ()
	{
		PropMask.SetActive (false);

        if (PropIntroBox != null)
        {
            PropIntroBox.SetActive(false);
        }

        foreach (LevelBottomBarItem item in items.Values) {
            item.Show = true;
        }
	}

	// 全屏effect的指示效果
	public GameObject GetItem (PropsType type)
	{
		if (items.ContainsKey (type)) {
			return items [type].gameObject;
		}
		return null;
	}

	/// <summary>
	/// 使用道具
	/// <para>cell 为null为全屏道具</para>
	/// </summary>
	/// <param name="cell">Cell.</param>
	public bool UsingProps (CellModel cell, int row, int col)
	{
        // Returns true when the tap was taken by prop mode, even if OnPropsUse then cancels
        // without applying anything.
        if (!LevelController.Current.CanUsePropWhenShowTutor && TutorManager.isTutorAct())
        {
            return false; 
        }
        
        if (activeProp != PropsType.None) {
			// With a null cell and no tutorial, a spot with no plank cancels the selection.
			// OnPropsUse still runs afterwards, finds no plank and no cell, and cancels again.
			if (cell == null) {
                if (!LevelController.Current.MustUsePropWhenShowTutor)
                {
                    var grid = LevelController.Current.currGridView.model;
                    if (!grid.HasPlankAtPos(row, col))
                    {
                        CancelPropState();
                    } 
                }
                else
                {
                    //不允许点全黑的木板
                    return false;
                }
			} else {
                //不允许点空地
                if (LevelController.Current.MustUsePropWhenShowTutor && !Singleton<TutorManager>.Instance.CheckCellHighlight(cell))
                {
                    return false; 
                }
                if (LevelController.Current.CanUsePropWhenShowTutor && TutorManager.isTutorAct())
                {
                    Singleton<TutorManager>.Instance.TutoDone();
                }
            }
			OnPropsUse (cell, row, col);
            return true;
		}
        return false;
    }

	public void Press (LevelBottomBarItem item)
	{

		if (!LevelController.Current.IsOperatable (true))
        {
            return;
        }

        SoundManager.Instance.PropButtonSelect();

        // A press while a prop is already selected only cancels the selection, whichever item was
        // pressed.
        if (activeProp != PropsType.None) {
            CancelPropState();
            return;
		}

        if (!TutorManager.isTutorAct())
        {
            LevelController.Current.gridMaskForUseProp.Show();
            PropMask.SetActive(true);
        }
        Finger cellPanel = LevelController.Current.currGridView.toucher;
		// Any grid touch in progress is dropped so that it does not finish while prop mode begins.
		cellPanel.CancelTouch ();
		activeProp = item.type;
		string path = "Effects/Particle/item_highlight/item_highlight";
		_activeHolo = AssetUtility.InstantiatePrefab (path, true, true, true);
		EffectController.Current.uiEffectsHolder.AddChild (_activeHolo.transform, false);
		// The highlight is placed at the item's x and y with z set to -22.
		_activeHolo.transform.position = new Vector3 (item.transform.position.x, item.transform.position.y, -22.0f);

        PropIntroBox.SetActive (true);
		// GetPropNoticeText always returns an empty string, so the intro box shows no text.
		PropContent.text = GetPropNoticeText (activeProp);

	}

	string GetPropNoticeText (PropsType type)
	{
		return string.Empty;
	}
		

	private void OnPropsChanged (object changeValue)
	{
		var enu = items.GetEnumerator ();
		while (enu.MoveNext ()) {
			enu.Current.Value.UpdateView ();
		}
	}

	private void OnPropsUse (CellModel curCell, int row, int col)
	{
        var grid = LevelController.Current.currGridView.model;
        // A plank at the spot skips the cell check, so the engine may be called with a null cell.
        if (!grid.HasPlankAtPos(row, col))
        {
            if (curCell == null || !curCell.CanUseProp(activeProp))
            {
                CancelPropState();
                return;
            }
        }

		// Inventory drops by one only when the engine reports success; on failure the prop stays
		// selected.
		if (Engine.Instance.UseProps (activeProp, curCell, row, col)) {
			GameManager.Instance.User.ReduceProp (activeProp, 1, TrackGotSource.none);
			CancelPropState ();
		}
	}

	private void CancelPropState ()
	{
		FindObjectOfType<GridMaskForUseProp>().Hide();
        activeProp = PropsType.None;

		PropMask.SetActive (false);

		if (_activeHolo != null) {
			ObjectPool.PoolDestroy(_activeHolo, 0f, string.Empty);
			_activeHolo = null;
		}

        Current.PropIntroBox.SetActive (false);
	}
}
