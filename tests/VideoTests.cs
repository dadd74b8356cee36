using QuabeRex;
using Xunit;

public class VideoTests
{
    /// <summary>
    /// In level 5, the first level the video ads config opens ads at, of a player who got there and
    /// whose install-day wait for ads is over.
    /// </summary>
    private static TestGame InLevelFive()
    {
        // The callback changes the new player's data before the save is written, and the game then
        // starts from that save.
        string save = MailTests.SaveOfANewPlayer(user =>
        {
            user.LevelStatus.Reset(5);
            // Setting this to 0 ends the player's wait for ads.
            user.videoAdsModel._nextUnlockTimeGlobal = 0;
        });
        var game = new TestGame(save);
        game.Do("wait 6");
        return LevelTests.IntoTheNextLevel(game);
    }

    [Fact]
    public void AVideoOutOfMovesAddsFiveMoves()
    {
        using (var game = InLevelFive())
        {
            // Cash is kept so the test can show that the video, not cash, paid for the moves.
            int cash = Singleton<GameManager>.Instance.User.Cash;
            // With one move left, the swipe uses it up and the out-of-moves offer opens.
            LevelController.Current.level.moves = 1;
            game.Do("swipe Element_5_0 right");
            game.Do("wait 5");
            Assert.Equal("Watch a video", TestGame.Text("Add5(Clone)/Content/AdsButton/Text"));

            game.Do("tap Add5(Clone)/Content/AdsButton");
            game.Do("wait 8");

            Assert.False(TestGame.Shows("Add5(Clone)"));
            // One move used and five added gives 5.
            Assert.Equal(5, LevelController.Current.level.moves);
            Assert.Equal(cash, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    [Fact]
    public void TheInterstitialPlaysAfterALevelWinWhereTheConfigOpensAds()
    {
        using (var game = InLevelFive())
        {
            LevelController.Current.level.moves = 1;
            // Every target's eliminated count is set to what it requires, so the last move wins
            // the level.
            foreach (TargetModel target in LevelController.Current.level.targets)
            {
                target.numElim = target.numReq;
            }
            game.Do("swipe Element_5_0 right");
            game.Do("wait 20");
            game.Do("tap StarAwards(Clone)/Content/ContinueButton");
            game.Do("wait 8");

            Assert.Contains("ShowInterstitial AppLovin_LevelWin", AppLovin.RecordedCalls);
            Assert.True(Singleton<GameManager>.Instance.isMapScene());
        }
    }

    [Fact]
    public void NoInterstitialPlaysBeforeTheLevelTheConfigOpensAdsAt()
    {
        using (var game = LevelTests.InLevelOne())
        {
            // Level one comes before level five, where ads open, so winning it must not even
            // preload an interstitial.
            LevelTests.WinTheTutorialLevel(game);
            game.Do("tap StarAwards(Clone)/Content/ContinueButton");
            game.Do("wait 8");

            Assert.True(Singleton<GameManager>.Instance.isMapScene());
            Assert.DoesNotContain("PreloadInterstitial", AppLovin.RecordedCalls);
        }
    }
}
