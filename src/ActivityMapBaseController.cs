/*
 * Destroys its own game object at once when the map-change-start event fires, registering in Awake
 * and unregistering in OnDestroy.
 */
using UnityEngine;

public class ActivityMapBaseController : MonoBehaviour
{

    protected virtual void Awake()
    {
        QuabeRex.EventManager.RegisterEvent(HopEnvController.MapChangeStartEvent, BeforeChangeMap);
    }
    protected virtual void BeforeChangeMap()
    {
        DestroyImmediate(gameObject);
    }

    protected virtual void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent(HopEnvController.MapChangeStartEvent, BeforeChangeMap);
    }
}
