using UnityEngine;

/// <summary>
/// Map object with several looks (skins): the children of its "Skins" child, or its own children
/// when it has none. Skins count from 1, the first child being skin 1; at most one is shown, and
/// index -1 shows none, as for an object not built yet. The saved skin comes from the map user's
/// skin status of the object's skinId.
/// </summary>
public class MapEnviromentObject : MapObject
{
    private const string SKINS_NODE = "Skins";
    private const string CHANGE_ANIM = "change";
    private const string SHAKE_ANIM = "shake";

    private Transform _skinsRoot;
    private int _currentSkinIndex = -1;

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
