using System.Text.RegularExpressions;
using QuabeRex;
using Xunit;

public class ActivityTests
{
    /// <summary>
    /// Plays level 1 from its start box (already open) to the win, through the tutorial's swaps,
    /// and goes on from the win box, which waits for the given number of taps. Returns the coins
    /// the win box shows.
    /// </summary>
    internal static int WinLevelOne(TestGame game, int taps)
    {
        game.Do("tap Startbox(Clone)/Content/PlayButton");
        game.Do("wait 8");
        Assert.True(Singleton<GameManager>.Instance.isLevelScene());
        game.Do("swipe Element_6_7 up");
        game.Do("wait 3");
        game.Do("tap TutorLayer(Clone)");
        game.Do("swipe Element_2_0 right");
        game.Do("wait 60");
        int coins = int.Parse(TestGame.Text("StarAwards(Clone)/Content/Reward/Coin/Label"));
        for (int i = 0; i < taps; i++)
        {
            game.Do("tap StarAwards(Clone)/Content/ContinueButton");
            game.Do("wait 3");
        }
        game.Do("wait 8");
        Assert.True(Singleton<GameManager>.Instance.isMapScene());
        return coins;
    }

    [Fact]
    public void BakingCountsACakeForAWinPaysAFullSetOnceAndCloses()
    {
        using (var game = SideColumnTests.OnTheMapWith("HappyCooking", SideColumnTests.Now() - 72 * 3600 + 150))
        {
            Assert.Matches(new Regex(@"^02:[1-3]\d$"), TestGame.Text("BakeActivityEntry/Content/BakingEventEntry(Clone)/Time"));
            game.Do("tap BakeActivityEntry/Content");
            game.Do("wait 1");
            Assert.True(TestGame.Shows("BakingEventExchange(Clone)"));

            // One cake short of a full set in every group, so the level's cake completes one.
            BakeActivityUserModel cakes = Singleton<ActivityManager>.Instance.GetUserModel<BakeActivityUserModel>(ActivityType.HappyCooking);
            for (int group = 1; group <= 5; group++)
            {
                cakes.AddCakeCount(group, BakeActivityConfig.Current.GetCakeCount(group) - 1);
            }
            int total = cakes.GetTotalCakeCount();
            int cash = Singleton<GameManager>.Instance.User.Cash;
            game.Do("tap NormalLevelButton");
            game.Do("wait 1");
            int coins = WinLevelOne(game, 3);
            Assert.Equal(total + 1, cakes.GetTotalCakeCount());

            // Back on the map the exchange box takes the cake and opens the full set's gift box.
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 2");
            int award = int.Parse(TestGame.Text("OpenGiftView(Clone)/Content/Awards/AwardItem(Clone)/Num"));
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 3");
            Assert.Equal(cash + coins + award, Singleton<GameManager>.Instance.User.Cash);
            game.Do("back");
            game.Do("wait 1");
            game.Do("tap BakeActivityEntry/Content");
            game.Do("wait 3");
            Assert.True(TestGame.Shows("BakingEventExchange(Clone)"));
            Assert.Equal(1, cakes.GetTotalRewardCount());
            Assert.Equal(cash + coins + award, Singleton<GameManager>.Instance.User.Cash);

            game.Do("wait 60");
            Assert.False(TestGame.Shows("BakingEventExchange(Clone)"));
            Assert.False(TestGame.Shows("BakeActivityEntry/Content"));
        }
    }

    [Fact]
    public void BalloonsOfAWinFillTheBarWhoseBoxPaysOnceAndTheRankPaysAtTheClose()
    {
        using (var game = SideColumnTests.OnTheMapWith("DailyEvent_Balloon_A", SideColumnTests.Now() - 72 * 3600 + 150))
        {
            Assert.Equal("<color=#009933>0</color>/30", TestGame.Text("BalloonActivityEntry/Content/BalloonEntryStatus1(Clone)/Icon/ProgressText"));
            game.Do("tap MapBalloon_House");
            game.Do("wait 1");
            Assert.True(TestGame.Shows("MapUIBalloonBox(Clone)/Content/BaseAwards"));
            game.Do("back");
            game.Do("wait 1");

            // One balloon short of the bar's box: the win's balloons fill it.
            BalloonActivityUserModel balloons = Singleton<ActivityManager>.Instance.GetUserModel<BalloonActivityUserModel>(ActivityType.DailyEvent_Balloon_A);
            balloons.bombCount = 29;
            int cash = Singleton<GameManager>.Instance.User.Cash;
            game.Do("tap PlayButton");
            game.Do("wait 1");
            int coins = WinLevelOne(game, 1);
            Assert.True(balloons.bombCount >= 30);
            OpenGift(game);
            Assert.Equal(cash + coins + 50, Singleton<GameManager>.Instance.User.Cash);
            Assert.True(TestGame.Shows("MapUIBalloonBox(Clone)/Content/Rank"));
            game.Do("back");
            game.Do("wait 1");
            Assert.Equal(cash + coins + 50, Singleton<GameManager>.Instance.User.Cash);

            // At the close the player, first of the ranking, gets the first rank's box.
            game.Do("wait 60");
            Assert.False(TestGame.Shows("BalloonActivityEntry/Content"));
            OpenGift(game);
            Assert.Equal(cash + coins + 50 + 200, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    /// <summary>
    /// Opens the gift box on show and takes what it holds.
    /// </summary>
    private static void OpenGift(TestGame game)
    {
        game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
        game.Do("wait 2");
        game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
        game.Do("wait 3");
    }
}
