using QuabeRex;
using System.Text.RegularExpressions;
using Xunit;

public class ActivityTests
{
    /// <summary>
    /// An activity of the schedule is open 72 hours; one started this long ago has 200 seconds
    /// left: time for a level and then for its end.
    /// </summary>
    private const long ENDING = 72 * 3600 - 200;

    private static UserModel User
    {
        get { return Singleton<GameManager>.Instance.User; }
    }

    private static T Model<T>(ActivityType type) where T : ActivityUserModel
    {
        return Singleton<ActivityManager>.Instance.GetUserModel<T>(type);
    }

    /// <summary>
    /// Level 1 from the play button on screen, won through the tutorial's swaps, up to the win box
    /// left with its continue tap.
    /// </summary>
    private static void WinLevelOne(TestGame game)
    {
        game.Do("tap PlayButton");
        game.Do("wait 1");
        game.Do("tap Startbox(Clone)/Content/PlayButton");
        game.Do("wait 8");
        game.Do("swipe Element_6_7 up");
        game.Do("wait 3");
        game.Do("tap TutorLayer(Clone)");
        game.Do("swipe Element_2_0 right");
        game.Do("wait 60");
        game.Do("tap StarAwards(Clone)/Content/ContinueButton");
        game.Do("wait 6");
    }

    [Fact]
    public void SnowballScoresAWinAndPaysTheRankAwardOnceWhenItsTimeIsUp()
    {
        using (var game = SideColumnTests.OnTheMapWith("SnowballEvent", SideColumnTests.Now() - ENDING))
        {
            Assert.Matches(new Regex(@"^03:\d\d$"), TestGame.Text("SnowBallActivityEntry/Content/SnowBallEntry(Clone)/Text"));
            game.Do("tap SnowBallActivityEntry/Content");
            game.Do("wait 1");
            game.Do("tap SnowBallNotice(Clone)/Content/PlayButton");
            WinLevelOne(game);
            Assert.Equal("Great throw!", TestGame.Text("LevelWinSnowBall/Title"));
            game.Do("tap StarAwards(Clone)/Content/ContinueButton");
            game.Do("wait 8");
            Assert.Equal(30, Model<SnowBallActivityUserModel>(ActivityType.SnowballEvent).playerScore);
            Assert.Equal("+30", TestGame.Text("SnowBallEntry(Clone)/Snow/Text"));

            game.Do("wait 120");
            Assert.Equal("1", TestGame.Text("MapUISnowBallBox(Clone)/Content/Rank"));
            int cash = User.Cash;
            game.Do("tap CollectButton");
            game.Do("wait 3");
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 3");
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 5");

            Assert.Equal(cash + 100, User.Cash);
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.SnowballEvent));
            Assert.False(TestGame.Shows("SnowBallActivityEntry/Content"));
            Assert.False(TestGame.Shows("MapUISnowBallBox(Clone)"));
        }
    }
}
