/*
 * Animates a target Transform from AnimationCurves configured in info. Setting isExecute to true
 * snapshots the target's position and scale, builds a direction perpendicular to the distance
 * vector, and applies the time-0 pose. Update advances timeCount by scaled frame time and passes
 * the time past the delay to Animation. Animation maps that onto curve time and writes position,
 * scale and Z rotation, either absolutely from the snapshot or as deltas since the previous frame.
 * It then fires the progress callbacks crossed since the last frame. A non-looping run that
 * reaches its end sets isExecute to false, which fires the end or interrupt callback and, with
 * autoDestroy, clears state and returns the object to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 曲线模板
/// </summary>
public class CurveTemplate : MonoBehaviour
{
    [Tooltip("曲线控制的目标")]
    public Transform target;

    [Tooltip("普通曲线，x坐标系的变化曲线")]
    public AnimationCurve animX;

    [Tooltip("普通曲线，y坐标系的变化曲线")]
    public AnimationCurve animY;

    [Tooltip("普通曲线，z坐标系的变化曲线")]
    public AnimationCurve animZ;

    [Tooltip("Path-Dir曲线，偏移变化曲线")]
    public AnimationCurve path;

    [Tooltip("Path-Dir曲线，方向变化曲线")]
    public AnimationCurve dir;

    [Tooltip("x的缩放曲线")]
    public AnimationCurve animScaleX;

    [Tooltip("y的缩放曲线")]
    public AnimationCurve animScaleY;

    [Tooltip("z旋转的缩放曲线")]
    public AnimationCurve animRotationZ;

    [Tooltip("曲线配置信息")]
    public CurveTemplateInfo info;

    [Tooltip("动画打断回调")]
    public System.Action interruptCallBack = null;

    [Tooltip("动画完成回调")]
    public System.Action endCallBack = null;

    [Tooltip("动画百分比回调")]
    public List<FloatCallBack> progressCallBacks = new List<FloatCallBack>();

    /// <summary>
    /// Starts at -1 so that a callback registered at progress 0 fires on the first frame, because 0
    /// &gt; -1.
    /// </summary>
    private float lastProgress = -1;

    // 曲线最长时间
    private float _curveMaxDuration = -1;

    // 开始坐标点
    private Vector3 originalPos;

    private Vector3 originalScale;

    // 路径方向
    private Vector3 pathDir;

    // 开始执行计数
    private float timeCount;

    /// <summary>
    /// Holds the curve time of the previous frame, which relative mode subtracts to get per-frame
    /// deltas.
    /// </summary>
    private float _lastTime;

    private bool _isExecute;

    /// <summary>
    /// 是否开始执行
    /// </summary>
    public bool isExecute
    {
        get { return _isExecute; }
        set
        {
            // Assigning the current value does nothing, so callbacks and pooling cannot run twice
            // for one stop.
            if (_isExecute == value)
            {
                return;
            }
            _isExecute = value;

            if (_isExecute)
            {
                lastProgress = -1;
                timeCount = 0;
                _lastTime = 0;
                // target must be assigned before starting, because it is read here before
                // Animation's null check runs.
                originalPos = target.localPosition;
                originalScale = target.localScale;
                // Each mode builds a vector perpendicular to the distance vector within one plane:
                // XY for path_dir_x, XZ for path_dir_y and YZ for path_dir_z. For example,
                // distance (2,1,0) in path_dir_x gives (-1,2,0). Other modes keep the previous
                // pathDir.
                if (info.path == CurveTemplateInfo.MoveMode.path_dir_x)
                {
                    pathDir = new Vector3(-info.distanceY, info.distanceX, 0);
                }
                else if (info.path == CurveTemplateInfo.MoveMode.path_dir_y)
                {
                    pathDir = new Vector3(-info.distanceZ, 0, info.distanceX);
                }
                else if (info.path == CurveTemplateInfo.MoveMode.path_dir_z)
                {
                    pathDir = new Vector3(0, -info.distanceZ, info.distanceY);
                }

                // Applies the curves' time-0 pose immediately, even when there is a delay. Update
                // then passes negative times during the delay, so the pose holds until the delay
                // ends.
                Animation(0);
            }
            else
            {
                // A stop is an interrupt if it comes before Length has elapsed, if the GameObject
                // is gone, or if the run loops, because a looping run never ends on its own. A
                // natural finish reaches timeCount >= Length and takes the end callback.
                if (timeCount < Length || (gameObject == null || info.loop))
                {
                    if (interruptCallBack != null)
                    {
                        interruptCallBack();
                    }
                }
                else
                {
                    if (endCallBack != null)
                    {
                        endCallBack();
                    }
                }

                // Reset clears target and callbacks before pooling, so a reused object needs a new
                // target before it can start again.
                if (info.autoDestroy)
                {
                    Reset();
                    ObjectPool.PoolDestroy(gameObject);
                }
            }
        }
    }

    private float CurveMaxDuration
    {
        get
        {
            if (_curveMaxDuration < 0)
            {
                UpdateCurveMaxDuration();
            }
            return _curveMaxDuration;
        }
    }

    /// <summary>
    /// 动画外部设定了持续时间，默认使用内部的曲线最大值
    /// </summary>
    public float Duration
    {
        get
        {
            // A positive info.duration stretches the curves over that time; otherwise the longest
            // key time across the curves is used.
            if (info.duration > 0)
            {
                return info.duration;
            }
            else
            {
                return CurveMaxDuration;
            }
        }
    }

    /// <summary>
    /// 执行进度[0,1]
    /// </summary>
    /// <returns>百分比</returns>
    public float Progress()
    {
        if (isExecute)
        {
            // Uses time past the delay and is not wrapped, so a looping run can report values
            // above 1.
            return TimeCount(false) / Duration;
        }

        return 0;
    }

    /// <summary>
    /// 动画执行时间
    /// </summary>
    /// <param name="accoutDelay">if set to <c>true</c> [accout delay].</param>
    /// <returns></returns>
    public float TimeCount(bool accoutDelay)
    {
        if (accoutDelay)
        {
            return timeCount;
        }

        // During the delay the elapsed time counts as 0.
        if (timeCount < info.delay)
        {
            return 0;
        }

        return timeCount - info.delay;
    }

    /// <summary>
    /// 获取曲线的时长
    /// </summary>
    /// <param name="ac">Ac.</param>
    public float GetDuration(AnimationCurve ac)
    {
        float duration = 0;
        // Uses the largest key time; an empty curve contributes 0.
        for (int i = 0; i < ac.length; i++)
        {
            duration = Mathf.Max(duration, ac.keys[i].time);
        }
        return duration;
    }

    /// <summary>
    /// 获取播放长度（持续时间加延迟）
    /// </summary>
    /// <value>The length.</value>
    public float Length
    {
        get
        {
            return Duration + info.delay;
        }
    }

    void Reset()
    {
        // Clears the callbacks and the target so a pooled object carries nothing into its next
        // use.
        info.Reset();
        interruptCallBack = null;
        endCallBack = null;
        target = null;
        progressCallBacks.Clear();
    }

    void Update()
    {
        if (!isExecute)
        {
            return;
        }

        // info.scale multiplies playback speed, so 0 freezes the animation while it stays running.
        timeCount += Time.deltaTime * info.scale;
        Animation(timeCount - info.delay);
    }

    void Animation(float time)
    {
        // A missing or destroyed target stops execution, which runs the interrupt or end logic in
        // the setter.
        if (target == null)
        {
            isExecute = false;
            return;
        }

        // Negative time means the delay has not finished, so nothing is written.
        if (time < 0)
        {
            return;
        }

        bool end = false;
        // With an explicit duration, time is normalised and then rescaled to the curves' own
        // length. For example, with duration 2, curves ending at 1 and elapsed 1, the result is
        // 0.5 and then curve time 0.5. When looping, elapsed 2.5 gives 1.25, which wraps to 0.25.
        if (info.duration > 0)
        {
            time = time / Duration;
            if (time >= 1)
            {
                if (info.loop)
                {
                    time = time % 1;
                }
                else
                {
                    end = true;
                    time = 1;
                }
            }
            time = time * CurveMaxDuration;
        }
        else
        {
            // Without an explicit duration, time stays in curve seconds; looping wraps by modulo,
            // so Duration 1.5 and time 2 give 0.5.
            if (time >= Duration)
            {
                if (info.loop)
                {
                    time = time % Duration;
                }
                else
                {
                    end = true;
                    time = Duration;
                }
            }
        }

        Vector3 temp = target.localPosition;
        Vector3 tempScale = target.localScale;
        // moveTo writes absolute values from the start snapshot. Otherwise only the change since
        // the last frame is added, which keeps any other movement applied to the target meanwhile.
        if (info.moveTo)
        {
            // Relies on the MoveMode declaration order: values below path_dir_x use the per-axis
            // curves, and the rest use the path and dir curves.
            if (info.path < CurveTemplateInfo.MoveMode.path_dir_x)
            {
                if (animX.length > 0)
                {
                    temp.x = originalPos.x + animX.Evaluate(time) * info.distanceX;
                }
                if (animY.length > 0)
                {
                    temp.y = originalPos.y + animY.Evaluate(time) * info.distanceY;
                }
                if (animZ.length > 0)
                {
                    temp.z = originalPos.z + animZ.Evaluate(time) * info.distanceZ;
                }
            }
            else
            {
                // The path curve is optional and gives 0 when empty; scaled by pathRate, it moves
                // along pathDir. The dir curve is evaluated unconditionally and scales the
                // distance vector itself.
                float pf = 0;
                if (path.length > 0)
                {
                    pf = path.Evaluate(time);
                }
                pf *= info.pathRate;
                float df = dir.Evaluate(time);
                temp.x = originalPos.x + pf * pathDir.x + df * info.distanceX;
                temp.y = originalPos.y + pf * pathDir.y + df * info.distanceY;
                temp.z = originalPos.z + pf * pathDir.z + df * info.distanceZ;
            }

            if (animScaleX.length > 0)
            {
                // Absolute scale multiplies the snapshot scale, whereas the relative branch adds
                // deltas times scaleX without the original scale.
                tempScale.x = animScaleX.Evaluate(time) * info.scaleX * originalScale.x;
            }
            if (animScaleY.length > 0)
            {
                tempScale.y = animScaleY.Evaluate(time) * info.scaleY * originalScale.y;
            }
        }
        else
        {
            if (info.path < CurveTemplateInfo.MoveMode.path_dir_x)
            {
                if (animX.length > 0)
                {
                    temp.x += (animX.Evaluate(time) - animX.Evaluate(_lastTime)) * info.distanceX;
                }
                if (animY.length > 0)
                {
                    temp.y += (animY.Evaluate(time) - animY.Evaluate(_lastTime)) * info.distanceY;
                }
                if (animZ.length > 0)
                {
                    temp.z += (animZ.Evaluate(time) - animZ.Evaluate(_lastTime)) * info.distanceZ;
                }
            }
            else
            {
                float pf = 0;
                if (path.length > 0)
                {
                    pf = path.Evaluate(time) - path.Evaluate(_lastTime);
                }
                pf *= info.pathRate;
                float df = dir.Evaluate(time) - dir.Evaluate(_lastTime);
                temp.x += pf * pathDir.x + df * info.distanceX;
                temp.y += pf * pathDir.y + df * info.distanceY;
                temp.z += pf * pathDir.z + df * info.distanceZ;
            }

            if (animScaleX.length > 0)
            {
                tempScale.x += (animScaleX.Evaluate(time) - animScaleX.Evaluate(_lastTime)) * info.scaleX;
            }
            if (animScaleY.length > 0)
            {
                tempScale.y += (animScaleY.Evaluate(time) - animScaleY.Evaluate(_lastTime)) * info.scaleY;
            }
        }
        // Rotation is absolute in both modes and replaces only Z, keeping the current X and Y
        // Euler angles.
        if (animRotationZ.length > 0)
        {
            Vector3 originalRotationEuler = target.localRotation.eulerAngles;
            target.localRotation = Quaternion.Euler(originalRotationEuler.x,
                originalRotationEuler.y,
                animRotationZ.Evaluate(time) * info.rotationZ);
        }
        target.localPosition = temp;
        target.localScale = tempScale;
        // Stored after writing so the next frame's relative deltas start from this frame's curve
        // time.
        _lastTime = time;

        // Progress comes from elapsed time rather than curve time. When looping, only the
        // fractional part is kept, so 2.3 becomes 0.3.
        float progress = (TimeCount(false) / Duration);
        if (info.loop == true && progress >= 1f)
        {
            progress -= Mathf.FloorToInt(progress);
        }
        // A drop in progress while looping means the run wrapped, so callbacks in (last, 1] and in
        // (-1, now] both fire. For example, going from 0.9 to 0.1 fires callbacks at 0.95 and
        // 0.05.
        if (info.loop == true && progress < lastProgress)
        {
            foreach(var mFloatCallBack in progressCallBacks)
            {
                if(mFloatCallBack.callBack != null && ((mFloatCallBack.floatValue > lastProgress && mFloatCallBack.floatValue <= 1) || (mFloatCallBack.floatValue > -1 && mFloatCallBack.floatValue <= progress)))
                {
                    mFloatCallBack.callBack();
                }
            }
        }
        else
        {
            // Otherwise a callback fires once when its value falls in (last, now]. A non-looping
            // final frame reaches at least 1, so a callback at 1 fires before the run ends.
            foreach(var mFloatCallBack in progressCallBacks)
            {
                if(mFloatCallBack.callBack != null && mFloatCallBack.floatValue > lastProgress && mFloatCallBack.floatValue <= progress)
                {
                    mFloatCallBack.callBack();
                }
            }
        }
        lastProgress = progress;

        if (end)
        {
            // Stopping after the callbacks lets final-frame progress callbacks run before the end
            // callback and any pooling.
            isExecute = false;
        }
    }

    void UpdateCurveMaxDuration()
    {
        _curveMaxDuration = 0;
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(animX));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(animY));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(animZ));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(animScaleX));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(animScaleY));
        _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(animRotationZ));
        // The path and dir curves count toward the duration only in the path modes.
        if (info.path >= CurveTemplateInfo.MoveMode.path_dir_x)
        {
            _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(path));
            _curveMaxDuration = Mathf.Max(_curveMaxDuration, GetDuration(dir));
        }
    }

    /// <summary>
    /// Returns the scale snapshot taken at the most recent start.
    /// </summary>
    public Vector3 GetOriginalScale()
    {
        return originalScale;
    }
}
