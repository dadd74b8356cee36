using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using QuabeRex;
using Xunit;

/// <summary>
/// What the launch sets up beside the map: the loading screen's tips, the tracking of the map's
/// entry and of the errors logged.
/// </summary>
public class LauncherTests
{
    /// <summary>
    /// A new user on the home map, with the launch's letter claimed.
    /// </summary>
    internal static TestGame OnTheMap(string save = null, string serverData = null)
    {
        var game = new TestGame(save, serverData);
        game.Do("wait 6");
        if (TestGame.Shows("ClaimButton"))
        {
            game.Do("tap ClaimButton");
            game.Do("wait 2");
        }
        return game;
    }

    /// <summary>
    /// The events the tracking server has received, each as its name and values.
    /// </summary>
    internal static List<JsonObject> TrackedEvents(TestGame game, string name)
    {
        var events = new List<JsonObject>();
        string log = Path.Combine(game.SaveFolder, "servers", "track.log");
        foreach (string line in File.Exists(log) ? File.ReadAllLines(log) : new string[0])
        {
            JsonObject e = JsonNode.Parse(line) as JsonObject;
            if (e != null && (string)e["event"] == name)
            {
                events.Add(e);
            }
        }
        return events;
    }

    /// <summary>
    /// A maintenance stop the server sends shows its box at once, and at the next start before
    /// the server answers, with the stop's own text.
    /// </summary>
    [Fact]
    public void AMaintenanceStopShowsItsBoxAlsoAtTheNextStart()
    {
        string data = SyncTests.ServerDataWith(settings => settings["emergencyStops"][0]["to"] = long.MaxValue);
        string save;
        using (var game = OnTheMap(null, data))
        {
            Assert.Equal("The game is being looked after. Please come back a little later.", TestGame.Text("MaintenanceBox(Clone)/Content/Message"));
            save = game.SaveFolder;
        }
        using (var game = new TestGame(save, data))
        {
            game.Do("wait 1");

            Assert.Equal("We are upgrading the servers. Please come back in a few hours.", TestGame.Text("MaintenanceBox(Clone)/Content/Message"));
            game.Do("tap MaintenanceBox(Clone)/Content/QuitButton");
            Assert.True(UnityEngine.EngineHost.QuitRequested);
        }
    }

    /// <summary>
    /// When the stop has ended, the next resume asks the server again and the box goes, and with it
    /// the full-screen collider that held back every touch while it showed.
    /// </summary>
    [Fact]
    public void TheMaintenanceBoxAndItsTouchGuardGoOnTheResumeAfterTheStopHasEnded()
    {
        string data = SyncTests.ServerDataWith(settings => settings["emergencyStops"][0]["to"] = long.MaxValue);
        using (var game = OnTheMap(null, data))
        {
            Assert.True(TestGame.Shows("MaintenanceBox(Clone)"));
            string file = Path.Combine(data, "game.json");
            JsonObject settings = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
            settings["emergencyStops"][0]["to"] = 0;
            File.WriteAllText(file, settings.ToJsonString());
            game.Do("pause");
            game.Do("resume");
            game.Do("wait 2");

            Assert.False(TestGame.Shows("MaintenanceBox(Clone)"));
            Assert.DoesNotContain(UnityEngine.EngineHost.RootObjects, go => go.GetComponent<UnityEngine.BoxCollider2D>() != null);
        }
    }

    [Fact]
    public void TheLoadingScreenShowsATip()
    {
        using (var game = OnTheMap())
        {
            game.Do("tap PlayButton");
            game.Do("wait 1");
            game.Do("tap Startbox(Clone)/Content/PlayButton");
            game.Do("wait 0.5");

            Assert.Contains(TestGame.Text("LoadingTips/LoadingAnim/Tips").TrimEnd('.'), RandomLoadingTips.randomLangKeys["en"]);
        }
    }

    [Fact]
    public void TheLaunchsEntryToTheMapIsTrackedAsTheLogins()
    {
        using (var game = OnTheMap())
        {
            game.Do("wait 12");

            JsonObject enter = Assert.Single(TrackedEvents(game, "enterMap"));
            Assert.Equal("0", (string)enter["values"][0]);
            Assert.Equal("House", (string)enter["values"][1]);
        }
    }

    [Fact]
    public void AnErrorLoggedAfterTheStartSendsACrashEvent()
    {
        using (var game = OnTheMap())
        {
            Singleton<GameConfig>.Instance.GetConfig("noSuchTable");
            game.Do("wait 12");

            JsonObject crash = TrackedEvents(game, "crash").Find(e => ((string)e["values"][3]).StartsWith("[GameConfig.GetConfig] Config noSuchTable not exist!"));
            Assert.NotNull(crash);
            Assert.Equal("Error", (string)crash["values"][0]);
            Assert.Equal("MTDebug", (string)crash["values"][1]);
        }
    }
}
