/*
 * Reports the state an Animator is in or entering: Update(0) applies pending changes without
 * advancing time, and during a transition the next state's info is returned instead of the current
 * one.
 */
using UnityEngine;

public static class AnimatorExtension
{
    public static AnimatorStateInfo GetEffectiveAnimatorStateInfo(this Animator animator, int layerIndex)
    {
        animator.Update(0);
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layerIndex);
        if (animator.IsInTransition(layerIndex))
        {
            info = animator.GetNextAnimatorStateInfo(layerIndex);
        }
        return info;
    }
}
