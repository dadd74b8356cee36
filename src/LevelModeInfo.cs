/*
 * Holds the set of mode types a level uses. Duplicates are ignored, HasTypes needs all given types
 * and returns true for an empty list, and a level with no types reports CollectItems.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelModeInfo
{
    private HashSet<LevelModeType> _modeTypes;

    public LevelModeInfo()
    {
        _modeTypes = new HashSet<LevelModeType>();
    }

    public void AddType(LevelModeType type)
    {
        if (_modeTypes.Contains(type))
        {
            return;
        }

        _modeTypes.Add(type);
    }

    public bool HasType(LevelModeType type)
    {
        return _modeTypes.Contains(type);
    }

    public bool HasTypes(params LevelModeType[] types)
    {
        for (int i = 0; i < types.Length; i++)
        {
            if (!_modeTypes.Contains(types[i]))
            {
                return false;
            }
        }

        return true;
    }

    public LevelModeType GetLevelModeType()
    {
        // With more than one type, the one returned follows HashSet enumeration order, not any set
        // priority.
        HashSet<LevelModeType>.Enumerator it = _modeTypes.GetEnumerator();

        if (it.MoveNext())
        {
            return it.Current;
        }

        return LevelModeType.CollectItems;
    }

    public override string ToString()
    {
        // ret starts as null, and adding a string to null yields just that string; an empty set
        // prints "LevelMode: " with nothing after it.
        string ret = null;
        HashSet<LevelModeType>.Enumerator it = _modeTypes.GetEnumerator();

        while(it.MoveNext())
        {
            ret += it.Current.ToString();
            ret += " ; ";
        }

        return "LevelMode: " + ret;
    }
}
