/*
 * Shows a start box for a day: a day of zero or less hides it, and any other day applies the Spine
 * skin named after that number and restarts the Show animation.
 */
using UnityEngine;
using System;
using Spine.Unity;

public class ChristmasStartBoxUI : MonoBehaviour {

    [SerializeField]
    private SkeletonGraphic _furnitureAni;

    [SerializeField]
    private Animator _animator;

    public void ShowHideAnim() {
           _animator.SetTrigger("Hide");
    }

    public void Refresh(int dayIndex) {
        if (this.gameObject == null)
            return;
        if (dayIndex <= 0) {
            this.gameObject.SetActive(false);
        } else {
            this.gameObject.SetActive(true);
            try {
            // Day 3 selects skin "3"; an ArgumentException from this call or from Play hides the
            // box and logs the index.
            _furnitureAni.Skeleton.SetSkin(dayIndex.ToString());
            _animator.Play(Animator.StringToHash("Show"), 0, 0);
            } catch ( ArgumentException ) {
                MTDebug.LogError("[ChristmasStartBoxUI:]day index out of range:" + dayIndex);
                this.gameObject.SetActive(false);
            }
        }
    }
}
