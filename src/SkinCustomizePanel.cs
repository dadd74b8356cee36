/*
 * Drives the skin picker for one skin group. Show fills a horizontal list of SkinChoiceItem views
 * from the skin infos for a skin ID, previews the chosen skin on every map object that uses that
 * group, and scrolls to the first newly unlocked entry. Tapping an item updates the owned or
 * unowned details and previews that skin. Cancel restores the objects' earlier skins, while
 * confirm either passes the index to confirmCallback or applies the skin by ownership, free first
 * pick or coin purchase. Hide runs the exit animations and keeps the pending base hide in
 * _hideAction, so a Show arriving meanwhile can stop it.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Actions;
using QuabeRex.Sounds;

/// <summary>
/// Skin customize panel.
/// </summary>
[RequireComponent(typeof(ToggleGroup))]
public class SkinCustomizePanel : ContentUIBase<SkinCustomizePanel>
{
    /// <summary>
    /// The max count.
    /// </summary>
    public static int MaxCount = 6;

    /// <summary>
    /// The update editer skin event.
    /// </summary>
    public static string UpdateEditerSkinEvent = "UpdateEditerSkin";

    /// <summary>
    /// All UIElementEffects component array.
    /// </summary>
    public UIElementEffect[] buttonUIElementEffects;

    /// <summary>
    /// The skin info.
    /// </summary>
    public UIElementEffect skinInfo;

    /// <summary>
    /// The scroll rect.
    /// </summary>
    public ScrollRect scrollRect;

    /// <summary>
    /// The left view.
    /// </summary>
    public GameObject leftView;

    /// <summary>
    /// The right view.
    /// </summary>
    public GameObject rightView;

    /// <summary>
    /// The items holder.
    /// </summary>
    public Transform itemsHolder;

    /// <summary>
    /// The items.
    /// </summary>
    public List<SkinChoiceItem> items;

    /// <summary>
    /// Call after hide animation done, when cancel button triggered.
    /// </summary>
    public Action cancelCallbcak;

    /// <summary>
    /// Call after hide animation done, when confirm button triggered.
    /// </summary>
    public Action<int, bool> confirmCallback;

    /// <summary>
    /// selected view.
    /// </summary>
    [Tooltip("selected view.")]
    [SerializeField]
    private Transform _selected;

    /// <summary>
    /// Content of details for owned skin.
    /// </summary>
    [SerializeField]
    [Tooltip("Content of details for owned skin.")]
    private GameObject _owned;

    /// <summary>
    /// name of owned skin.
    /// </summary>
    [SerializeField]
    [Tooltip("name of owned skin.")]
    private UITextLanguage _nameOwned;

    /// <summary>
    /// Content of details for unowned skin.
    /// </summary>
    [Tooltip("Content of details for unowned skin.")]
    [SerializeField]
    private GameObject _unowned;

    /// <summary>
    /// name of unowned skin.
    /// </summary>
    [SerializeField]
    [Tooltip("name of unowned skin.")]
    private UITextLanguage _nameUnowned;

    /// <summary>
    /// References to Text component of coin num.
    /// </summary>
    [SerializeField]
    [Tooltip("References to Text component of coin num.")]
    private Text _coinNum;

    /// <summary>
    /// Reference to cancel button.
    /// </summary>
    [SerializeField]
    [Tooltip("Reference to cancel button.")]
    private GameObject _cancel;

    /// <summary>
    /// Skin group now shown; the key for config lookups and tracking.
    /// </summary>
    private string _skinId = string.Empty;

    /// <summary>
    /// Skin infos in list order; entry i belongs to items[i], and only the first _skinItems.Count
    /// views are active.
    /// </summary>
    private List<SkinInfoItem> _skinItems = new List<SkinInfoItem>();

    /// <summary>
    /// Delayed base hide started by Hide; non-null only while the exit animation runs, and cleared
    /// when it completes.
    /// </summary>
    private MTActionState _hideAction;

    private SkinItem _skinItem;

    private SkinStatus _skinStatus;

    /// <summary>
    /// List position of the highlighted entry, used for both _skinItems and items.
    /// </summary>
    private int _index;

    /// <summary>
    /// Dot-joined skin indices sent to the tracker; for example, three entries with indices 0, 2
    /// and 5 give "0.2.5".
    /// </summary>
    private string _validSkins = string.Empty;

    private bool _allowCancel = true;

    private SkinCustomizePanelEntry _entry;

    /// <summary>
    /// Starts at -1 in Show and rises by one per tap, so after two taps it is 1.
    /// </summary>
    private int _toggleCount;

    /// <summary>
    /// Set by Hide and cleared by Show; it blocks SelectItem during the exit animation.
    /// </summary>
    private bool _isClosing;

    /// <summary>
    /// Shows the panel.
    /// </summary>
    public void Show(string skinId, bool allowCancel, SkinCustomizePanelEntry entry, int selectedIndex)
    {
        _isClosing = false;
        _allowCancel = allowCancel;

        bool play = true;
        // When Show is called on a panel that is already visible, a running hide is stopped and
        // the button intros replay only if such a hide existed. The previous preview is also
        // rolled back, and the abandoned session is tracked before the new group loads.
        if (IsShow)
        {
            play = _hideAction != null;
            MTActionManager.StopAction(_hideAction);
            RecoverSkin();
            Tracker.Instance.TrackSkinCustomize(_skinId, _entry, _toggleCount, _skinStatus.CurrSkin, false, false, false, _validSkins);
        }
        else
        {
            base.Show();
        }

        if (play)
        {
            var tmpEffectCount = buttonUIElementEffects.Length;
            for (int i = 0; i < tmpEffectCount; i++)
            {
                buttonUIElementEffects[i].ShowAnim();
            }
        }

        skinInfo.ShowAnim();

        _skinId = skinId;
        // With viewAllSkins every configured skin for the ID is listed; otherwise only the user's
        // unlocked skins are listed.
        if (GameManager.Instance.viewAllSkins)
        {
            var tmpDic = SkinConfig.Current.GetSkinInfoItemsBySkinID(_skinId);
            _skinItems.Clear();
            var tmpEnumerator = tmpDic.GetEnumerator();
            while (tmpEnumerator.MoveNext())
            {
                _skinItems.Add(tmpEnumerator.Current.Value);
            }
        }
        else
        {
            _skinItems = MapManager.Current.User.GetUnlockSkins(_skinId);
        }
        _skinItem = SkinConfig.Current.GetSkinItem(_skinId);
        _skinStatus = MapManager.Current.User.GetSkinStatus(_skinId, true);

        _entry = entry;
        _toggleCount = -1;

        _validSkins = string.Empty;
        int minNewIndex = -1;
        int curentSkinIndex = -1;
        int selectedSkinIndex = -1;
        var itemsTotal = _skinItems.Count;
        // Existing views are reused, and items[0] is cloned for any extra entries, so items must
        // hold at least one template view.
        for (int i = 0; i < itemsTotal; i++)
        {
            SkinChoiceItem item = null;
            if (i < items.Count)
            {
                item = items[i];
            }
            else
            {
                var instantiateItem = Instantiate(items[0].gameObject);
                instantiateItem.transform.SetParent(itemsHolder);
                instantiateItem.transform.localScale = Vector3.one;
                instantiateItem.transform.localPosition = Vector3.zero;
                instantiateItem.transform.localRotation = Quaternion.Euler(Vector3.zero);
                item = instantiateItem.GetComponent<SkinChoiceItem>();
                items.Add(item);
            }
            item.gameObject.SetActive(true);
            // Each view is named after its skin index, and that name also builds _validSkins.
            item.name = _skinItems[i].index.ToString();
            if (_validSkins.Length == 0)
            {
                _validSkins = item.name;
            }
            else
            {
                _validSkins = _validSkins + "." + item.name;
            }
            item.icon.overrideSprite = AssetUtility.CreateSkinImage(_skinItems[i].icon);
            item.UpdateItem(this, _skinStatus, _skinItems[i]);
            // Records the first new unlock (used for the initial scroll), the user's current skin,
            // and the caller's requested skin. selectedIndex is a skin index, not a list position.
            if (_skinStatus.IsNewUnlockSkin(_skinItems[i].index) && minNewIndex == -1)
            {
                minNewIndex = i;
            }
            if (_skinStatus.CurrSkin == _skinItems[i].index)
            {
                curentSkinIndex = i;
            }

            if (selectedIndex == _skinItems[i].index)
            {
                selectedSkinIndex = i;
            }

            // Every entry starts unselected; only _index is highlighted after the loop.
            item.UpdateSelected(false);
        }
        var tmpCount = items.Count;
        // Hides surplus views left from an earlier, longer list.
        for (int j = _skinItems.Count; j < tmpCount; j++)
        {
            items[j].gameObject.SetActive(false);
        }

        // A requested skin takes priority over the current one. For example, selectedIndex 5
        // matching the third entry gives _index 2, while selectedIndex -1 falls back to the
        // current skin's position.
        _index = selectedSkinIndex > -1 ? selectedSkinIndex : curentSkinIndex;

        items[_index].UpdateSelected(true);
        SetIndex(_index);
        var objCount = _skinItem.objs.Count;
        // Highlights every map object that belongs to this skin group.
        for (int i = 0; i < objCount; i++)
        {
            MapEnviromentObject obj = MapManager.Current.GetMapEnviromentObject(_skinItem.objs[i]);
            if (obj != null)
            {
                MapObjectSeletedEffect.Selected(obj.CurrSkin);
            }
        }

        // Only a requested skin is previewed straight away; without one, the objects keep the skin
        // they already wear.
        if (selectedSkinIndex > -1)
        {
            SetSkin(_skinItems[_index], false, true);
        }
        // The scroll is deferred through a zero-delay action. It targets the first new unlock if
        // there is one, else _index.
        gameObject.RunActions(new MTDelayTime(0),
                              new MTCallFunc(() =>
        {
            MoveToIndex(minNewIndex == -1 ? _index : minNewIndex);
        })
        );

        // disable drag, because it will cause bug in unlimited Count when screen resize.
        scrollRect.horizontal = _skinItems.Count > MaxCount;

        // allowCancel only toggles the cancel button here; it is also passed to confirmCallback.
        _cancel.SetActive(allowCancel);

        // Opening is tracked with the last flag true; the closing paths pass false.
        Tracker.Instance.TrackSkinCustomize(_skinId, _entry, 0, 0, false, false, true, _validSkins);
    }

    /// <summary>
    /// Selects the item.
    /// </summary>
    /// <param name="item">Item.</param>
    public void SelectItem(SkinChoiceItem item)
    {
        if (_isClosing)
        {
            return;
        }

        // Taps are counted even when the same item is tapped again.
        _toggleCount++;

        var tmpCout = _skinItems.Count;
        // Only active views are compared, so hidden surplus views are never selected.
        for (int i = 0; i < tmpCout; i++)
        {
            if (items[i] == item)
            {
                SetIndex(i);
                items[i].UpdateSelected(true);

                // Previews the tapped skin with the selection highlight kept on the objects.
                SetSkin(_skinItems[i], false, true);
            }
            else
            {
                items[i].UpdateSelected(false);
            }
        }
    }

    /// <summary>
    /// Sets the index.
    /// </summary>
    /// <param name="index">Index.</param>
    public void SetIndex(int index)
    {
        _index = index;

        // Both name labels get the same key; only one of them is visible, depending on isOwned.
        _nameOwned.langKeyTail = _skinItems[index].GetKey();
        _nameUnowned.langKeyTail = _skinItems[index].GetKey();

        _coinNum.text = _skinItems[index].coinCost.ToString();

        // A skin counts as owned if it was bought, or if the free first pick is still open and
        // this skin is initFree. This is the same test that OnClickConfirm uses before granting a
        // skin for free.
        var isOwned = _skinStatus.IsOwnSkin(_skinItems[index].index) || (_skinStatus.IsInitFree()
                                                                         && _skinItems[index].initFree);
        _owned.SetActive(isOwned);
        _unowned.SetActive(!isOwned);

        // Only the selection marker moves; the scroll position is kept, so a tap does not jump the
        // list.
        MoveToIndex(index, false);
    }

    /// <summary>
    /// Moves to skin.
    /// </summary>
    /// <param name="skin">Skin.</param>
    public void MoveToSkin(int skin)
    {
        // Finds the list position of a skin index; an index that is not listed does nothing.
        var tmpCount = _skinItems.Count;
        for (int i = 0; i < tmpCount; i++)
        {
            if (_skinItems[i].index == skin)
            {
                MoveToIndex(i);
                return;
            }
        }
    }

    private void MoveToIndex(int index, bool isUpdateScrollPos = true)
    {
        if (isUpdateScrollPos)
        {
            // Maps a list position to a normalized scroll value. With 7 entries, index 3 gives 3/6
            // = 0.5, and Min caps the result at 1.
            scrollRect.horizontalNormalizedPosition = Mathf.Min((index * 1.0f) / (_skinItems.Count - 1), 1);
        }
        UpdateSelectedView();
    }

    public override void Hide()
    {
        // Highlights are removed at once, while the panel itself hides after the animations
        // finish.
        _isClosing = true;
        var tmpCount = _skinItem.objs.Count;
        for (int i = 0; i < tmpCount; i++)
        {
            MapEnviromentObject obj = MapManager.Current.GetMapEnviromentObject(_skinItem.objs[i]);
            if (obj != null)
            {
                MapObjectSeletedEffect.Cancel(obj.CurrSkin);
            }
        }

        // Waits for the longest exit animation; durations of 0.3 and 0.5 give a 0.5 delay before
        // the base hide.
        var tmpDelayTime = skinInfo.HideAnim();
        tmpCount = buttonUIElementEffects.Length;
        for (int i = 0; i < tmpCount; i++)
        {
            tmpDelayTime = Mathf.Max(buttonUIElementEffects[i].HideAnim(), tmpDelayTime);
        }
        _hideAction = gameObject.RunActions(
            new MTDelayTime(tmpDelayTime),
            new MTCallFunc(() =>
                {
                    base.Hide();
                    // After the base hide, broadcasts UpdateEditerSkinEvent with an empty skin ID,
                    // entry None, -1 and true.
                    EventManager.ExecuteEvent<string, SkinCustomizePanelEntry, int, bool>(UpdateEditerSkinEvent, string.Empty, SkinCustomizePanelEntry.None, -1, true);
                    _hideAction = null;
                })
        );
    }

    /// <summary>
    /// Raises the cancel event.
    /// </summary>
    public void OnClickCancel()
    {
        SoundManager.Instance.ButtonOff();
        // Rolls the map objects back to their skins from before the preview, then hides.
        RecoverSkin();
        Hide();

        Tracker.Instance.TrackSkinCustomize(_skinId, _entry, _toggleCount, _skinStatus.CurrSkin, false, false, false, _validSkins);

        // The callbacks are cleared only when a cancel callback was set, and then both are cleared
        // so neither fires on a later close.
        if (cancelCallbcak != null)
        {
            cancelCallbcak();
            cancelCallbcak = null;
            confirmCallback = null;
        }
    }

    /// <summary>
    /// Raises the confirm event.
    /// </summary>
    public void OnClickConfirm()
    {
        // A caller-supplied confirmCallback takes the chosen index and allowCancel, and the
        // ownership and purchase logic below is skipped.
        if (confirmCallback != null)
        {
            confirmCallback(_index, _allowCancel);
            Hide();
            confirmCallback = null;
            cancelCallbcak = null;
            return;
        }

        SoundManager.Instance.ButtonOn();
        UserModel user = GameManager.Instance.User;

        var skin = _skinItems[_index];

        // Captured before CurrSkin changes; only a real change of skin queues the skin's cutscene.
        var playCutscene = _skinStatus.CurrSkin != skin.index;

        // Read before any GotSkin call below, so the achievement check uses the state at tap time.
        var isInitFree = _skinStatus.IsInitFree();

        // Branches are tried in order: already owned, free first pick, enough coins, otherwise the
        // shop.
        if (_skinStatus.IsOwnSkin(skin.index))
        {
            Tracker.Instance.TrackSkinCustomize(_skinId, _entry, _toggleCount, skin.index, false, _skinStatus.CurrSkin != skin.index, false, _validSkins);
            _skinStatus.CurrSkin = skin.index;
            SetSkin(skin, false);
            Hide();
        }
        else if (isInitFree && skin.initFree)
        {
            _skinStatus.GotSkin(skin.index, TrackGotSource.Edit, false);
            _skinStatus.CurrSkin = skin.index;
            // The free pick passes isInitSkin true; the owned and bought paths pass false.
            SetSkin(skin, true);
            Hide();

            Tracker.Instance.TrackSkinCustomize(_skinId, _entry, _toggleCount, _skinStatus.CurrSkin, true, true, false, _validSkins);
        }
        else if (user.Cash >= skin.coinCost)
        {
            user.ReduceCash(skin.coinCost, UseCashSourceType.ChangeSkin, skin.GetKey());
            _skinStatus.GotSkin(skin.index, TrackGotSource.Edit, false);
            _skinStatus.CurrSkin = skin.index;
            SetSkin(skin);
            Hide();

            Tracker.Instance.TrackSkinCustomize(_skinId, _entry, _toggleCount, _skinStatus.CurrSkin, true, true, false, _validSkins);
        }
        else
        {
            // With too few coins nothing changes, the panel stays open, and the diamond shop box
            // is shown.
            playCutscene = false;

            // show not enough coins
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.BuySkin, null, null), false);
        }

        // The cutscene is not played here; its ID is queued on the map manager.
        if (playCutscene)
        {
            if (isInitFree)
            {
                QuabeRex.Singleton<UnitySocial>.Instance.TryGotFirstEditerAchievement();
            }

            if (MapManager.Current != null)
            {
                MapManager.Current.NextCutsceneId = skin.CutsceneId;
            }
        }
    }

    /// <summary>
    /// Listeners the method.
    /// </summary>
    /// <param name="value">Value.</param>
    public void ListenerMethod(Vector2 value)
    {
        // Edge arrows appear only when there are more than MaxCount entries. The 0.001 and 0.999
        // margins hide an arrow once the scroll reaches that end.
        if (_skinItems.Count > MaxCount)
        {
            leftView.SetActive(value.x > 0.001f);
            rightView.SetActive(value.x < 0.999f);
        }
        else
        {
            leftView.SetActive(false);
            rightView.SetActive(false);
        }
        // The marker follows the list while it scrolls.
        UpdateSelectedView();
    }

    private void UpdateSelectedView()
    {
        var tmpPos = _selected.localPosition;
        // Adds the holder's offset to the item's x, placing the marker in the holder parent's
        // space.
        tmpPos.x = items[_index].transform.localPosition.x + itemsHolder.localPosition.x;
        _selected.localPosition = tmpPos;

        var tmpRect = (itemsHolder.parent as RectTransform).rect;
        // Hides the marker when that x falls outside the parent's rect, for example when the item
        // has scrolled off to the left.
        _selected.gameObject.SetActive(tmpRect.min.x < tmpPos.x && tmpRect.max.x > tmpPos.x);
    }

    private void SkinInfoActionFinishCallback(bool interrupt)
    {
        // Fires UI_VIEW_SHOW_FINISHED only when the skin info show animation completes without
        // being interrupted.
        if (!interrupt && skinInfo.IsShowAction)
        {
            QuabeRex.EventManager.ExecuteEvent("UI_VIEW_SHOW_FINISHED", gameObject.name);
        }
    }

    private void Awake()
    {
        skinInfo.actionFinishCallback += SkinInfoActionFinishCallback;
        scrollRect.onValueChanged.AddListener(ListenerMethod);
        // Starts hidden through the base hide, not this class's Hide, which reads _skinItem before
        // any Show has set it.
        base.Hide();
    }

    /// <summary>
    /// Sets the skin.
    /// </summary>
    /// <param name="skinItem">Skin item.</param>
    private void SetSkin(SkinInfoItem skinItem, bool isInitSkin = false, bool selected = false)
    {
        // The cheat flag forces the full change animation.
        if (CheatPanel.changeSkinPlayAnim)
        {
            isInitSkin = true;
        }
        if (skinItem != null)
        {
            for (int i = 0; i < _skinItem.objs.Count; i++)
            {
                MapEnviromentObject obj = MapManager.Current.GetMapEnviromentObject(_skinItem.objs[i]);
                if (obj != null)
                {
                    // When selected, the highlight moves from the old skin object to the new one,
                    // because the object's CurrSkin changes in between.
                    if (selected)
                    {
                        MapObjectSeletedEffect.Cancel(obj.CurrSkin);
                    }
                    obj.SetSkin(skinItem.index);
                    if (selected)
                    {
                        MapObjectSeletedEffect.Selected(obj.CurrSkin);
                    }
                    obj.PlayChangeSkinAnim(isInitSkin);
                }
            }
        }
    }

    private void RecoverSkin()
    {
        // Each object restores its own saved skin; this panel keeps no copy of earlier skins.
        if (_skinItem != null)
        {
            for (int i = 0; i < _skinItem.objs.Count; i++)
            {
                MapEnviromentObject obj = MapManager.Current.GetMapEnviromentObject(_skinItem.objs[i]);
                if (obj != null)
                {
                    obj.RecoverSkin();
                }
            }
        }
    }
}
