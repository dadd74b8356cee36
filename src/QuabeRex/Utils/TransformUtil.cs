using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Hierarchy helpers, also usable as Transform extensions.
    /// </summary>
    public static class TransformUtil
    {
        /// <summary>
        /// Puts child under parent (at the scene root when parent is null), keeping its world
        /// position, rotation and scale when worldPositionStays, otherwise its local ones.
        /// </summary>
        public static void AddChild(this Transform parent, Transform child, bool worldPositionStays = false)
        {
            child.SetParent(parent, worldPositionStays);
        }

        /// <summary>
        /// Destroys every child of parent.
        /// </summary>
        public static void RemoveAllChildren(this Transform parent)
        {
            for (int index = parent.childCount - 1; index >= 0; index--)
            {
                Object.Destroy(parent.GetChild(index).gameObject);
            }
        }
    }
}
