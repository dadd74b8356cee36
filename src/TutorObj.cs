using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named set of objects a screen offers to the tutorial steps (a step names the objects it
/// highlights), registered with TutorManager under the set's name.
/// </summary>
public class TutorObj
{
    public readonly string name;

    private Dictionary<string, GameObject> _objects = new Dictionary<string, GameObject>();

    public TutorObj(string name)
    {
        this.name = name;
    }

    public void AddObject(string key, GameObject obj)
    {
        _objects[key] = obj;
    }

    public GameObject GetObject(string key)
    {
        GameObject obj;
        if (_objects.TryGetValue(key, out obj) && obj != null)
        {
            return obj;
        }
        return null;
    }
}
