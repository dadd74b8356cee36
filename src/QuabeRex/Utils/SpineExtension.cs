using Spine;
using Spine.Unity;
using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Playing Spine animations on a GameObject.
    /// </summary>
    public static class SpineExtension
    {
        /// <summary>
        /// Plays an animation on track 0 of the object's skeleton (a SkeletonAnimation, else a
        /// SkeletonGraphic, in the object or its children), startTime seconds into it.
        /// </summary>
        public static void ShowSpineAnim(this GameObject target, string animName, bool loop, float startTime)
        {
            AnimationState state = null;
            SkeletonAnimation skeletonAnimation = target.GetComponentInChildren<SkeletonAnimation>();
            if (skeletonAnimation != null)
            {
                state = skeletonAnimation.AnimationState;
            }
            else
            {
                SkeletonGraphic skeletonGraphic = target.GetComponentInChildren<SkeletonGraphic>();
                if (skeletonGraphic != null)
                {
                    state = skeletonGraphic.AnimationState;
                }
            }
            if (state == null)
            {
                MTDebug.LogError("[SpineExtension] " + target.name + " has no skeleton to play " + animName);
                return;
            }
            TrackEntry entry = state.SetAnimation(0, animName, loop);
            if (entry != null)
            {
                entry.TrackTime = startTime;
            }
        }
    }
}
