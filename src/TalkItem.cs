/*
 * Serializable record for one talk entry: id, delay, image and object id, plus sets of action and
 * point names that keep each name once; ToString reports only the sizes of those sets.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TalkItem
{
    public string id;
    public float delay;
    public string image;
    public string objectId;
    public HashSet<string> actions = new HashSet<string>();
    public HashSet<string> points = new HashSet<string>();

    public TalkItem(string id_)
    {
        id = id_;
    }

    public override string ToString()
    {
        return string.Format("[TalkItem] ToString id = {0}, objectId = {1}, actions = {2}, points = {3}, image = {4}, delay = {5}", id, objectId, actions.Count, points.Count, image, delay);
    }
}
