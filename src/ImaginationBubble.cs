using QuabeRex;
using UnityEngine;

/// <summary>
/// Thought bubble over a map character; tapping it tells listeners the id of the map object it
/// belongs to (its target's name when the target is no map object).
/// </summary>
public class ImaginationBubble : Bubble<ImaginationBubble>
{
    public const string OnClickEvent = "ImaginationBubble.OnClickEvent";

    protected override void Awake()
    {
        base.Awake();
        EventTriggerListener.Get(content).onClick += OnClick;
    }

    private void OnClick(GameObject go)
    {
        if (target == null)
        {
            return;
        }
        MapObject mapObject = target.GetComponentInParent<MapObject>();
        EventManager.ExecuteEvent<string>(OnClickEvent, mapObject != null ? mapObject.id : target.name);
    }
}
