/*
 * A button that skips the blocking cutscene, with repeated clicks ignored inside a short interval.
 * Show and Hide run the element's animations, and Show re-enables the button.
 */
using UnityEngine;
using UnityEngine.UI;
using CinemaDirector;

public class SkipButton : ContentUIBase<SkipButton>
{
    private UIElementEffect _UIElementEffect;
    private float _lastTime = 0f;
    [SerializeField]
    private float _interval = 0.5f;

    public void OnClick()
    {
        // For example, with an interval of 0.5, clicks at 1.0 and 1.3 run only once, because 0.3
        // is not above 0.5. The first click needs Time.time to be above the interval.
        if (Time.time - _lastTime > _interval)
        {
            Cutscene cs = CutsceneManager.Current.Get(CutsceneStartType.Block);
            cs.Skip();
            Tracker.Instance.Track("skip");

            _lastTime = Time.time;
        }
    }

    public override void Show()
    {
        base.Show();
        _UIElementEffect.ShowAnim();
        SetInteractable(true);
    }

    public override void Hide()
    {
        base.Hide();
        _UIElementEffect.HideAnim();
    }

    public void SetInteractable(bool interactable)
    {
        Button button = this.GetComponent<Button>();
        button.interactable = interactable;
    }

    private void Awake()
    {
        _UIElementEffect = gameObject.GetComponent<UIElementEffect>();
        // The effect must be cached before Hide runs, because Hide uses it.
        Hide();
    }
}
