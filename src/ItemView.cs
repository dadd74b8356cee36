using System.Collections;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Base of the views of board items. Init binds the view to its model, InitView sets the view up
/// for it and UpdateView shows the model's current state. Animations play on the item's skeleton.
/// </summary>
public class ItemView : MonoBehaviour
{
    protected SkeletonAnimation _anim;

    private ItemModel _model;

    public ItemModel model
    {
        get { return _model; }
    }

    protected virtual void Awake()
    {
        if (_anim == null)
        {
            _anim = GetComponentInChildren<SkeletonAnimation>(true);
        }
    }

    public void Init(ItemModel itemModel)
    {
        _model = itemModel;
        InitView();
        UpdateView();
    }

    protected virtual void InitView()
    {
    }

    public virtual void UpdateView()
    {
    }

    /// <summary>
    /// Plays animName on the skeleton after delay; an animation already playing is restarted only
    /// with force.
    /// </summary>
    public void ShowAnim(string animName, bool loop, float delay, bool force)
    {
        if (_anim == null || string.IsNullOrEmpty(animName))
        {
            return;
        }
        if (delay > 0f && gameObject.activeInHierarchy)
        {
            StartCoroutine(ShowAnimLater(animName, loop, delay, force));
            return;
        }
        Spine.TrackEntry current = _anim.AnimationState.GetCurrent(0);
        if (!force && current != null && current.Animation != null && current.Animation.Name == animName)
        {
            return;
        }
        _anim.AnimationState.SetAnimation(0, animName, loop);
    }

    private IEnumerator ShowAnimLater(string animName, bool loop, float delay, bool force)
    {
        yield return new WaitForSeconds(delay);
        ShowAnim(animName, loop, 0f, force);
    }

    public void StopAnim()
    {
        if (_anim != null)
        {
            _anim.AnimationState.ClearTracks();
        }
    }

    /// <summary>
    /// Plays the collect animation toward the goal of index; false when there is no such goal.
    /// </summary>
    public virtual bool ShowCollectAnim(int index)
    {
        return LevelController.Current != null && index >= 0 && index < LevelController.Current.level.targets.Count;
    }

    /// <summary>
    /// Pushes the view along dir and back, following curve over its length.
    /// </summary>
    public void BlowShake(AnimationCurve curve, Vector2 dir)
    {
        if (curve == null || !gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(Shake(transform, curve, dir));
    }

    public static IEnumerator Shake(Transform target, AnimationCurve curve, Vector2 dir)
    {
        float length = curve.length > 0 ? curve.keys[curve.length - 1].time : 0f;
        Vector3 start = target.localPosition;
        float time = 0f;
        while (time < length && target != null)
        {
            float value = curve.Evaluate(time);
            target.localPosition = start + new Vector3(dir.x, dir.y, 0f) * value;
            time += Time.deltaTime;
            yield return null;
        }
        if (target != null)
        {
            target.localPosition = start;
        }
    }
}
