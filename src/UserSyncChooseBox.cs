using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// When the server holds another copy of the player's progress than this device, asks which one to
/// keep, side by side (level, stars, gold). Keeping this device's copy sends it to the server;
/// taking the server's copy is confirmed first and then loaded over the local one. The server's
/// copy waits in a cache until the box can be shown.
/// </summary>
public class UserSyncChooseBox : PopupPanel
{
    private static MTJSONObject _cacheServerJS;

    public Text localLevelText;
    public Text localStarText;
    public Text localCashText;
    public Text serverLevelText;
    public Text serverStarText;
    public Text serverCashText;

    private UserSyncChooseBoxData _data;

    /// <summary>
    /// Forgets a server copy still waiting.
    /// </summary>
    public static void ResetData()
    {
        _cacheServerJS = null;
    }

    /// <summary>
    /// True while a server copy waits for the player's choice.
    /// </summary>
    public static bool HasCacheServerJS
    {
        get { return _cacheServerJS != null; }
    }

    /// <summary>
    /// Keeps the server's copy of the progress (as the server sends it) for the next chance to ask.
    /// </summary>
    public static void UpdateCacheServerJS(MTJSONObject serverJS)
    {
        _cacheServerJS = serverJS;
    }

    /// <summary>
    /// Shows the box when a server copy waits; returns false, and calls nothing, otherwise.
    /// </summary>
    public static bool CanShowUserSyncChooseBox(Action<bool> chooseFinish)
    {
        UserModel localUser = Singleton<GameManager>.Instance.User;
        if (_cacheServerJS == null || localUser == null || PopupPanelManager.Current == null)
        {
            return false;
        }
        UserModel serverUser = UserModel.Create(false, _cacheServerJS, UserDataDeserializeType.Full);
        PopupPanelManager.Current.ShowUserSyncChooseBox(new UserSyncChooseBoxData(localUser, serverUser, chooseFinish));
        return true;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _data = _popupPanelAnimInfo.data as UserSyncChooseBoxData;
        ShowUser(_data.localUser, localLevelText, localStarText, localCashText);
        ShowUser(_data.serverUser, serverLevelText, serverStarText, serverCashText);
    }

    private static void ShowUser(UserModel user, Text levelText, Text starText, Text cashText)
    {
        levelText.text = (user.CurrMaxLevel + 1).ToString();
        starText.text = user.StarInfo.Star.ToString();
        cashText.text = user.Cash.ToString();
    }

    /// <summary>
    /// Keeps this device's copy; it goes to the server with the next sync.
    /// </summary>
    public void OnChooseLocal()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        _cacheServerJS = null;
        Singleton<GameManager>.Instance.MarkSyncUserData();
        PopupPanelManager.Current.HideUserSyncChooseBox(this);
        Finish(false);
    }

    public void OnChooseServer()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.ShowUserSyncConfirmBox(this);
    }

    /// <summary>
    /// Called by the confirm box: loads the server's copy over the local progress and saves it.
    /// </summary>
    public void ConfirmChooseServer()
    {
        MTJSONObject serverJS = _cacheServerJS;
        _cacheServerJS = null;
        if (serverJS != null)
        {
            Singleton<GameManager>.Instance.User.DeserializeFromJson(serverJS, UserDataDeserializeType.ServerOverride);
            Singleton<GameManager>.Instance.SaveData();
        }
        // The choice goes to the server too, so the next start does not ask again.
        Singleton<GameManager>.Instance.MarkSyncUserData();
        PopupPanelManager.Current.HideUserSyncChooseBox(this);
        Finish(true);
    }

    private void Finish(bool chooseServer)
    {
        Action<bool> chooseFinish = _data != null ? _data.chooseFinish : null;
        _data = null;
        if (chooseFinish != null)
        {
            chooseFinish(chooseServer);
        }
    }

    /// <summary>
    /// A choice has to be made, so the back key does nothing.
    /// </summary>
    public override bool CanEscape()
    {
        return false;
    }
}
