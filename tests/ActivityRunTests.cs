/*
 * End-to-end tests drive timed map events through TestGame's text commands: "tap" on a scene path,
 * "wait" with a number, and "back". They read labels with TestGame.Text and check the player's
 * cash and each event's user model from ActivityManager. Each test opens a game with
 * SideColumnTests.OnTheMapWith, passing the event and a start time relative to
 * SideColumnTests.Now(). That start time decides whether a later long wait goes past the event's
 * close. WinLevelOne is the shared path into and out of a level. Cash is compared against a value
 * read before the steps, so each reward is checked to land exactly once.
 */
using System;
using System.Text.RegularExpressions;
using QuabeRex;
using Xunit;

public class ActivityRunTests
{
    /// <summary>
    /// Plays level 1, or an event's level of the same layout, from its start box (already open) to
    /// the win, and goes on from the win box, which waits for the given number of taps. Returns the
    /// coins the win box shows.
    /// </summary>
    internal static int WinLevelOne(TestGame game, int taps, string playButton = "Startbox(Clone)/Content/PlayButton")
    {
        game.Do("tap " + playButton);
        // Eight seconds let the level scene load, which the next assertion requires.
        game.Do("wait 8");
        Assert.True(Singleton<GameManager>.Instance.isLevelScene());
        LevelTests.WinTheTutorialLevel(game);
        // The coins are read before any continue tap, while the win box still shows its reward
        // label.
        int coins = int.Parse(TestGame.Text("StarAwards(Clone)/Content/Reward/Coin/Label"));
        // Each tap gets three seconds, so the box's next step is shown before the next tap. A
        // count lower than the box expects leaves the player off the map, and the check at the end
        // fails.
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
        // The start is 72 hours minus 150 seconds before now. That puts the entry's timer in the
        // range the regex takes, 02:10 to 02:39, so a later wait of 60 seconds, added to the steps
        // before it, goes past the close.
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
            // The total is read after the setup, so the check after the win picks out exactly the
            // one cake the level adds.
            int total = cakes.GetTotalCakeCount();
            int cash = Singleton<GameManager>.Instance.User.Cash;
            game.Do("tap NormalLevelButton");
            game.Do("wait 1");
            int coins = WinLevelOne(game, 3);
            Assert.Equal(total + 1, cakes.GetTotalCakeCount());

            // Back on the map the exchange box takes the cake and opens the full set's gift box.
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 2");
            // The first continue tap opens the gift, and the award's amount is read from its first
            // item before the second tap takes it.
            int award = int.Parse(TestGame.Text("OpenGiftView(Clone)/Content/Awards/AwardItem(Clone)/Num"));
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 3");
            // Cash is the amount before the level, plus the win's coins, plus the full set's
            // award.
            Assert.Equal(cash + coins + award, Singleton<GameManager>.Instance.User.Cash);
            game.Do("back");
            game.Do("wait 1");
            game.Do("tap BakeActivityEntry/Content");
            game.Do("wait 3");
            // The exchange box is opened again and reads a reward count of 1 with unchanged cash,
            // so reopening does not pay the set a second time.
            Assert.True(TestGame.Shows("BakingEventExchange(Clone)"));
            Assert.Equal(1, cakes.GetTotalRewardCount());
            Assert.Equal(cash + coins + award, Singleton<GameManager>.Instance.User.Cash);

            // This wait goes past the event's end, so both the exchange box and the map entry must
            // be gone.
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
            // The progress label shows 0 of 30 inside colour markup. The box sits at 30, which is
            // why the setup below uses 29.
            Assert.Equal("<color=#009933>0</color>/30", TestGame.Text("BalloonActivityEntry/Content/BalloonEntryStatus1(Clone)/Icon/ProgressText"));
            // Tapping the map's balloon house opens the event box on its base awards before
            // anything is earned.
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
            // The check is at least 30, not exactly 30, since a win may bring more than one
            // balloon.
            Assert.True(balloons.bombCount >= 30);
            OpenGift(game);
            // The bar's box pays 50 coins on top of the win's coins.
            Assert.Equal(cash + coins + 50, Singleton<GameManager>.Instance.User.Cash);
            Assert.True(TestGame.Shows("MapUIBalloonBox(Clone)/Content/Rank"));
            game.Do("back");
            game.Do("wait 1");
            // Cash is unchanged after leaving the box, so the bar's box paid only once.
            Assert.Equal(cash + coins + 50, Singleton<GameManager>.Instance.User.Cash);

            // At the close the player, first of the ranking, gets the first rank's box.
            game.Do("wait 60");
            Assert.False(TestGame.Shows("BalloonActivityEntry/Content"));
            OpenGift(game);
            // The first rank's box adds 200 coins to what the bar's box already paid.
            Assert.Equal(cash + coins + 50 + 200, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    /// <summary>
    /// On an event's own map (its entry leads there), two wins into the first stage: the tap on its
    /// map object shows the stage's status, the next win (from the given start box) completes the
    /// stage, whose box pays once, and at its end the event says so and sends the player home,
    /// without its entry. points are the wins it counts.
    /// </summary>
    private static void WinTheFirstStage(TestGame game, string entry, string map, string statusTap, string status, string playButton,
        Func<int> points, string endMessage)
    {
        game.Do("tap " + entry);
        game.Do("wait 8");
        // The callers preset two wins, so the play button shows the first stage's third level.
        Assert.Equal("1-3", TestGame.Text(map + "/PlayButton/Level"));
        game.Do("tap " + statusTap);
        game.Do("wait 1");
        // The status box counts those two preset wins out of the stage's three.
        Assert.Equal("2/3", TestGame.Text(status + "/Content/Progress/Label"));
        game.Do("back");
        game.Do("wait 1");

        int cash = Singleton<GameManager>.Instance.User.Cash;
        game.Do("tap " + map + "/PlayButton");
        game.Do("wait 1");
        int coins = WinLevelOne(game, 2, playButton);
        // The win raises the caller's counter from 2 to 3, which completes the stage.
        Assert.Equal(3, points());
        OpenGift(game);
        // The stage's box pays 100 coins beyond the win's coins.
        Assert.Equal(cash + coins + 100, Singleton<GameManager>.Instance.User.Cash);
        // With the stage complete, the play button moves on to the first level of stage two.
        Assert.Equal("2-1", TestGame.Text(map + "/PlayButton/Level"));

        // This wait goes past the event's end set by the caller's start time, so the end alert
        // appears.
        game.Do("wait 100");
        Assert.Equal(endMessage, TestGame.Text("Alert_OK(Clone)/Content/Message"));
        game.Do("tap Alert_OK(Clone)/Content/OKButton");
        game.Do("wait 8");
        Assert.True(TestGame.Shows("MapUINormal"));
        Assert.False(TestGame.Shows(entry));
        // Cash still matches the earlier total, so the stage box did not pay again on the way
        // home.
        Assert.Equal(cash + coins + 100, Singleton<GameManager>.Instance.User.Cash);
    }

    [Fact]
    public void TheBeachPartyAndHalloweenMapsCountAWinPayAStageOnceAndClose()
    {
        using (var game = SideColumnTests.OnTheMapWith("Summer_Event_A", SideColumnTests.Now() - 72 * 3600 + 200))
        {
            Assert.Matches(new Regex(@"^0[23]:\d\d$"), TestGame.Text("BeachActivityEntry/Content/BeachPartyEntryIcon(Clone)/Time"));
            BeachActivityUserModel beach = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A);
            // Two wins preset, so the next win is the stage's third.
            beach.winCount = 2;
            WinTheFirstStage(game, "BeachActivityEntry/Content", "MapUIBeachParty_Normal", "SandcastleA", "BeachParty_StatusBox(Clone)",
                "Startbox(Clone)/Content/PlayButton", () => beach.winCount, "Time is up! The beach party is over.");
        }
        using (var game = SideColumnTests.OnTheMapWith("Halloween_Event_A", SideColumnTests.Now() - 72 * 3600 + 200))
        {
            Assert.Matches(new Regex(@"^0[23]:\d\d$"), TestGame.Text("HalloweenActivityEntry/Content/HalloweenEventEntry(Clone)/Text"));
            HalloweenActivityUserModel halloween = Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
            halloween.winCount = 2;
            // Halloween's status and the points check read totalWinCount, so both counters are set
            // to 2.
            halloween.totalWinCount = 2;
            // Halloween starts its level from its own pre-level popup rather than the normal start
            // box.
            WinTheFirstStage(game, "HalloweenActivityEntry/Content", "MapUIHalloween_Normal", "MapUIHalloween_Normal/Progress", "HalloweenAwardBox(Clone)",
                "HalloweenPreLevelPopup(Clone)/Content/PlayButton", () => halloween.totalWinCount, "Time is up! Halloween is over.");
        }
    }

    [Fact]
    public void TheBoardGameRollsForAWinPaysTheCellItStopsOnOnceAndCloses()
    {
        using (var game = SideColumnTests.OnTheMapWith("BoardGame", SideColumnTests.Now() - 72 * 3600 + 200))
        {
            // CheatPanel.gameBoardRoolNum is static, so the finally block resets it even on
            // failure; otherwise the forced roll would carry into other tests.
            try
            {
                Assert.Matches(new Regex(@"^0[23]:\d\d$"), TestGame.Text("BoardGameActivityEntry/Content/BoardGameEventEntry(Clone)/Time"));
                game.Do("tap MapBoardGame_House");
                game.Do("wait 1");
                // The board starts with one roll in hand.
                Assert.Equal("1", TestGame.Text("BoardGameMain(Clone)/Content/RollButton/Count"));
                game.Do("back");
                game.Do("wait 1");
                Assert.False(TestGame.Shows("BoardGameMain(Clone)"));

                // A win gives a roll; back on the map the board shows by itself.
                game.Do("tap PlayButton");
                game.Do("wait 1");
                // The coins WinLevelOne returns are not needed here. The win adds a second roll,
                // making the count 2.
                WinLevelOne(game, 1);
                Assert.Equal("2", TestGame.Text("BoardGameMain(Clone)/Content/RollButton/Count"));

                // Two steps stop the piece on the coins' cell, which pays once.
                int cash = Singleton<GameManager>.Instance.User.Cash;
                // Forcing the roll to 2 moves the piece onto the cell that the next assertions
                // read.
                CheatPanel.gameBoardRoolNum = 2;
                game.Do("tap BoardGameMain(Clone)/Content/RollButton");
                game.Do("wait 8");
                Assert.Equal("50", TestGame.Text("Cell3/BoardGameActivitySystemAwardItemView/Num"));
                // That cell's 50 coins are paid once, on landing.
                Assert.Equal(cash + 50, Singleton<GameManager>.Instance.User.Cash);
                game.Do("back");
                game.Do("wait 1");
                game.Do("tap BoardGameActivityEntry/Content");
                game.Do("wait 1");
                // Leaving and reopening the board through its entry leaves cash unchanged.
                Assert.Equal(cash + 50, Singleton<GameManager>.Instance.User.Cash);

                // The last roll reaches the end of the board; at its time the event closes.
                CheatPanel.gameBoardRoolNum = 5;
                game.Do("tap BoardGameMain(Clone)/Content/RollButton");
                game.Do("wait 8");
                BoardGameActivityUserModel board = Singleton<ActivityManager>.Instance.GetUserModel<BoardGameActivityUserModel>(ActivityType.BoardGame);
                Assert.Equal(BoardStep.Done, board.Step);
                game.Do("back");
                // The hundred-second wait goes past the event's end. WatchCutscene then gets
                // through the closing scene before the checks that the entry and house are gone.
                game.Do("wait 100");
                ActivityTests.WatchCutscene(game);
                Assert.False(TestGame.Shows("BoardGameActivityEntry/Content"));
                Assert.False(TestGame.Shows("MapBoardGame_House"));
            }
            finally
            {
                CheatPanel.gameBoardRoolNum = 0;
            }
        }
    }

    [Fact]
    public void TheBoardGameClosesAtItsTimeWithThePieceShortOfTheEndAndRollsInHand()
    {
        // The start leaves only about 40 seconds before the end, so the 60-second wait closes the
        // event even with three rolls still unused.
        using (var game = SideColumnTests.OnTheMapWith("BoardGame", SideColumnTests.Now() - 72 * 3600 + 40))
        {
            Singleton<ActivityManager>.Instance.GetUserModel<BoardGameActivityUserModel>(ActivityType.BoardGame).RollCount = 3;
            game.Do("wait 60");
            ActivityTests.WatchCutscene(game);
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.BoardGame));
            Assert.False(TestGame.Shows("BoardGameActivityEntry/Content"));
        }
    }

    /// <summary>
    /// In level 1's layout, swaps that leave its unicorn alone use up the moves; the event's own
    /// out-of-moves box then shows its offer, which is declined.
    /// </summary>
    private static void RunOutOfMovesAndDecline(TestGame game, string box)
    {
        LevelTests.PlayTheGuidedSwap(game);
        // The loop only swipes plain swaps below SwapType.Color with both cells in column 3 or
        // above. Its body is empty because SwipeOne makes the swipe, and a false result ends the
        // loop when no such swap is left.
        while (LevelController.Current.level.moves > 0 && LevelGateTests.SwipeOne(game, pair => pair.type < SwapType.Color && pair.activeCell.col >= 3 && pair.passiveCell.col >= 3))
        {
        }
        // WaitFor lets the out-of-moves box appear before its close button is tapped.
        LevelGateTests.WaitFor(game, box + "/Content/CloseButton");
        Assert.Equal("+5", TestGame.Text(box + "/Content/Add5Info/Icon/Num"));
        game.Do("tap " + box + "/Content/CloseButton");
        game.Do("wait 3");
    }

    [Fact]
    public void OutOfMovesTheChristmasBoxEndsTheLevelWhenDeclinedAndHalloweensSellsFiveMovesAfterItsPrompt()
    {
        // The event started ten minutes ago, so it is running throughout the level.
        using (var game = SideColumnTests.OnTheMapWith("ChristmasLogin", SideColumnTests.Now() - 600))
        {
            game.Do("tap MapUINormal/PlayButton");
            game.Do("wait 1");
            game.Do("tap Startbox(Clone)/Content/PlayButton");
            game.Do("wait 8");
            RunOutOfMovesAndDecline(game, "ChristmasLoginAdd5(Clone)");
            // After the Christmas box is declined, the level ends with no further prompt and
            // returns to the map.
            game.Do("wait 5");
            Assert.True(Singleton<GameManager>.Instance.isMapScene());
        }
        using (var game = SideColumnTests.OnTheMapWith("Halloween_Event_A", SideColumnTests.Now() - 600))
        {
            HalloweenActivityUserModel halloween = Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
            // Two wins are preset so the Halloween map lets the level be played.
            halloween.winCount = 2;
            game.Do("tap HalloweenActivityEntry/Content");
            game.Do("wait 8");
            game.Do("tap MapUIHalloween_Normal/PlayButton");
            game.Do("wait 1");
            game.Do("tap HalloweenPreLevelPopup(Clone)/Content/PlayButton");
            game.Do("wait 8");
            // In Halloween, declining the box leads to the attempts-lost popup rather than
            // straight to the map.
            RunOutOfMovesAndDecline(game, "Halloween_Add5(Clone)");

            // Its attempt prompt's keep playing goes back to the box, whose five moves cost 90 coins.
            int cash = Singleton<GameManager>.Instance.User.Cash;
            game.Do("tap Halloween_AttemptsLostPopup(Clone)/Content/KeepPlayingButton");
            game.Do("wait 2");
            game.Do("tap Halloween_Add5(Clone)/Content/Add5Button");
            game.Do("wait 3");
            // Buying the five moves takes the level from 0 moves to 5.
            Assert.Equal(5, LevelController.Current.level.moves);
            Assert.Equal(cash - 90, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    /// <summary>
    /// On the event's map with no tries left, its play button opens the buy box: three tries cost
    /// 60 coins; with fewer coins the box sends to the shop, whose purchase is not paid.
    /// </summary>
    private static void BuyTries(TestGame game, string map, string buyButton, Func<int> tries, Action<int> setTries)
    {
        // With no tries left, the play button opens the buy box instead of a level.
        setTries(0);
        int cash = Singleton<GameManager>.Instance.User.Cash;
        game.Do("tap " + map + "/PlayButton");
        game.Do("wait 1");
        game.Do("tap " + buyButton);
        game.Do("wait 2");
        Assert.Equal(3, tries());
        // The purchase gives three tries for 60 coins.
        Assert.Equal(cash - 60, Singleton<GameManager>.Instance.User.Cash);

        // The second pass goes through the shop, whose purchase fails. Tries stay at 0, and cash
        // stays at its value after the first purchase.
        setTries(0);
        game.Do("tap " + map + "/PlayButton");
        game.Do("wait 1");
        game.Do("tap " + buyButton);
        game.Do("wait 2");
        game.Do("tap Item1/BuyButton");
        game.Do("wait 3");
        Assert.Equal("The purchase did not go through.", TestGame.Text("PurchasePromptBox(Clone)/Content/FailedView"));
        Assert.Equal(0, tries());
        Assert.Equal(cash - 60, Singleton<GameManager>.Instance.User.Cash);
    }

    [Fact]
    public void ShovelsAndCandiesCostCoinsAndWithTooFewTheShopsPurchaseIsNotPaid()
    {
        using (var game = SideColumnTests.OnTheMapWith("Summer_Event_A", SideColumnTests.Now() - 60))
        {
            game.Do("tap BeachActivityEntry/Content");
            game.Do("wait 8");
            BeachActivityUserModel beach = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A);
            // The beach event's energyLeft serves as its tries.
            BuyTries(game, "MapUIBeachParty_Normal", "BeachParty_BuyShovel(Clone)/Content/OutOfEnergy/BuyButton", () => beach.energyLeft, n => beach.energyLeft = n);
        }
        using (var game = SideColumnTests.OnTheMapWith("Halloween_Event_A", SideColumnTests.Now() - 60))
        {
            game.Do("tap HalloweenActivityEntry/Content");
            game.Do("wait 8");
            HalloweenActivityUserModel halloween = Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
            BuyTries(game, "MapUIHalloween_Normal", "Halloween_BuyCandies(Clone)/Content/OutOfEnergy/BuyButton", () => halloween.energyLeft, n => halloween.energyLeft = n);
        }
    }

    /// <summary>
    /// Opens the gift box on show and takes what it holds.
    /// </summary>
    private static void OpenGift(TestGame game)
    {
        // The first tap opens the box and the second takes what it holds; the waits let each step
        // show.
        game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
        game.Do("wait 2");
        game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
        game.Do("wait 3");
    }
}
