using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Helpers for UI images.
    /// </summary>
    public static class ImageUtil
    {
        /// <summary>
        /// Sizes the image to its sprite's own pixel size.
        /// </summary>
        public static void SetSizeAsSpriteNativeSize(Image image)
        {
            if (image != null && image.sprite != null)
            {
                image.SetNativeSize();
            }
        }

        public static void SetImageWithSpriteNativeSize(Image image, Sprite sprite)
        {
            if (image == null)
            {
                return;
            }
            image.sprite = sprite;
            SetSizeAsSpriteNativeSize(image);
        }
    }
}
