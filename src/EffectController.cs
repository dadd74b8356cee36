using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the level's one-off effects: effects shown at a spot and removed after their life time,
/// the shuffle effects, and items or icons flying to the goal bar. uiEffectsHolder is the layer of
/// the effects shown over the UI.
/// </summary>
public class EffectController : MonoBehaviour
{
    private const string SHUFFLE_ELIM_EFFECT = "Effects/Particle/Shuffle/shuffle_elim";
    private const string SHUFFLE_HOLE_EFFECT = "Effects/Particle/Shuffle/shuffle_hole";
    private const string PROGRESS_FLY_EFFECT = "Effects/Particle/target/target_flying2";
    private const string ITEM_FLY_CURVE = "ItemFlyCurve";
    private const string PROGRESS_FLY_CURVE = "ProgressIconFlyCurve";
    private const float SHUFFLE_EFFECT_TIME = 2f;

    private static EffectController _current;

    public Transform uiEffectsHolder;

    public static EffectController Current
    {
        get
        {
            if (_current == null)
            {
                _current = new GameObject("EffectController").AddComponent<EffectController>();
            }
            return _current;
        }
    }

    private void Awake()
    {
        _current = this;
        if (uiEffectsHolder == null)
        {
            uiEffectsHolder = transform;
        }
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    /// <summary>
    /// A reused particle object would draw its old trail from where it was; the trails are
    /// cleared before it flies again.
    /// </summary>
    public static void TrailRendererBugFix(GameObject particle)
    {
        if (particle == null)
        {
            return;
        }
        TrailRenderer[] trails = particle.GetComponentsInChildren<TrailRenderer>(true);
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].Clear();
        }
    }

    /// <summary>
    /// Shows the effect prefab at position (local to parent when given) after delay, scaled, and
    /// puts it away after lifeTime.
    /// </summary>
    public void ShowEffectAndDestroy(string path, Vector3 position, float delay, float lifeTime, float scale, Transform parent = null)
    {
        if (delay > 0f)
        {
            StartCoroutine(ShowEffectLater(path, position, delay, lifeTime, scale, parent));
            return;
        }
        GameObject effect = AssetUtility.InstantiatePrefab(path);
        if (effect == null)
        {
            return;
        }
        if (parent != null)
        {
            effect.transform.SetParent(parent, false);
            effect.transform.localPosition = position;
        }
        else
        {
            effect.transform.position = position;
        }
        effect.transform.localScale = Vector3.one * scale;
        TrailRendererBugFix(effect);
        AssetUtility.PoolDestroy(effect, lifeTime);
    }

    private IEnumerator ShowEffectLater(string path, Vector3 position, float delay, float lifeTime, float scale, Transform parent)
    {
        yield return new WaitForSeconds(delay);
        ShowEffectAndDestroy(path, position, 0f, lifeTime, scale, parent);
    }

    public void ShowShuffleElim(Vector3 position)
    {
        ShowEffectAndDestroy(SHUFFLE_ELIM_EFFECT, position, 0f, SHUFFLE_EFFECT_TIME, 1f);
    }

    public void ShowShuffleHoleElim(Vector3 position)
    {
        ShowEffectAndDestroy(SHUFFLE_HOLE_EFFECT, position, 0f, SHUFFLE_EFFECT_TIME, 1f);
    }

    /// <summary>
    /// Flies a glow from source to the progress icon at target; onArrived gets progress on landing.
    /// </summary>
    public void ProgressIconCurveFly(Vector3 target, Vector3 source, Action<int> onArrived, int progress)
    {
        GameObject effect = AssetUtility.InstantiatePrefab(PROGRESS_FLY_EFFECT);
        if (effect == null)
        {
            if (onArrived != null)
            {
                onArrived(progress);
            }
            return;
        }
        effect.transform.position = source;
        TrailRendererBugFix(effect);
        AnimCurveInfo info = new AnimCurveInfo(effect, target.x - source.x, target.y - source.y);
        info.endCallBack = () =>
        {
            AssetUtility.PoolDestroy(effect, 0f);
            if (onArrived != null)
            {
                onArrived(progress);
            }
        };
        AnimCurveManager.Current.CurveFlyTo(info, PROGRESS_FLY_CURVE);
    }

    /// <summary>
    /// Flies item to the goal of targetIndex on the goal bar, after delay, along the curve
    /// template of curveIndex. On landing the goal bar is told (notifyTarget), the item is put away
    /// (destroyOnArrived) and onArrived runs. inWorld keeps the item's parent; otherwise it flies
    /// in the goal bar's layer.
    /// </summary>
    public void ItemFlyToTargetByAnimCurve(GameObject item, int targetIndex, bool inWorld, float delay, int curveIndex, Action onArrived, bool notifyTarget, bool destroyOnArrived)
    {
        if (item == null)
        {
            return;
        }
        StartCoroutine(ItemFly(item, targetIndex, inWorld, delay, curveIndex, onArrived, notifyTarget, destroyOnArrived));
    }

    private IEnumerator ItemFly(GameObject item, int targetIndex, bool inWorld, float delay, int curveIndex, Action onArrived, bool notifyTarget, bool destroyOnArrived)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (item == null)
        {
            yield break;
        }
        if (!inWorld && uiEffectsHolder != null)
        {
            item.transform.SetParent(uiEffectsHolder, true);
        }
        Vector3 target = LevelTopBar.Current != null ? LevelTopBar.Current.GetRequireTargetPos(targetIndex) : item.transform.position;
        Transform parent = item.transform.parent;
        Vector3 localTarget = parent != null ? parent.InverseTransformPoint(target) : target;
        Vector3 offset = localTarget - item.transform.localPosition;
        AnimCurveInfo info = new AnimCurveInfo(item, offset.x, offset.y);
        info.endCallBack = () =>
        {
            if (notifyTarget && LevelController.Current != null && targetIndex >= 0 && targetIndex < LevelController.Current.level.targets.Count)
            {
                TargetModel target = LevelController.Current.level.targets[targetIndex];
                QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.LevelTargets.ToString(), new TargetModelChangeInfo(target, -1, true));
            }
            if (destroyOnArrived)
            {
                AssetUtility.PoolDestroy(item, 0f);
            }
            if (onArrived != null)
            {
                onArrived();
            }
        };
        AnimCurveManager.Current.CurveFlyTo(info, ITEM_FLY_CURVE + curveIndex);
    }
}
