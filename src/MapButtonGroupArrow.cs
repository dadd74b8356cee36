/*
 * An arrow image for a button group. It points left or right by mirroring its X scale, and becomes
 * visible and clickable only when the group has more than one child.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapButtonGroupArrow : MonoBehaviour {
    const float ANIMATION_TIME = 0.5f;
    const float ANIMATION_TIME_HALF = ANIMATION_TIME / 2.0f;
    bool _toLeft;
    bool _isVisible = true;

    [SerializeField]
    Image _img;

    public bool toLeft
    {
        get
        {
            return _toLeft;
        }
        set
        {
            _toLeft = value;
            if (_toLeft)
            {
                SetImgToLeft();
            }
            else
            {
                SetImgToRight();
            }
        }
    }

    public bool isVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            _isVisible = value;
            if (isVisible)
            {
                // SetImageAlpha also resets the color to white, so any tint is replaced.
                // raycastTarget follows visibility, so a hidden arrow takes no clicks.
                SetImageAlpha(1);
                _img.raycastTarget = true;
            }
            else
            {
                SetImageAlpha(0);
                _img.raycastTarget = false;
            }
        }
    }

    void Awake()
    {
        // Replaces whatever Image was assigned in the Inspector; the arrow then starts
        // right-facing and hidden.
        _img = this.GetComponent<Image>();
        toLeft = false;
        isVisible = false;
    }

    public void SetImgToLeft()
    {
        _img.transform.localScale = new Vector3(-1, 1, 1);
    }
    public void SetImgToRight()
    {
        _img.transform.localScale = new Vector3(1, 1, 1);
    }

    public void UpdataVisible(int childCount)
    {
        isVisible = childCount > 1;
    }

    public void Switch() {
        toLeft = !toLeft;
    }

    void SetImageAlpha(float alpha)
    {
        _img.color = new Color(1, 1, 1, alpha);
    }

}
