using System;

/// <summary>
/// Callback a CurveTemplate runs once its progress (0..1) passes floatValue.
/// </summary>
[Serializable]
public class FloatCallBack
{
    public float floatValue;
    public Action callBack;
}
