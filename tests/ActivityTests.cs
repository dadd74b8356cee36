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
            Assert.True(award > 0);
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
}
