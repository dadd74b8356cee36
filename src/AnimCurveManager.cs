/*
 * Moves a GameObject by an offset. It uses a curve template created by name and set up from an
 * AnimCurveInfo. When no template loads, it falls back to a straight MTMoveBy over the info's
 * duration, or 0.5 seconds, and then calls the end callback. One shared instance is reached
 * through Current.
 */
using QuabeRex.Actions;
using UnityEngine;

/// <summary>
/// Flies objects along the named curve templates. Without the template the object moves there in
/// a straight line over the given time.
/// </summary>
public class AnimCurveManager : MonoBehaviour
{
    private const float DEFAULT_DURATION = 0.5f;

    private static AnimCurveManager _current;

    public static AnimCurveManager Current
    {
        get
        {
            if (_current == null)
            {
                // Created on first use when none exists yet, and Awake then registers it as
                // current.
                _current = new GameObject("AnimCurveManager").AddComponent<AnimCurveManager>();
            }
            return _current;
        }
    }

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        // Only clears the shared reference when it points at this instance, so a newer instance
        // stays current.
        if (_current == this)
        {
            _current = null;
        }
    }

    public void CurveFlyTo(AnimCurveInfo info, string curveName)
    {
        if (info == null || info.target == null)
        {
            return;
        }
        Transform target = info.target.transform;
        // A zero startScale is the marker for keeping the object's present scale.
        if (info.startScale != Vector3.zero)
        {
            target.localScale = info.startScale;
        }
        CurveTemplate curve = AssetUtility.CreateCurveTemplate(curveName);
        if (curve == null)
        {
            float time = info.duration > 0f ? info.duration : DEFAULT_DURATION;
            info.target.RunActions(
                new MTMoveBy(time, new Vector3(info.distanceX, info.distanceY, 0f)),
                new MTCallFunc(() =>
                {
                    if (info.endCallBack != null)
                    {
                        info.endCallBack();
                    }
                }));
            return;
        }
        curve.target = target;
        curve.info.distanceX = info.distanceX;
        curve.info.distanceY = info.distanceY;
        curve.info.scaleX = info.scaleX;
        curve.info.scaleY = info.scaleY;
        // A duration of 0 or less keeps the template's own length.
        if (info.duration > 0f)
        {
            curve.info.duration = info.duration;
        }
        curve.info.autoDestroy = true;
        curve.endCallBack = info.endCallBack;
        curve.isExecute = true;
    }
}
