using QuabeRex;
using Xunit;

public class MapTests
{
    /// <summary>
    /// A new user on the home map, with the launch's letter claimed.
    /// </summary>
    private static TestGame OnTheMap()
    {
        var game = new TestGame();
        game.Do("wait 6");
        game.Do("tap ClaimButton");
        game.Do("wait 2");
        return game;
    }

    private static void Finish(params string[] tasks)
    {
        foreach (string task in tasks)
        {
            Singleton<GameManager>.Instance.User.GetTaskInfo(task).SetStatus(TaskStatus.Finish, false);
        }
    }

    [Fact]
    public void AnOpenMapIsEnteredFromTheWorldMapAndHomeIsReachedAgain()
    {
        using (var game = OnTheMap())
        {
            Finish("T_EntranceGreetVisitor", "T_EntranceMeettheNeighbors", "T_BedroomUnpackShoes", "T_BedroomGiveRexOldPhoto");
            game.Do("tap WorldMapButton");
            game.Do("wait 1");
            Assert.False(TestGame.Shows("Maps/Island/Lock"));
            game.Do("tap Maps/Island");
            game.Do("wait 8");
            Assert.Equal(MapType.Island, Singleton<GameManager>.Instance.User.CurrentMap);
            Assert.NotNull(MapManager.Current.GetMapCharactorObject("C1"));
            Assert.True(TestGame.Shows("MapUINormal/PlayButton"));

            game.Do("tap WorldMapButton");
            game.Do("wait 1");
            game.Do("tap Maps/House");
            game.Do("wait 8");
            Assert.Equal(MapType.House, Singleton<GameManager>.Instance.User.CurrentMap);
            Assert.True(TestGame.Shows("HopEnv/Bedroom"));
            Assert.True(TestGame.Shows("MapUINormal/PlayButton"));
        }
    }

    [Fact]
    public void ALockedMapShowsItsLockAndIsRefused()
    {
        using (var game = OnTheMap())
        {
            Finish("T_EntranceGreetVisitor", "T_EntranceMeettheNeighbors", "T_BedroomUnpackShoes", "T_BedroomGiveRexOldPhoto");
            game.Do("tap WorldMapButton");
            game.Do("wait 1");
            Assert.True(TestGame.Shows("Maps/Downtown/Lock"));
            Assert.False(TestGame.Shows("Maps/House/Lock"));

            game.Do("tap Maps/Downtown");
            game.Do("wait 8");
            Assert.Equal("Coming soon!", PromptInfo.Current.proText.text);
            Assert.Equal(MapType.House, Singleton<GameManager>.Instance.User.CurrentMap);
            Assert.True(TestGame.Shows("MapUIWorldMap(Clone)"));
        }
    }

    [Fact]
    public void VisitingAFriendShowsTheirHouseAndHomeRestoresTheMapTwiceInARow()
    {
        using (var game = OnTheMap())
        {
            UserModel player = Singleton<GameManager>.Instance.User;
            Assert.Equal("2", TestGame.Text("MapUISocial/FriendsCount"));
            for (int visit = 0; visit < 2; visit++)
            {
                game.Do("tap VisitButton");
                game.Do("wait 6");
                Assert.Equal(HopEnvStatus.Visit, HopEnvController.Current.Status);
                Assert.Contains(MapManager.Current.User.FbName, new[] { "Mia", "Leo" });
                Assert.True(TestGame.Shows("HopEnv/Bedroom/Content"));
                Assert.False(TestGame.Shows("MapUINormal/PlayButton"));

                game.Do("tap HomeButton");
                game.Do("wait 6");
                Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
                Assert.Same(player, MapManager.Current.User);
                Assert.False(TestGame.Shows("HopEnv/Bedroom/Content"));
                Assert.True(TestGame.Shows("MapUINormal/PlayButton"));
                Assert.True(TestGame.Shows("MapUISocial/VisitButton"));
            }
        }
    }
}
