using QuabeRex;
using UnityEngine;

/// <summary>
/// Object of the home map known by its config id. A tap while the map runs calls OnClick, which
/// tells listeners which object was tapped; PlayAnim plays an animation on what the object shows.
/// </summary>
public class MapObject : MonoBehaviour
{
    public string id = string.Empty;

    private MapObjectItem _mapObjectItem;

    public MapObjectItem MapObjectItem
    {
        get
        {
            if (_mapObjectItem == null && !string.IsNullOrEmpty(id))
            {
                _mapObjectItem = MapObjectConfig.Current.GetItem(id);
            }
            return _mapObjectItem;
        }
    }

    /// <summary>
    /// The object the animations play on; a skinned object plays them on its current skin.
    /// </summary>
    protected virtual GameObject AnimTarget
    {
        get { return gameObject; }
    }

    protected virtual void Awake()
    {
        if (string.IsNullOrEmpty(id))
        {
            id = gameObject.name;
        }
        EventTriggerListener.Get(gameObject).onClick += OnPointerClick;
    }

    protected virtual void OnDestroy()
    {
    }

    private void OnPointerClick(GameObject go)
    {
        // Taps are ignored while the map is paused by a popup, a visit or a cutscene.
        if (MapManager.Current == null || MapManager.Current.IsPause())
        {
            return;
        }
        OnClick();
    }

    public virtual void OnClick()
    {
        EventManager.ExecuteEvent<string>(GameConfig.MAP_OBJECT_ON_CLICK, id);
    }

    public void PlayAnim(string animName, bool loop, float startTime)
    {
        GameObject target = AnimTarget;
        if (target == null || string.IsNullOrEmpty(animName))
        {
            return;
        }
        MapSkinAnim anim = target.GetComponent<MapSkinAnim>();
        if (anim == null)
        {
            anim = target.AddComponent<MapSkinAnim>();
        }
        anim.PlayAnim(animName, loop, startTime);
    }

    /// <summary>
    /// Shows again what the map's user has saved for this object.
    /// </summary>
    public virtual void RecoverSkin()
    {
    }
}
