using UnityEngine;

/// <summary>
/// Progress bar whose filled part is revealed by a mask: the mask is as wide as the filled share of
/// its full width.
/// </summary>
public class MaskedProgressBar : ProgressBar
{
    public RectTransform mask;

    private float _fullWidth = -1f;

    protected override void ApplyView(float ratio)
    {
        if (mask == null)
        {
            base.ApplyView(ratio);
            return;
        }
        if (_fullWidth < 0f)
        {
            _fullWidth = mask.sizeDelta.x;
        }
        mask.sizeDelta = new Vector2(_fullWidth * ratio, mask.sizeDelta.y);
    }
}
