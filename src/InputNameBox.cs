using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Lets the player name an object of the story (the data is the object's id), starting from its
/// current name. Rude words are filtered out; an empty name keeps the old one.
/// </summary>
public class InputNameBox : PopupPanel
{
    public InputField nameInput;

    private string _objectId;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _objectId = _popupPanelAnimInfo.data as string;
        nameInput.text = UserModel.GetObjectName(_objectId, Singleton<GameManager>.Instance.User);
    }

    public void OnConfirm()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        string name = nameInput.text.Trim();
        if (name.Length > 0)
        {
            UserModel user = Singleton<GameManager>.Instance.User;
            user.SetObjectName(_objectId, SwearWordsConfig.Current.SwearWordsFilter(name));
            Singleton<GameManager>.Instance.SaveData();
        }
        PopupPanelManager.Current.HideInputNameBox(this);
    }

    /// <summary>
    /// The story waits for the name, so the back key does nothing.
    /// </summary>
    public override bool CanEscape()
    {
        return false;
    }
}
