using QuabeRex;
using UnityEngine;

/// <summary>
/// Map object with several looks (skins): the children of its "Skins" child, or its own children
/// when it has none. Skins count from 1, the first child being skin 1; at most one is shown, and
/// index -1 shows none, as for an object not built yet. The saved skin comes from the map user's
/// skin status of the object's skinId. Its styles are edited in the skin panel after a long press
/// on it, or a tap in the map's edit mode.
/// </summary>
public class MapEnviromentObject : MapObject
{
    private const string SKINS_NODE = "Skins";
    private const string CHANGE_ANIM = "change";
    private const string SHAKE_ANIM = "shake";
    private const float LONG_PRESS_TIME = 1f;

    private Transform _skinsRoot;
    private int _currentSkinIndex = -1;
    private float _pressStart = -1f;
    private bool _longPressed;

    public int CurrentSkinIndex
    {
        get { return _currentSkinIndex; }
    }

    public GameObject CurrSkin
    {
        get { return GetSkin(_currentSkinIndex); }
    }

    protected override GameObject AnimTarget
    {
        get { return CurrSkin; }
    }

    private Transform SkinsRoot
    {
        get
        {
            if (_skinsRoot == null)
            {
                _skinsRoot = transform.Find(SKINS_NODE);
                if (_skinsRoot == null)
                {
                    _skinsRoot = transform;
                }
            }
            return _skinsRoot;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        EventTriggerListener listener = EventTriggerListener.Get(gameObject);
        listener.onDown += OnPointerDown;
        listener.onUp += OnPointerUp;
        listener.onClick += OnEditClick;
    }

    private void OnPointerDown(GameObject go)
    {
        _pressStart = Time.time;
        _longPressed = false;
    }

    private void OnPointerUp(GameObject go)
    {
        _pressStart = -1f;
    }

    private void Update()
    {
        if (_pressStart >= 0f && Time.time - _pressStart >= LONG_PRESS_TIME)
        {
            _pressStart = -1f;
            _longPressed = MapManager.Current != null && !MapManager.Current.IsPause() && EditSkin(SkinCustomizePanelEntry.LongPress);
        }
    }

    /// <summary>
    /// The tap that ends a long press is not a tap.
    /// </summary>
    public override void OnClick()
    {
        if (_longPressed)
        {
            _longPressed = false;
            return;
        }
        base.OnClick();
    }

    /// <summary>
    /// In the map's edit mode (which pauses the map) a tap edits the object's styles.
    /// </summary>
    private void OnEditClick(GameObject go)
    {
        if (HopEnvController.Current != null && HopEnvController.Current.Status == HopEnvStatus.Editer && !UIBoxOverlay.HasBox())
        {
            EditSkin(SkinCustomizePanelEntry.Edit);
        }
    }

    /// <summary>
    /// Opens the skin panel on the object's styles when it has some and shows one on the player's
    /// own map; the map then knows which skin is being edited.
    /// </summary>
    private bool EditSkin(SkinCustomizePanelEntry entry)
    {
        MapObjectItem item = MapObjectItem;
        SkinCustomizePanel panel = SkinCustomizePanel.Current;
        if (item == null || string.IsNullOrEmpty(item.skinId) || _currentSkinIndex < 0 || panel == null || !MapManager.Current.IsSelfMap())
        {
            return false;
        }
        EventManager.ExecuteEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, item.skinId, entry, -1, true);
        panel.Show(item.skinId, true, entry, -1);
        return true;
    }

    public GameObject GetSkin(int index)
    {
        if (index < 1 || index > SkinsRoot.childCount)
        {
            return null;
        }
        return SkinsRoot.GetChild(index - 1).gameObject;
    }

    public virtual void SetSkin(int index)
    {
        int count = SkinsRoot.childCount;
        for (int i = 0; i < count; i++)
        {
            SkinsRoot.GetChild(i).gameObject.SetActive(i == index - 1);
        }
        _currentSkinIndex = index >= 1 && index <= count ? index : -1;
    }

    /// <summary>
    /// A newly got skin plays the change animation; switching to an owned one only shakes.
    /// </summary>
    public void PlayChangeSkinAnim(bool isInitSkin)
    {
        PlayAnim(isInitSkin ? CHANGE_ANIM : SHAKE_ANIM, false, 0f);
    }

    public override void RecoverSkin()
    {
        MapObjectItem item = MapObjectItem;
        if (item == null || string.IsNullOrEmpty(item.skinId) || MapManager.Current == null || MapManager.Current.User == null)
        {
            return;
        }
        SetSkin(MapManager.Current.User.GetSkinStatus(item.skinId, true).CurrSkin);
    }
}
