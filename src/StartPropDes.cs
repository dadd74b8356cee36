/*
 * A timed tooltip for a pre-level booster, driven by Animator states. Show picks the language key
 * from the lock and unlimited state, plays the opening state and resets the timer. Update closes
 * it after SHOW_TIME seconds. Hide plays the closing state only while the tooltip is showing.
 * OnEnable snaps it to closed.
 */
using UnityEngine;

public class StartPropDes : MonoBehaviour
{

    /// <summary>
    /// State hashes are computed once in Awake and stay -1 before that.
    /// </summary>
    int _animHashClosed = -1;
    int _animHashClosing = -1;
    int _animHashOpened = -1;
    int _ainmHashOpening = -1;
    const float SHOW_TIME = 3;

    [SerializeField]
    Animator _animator;

    [SerializeField]
    UITextLanguage desText;

    /// <summary>
    /// Seconds since the last Show or Hide. Only the showing case acts on it.
    /// </summary>
    float _statueTime;
    bool _isShowing;

    void Awake()
    {
        _animHashClosed = Animator.StringToHash("Closed");
        _animHashClosing = Animator.StringToHash("Closing");
        _animHashOpened = Animator.StringToHash("Opened");
        _ainmHashOpening = Animator.StringToHash("Openning");
    }

    void OnEnable()
    {
        HideImmediate();
    }

    public void Show(StartPropModel model)
    {
        if (model.locked)
        {
            desText.langKey = "UnlimitedPrelevelBooster_levellessthan18_Guide";
            // The argument is the level at which this prop type unlocks, taken from PropConfig.
            desText.arg = PropConfig.Current.GetPropUnlockLevel(model.type).ToString();
        }
        else if (model.unlimitedRemainTime > 0)
        {
            // The key ends with the prop type's numeric enum value.
            desText.langKey = "UnlimitedPrelevelBooster_Prelevel_Guide" + ((int)model.type).ToString();
            desText.Refresh();
        }


        _animator.Play(_ainmHashOpening, 0, 0);
        _isShowing = true;
        _statueTime = 0f;
    }

    public void HideImmediate()
    {
        _animator.Play(_animHashClosed, 0, 0);
        _isShowing = false;
    }

    public void Hide()
    {
        // This check stops the closing animation from replaying when the tooltip is already
        // closed.
        if (!_isShowing) return;
        _animator.Play(_animHashClosing, 0, 0);
        _isShowing = false;
        _statueTime = 0f;
    }

    void Update()
    {
        _statueTime += Time.deltaTime;

        if (_isShowing && _statueTime >= SHOW_TIME)
        {
            Hide();
        }

    }
}
