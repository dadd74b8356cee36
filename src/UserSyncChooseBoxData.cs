using System;

/// <summary>
/// The two copies of the player's progress the sync box lets the player choose between, and what
/// to do once chosen (true: the server's copy was taken).
/// </summary>
public class UserSyncChooseBoxData
{
    public UserModel localUser;
    public UserModel serverUser;
    public Action<bool> chooseFinish;

    public UserSyncChooseBoxData(UserModel localUser, UserModel serverUser, Action<bool> chooseFinish)
    {
        this.localUser = localUser;
        this.serverUser = serverUser;
        this.chooseFinish = chooseFinish;
    }
}
