/*
 * Popup for the time-limited decor event that shows the player's inspiration and the event
 * countdown. OpenView and CloseView both ask PopupPanelManager for the default animation info of
 * this type, and they show or hide the panel only when one is returned. The texts are filled each
 * time the show effect starts, so reopening the panel shows current values.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Tells how to get more inspiration for the time-limited decor event (win levels) with the
/// inspiration held and the time left; opened from the inspiration counter.
/// </summary>
public class TimeLimitedDecorActivityAddInspirationPromptUI : PopupPanel
{
    [SerializeField]
    private Text _textInspiration;

    [SerializeField]
    private TimeText _textActivityCountdown;

    public static void OpenView()
    {
        PopupPanelAnimInfo info = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityAddInspirationPromptUI));
        if (info != null)
        {
            PopupPanelManager.Current.ShowBox(info);
        }
    }

    public void CloseView()
    {
        // A panel that is already hiding is left alone, so a second tap does not start a second
        // hide.
        if (!IsHiding())
        {
            PopupPanelAnimInfo info = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityAddInspirationPromptUI));
            if (info != null)
            {
                HidePopupPanel(info);
            }
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        TimeLimitedDecorHouseUserDataModel houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        _textInspiration.text = houseDataModel.inspiration.ToString();

        // The countdown is set only when the activity controller is found; otherwise it keeps
        // whatever it showed before.
        TimeLimitedDecorActivityController controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
        if (controller != null)
        {
            _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);
        }
    }

    public override bool CanEscape()
    {
        // When the base refuses escape, the panel stays open; otherwise it closes itself and
        // reports the escape as handled.
        if (!base.CanEscape())
        {
            return false;
        }
        CloseView();
        return true;
    }
}
