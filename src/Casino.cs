/*
 * Shows a Spine animation inside the panel's content and closes it when the pointer is released
 * over the click target. Show creates a fresh instance from the prefab and Hide destroys it, so
 * each opening owns one instance. Start hides the panel and scales it for the screen aspect.
 */
using Spine.Unity;
using UnityEngine;

public class Casino : ContentUIBase<Casino>
{
    [SerializeField] GameObject _clickTarget;
    
    private SkeletonGraphic _spine;

    public override void Show()
    {
        base.Show();
        _spine = AssetUtility.InstantiatePrefab("CasinoSpine", true, true, true).GetComponent<SkeletonGraphic>();
        _spine.transform.SetParent(_content.transform);
        _spine.transform.localPosition = Vector3.zero;
        _spine.transform.localScale = Vector3.one;
        _spine.transform.localRotation = Quaternion.identity;

        _spine.AnimationState.SetAnimation(0, _spine.startingAnimation, _spine.startingLoop);
    }

    void Start()
    {
        Hide();
        var trigger = EventTriggerListener.Get(_clickTarget);
        trigger.onUp += OnPointerUp;
        
        //ApplyRatio
        var aspect = (float) Screen.width / (float) Screen.height;
        // Scales the panel to fit a 16:9 layout: a 4:3 screen (aspect 1.333) gives 1.333, and a
        // 16:9 screen gives 1.
        var scale = 16.0f / 9.0f / aspect;
        this.transform.localScale *= scale;
    }

    private void OnPointerUp(GameObject unused)
    {
        Hide();
    }

    public override void Hide()
    {
        if (IsShow)
        {
            GameObject.Destroy(_spine.gameObject);
        }
        base.Hide();
    }
}
