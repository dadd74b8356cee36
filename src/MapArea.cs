using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One area (room) of the home map, named by its area config id. Its content shows once the area
/// is open for the map's user and its resources are present. Before a scene change the content can
/// be cached, so that the next map load of the same area takes it over instead of its own copy.
/// </summary>
public class MapArea : MonoBehaviour
{
    private static Dictionary<string, GameObject> _cachedContents = new Dictionary<string, GameObject>();

    public string id = string.Empty;

    public GameObject content;

    public AreaItem Item
    {
        get { return AreaConfig.Current.GetItem(id); }
    }

    private void Awake()
    {
        if (string.IsNullOrEmpty(id))
        {
            id = gameObject.name;
        }
        GameObject cached;
        if (_cachedContents.TryGetValue(id, out cached))
        {
            _cachedContents.Remove(id);
            if (cached != null)
            {
                if (content != null)
                {
                    Destroy(content);
                }
                content = cached;
                content.transform.SetParent(transform, false);
            }
        }
    }

    public bool IsActive(UserModel user)
    {
        AreaItem item = Item;
        return item == null || user == null || item.IsActive(user);
    }

    public bool IsResourceOK()
    {
        AreaItem item = Item;
        return item == null || !item.HasUnlockMissingAsset();
    }

    public void UpdateView(UserModel user)
    {
        if (content != null)
        {
            content.SetActive(IsActive(user) && IsResourceOK());
        }
    }

    /// <summary>
    /// Keeps the content alive across the coming scene change; the area itself goes with its map.
    /// </summary>
    public void CashGameObject()
    {
        if (content == null || string.IsNullOrEmpty(id))
        {
            return;
        }
        content.transform.SetParent(null, false);
        DontDestroyOnLoad(content);
        GameObject old;
        if (_cachedContents.TryGetValue(id, out old) && old != null && old != content)
        {
            Destroy(old);
        }
        _cachedContents[id] = content;
        content = null;
    }
}
