/*
 * Tests of the task row on the home map. Each test builds its game through helpers that chain
 * (WithStars, then BeforeTheFirstBuild, then AfterTheFirstBuild), drives it with taps and waits
 * through cutscenes, and checks task status in the user's data, the objects on screen and the
 * coins held. The waits are what let cutscenes, boxes and the row settle before the next tap. The
 * mail manager is the one piece of state shared across games, so tests that start a second game
 * from the same save clear it themselves between the two.
 */
using System.IO;
using System.Text.Json.Nodes;
using QuabeRex;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, so the mail is cleared
/// after every test.
/// </summary>
public class TaskTests : System.IDisposable
{
    /// <summary>
    /// The mail manager outlives a game in this process, where a new game finds none: each test
    /// leaves it empty, as the letters the tasks send would reach the next test's save.
    /// </summary>
    public void Dispose()
    {
        MailManager.current.Clear();
    }

    /// <summary>
    /// A new user back on the home map after winning level 1, with the star it gave.
    /// </summary>
    private static TestGame WithAStar()
    {
        // Level one is won and its star awards are continued past; the eight-second wait lets the
        // map settle before the star count is checked.
        TestGame game = LevelTests.InLevelOne();
        LevelTests.WinTheTutorialLevel(game);
        game.Do("tap StarAwards(Clone)/Content/ContinueButton");
        game.Do("wait 8");
        Assert.Equal(1, Singleton<GameManager>.Instance.User.StarInfo.Star);
        return game;
    }

    /// <summary>
    /// A user on the home map (a new one without a save) who holds the stars.
    /// </summary>
    private static TestGame WithStars(int stars, string save = null)
    {
        TestGame game = LauncherTests.OnTheMap(save);
        // Stars are added directly rather than won. Passing a save with zero stars only reopens
        // that save, which is how the restart tests use it.
        Singleton<GameManager>.Instance.User.StarInfo.AddStar(stars, TrackGotSource.LevelWin);
        return game;
    }

    /// <summary>
    /// Starts the task of the row's first card and skips its cutscene; the row has settled after.
    /// </summary>
    internal static void SkipThroughFirstCard(TestGame game)
    {
        // The first wait lets the task's cutscene begin so the skip reaches it; the second lets
        // the row show the next card.
        game.Do("tap TaskItem/Content");
        game.Do("wait 3");
        game.Do("tap SkipButton");
        game.Do("wait 3");
    }

    /// <summary>
    /// Reads the status from the user's task data, not from the row on screen.
    /// </summary>
    private static TaskStatus StatusOf(string task)
    {
        return Singleton<GameManager>.Instance.User.GetTaskInfo(task).Status;
    }

    /// <summary>
    /// The first two tasks finished (and the rating box they bring closed), the third, a timed
    /// build, to start.
    /// </summary>
    internal static TestGame BeforeTheFirstBuild(int stars = 4)
    {
        // Callers that go further along the row pass more stars (6 and 12 below); 4 is the
        // default.
        var game = WithStars(stars);
        SkipThroughFirstCard(game);
        // The first task brings the rating box. It is closed here so the next tap reaches the
        // card.
        game.Do("tap MapUIRatingGame(Clone)/Content/CloseButton");
        game.Do("wait 1");
        SkipThroughFirstCard(game);
        // Two tasks are done and the third is active but not yet begun.
        Assert.Equal(TaskStatus.Active, StatusOf("T_BedroomUnpackShoes"));
        return game;
    }

    /// <summary>
    /// The first build started, sped up with coins and its closing cutscene skipped.
    /// </summary>
    private static TestGame AfterTheFirstBuild(int stars)
    {
        var game = BeforeTheFirstBuild(stars);
        // This call begins the build and skips its cutscene. The card is then tapped again to pay
        // for the speed-up with coins, and the closing cutscene is skipped.
        SkipThroughFirstCard(game);
        game.Do("tap TaskItem/Content");
        game.Do("wait 1");
        game.Do("tap SpeedUpButton");
        game.Do("wait 3");
        game.Do("tap SkipButton");
        game.Do("wait 3");
        return game;
    }

    [Fact]
    public void TheFirstTaskPlaysItsCutsceneAndDialogueAndOpensTheNextTask()
    {
        using (var game = WithAStar())
        {
            // The visitor's line brings a cutscene of its own.
            CloseupConfig.Current.GetItem("CU_GreetVisitor_2").cutsceneName = "CS_IMEntranceEnterGate";
            game.Do("tap TaskItem/Content");
            game.Do("wait 1");
            // Starting the task spends the one star won in level one.
            Assert.Equal(0, Singleton<GameManager>.Instance.User.StarInfo.Star);

            game.Do("wait 5");
            Assert.True(TestGame.Shows("BlackBar/Content"));
            Assert.True(TestGame.Shows("SkipButton/Content"));
            Assert.Equal("You", TestGame.Text("Closeup/Content/Dialog0/Name"));
            Assert.Contains("Welcome", TestGame.Text("Closeup/Content/Dialog0/Text"));
            game.Do("tap Closeup/Content");
            Assert.True(CutsceneManager.Current.Has("CS_IMEntranceEnterGate", true));
            game.Do("wait 5");
            Assert.Equal("The visitor", TestGame.Text("Closeup/Content/Dialog1/Name"));
            game.Do("tap Closeup/Content");
            game.Do("wait 1.5");

            Assert.False(TestGame.Shows("Closeup/Content"));
            Assert.False(TestGame.Shows("BlackBar/Content"));
            // The notice waits for the rating box that the first task brings.
            game.Do("tap MapUIRatingGame(Clone)/Content/CloseButton");
            game.Do("wait 1.5");
            // The notice for the next task shows that task's icon sprite.
            Assert.Equal("task_meet_neighbors", Host.Player.Find("NewTaskPopup/item1/Root/Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            game.Do("wait 1.5");
            Assert.Equal("Meet the neighbors", TestGame.Text("MapUITask/Items/TaskItem/Content/Name"));
        }
    }

    [Fact]
    public void TheSecondTaskShowsTheRoomCompleteBoxFromItsCutsceneWhichGoesOnWhenItCloses()
    {
        using (var game = WithStars(2))
        {
            SkipThroughFirstCard(game);
            game.Do("tap MapUIRatingGame(Clone)/Content/CloseButton");
            game.Do("wait 1");
            game.Do("tap TaskItem/Content");
            // Two taps, each after a wait, step through the cutscene's two dialogue lines before
            // the box appears.
            game.Do("wait 7");
            game.Do("tap Closeup/Content");
            game.Do("wait 6");
            game.Do("tap Closeup/Content");
            game.Do("wait 3");

            Assert.True(TestGame.Shows("RoomCompeleteBox(Clone)/Content"));
            Assert.True(TestGame.Shows("BlackBar/Content"));
            // The letter the task sent is shown by the cutscene.
            Assert.True(TestGame.Shows("HopUIMailBoxEntry/Content"));
            game.Do("tap RoomCompeleteBox(Clone)/Content/CloseButton");
            game.Do("wait 3");
            Assert.False(TestGame.Shows("BlackBar/Content"));
            Assert.Equal("Unpack the shoes", TestGame.Text("MapUITask/Items/TaskItem/Content/Name"));
        }
    }

    [Fact]
    public void ATimedBuildOpensItsSpeedUpBoxAndIsFinishedWithCoins()
    {
        using (var game = BeforeTheFirstBuild())
        {
            game.Do("tap TaskItem/Content");
            // While the speed-up box is up, the task is already in Build status.
            game.Do("wait 6");
            game.Do("tap Closeup/Content");
            game.Do("wait 2");
            // The build's cutscene shows the box and goes on once it is closed.
            Assert.Equal(TaskStatus.Build, StatusOf("T_BedroomUnpackShoes"));
            game.Do("tap TimeSpeedUpBox(Clone)/Content/CloseButton");
            game.Do("wait 2");
            Assert.False(TestGame.Shows("BlackBar/Content"));
            Assert.True(TestGame.Shows("T_BedroomUnpackShoes/Building/Time"));

            int cash = Singleton<GameManager>.Instance.User.Cash;
            game.Do("tap TaskItem/Content");
            game.Do("wait 1");
            int cost = int.Parse(TestGame.Text("SpeedUpButton/Cost"));
            game.Do("tap SpeedUpButton");
            game.Do("wait 5");

            Assert.Equal(TaskStatus.Finish, StatusOf("T_BedroomUnpackShoes"));
            Assert.Equal(cash - cost, Singleton<GameManager>.Instance.User.Cash);
            // Once the build is finished, its marker is gone from the map.
            Assert.False(TestGame.Shows("T_BedroomUnpackShoes"));
            Assert.Contains("place", TestGame.Text("Closeup/Content/Dialog0/Text"));
        }
    }

    [Fact]
    public void ATimedBuildsMarkerWaitsThroughALevelWithoutAnErrorAndStandsAgainAfter()
    {
        using (var game = BeforeTheFirstBuild())
        {
            // This begins the build. Then a level is entered and left through the settings and
            // quit buttons, and the twenty-second wait covers the way back to the map.
            SkipThroughFirstCard(game);
            LevelTests.IntoTheNextLevel(game);
            game.Do("tap BtSetting");
            game.Do("wait 1");
            game.Do("tap BtExit");
            game.Do("wait 1");
            game.Do("tap QuitButton");
            game.Do("wait 20");

            // No crash events were tracked while the marker waited through the level.
            Assert.Empty(LauncherTests.TrackedEvents(game, "crash"));
            Assert.True(TestGame.Shows("T_BedroomUnpackShoes/Building/Time"));
        }
    }

    [Fact]
    public void CleaningTheWishingTreeGivesItsCoinsAlsoWhenItsCutsceneIsSkipped()
    {
        using (var game = AfterTheFirstBuild(6))
        {
            Assert.Equal("Clean the wishing tree", TestGame.Text("MapUITask/Items/TaskItem/Content/Name"));

            int cash = Singleton<GameManager>.Instance.User.Cash;
            SkipThroughFirstCard(game);
            Assert.Equal(TaskStatus.Finish, StatusOf("T_BedroomCleanWishtree"));
            // The 20 coins are expected although the cutscene was skipped.
            Assert.Equal(cash + 20, Singleton<GameManager>.Instance.User.Cash);
            // The second of the two notices the build brought has left as well.
            Assert.False(TestGame.Shows("NewTaskPopup/item3/Root"));
        }
    }

    [Fact]
    public void TheIslandsEntranceTaskLeavesTheRowThroughItsCutscene()
    {
        using (var game = AfterTheFirstBuild(12))
        {
            // Two more tasks are done before the world map leads to the island, where the entrance
            // task is first in the row.
            SkipThroughFirstCard(game);
            SkipThroughFirstCard(game);
            game.Do("tap WorldMapButton");
            game.Do("wait 1");
            game.Do("tap Maps/Island");
            game.Do("wait 8");
            Assert.Equal("Enter the gate", TestGame.Text("MapUITask/Items/TaskItem/Content/Name"));

            game.Do("tap TaskItem/Content");
            game.Do("wait 5");
            Assert.Equal(TaskStatus.Finish, StatusOf("T_IMEntranceEnterGate"));
            Assert.False(TestGame.Shows("MapUITask/Items/TaskItem/Content"));
        }
    }

    [Fact]
    public void AfterARestartTheBuildMarkerOpensTheSpeedUpBoxWithItsCharacter()
    {
        string save;
        using (var game = BeforeTheFirstBuild())
        {
            // Begins the build and keeps its save for a second game.
            SkipThroughFirstCard(game);
            save = game.SaveFolder;
        }
        // Dispose is called by hand so the first game's letters don't reach the second game, since
        // xUnit only calls it after the test.
        Dispose();
        // Zero stars, so the second game only reads the save.
        using (var game = WithStars(0, save))
        {
            Assert.Equal(TaskStatus.Build, StatusOf("T_BedroomUnpackShoes"));
            game.Do("tap T_BedroomUnpackShoes");
            game.Do("wait 1");
            Assert.True(TestGame.Shows("TimeSpeedUpBox(Clone)/Content/Character/C1"));
        }
    }

    [Fact]
    public void TheRatingBoxShowsOnceAfterATaskAndItsAnswerIsTracked()
    {
        using (var game = WithStars(2))
        {
            SkipThroughFirstCard(game);
            game.Do("tap MapUIRatingGame(Clone)/Content/CloseButton");
            game.Do("wait 1");
            SkipThroughFirstCard(game);
            Assert.Equal(TaskStatus.Finish, StatusOf("T_EntranceMeettheNeighbors"));
            Assert.False(TestGame.Shows("MapUIRatingGame(Clone)/Content"));

            // The wait lets the tracking log be written. It must hold evaluation events with the
            // values 0 and 2.
            game.Do("wait 11");
            string track = File.ReadAllText(Path.Combine(game.SaveFolder, "servers", "track.log"));
            Assert.Contains("\"event\":\"evaluation\",\"values\":[\"0\"]", track);
            Assert.Contains("\"event\":\"evaluation\",\"values\":[\"2\"]", track);
        }
    }

    [Fact]
    public void SkipEndsTheCutsceneAndTheSkipButtonIsHiddenWithNonePlaying()
    {
        using (var game = WithStars(1))
        {
            Assert.False(TestGame.Shows("SkipButton/Content"));
            game.Do("tap TaskItem/Content");
            game.Do("wait 3");
            Assert.True(TestGame.Shows("Closeup/Content"));
            game.Do("tap SkipButton");
            game.Do("wait 1");

            Assert.False(TestGame.Shows("Closeup/Content"));
            Assert.False(TestGame.Shows("SkipButton/Content"));
            // After the skip, the home map's state is back to Normal and the task counts as
            // finished.
            Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
            Assert.Equal(TaskStatus.Finish, StatusOf("T_EntranceGreetVisitor"));
        }
    }

    [Fact]
    public void ATaskAConfigUpdateAddsAfterAFinishedTaskOpensWhenTheSaveIsRead()
    {
        string save;
        using (var game = WithStars(1))
        {
            SkipThroughFirstCard(game);
            game.Do("tap MapUIRatingGame(Clone)/Content/CloseButton");
            game.Do("wait 3");
            save = game.SaveFolder;
        }
        Dispose();
        // The update's pack holds the task table with one more row, after the finished task.
        string tables = Path.Combine(save, "update");
        Directory.CreateDirectory(tables);
        JsonNode config = JsonNode.Parse(File.ReadAllText(GameConfig.GetEditorConfigPath("TaskConfig")));
        JsonObject row = config["TaskConfig"]["T_EntranceMeettheNeighbors"].DeepClone().AsObject();
        row["active"] = new JsonArray("T_EntranceGreetVisitor");
        config["TaskConfig"]["T_EntranceNewOne"] = row;
        File.WriteAllText(Path.Combine(tables, "TaskConfig.conf"), config.ToJsonString());
        // The pack is numbered one above CONF_VERSIONS[0], so the restarted game reads it as an
        // update.
        Host.ConfigPacker.Pack(tables, Path.Combine(save, "Config", (GameConfig.CONF_VERSIONS[0] + 1) + ".dat"));

        using (var game = WithStars(0, save))
        {
            Assert.Equal(TaskStatus.Active, StatusOf("T_EntranceNewOne"));
            // Two cards, the new task and the neighbors task that was already waiting in the row.
            Assert.Equal(2, Host.Player.Find("MapUITask/Items").transform.childCount);
        }
    }
}
