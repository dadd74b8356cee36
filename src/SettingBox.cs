/*
 * Each time the settings popup starts showing, it refills itself from the current user. Toggle
 * changes are written straight back to the user, and then the sound manager is called. The
 * Facebook button shows only while the helper is active and the player is not logged in. Facebook
 * login, the close button and escape all leave through the popup manager's HideSettingBox.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Settings popup: music and sound switches, Facebook connect, language, support, and the player's
/// id and the game version for support requests.
/// </summary>
public class SettingBox : PopupPanel
{
    public Toggle musicToggle;
    public Toggle soundToggle;
    public GameObject facebookButton;
    public Text versionText;
    public Text userIdText;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        UserModel user = Singleton<GameManager>.Instance.User;
        // Set before listening, so showing the current state changes nothing.
        musicToggle.onValueChanged.RemoveListener(OnMusicChanged);
        soundToggle.onValueChanged.RemoveListener(OnSoundChanged);
        musicToggle.isOn = user.MusicEnabled;
        soundToggle.isOn = user.SoundEnabled;
        musicToggle.onValueChanged.AddListener(OnMusicChanged);
        soundToggle.onValueChanged.AddListener(OnSoundChanged);

        if (facebookButton != null)
        {
            facebookButton.SetActive(FacebookHelper.Instance.active && !FacebookHelper.Instance.IsLoggedIn);
        }
        if (versionText != null)
        {
            versionText.text = Application.version;
        }
        if (userIdText != null)
        {
            userIdText.text = user.devId;
        }
    }

    private void OnMusicChanged(bool isOn)
    {
        Singleton<GameManager>.Instance.User.MusicEnabled = isOn;
        // The user's flag is already written when ToggleButtonOn runs, so anything it reads sees
        // the new value.
        SoundManager.Instance.ToggleButtonOn();
    }

    private void OnSoundChanged(bool isOn)
    {
        Singleton<GameManager>.Instance.User.SoundEnabled = isOn;
        SoundManager.Instance.ToggleButtonOn();
    }

    public void OnFacebookClick()
    {
        // The popup closes right after login starts, so it does not wait for the login result.
        FacebookHelper.Instance.LogIn(SocialTrackSource.SettingPanel, false);
        OnClose();
    }

    public void OnLanguageClick()
    {
        PopupPanelManager.Current.ShowLanguageSettingBox();
    }

    public void OnSupportClick()
    {
        if (HopHelpshift.Instance != null)
        {
            HopHelpshift.Instance.ShowFAQs();
        }
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideSettingBox(this, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escape is consumed only after the popup has closed. If the base refuses, the panel stays
        // open and false goes back to the caller.
        OnClose();
        return true;
    }
}
