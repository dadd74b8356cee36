using UnityEngine;

/// <summary>
/// Highlight of a map object shown while its skin is edited or previewed: the object pulses
/// slightly until the effect is cancelled, then gets its own scale back.
/// </summary>
public class MapObjectSeletedEffect : MonoBehaviour
{
    private const float PULSE_SCALE = 0.04f;
    private const float PULSE_SPEED = 4f;

    private Vector3 _scale;
    private float _time;

    public static void Selected(GameObject target)
    {
        if (target == null || target.GetComponent<MapObjectSeletedEffect>() != null)
        {
            return;
        }
        target.AddComponent<MapObjectSeletedEffect>();
    }

    public static void Cancel(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        MapObjectSeletedEffect effect = target.GetComponent<MapObjectSeletedEffect>();
        if (effect != null)
        {
            effect.transform.localScale = effect._scale;
            Destroy(effect);
        }
    }

    private void Awake()
    {
        _scale = transform.localScale;
    }

    private void Update()
    {
        _time += Time.deltaTime;
        transform.localScale = _scale * (1f + PULSE_SCALE * Mathf.Sin(_time * PULSE_SPEED));
    }

    private void OnDisable()
    {
        transform.localScale = _scale;
    }
}
