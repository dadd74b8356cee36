using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using Xunit;

public class LevelGateTests
{
    /// <summary>
    /// In the given level through the map's play button and the start box, the save set as a player
    /// who has passed the levels before it would have it.
    /// </summary>
    private static TestGame InLevel(int level)
    {
        var game = new TestGame();
        game.Do("wait 6");
        game.Do("tap ClaimButton");
        game.Do("wait 2");
        Singleton<GameManager>.Instance.User.LevelStatus.Reset(level);
        game.Do("tap PlayButton");
        game.Do("wait 1");
        game.Do("tap Startbox(Clone)/Content/PlayButton");
        game.Do("wait 8");
        if (level == 1)
        {
            // The tutorial's guided swap and its goals hint come first.
            LevelTests.PlayTheGuidedSwap(game);
        }
        return game;
    }

    /// <summary>
    /// Swipes the first of the board's possible swaps that the filter takes, once the board takes a
    /// swap; false when none is taken.
    /// </summary>
    internal static bool SwipeOne(TestGame game, System.Predicate<SwapablePair> take)
    {
        for (int i = 0; i < 100 && !LevelController.Current.IsOperatable(); i++)
        {
            game.Do("wait 0.3");
        }
        List<SwapablePair> pairs = Engine.Instance.GetAllSwapablePairs(LevelController.Current.level.currentGrid.activeRange);
        SwapablePair pair = pairs.Find(take);
        if (pair == null)
        {
            return false;
        }
        CellModel a = pair.activeCell;
        CellModel b = pair.passiveCell;
        string way = b.row > a.row ? "up" : b.row < a.row ? "down" : b.col > a.col ? "right" : "left";
        game.Do("swipe Element_" + a.row + "_" + a.col + " " + way);
        game.Do("wait 0.3");
        return true;
    }

    /// <summary>
    /// Runs until the object at the path shows, then until its box has slid in.
    /// </summary>
    internal static void WaitFor(TestGame game, string path)
    {
        for (int i = 0; i < 40 && !TestGame.Shows(path); i++)
        {
            game.Do("wait 0.5");
        }
        game.Do("wait 2");
    }

    [Fact]
    public void WinningLevelSixUnlocksTheStripesWithItsPrompt()
    {
        using (var game = InLevel(6))
        {
            // The biggest match each time, as the pairs come sorted by what they clear.
            while (!LevelController.Current.level.isComplete && LevelController.Current.level.moves > 0 && SwipeOne(game, pair => true))
            {
            }
            Assert.True(LevelController.Current.level.isComplete);
            game.Do("wait 60");
            game.Do("tap StarAwards(Clone)/Content/ContinueButton");
            game.Do("wait 8");

            Assert.True(Singleton<GameManager>.Instance.isMapScene());
            Assert.Equal("Stripes", TestGame.Text("PropClaimBox(Clone)/Content/Name"));
            Assert.Equal("x1", TestGame.Text("PropClaimBox(Clone)/Content/Count"));
            game.Do("tap PropClaimBox(Clone)/Content/ClaimButton");
            game.Do("wait 1");
            Assert.False(TestGame.Shows("PropClaimBox(Clone)"));
        }
    }

    [Fact]
    public void LevelThreeShowsItsVideoTutorialBeforePlay()
    {
        using (var game = InLevel(3))
        {
            Assert.Equal("Umbrellas open when you match next to them.", TestGame.Text("ObstaclesIntroducePanel(Clone)/Content/Des"));
            Assert.False(LevelController.Current.IsOperableBasically());

            game.Do("wait 4");
            game.Do("tap ObstaclesIntroducePanel(Clone)/Content/ContinueButton");
            game.Do("wait 2");

            Assert.False(TestGame.Shows("ObstaclesIntroducePanel(Clone)"));
            Assert.True(LevelController.Current.IsOperatable());
        }
    }

    [Fact]
    public void TheFirstOutOfMovesOfferCostsNinetyCoinsAndTheNextOneHundredFifty()
    {
        using (var game = InLevel(1))
        {
            // Level 1's unicorn sits in the left column; plain swaps in the block on the right never
            // move it, so the moves run out.
            System.Predicate<SwapablePair> away = pair => pair.type < SwapType.Color && pair.activeCell.col >= 3 && pair.passiveCell.col >= 3;
            while (LevelController.Current.level.moves > 0 && SwipeOne(game, away))
            {
            }
            WaitFor(game, "Add5(Clone)/Content/Add5Button/Cost");
            Assert.Equal("90", TestGame.Text("Add5(Clone)/Content/Add5Button/Cost"));
            int cash = Singleton<GameManager>.Instance.User.Cash;

            game.Do("tap Add5(Clone)/Content/Add5Button");
            game.Do("wait 3");
            Assert.Equal(cash - 90, Singleton<GameManager>.Instance.User.Cash);
            Assert.Equal(5, LevelController.Current.level.moves);
            while (LevelController.Current.level.moves > 0 && SwipeOne(game, away))
            {
            }
            WaitFor(game, "Add5(Clone)/Content/Add5Button/Cost");
            Assert.Equal("150", TestGame.Text("Add5(Clone)/Content/Add5Button/Cost"));
        }
    }

    [Fact]
    public void EveryBoosterInTheBarIsUsedOnTheBoardFromItsSlot()
    {
        using (var game = InLevel(13))
        {
            UserModel user = Singleton<GameManager>.Instance.User;
            string[] slots = { "Spoon", "Cross", "ColorBomb" };
            for (int i = 0; i < slots.Length; i++)
            {
                Assert.Equal("1", TestGame.Text("LevelBottomBar/" + slots[i] + "/numBg/numText"));
                int left = int.Parse(TestGame.Text("Targets/Require1/Content/Num"));

                game.Do("tap LevelBottomBar/" + slots[i]);
                game.Do("tap Element_4_" + (i + 3));
                game.Do("wait 8");

                Assert.Equal(0, user.GetProp((PropsType)(i + 1), true));
                Assert.True(TestGame.Shows("LevelBottomBar/" + slots[i] + "/plusIcon"));
                Assert.True(int.Parse(TestGame.Text("Targets/Require1/Content/Num")) < left);
            }

            game.Do("tap LevelBottomBar/Add5Moves");
            game.Do("wait 3");

            Assert.Equal(33, LevelController.Current.level.moves);
            // The moves counter turns to the new count at once, not at the next swap.
            Assert.Equal("2_3", Host.Player.Find("MovesPanel/Tens").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name);
            Assert.Equal(0, user.GetProp(PropsType.Add5Moves, true));
        }
    }

    [Fact]
    public void TheRobotShownFromTheTesterPanelPlaysALevelToItsEnd()
    {
        using (var game = InLevel(1))
        {
            // Behind the cheat authorisation: the panel opens as its entry opens it, and the robot
            // button runs the handler its listener calls.
            PopupPanelManager.Current.ShowCheatBox();
            game.Do("wait 1");
            CheatPanel panel = Object.FindObjectOfType<CheatPanel>();
            foreach (UnityEngine.UI.Text label in panel.GetComponentsInChildren<UnityEngine.UI.Text>())
            {
                if (label.text.Contains("LEVEL ROBOT"))
                {
                    panel.onButtonClick(label.transform.parent.gameObject);
                }
            }
            game.Do("tap CheatPanel(Clone)/Content/CloseButton");
            game.Do("wait 1");
            Assert.Equal("PLAY", TestGame.Text("LevelRobot/Root/PlayOrStop/Text"));

            game.Do("tap LevelRobot/Root/PlayOrStop");
            LevelModel level = LevelController.Current.level;
            for (int i = 0; i < 300 && !level.isComplete && level.moves > 0; i++)
            {
                game.Do("wait 0.5");
            }

            Assert.True(level.isComplete || level.moves == 0);
            Assert.Equal("STOP", TestGame.Text("LevelRobot/Root/PlayOrStop/Text"));
        }
    }
}
