using QuabeRex;

/// <summary>
/// Asks before the game switches to the chosen language. On yes the language is kept, the language
/// list closes, and every text is redrawn behind a short loading screen.
/// </summary>
public class LanguageSettingComfirmBox : PopupPanel
{
    public const string SURE_EVENT = "LanguageSettingComfirmBox_SURE";

    /// <summary>
    /// Name of the chosen language; its key ends with the language code.
    /// </summary>
    public UITextLanguage langName;

    private string _langCode;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _langCode = _popupPanelAnimInfo.data as string;
        if (langName != null)
        {
            langName.langKeyTail = _langCode;
        }
    }

    public void OnSure()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideLanguageSettingComfirmBox(this);
        EventManager.ExecuteEvent(SURE_EVENT);
        if (_langCode == LangConfig.Current.CurLangCode)
        {
            return;
        }
        LangConfig.Current.CurLangCode = _langCode;
        LoadingTips loadingTips = LoadingTips.Instance;
        if (loadingTips != null)
        {
            loadingTips.sendLangChangeEvent = true;
            loadingTips.Show(false, () => loadingTips.Hide(null));
        }
        else
        {
            EventManager.ExecuteEvent(UITextLanguage.CHANGE_UI_LANG_CONTENT_EVENT);
        }
    }

    public void OnCancel()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideLanguageSettingComfirmBox(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnCancel();
        return true;
    }
}
