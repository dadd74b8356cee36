/*
 * Base for video buttons with a cooldown: a state machine switches between Normal, ColdDown and
 * Invisible, and subclasses supply NextResetTime as a timestamp compared with
 * Timmer.localTimeStamp. While in ColdDown, LateUpdate shows the remaining seconds and returns the
 * button to Normal once that time has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

public abstract class AdsButtonColdDown : AdsButton
{
  [SerializeField]
  private Text _coldDownText;
  [SerializeField]
  private GameObject _text;

  protected enum State
  {
    None,
    Normal,
    Invisible,
    ColdDown
  }
  protected State _state;

  protected abstract int NextResetTime();

  protected override void Awake()
  {
    base.Awake();
    _state = State.Normal;
    _coldDownText.gameObject.SetActive(false);
    _text.SetActive(true);
    _button.interactable = true;
  }

  public override void ShowOver(bool succ)
  {
    base.ShowOver(succ);

    // After a successful video the button stays disabled until a later state change enables it
    // again.
    if (succ)
      _button.interactable = false;
  }

  private void OnEnable()
  {
    // Invisible deactivates the object, which stops LateUpdate, so re-enabling is what rechecks
    // visibility.
    CheckVisibleAndSetActive();
  }

  private void LateUpdate()
  {
    switch (_state)
    {
    case State.ColdDown:
      {
        // Example: reset at 1000 and now 940.5 gives 59.5, shown as FormatTime(59); below zero the
        // button returns to Normal.
        double deltaTime = NextResetTime() - Timmer.localTimeStamp;

        if (deltaTime >= 0)
        {
          _coldDownText.text = StringUtil.FormatTime((int)deltaTime);
        }
        else
        {
          CheckVisible();

          Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);

          SetState(State.Normal);
        }
      }
      break;
    }
  }

  private void SetState(State s)
  {
    // The UI is toggled only when the state actually changes.
    if (_state == s)
      return;

    _state = s;
    switch (_state)
    {
    case State.ColdDown:
      _coldDownText.gameObject.SetActive(true);
      _text.SetActive(false);
      _button.interactable = false;
      break;
    case State.Invisible:
      gameObject.SetActive(false);
      break;
    case State.Normal:
      _coldDownText.gameObject.SetActive(false);
      _text.SetActive(true);
      _button.interactable = true;
      break;
    }
  }

  protected override bool CheckColdDown()
  {
    return NextResetTime() - Timmer.localTimeStamp > 0;
  }

  public override void CheckVisibleAndSetActive(bool sendTrack = true)
  {
    bool visible = CheckVisible();

    if (visible)
      SetState(State.Normal);
    else
    {
      // A countdown hide reason shows the timer; any other reason hides the button.
      if (hideReason == VideoAdsTrackHideEntryReason.Countdown)
        SetState(State.ColdDown);
      else
        SetState(State.Invisible);
    }

    if (sendTrack)
    {
      if (visible)
        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.ShowEntry, GetTrackSource(), GetAward(), hideReason);
      else
        Tracker.Instance.TrackVideoAds(VideoAdsTrackAction.HideEntry, GetTrackSource(), GetAward(), hideReason);
    }
  }
}
