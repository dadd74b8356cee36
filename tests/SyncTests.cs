using System.IO;
using System.Text.Json.Nodes;
using Host;
using QuabeRex;
using UnityEngine;
using Xunit;

/// <summary>
/// The choice between this device's progress and the copy the game server keeps.
/// </summary>
public class SyncTests
{
    /// <summary>
    /// A player who synced to the server and then, at the next start, has more coins on the device
    /// than the server's copy (won while it was not reached): the launch asks which copy to keep.
    /// Returns the coins of the server's copy.
    /// </summary>
    private static int StartWithMoreCoinsThanTheServersCopy(out TestGame game)
    {
        string save;
        int serverCash;
        using (var first = LauncherTests.OnTheMap())
        {
            first.Do("wait 3");
            serverCash = Singleton<GameManager>.Instance.User.Cash;
            save = first.SaveFolder;
        }
        game = new TestGame(save);
        while (Singleton<GameManager>.Instance.User == null)
        {
            EngineHost.Run(1 / 30f);
        }
        Singleton<GameManager>.Instance.User.AddCash(300, TrackGotSource.DeepLink);
        game.Do("wait 6");
        Assert.Equal((serverCash + 300).ToString(), TestGame.Text("UserSyncChooseBox(Clone)/Content/Local/Cash"));
        Assert.Equal(serverCash.ToString(), TestGame.Text("UserSyncChooseBox(Clone)/Content/Server/Cash"));
        return serverCash;
    }

    /// <summary>
    /// A copy of the servers' data folder whose game server settings (game.json) are changed.
    /// </summary>
    internal static string ServerDataWith(System.Action<JsonObject> change)
    {
        string to = TestGame.CopyOfServerData();
        JsonObject settings = JsonNode.Parse(File.ReadAllText(Path.Combine(to, "game.json"))) as JsonObject;
        change(settings);
        File.WriteAllText(Path.Combine(to, "game.json"), settings.ToJsonString());
        return to;
    }

    private static int ServerCash(TestGame game)
    {
        JsonObject state = JsonNode.Parse(File.ReadAllText(Path.Combine(game.SaveFolder, "servers", "game-api.json"))) as JsonObject;
        return (int)state["users"][Singleton<GameManager>.Instance.User.devId]["save"]["cash"];
    }

    [Fact]
    public void TakingTheServersCopyKeepsItUntilChosenShowsItAtOnceAndSticks()
    {
        TestGame game;
        int serverCash = StartWithMoreCoinsThanTheServersCopy(out game);
        using (game)
        {
            game.Do("wait 3");
            Assert.Equal(serverCash, ServerCash(game));

            game.Do("tap ServerButton");
            game.Do("wait 1");
            game.Do("tap SureButton");

            Assert.Equal(serverCash.ToString(), UserInfo.Current.goldPropertyView.text.text);
            game.Do("wait 6");
            Assert.Equal(serverCash, Singleton<GameManager>.Instance.User.Cash);
        }
        using (LauncherTests.OnTheMap(game.SaveFolder))
        {
            Assert.False(TestGame.Shows("UserSyncChooseBox(Clone)"));
            Assert.Equal(serverCash, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    [Fact]
    public void AServerRefusingThisVersionsSavesAsksForTheUpdateOnceOnTheMap()
    {
        using (var game = LauncherTests.OnTheMap(null, ServerDataWith(settings => settings["minSyncAppVersion"] = "99.0.0")))
        {
            game.Do("wait 2");

            Assert.Equal("Syncing is not available right now.", TestGame.Text("Alert_Close(Clone)/Content/Message"));
        }
    }

    [Fact]
    public void KeepingThisDevicesCopySendsItAndSticks()
    {
        TestGame game;
        int serverCash = StartWithMoreCoinsThanTheServersCopy(out game);
        using (game)
        {
            game.Do("tap LocalButton");
            game.Do("wait 3");

            Assert.Equal(serverCash + 300, ServerCash(game));
        }
        using (LauncherTests.OnTheMap(game.SaveFolder))
        {
            Assert.False(TestGame.Shows("UserSyncChooseBox(Clone)"));
            Assert.Equal(serverCash + 300, Singleton<GameManager>.Instance.User.Cash);
        }
    }
}
