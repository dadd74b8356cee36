using QuabeRex;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// From the home map of a new user into level 1 through the start box, as the tutorial's
    /// hints on the map and in the start box point.
    /// </summary>
    internal static TestGame InLevelOne()
    {
        var game = new TestGame();
        game.Do("wait 6");
        game.Do("tap ClaimButton");
        game.Do("wait 2");
        return IntoTheNextLevel(game);
    }

    /// <summary>
    /// From the home map into the next level to play through the start box.
    /// </summary>
    internal static TestGame IntoTheNextLevel(TestGame game)
    {
        game.Do("tap PlayButton");
        game.Do("wait 1");
        game.Do("tap Startbox(Clone)/Content/PlayButton");
        game.Do("wait 8");
        Assert.True(Singleton<GameManager>.Instance.isLevelScene());
        return game;
    }

    /// <summary>
    /// Level 1 of a new user, just started: the tutorial's guided swap, then, once the refills have
    /// stopped matching, its hint on the goals tapped away.
    /// </summary>
    internal static void PlayTheGuidedSwap(TestGame game)
    {
        game.Do("swipe Element_6_7 up");
        game.Do("wait 3");
        for (int i = 0; i < 20 && Engine.Instance.isRoundRunning; i++)
        {
            game.Do("wait 1");
        }
        game.Do("wait 1");
        if (TestGame.Shows("TutorLayer(Clone)"))
        {
            game.Do("tap TutorLayer(Clone)");
        }
    }

    /// <summary>
    /// Level 1 of a new user won from its start: the guided swap, then, once the board takes a swap,
    /// the one that brings the item down; the win box is left open.
    /// </summary>
    internal static void WinTheTutorialLevel(TestGame game)
    {
        PlayTheGuidedSwap(game);
        for (int i = 0; i < 100 && !LevelController.Current.IsOperatable(); i++)
        {
            game.Do("wait 0.3");
        }
        game.Do("swipe Element_2_0 right");
        game.Do("wait 60");
    }

    [Fact]
    public void WinningLevelOneRewardsAndOpensTheNextLevelOnTheMap()
    {
        using (var game = InLevelOne())
        {
            int cash = Singleton<GameManager>.Instance.User.Cash;
            Assert.Equal("1", TestGame.Text("Targets/Require1/Content/Num"));

            WinTheTutorialLevel(game);
            Assert.True(TestGame.Shows("StarAwards(Clone)"));
            game.Do("tap StarAwards(Clone)/Content/ContinueButton");
            game.Do("wait 8");

            Assert.True(Singleton<GameManager>.Instance.isMapScene());
            Assert.Equal("2", TestGame.Text("MapUINormal/levelLabel"));
            Assert.True(Singleton<GameManager>.Instance.User.Cash > cash);
        }
    }

    [Fact]
    public void QuittingAfterAMoveCostsALife()
    {
        using (var game = InLevelOne())
        {
            game.Do("swipe Element_6_7 up");
            game.Do("wait 3");
            game.Do("tap BtSetting");
            game.Do("wait 1");
            game.Do("tap BtExit");
            game.Do("wait 1");
            Assert.Equal("You will lose a life if you quit now.", TestGame.Text("QuitConfirm(Clone)/Content/Message"));

            game.Do("tap QuitButton");
            game.Do("wait 8");

            Assert.True(Singleton<GameManager>.Instance.isMapScene());
            Assert.Equal("1", TestGame.Text("MapUINormal/levelLabel"));
            Assert.Equal("4", UserInfo.Current.energyPropertyView.energyCountText.text);
        }
    }
}
