using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loaded asset bundle and the tags of the loads that use it; it can be unloaded once no tag is
/// left.
/// </summary>
public class LoadedAssetBundle
{
    public string name;
    public AssetBundle bundle;

    private HashSet<string> _tags = new HashSet<string>();

    public LoadedAssetBundle(string name, AssetBundle bundle, string tag)
    {
        this.name = name;
        this.bundle = bundle;
        AddTag(tag);
    }

    public bool unloadable
    {
        get { return _tags.Count == 0; }
    }

    public void AddTag(string tag)
    {
        if (tag != null)
        {
            _tags.Add(tag);
        }
    }

    /// <summary>
    /// True when the bundle held the tag.
    /// </summary>
    public bool RemoveTag(string tag)
    {
        return tag != null && _tags.Remove(tag);
    }
}
