/*
 * Finds or adds an Image on this object on first use and marks it a raycast target, so it blocks
 * pointer input wherever it covers. Awake turns that image on and stretches the rect over its
 * parent, and clicks go to clickHandler when one is set. Setting color before Awake already
 * creates the image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace QuabeRex.UI
{
    /// <summary>
    /// Full-size image under a modal view: it catches every pointer so nothing below it is touched,
    /// and reports clicks on itself to clickHandler.
    /// </summary>
    public class ModalOverlay : MonoBehaviour, IPointerClickHandler
    {
        public Action clickHandler;

        private Image _image;

        private Image OverlayImage
        {
            get
            {
                if (_image == null)
                {
                    _image = GetComponent<Image>();
                    if (_image == null)
                    {
                        _image = gameObject.AddComponent<Image>();
                    }
                    _image.raycastTarget = true;
                }
                return _image;
            }
        }

        public Color color
        {
            get { return OverlayImage.color; }
            set { OverlayImage.color = value; }
        }

        void Awake()
        {
            OverlayImage.enabled = true;
            RectTransform rect = transform as RectTransform;
            if (rect != null)
            {
                // When the transform is a RectTransform, anchors spanning 0 to 1 with zero offsets
                // make it exactly fill its parent, whatever the parent's size.
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickHandler != null)
            {
                clickHandler();
            }
        }
    }
}
