/*
 * Places and flips a speech-bubble arrow on the bubble's background image, toward a direction
 * vector. The x direction, shifted by half the background width, sets the arrow's spot along the
 * edge, kept inside the _offset margins. The sign of y picks the top or bottom edge and the
 * vertical flip. The sign of x picks the horizontal mirror.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubbleArrow : MonoBehaviour
{
    /// <summary>
    /// Arrow's position is related to Relative Point on this image.
    /// </summary>
    [SerializeField]
    [Tooltip("Arrow's position is related to Relative Point on this image.")]
    private RectTransform _backgroundImage;

    /// <summary>
    /// Offset add to Relative Point.
    /// </summary>
    [Tooltip("Offset add to Relative Point.")]
    [SerializeField]
    private Vector2 _offset;

    private Vector2 lastDirection = Vector2.zero;
    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = transform.GetComponent<RectTransform>();
    }

    public void UpdateViews(Vector2 dirction)
    {
        // Updates are skipped unless the direction changed by at least 1 unit on some axis since
        // the last applied one.
        if (Mathf.Abs(dirction.x - lastDirection.x) < 1f && Mathf.Abs(dirction.y - lastDirection.y) < 1f)
            return;

        lastDirection = dirction;
        Vector2 offsetPosition = Vector2.zero;
        Vector2 scale = Vector2.one;

        // For example, with width 200 and offset x 20, a direction x of -150 gives -50, which is
        // clamped to 20. A direction x of 30 gives 130, which lies within 20..180 and is kept.
        offsetPosition.x = dirction.x + _backgroundImage.sizeDelta.x / 2f;
        if(offsetPosition.x < _offset.x)
        {
            offsetPosition.x = _offset.x;
        }
        else if(offsetPosition.x > _backgroundImage.sizeDelta.x - _offset.x)
        {
            offsetPosition.x = _backgroundImage.sizeDelta.x - _offset.x;
        }

        if (dirction.y > 0)
        {
            // For an upward direction, the arrow sits _offset.y below the top edge and is flipped
            // vertically.
            offsetPosition.y = _backgroundImage.sizeDelta.y - _offset.y;
            scale.y = -1f;
        }
        else
        {
            offsetPosition.y = _offset.y;
        }

        if (dirction.x > 0)
        {
            scale.x = -1f;
        }

        // The position is measured from the background's anchored position.
        rectTransform.anchoredPosition = _backgroundImage.anchoredPosition + offsetPosition;
        rectTransform.localScale = new Vector3(scale.x, scale.y, 1f);
    }
}
