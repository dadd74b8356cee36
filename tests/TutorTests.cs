using QuabeRex;
using Xunit;

public class TutorTests
{
    /// <summary>
    /// TestGame.Text returns null when nothing is active at this path, so a missing hint fails the
    /// Assert.Equal instead of throwing.
    /// </summary>
    private const string Hint = "TutorLayer(Clone)/BottomPanel/Desc";

    [Fact]
    public void TheMapsFirstStepShowsItsHintAndPlayGoesOnToTheStartBoxsStep()
    {
        using (var game = new TestGame())
        {
            game.Do("wait 6");
            game.Do("tap ClaimButton");
            game.Do("wait 2");
            Assert.Equal("Tap Play to start your first level!", TestGame.Text(Hint));

            game.Do("tap PlayButton");
            game.Do("wait 1");

            Assert.True(TestGame.Shows("Startbox(Clone)"));
            Assert.Equal("Tap Play to start the level.", TestGame.Text(Hint));
        }
    }

    [Fact]
    public void TheGuidedSwapRefusesAnotherPairAndAcceptsItsOwn()
    {
        using (var game = LevelTests.InLevelOne())
        {
            Assert.Equal("Swap these two pieces to make a line of three!", TestGame.Text(Hint));
            // A pair other than the guided one: the target's count stays at 1 and no play is
            // counted.
            game.Do("swipe Element_2_0 right");
            game.Do("wait 2");
            Assert.Equal("1", TestGame.Text("Targets/Require1/Content/Num"));
            Assert.False(LevelController.Current.IsPlayCountAdded);

            // The guided pair: once the swap goes through, the play is counted and the hint moves
            // on to the next step.
            game.Do("swipe Element_6_7 up");
            game.Do("wait 3");
            Assert.True(LevelController.Current.IsPlayCountAdded);
            Assert.Equal("Bring the item down to the bottom to win the level.", TestGame.Text(Hint));

            // Tapping the layer closes it, so Shows finds nothing at its path.
            game.Do("tap TutorLayer(Clone)");
            Assert.False(TestGame.Shows("TutorLayer(Clone)"));
        }
    }

    /// <summary>
    /// A step of the level left before its swap ends with the level, so the map's step shows again.
    /// </summary>
    [Fact]
    public void LeavingLevelOneDuringItsStepShowsTheMapsHintAgain()
    {
        using (var game = LevelTests.InLevelOne())
        {
            // The level is left through the settings panel's exit button, before the guided swap
            // is made.
            game.Do("tap BtSetting");
            game.Do("wait 1");
            game.Do("tap BtExit");
            game.Do("wait 8");

            Assert.True(Singleton<GameManager>.Instance.isMapScene());
            Assert.Equal("Tap Play to start your first level!", TestGame.Text(Hint));
        }
    }
}
