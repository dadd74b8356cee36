using System;
using UnityEngine;

/// <summary>
/// Flies a few reward icons (stars or gold) from their counter to a point, one after another; the
/// callback runs when the last one arrives.
/// </summary>
public class MapUiTaskFlyStars : MonoBehaviour
{
    public enum PropType
    {
        STAR,
        GOLD,
    }

    private const float FLY_INTERVAL = 0.1f;

    public MapUiTaskFlyStar starPrefab;

    public void Fly(PropType propType, int count, Vector3 targetPos, Action over)
    {
        if (starPrefab == null || count <= 0)
        {
            if (over != null)
            {
                over();
            }
            return;
        }
        int arrived = 0;
        for (int i = 0; i < count; i++)
        {
            MapUiTaskFlyStar star = Instantiate(starPrefab);
            star.transform.SetParent(transform, false);
            star.Fly(propType, targetPos, i * FLY_INTERVAL, () =>
            {
                arrived++;
                if (arrived == count && over != null)
                {
                    over();
                }
            });
            Destroy(star.gameObject, i * FLY_INTERVAL + 2f);
        }
    }
}
