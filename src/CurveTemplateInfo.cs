using System;

/// <summary>
/// Settings of one CurveTemplate run: distances and scales the curves are multiplied with, the
/// move mode, timing (delay, duration, playback scale, loop) and what happens at the end.
/// </summary>
[Serializable]
public class CurveTemplateInfo
{
    /// <summary>
    /// Move modes; values below path_dir_x move each axis by its own curve.
    /// </summary>
    public static class MoveMode
    {
        public const int axis = 0;
        public const int path_dir_x = 1;
        public const int path_dir_y = 2;
        public const int path_dir_z = 3;
    }

    public int path = MoveMode.axis;
    public float distanceX;
    public float distanceY;
    public float distanceZ;
    public float pathRate = 1f;
    public float scaleX = 1f;
    public float scaleY = 1f;
    public float rotationZ;
    /// <summary>
    /// Seconds the run takes; 0 or less uses the length of the longest curve.
    /// </summary>
    public float duration;
    public float delay;
    /// <summary>
    /// Playback speed.
    /// </summary>
    public float scale = 1f;
    public bool loop;
    /// <summary>
    /// Sets the position from the start pose instead of adding the change of each frame.
    /// </summary>
    public bool moveTo;
    public bool autoDestroy = true;

    public void Reset()
    {
        path = MoveMode.axis;
        distanceX = 0f;
        distanceY = 0f;
        distanceZ = 0f;
        pathRate = 1f;
        scaleX = 1f;
        scaleY = 1f;
        rotationZ = 0f;
        duration = 0f;
        delay = 0f;
        scale = 1f;
        loop = false;
        moveTo = false;
        autoDestroy = true;
    }
}
