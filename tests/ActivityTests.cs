/*
 * End-to-end tests for the game's timed activities, driven through TestGame with "tap" commands on
 * object paths and "wait" commands in seconds of game time. Most tests open an activity with
 * SideColumnTests.OnTheMapWith, using ENDING as its start so only 200 seconds remain. They then
 * check the entry's countdown, win level one through WinLevelOne, and compare the activity's user
 * model and the player's cash. Finally they wait past the end and expect the period to be Closed
 * and the entry gone. WinLevelOne needs a level's start box already shown, and it sets the static
 * _levelLog that the decor test reads afterwards.
 */
using QuabeRex;
using UnityEngine.Purchasing;
using System.Text.RegularExpressions;
using Xunit;

public class ActivityTests
{
    /// <summary>
    /// An activity of the schedule is open 72 hours; one started this long ago has 200 seconds
    /// left: time for a level and then for its end.
    /// </summary>
    private const long ENDING = 72 * 3600 - 200;

    /// <summary>
    /// The log of the level WinLevelOne won last.
    /// </summary>
    private static LevelLog _levelLog;

    /// <summary>
    /// Read through the GameManager singleton on every access, so each assertion sees the current
    /// session's user rather than a copy taken earlier.
    /// </summary>
    private static UserModel User
    {
        get { return Singleton<GameManager>.Instance.User; }
    }

    /// <summary>
    /// Asks the ActivityManager singleton for the activity's model each time, so a value read after
    /// a win reflects what the level end wrote.
    /// </summary>
    private static T Model<T>(ActivityType type) where T : ActivityUserModel
    {
        return Singleton<ActivityManager>.Instance.GetUserModel<T>(type);
    }

    /// <summary>
    /// Level 1 from its start box, won through the tutorial's swaps, up to the win box left with
    /// its continue tap; the coins the player has once the level is won.
    /// </summary>
    private static int WinLevelOne(TestGame game)
    {
        // The one-second wait lets the start box finish opening before its play button is tapped.
        game.Do("wait 1");
        game.Do("tap Startbox(Clone)/Content/PlayButton");
        game.Do("wait 8");
        LevelTests.WinTheTutorialLevel(game);
        // Taken while the level controller is still current, before the continue tap leaves the
        // level.
        _levelLog = LevelController.Current.levelLog;
        // Cash is read before the continue tap, so anything paid after leaving the level (gift
        // boxes, activity rewards) is excluded from the returned value. Callers rely on this to
        // measure those payments separately.
        int cash = User.Cash;
        game.Do("tap StarAwards(Clone)/Content/ContinueButton");
        game.Do("wait 6");
        return cash;
    }

    /// <summary>
    /// Watches the cutscene playing to its end, tapping on through each line of its dialogue.
    /// </summary>
    internal static void WatchCutscene(TestGame game)
    {
        // At most ten taps, so a closeup that never closes ends the loop instead of hanging the
        // test. When no closeup is shown, the loop does nothing.
        for (int i = 0; i < 10 && TestGame.Shows("Closeup/Content"); i++)
        {
            game.Do("tap Closeup/Content");
            game.Do("wait 2");
        }
    }

    /// <summary>
    /// Opens the gift boxes shown one after the other and takes their awards.
    /// </summary>
    private static void TakeGifts(TestGame game)
    {
        while (TestGame.Shows("OpenGiftView(Clone)"))
        {
            // Each gift box takes two continue taps, the first to open it and the second to take
            // its awards. The loop ends once no box is left.
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 3");
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 3");
        }
    }

    [Fact]
    public void SnowballScoresAWinAndPaysTheRankAwardOnceWhenItsTimeIsUp()
    {
        using (var game = SideColumnTests.OnTheMapWith("SnowballEvent", SideColumnTests.Now() - ENDING))
        {
            // With 200 seconds left, which is 3 minutes 20 seconds, the entry's text must read 03
            // followed by two digits of seconds.
            Assert.Matches(new Regex(@"^03:\d\d$"), TestGame.Text("SnowBallActivityEntry/Content/SnowBallEntry(Clone)/Text"));
            game.Do("tap SnowBallActivityEntry/Content");
            game.Do("wait 1");
            game.Do("tap SnowBallNotice(Clone)/Content/PlayButton");
            WinLevelOne(game);
            // The snowball activity replaces the win box's title. This check runs before the
            // continue tap that WinLevelOne stopped short of.
            Assert.Equal("Great throw!", TestGame.Text("LevelWinSnowBall/Title"));
            game.Do("tap StarAwards(Clone)/Content/ContinueButton");
            game.Do("wait 8");
            // A single win gives the snowball score 30, and the entry shows the same gain.
            Assert.Equal(30, Model<SnowBallActivityUserModel>(ActivityType.SnowballEvent).playerScore);
            Assert.Equal("+30", TestGame.Text("SnowBallEntry(Clone)/Snow/Text"));

            // This wait, together with the time the level already used, carries the clock past the
            // 200 seconds left. That ends the activity and shows its rank box.
            game.Do("wait 120");
            Assert.Equal("1", TestGame.Text("MapUISnowBallBox(Clone)/Content/Rank"));
            int cash = User.Cash;
            game.Do("tap CollectButton");
            game.Do("wait 3");
            TakeGifts(game);

            // Rank 1 pays 100 coins, counted from the cash read just before the collect tap.
            // Collecting after the period is Closed would show up as a different total.
            Assert.Equal(cash + 100, User.Cash);
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.SnowballEvent));
            Assert.False(TestGame.Shows("SnowBallActivityEntry/Content"));
            Assert.False(TestGame.Shows("MapUISnowBallBox(Clone)"));
        }
    }

    [Fact]
    public void TheToyCarRaceCountsAWinsPillowsPaysEachReachedAwardOnceAndEndsWithTheRace()
    {
        using (var game = SideColumnTests.OnTheMapWith("ToyCarEvent", SideColumnTests.Now() - ENDING))
        {
            // This activity puts its countdown on the first icon of its entry rather than on a
            // clone of an entry prefab.
            Assert.Matches(new Regex(@"^03:\d\d$"), TestGame.Text("ToyCarRacingActivityEntry/Content/0/Icon/Text"));
            WatchCutscene(game);
            game.Do("tap ToyCarRacing_Start(Clone)/Content/CloseButton");
            game.Do("wait 1");
            game.Do("tap MapToyCar_House");
            game.Do("wait 1");
            game.Do("tap ToyCarRacing_Start(Clone)/Content/JoinButton");
            game.Do("wait 1");
            game.Do("tap Car1");
            game.Do("tap ToyCarRacing_Choose(Clone)/Content/JoinButton");
            game.Do("wait 2");
            Assert.Equal("Red Rocket", TestGame.Text("ToyCarRacing_Joined(Clone)/Content/Names/Name1/Text"));
            // 20 pieces before: the win reaches the second award too, whose box follows the first's.
            Model<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent).score = 20;
            game.Do("tap StartButton");
            int cash = WinLevelOne(game);
            game.Do("wait 4");

            ToyCarRacingActivityUserModel race = Model<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
            // The score must rise above the 20 set before the level for the later award checks to
            // mean anything.
            Assert.True(race.score > 0);
            Assert.Equal(race.score.ToString(), TestGame.Text("ToyCarRacing_Main(Clone)/Content/Score"));
            // Every rival racer's portrait path has to point into the game's portrait folder.
            Assert.All(race.npcs, npc => Assert.StartsWith("Assets/Art/AbResources/Activity/FacebookHeadPortrait/", npc.headPicPath));
            TakeGifts(game);
            int awarded = 0;
            // For each of the first three awards: a state of 2 in awardsGotLog means reached and
            // paid, and 0 means not reached. For example, an award needing 20 pieces is reached
            // with a score of 20 or more, and its diamond count is then added to the expected
            // cash.
            for (int i = 0; i < 3; i++)
            {
                ToyCarActivityConfig.PersonalAwardsConf award = race.personalAwardConfs[i];
                Assert.Equal(race.score >= award.score ? 2 : 0, race.awardsGotLog[i]);
                awarded += race.score >= award.score ? award.awards.Find(a => a.type == SysteItemType.Diamond).num : 0;
            }
            Assert.Equal(cash + awarded, User.Cash);
            // The gold counter on screen must agree with the model, not just the user's cash
            // field.
            Assert.Equal(User.Cash.ToString(), TestGame.Text("goldPropertyView/text"));

            // Reopening the race from its house must show the main view again without a new gift
            // box, and cash must stay put. Together these prove each award is paid only once.
            game.Do("tap ToyCarRacing_Main(Clone)/Content/CloseButton");
            game.Do("wait 1");
            game.Do("tap MapToyCar_House");
            game.Do("wait 3");
            Assert.True(TestGame.Shows("ToyCarRacing_Main(Clone)"));
            Assert.False(TestGame.Shows("OpenGiftView(Clone)"));
            Assert.Equal(cash + awarded, User.Cash);

            game.Do("tap ToyCarRacing_Main(Clone)/Content/CloseButton");
            // Waiting 130 seconds after the level runs past the remaining time, so the race ends
            // and its closing cutscene and gifts are handled next.
            game.Do("wait 130");
            WatchCutscene(game);
            TakeGifts(game);
            // The fourth entry of awardsGotLog must not be 1 once the race has ended.
            Assert.NotEqual(1, race.awardsGotLog[3]);
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.ToyCarEvent));
            Assert.False(TestGame.Shows("ToyCarRacingActivityEntry/Content"));
            Assert.False(TestGame.Shows("MapToyCar_House"));
        }
    }

    [Fact]
    public void QuittingWithTheToyCarsOnTheMapLogsNoException()
    {
        // The activity started only 60 seconds ago, so it is still open and its cars are on the
        // map at quit time. The game is not wrapped in using, because its Dispose is the step
        // under test.
        var game = SideColumnTests.OnTheMapWith("ToyCarEvent", SideColumnTests.Now() - 60);
        WatchCutscene(game);
        game.Do("tap ToyCarRacing_Start(Clone)/Content/CloseButton");
        game.Do("wait 1");
        game.Do("tap MapUINormal/PlayButton");
        WinLevelOne(game);
        game.Do("wait 4");
        Assert.True(TestGame.Shows("MapToyCar_House"));
        string exception = null;
        // Keeps only the first exception logged, with its stack trace, so the failure message
        // points at the earliest fault.
        UnityEngine.Application.LogCallback log = (condition, stackTrace, type) =>
        {
            if (type == UnityEngine.LogType.Exception)
            {
                exception = exception ?? condition + stackTrace;
            }
        };
        UnityEngine.Application.logMessageReceived += log;
        try
        {
            game.Dispose();
        }
        finally
        {
            // Unhooked in finally so the handler does not outlive this test even if Dispose
            // throws.
            UnityEngine.Application.logMessageReceived -= log;
        }
        Assert.Null(exception);
    }

    [Fact]
    public void ThePiggyBankSavesTenTimesAWinsCoinsAndItsBreakingStaysUnpaid()
    {
        using (var game = SideColumnTests.OnTheMapWith("DailyEvent_SaveMoney", SideColumnTests.Now() - ENDING))
        {
            Assert.Matches(new Regex(@"^03:\d\d$"), TestGame.Text("SaveMoneyActivityEntry/Content/Time"));
            game.Do("tap goldPropertyView");
            game.Do("wait 1");
            Assert.True(TestGame.Shows("savingPotItem/PigSpineParent/SaveMoneyPigSpine(Clone)"));
            // The shop lists the piggy bank item at two dollars while the activity runs.
            Assert.Equal("$2.00", TestGame.Text("Item1/BuyButton/Price"));
            game.Do("tap DiamondShop(Clone)/Content/CloseButton");
            game.Do("wait 1");
            int before = User.Cash;
            game.Do("tap MapUINormal/PlayButton");
            // Cash before the level subtracted from cash at the win gives the coins the level
            // paid. The pot must then hold ten times that amount.
            int coins = WinLevelOne(game) - before;
            game.Do("wait 4");
            SaveMoneyActivityUserModel pot = Model<SaveMoneyActivityUserModel>(ActivityType.DailyEvent_SaveMoney);
            Assert.Equal(coins * 10, pot.money);

            game.Do("tap SaveMoneyActivityEntry/Content");
            game.Do("wait 1");
            Assert.Equal(pot.money.ToString(), TestGame.Text("MapUISaveMoney(Clone)/Content/Progress/MoneyTip/Num"));
            Assert.Equal("Fill the piggy bank with the coins you win, then break it to keep them all!", TestGame.Text("MapUISaveMoney(Clone)/Content/Desc"));
            int cash = User.Cash;
            // No purchase was marked paid beforehand, so breaking the bank fails. Cash, pot money
            // and completion must all stay unchanged.
            game.Do("tap BuyBlue");
            game.Do("wait 1");
            game.Do("tap ConfirmBox(Clone)/Content/YesButton");
            game.Do("wait 3");
            Assert.Equal("The purchase did not go through.", TestGame.Text("PurchasePromptBox(Clone)/Content/FailedView"));
            Assert.Equal(cash, User.Cash);
            Assert.Equal(coins * 10, pot.money);
            Assert.False(pot.isCompleted);

            game.Do("tap PurchasePromptBox(Clone)/Content/OKButton");
            game.Do("wait 1");
            game.Do("tap MapUISaveMoney(Clone)/Content/CloseButton");
            game.Do("wait 120");
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.DailyEvent_SaveMoney));
            Assert.False(TestGame.Shows("SaveMoneyActivityEntry/Content"));
        }
    }

    [Fact]
    public void TheDecorHouseOpensWithItsKeyGainsAWinsInspirationAndEndsWithItsTime()
    {
        using (var game = SideColumnTests.OnTheMapWith("TimeLimitedDecor", SideColumnTests.Now() - ENDING))
        {
            // The start letter is shown only in some runs, so its key is taken only when it
            // appears.
            if (TestGame.Shows("TimeLimitedStartLetter(Clone)"))
            {
                Assert.Equal("A letter from the cottage", TestGame.Text("TimeLimitedStartLetter(Clone)/Content/Title"));
                game.Do("tap GetKeyButton");
                game.Do("wait 3");
            }
            Assert.Matches(new Regex(@"^03:\d\d$"), TestGame.Text("TimeLimitedDecorActivityEntry/Content/TimeLimitedEntry(Clone)/Text"));
            game.Do("tap TimeLimitedDecorActivityEntry/Content");
            game.Do("wait 1");
            Assert.Equal("The cottage", TestGame.Text("TimeLimitedRoomIntro(Clone)/Content/HouseName"));
            game.Do("tap TimeLimitedRoomIntro(Clone)/Content/GoButton");
            game.Do("wait 10");
            // Going to the cottage switches the user's map to house1, and the inspiration counter
            // starts at 0.
            Assert.Equal(MapType.house1, User.CurrentMap);
            Assert.Equal("0", TestGame.Text("TimeLimitedInspirationInfo(Clone)/Count"));

            game.Do("tap TimeLimitedUINormal/PlayButton");
            WinLevelOne(game);
            game.Do("wait 4");
            TimeLimitedDecorHouseUserDataModel house = User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            Assert.True(_levelLog.inspiration > 0);
            // The inspiration recorded in the last level's log is exactly what the house data
            // gained.
            Assert.Equal(_levelLog.inspiration, house.inspiration);
            Assert.Equal(MapType.house1, User.CurrentMap);
            Assert.Equal(house.inspiration.ToString(), TestGame.Text("TimeLimitedInspirationInfo(Clone)/Count"));

            game.Do("wait 120");
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.TimeLimitedDecor));
            // Once the period closes, the house's inspiration is reset to 0. Confirming the end
            // prompt then returns the user to the House map.
            Assert.Equal(0, house.inspiration);
            game.Do("tap TimeLimitedEndPromptPanel(Clone)/Content/ConfirmButton");
            game.Do("wait 10");
            Assert.Equal(MapType.House, User.CurrentMap);
            Assert.False(TestGame.Shows("TimeLimitedDecorActivityEntry/Content"));
        }
    }

    [Fact]
    public void TheValentineGiftStaysUnpaidUntilATestPaysItThenTheBirdBringsItsFirstDayOnce()
    {
        using (var game = SideColumnTests.OnTheMapWith("ValentineSale", SideColumnTests.Now() - ENDING))
        {
            const string gift = "com.matchington.mansion.valentinesday999";
            Assert.Matches(new Regex(@"^03:\d\d$"), TestGame.Text("ValentineSaleActivityEntry/Content/ValentineSale_Icon1(Clone)/Text"));
            game.Do("tap ValentineSaleActivityEntry/Content");
            game.Do("wait 1");
            int cash = User.Cash;
            game.Do("tap ValentineSale_BuyPopup(Clone)/Content/PurchaseButton");
            game.Do("wait 3");
            // The first purchase is not marked paid, so it fails and neither the gift flag nor the
            // bird's house appears.
            Assert.Equal("The purchase did not go through.", TestGame.Text("PurchasePromptBox(Clone)/Content/FailedView"));
            game.Do("tap PurchasePromptBox(Clone)/Content/OKButton");
            game.Do("wait 1");
            Assert.Equal(cash, User.Cash);
            Assert.False(BirdLoginController.Instance.GetUserModel().purchaseGift);
            Assert.False(TestGame.Shows("MapValentineBird_House"));

            // Both the store and the server check must be told to pay this one product. The
            // purchase goes through only for the gift's product id.
            StandardPurchasingModule.Instance().SetNextPurchasePaid(gift);
            game.ServerStandIn.SetNextCheckPaid(gift);
            game.Do("tap ValentineSaleActivityEntry/Content");
            game.Do("wait 1");
            game.Do("tap ValentineSale_BuyPopup(Clone)/Content/PurchaseButton");
            game.Do("wait 3");
            game.Do("tap PurchasePromptBox(Clone)/Content/OKButton");
            game.Do("wait 1");
            // The paid gift brings the bird's house. Its cutscene, the love gift and a second
            // cutscene follow in that order.
            Assert.True(TestGame.Shows("MapValentineBird_House"));
            WatchCutscene(game);
            Assert.Equal("Love gift", TestGame.Text("OpenGiftView(Clone)/Content/Title"));
            TakeGifts(game);
            WatchCutscene(game);

            BirdLoginUserModel bird = BirdLoginController.Instance.GetUserModel();
            Assert.True(bird.purchaseGift);
            // Exactly one bird day has been collected, and cash rose by the sum shown.
            Assert.Equal(1, bird.HasGotNum());
            Assert.Equal(cash + 1600 + 20, User.Cash);
            // Buying the gift closes the sale at once, while the bird's own entry stays on the
            // map.
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.ValentineSale));
            Assert.False(TestGame.Shows("ValentineSaleActivityEntry/Content"));
            Assert.True(TestGame.Shows("BirdLoginEntry/Content"));
        }
    }

    [Fact]
    public void TheNewYearSaleShowsItsGiftWhoseBuyingStaysUnpaidAndEndsWithItsTime()
    {
        using (var game = SideColumnTests.OnTheMapWith("Feature_NewYear_Sale", SideColumnTests.Now() - ENDING))
        {
            Assert.Matches(new Regex(@"^03:\d\d$"), TestGame.Text("NewYearGiftEntry/Content/NewYearSaleEntry(Clone)/Text"));
            game.Do("tap NewYearGiftEntry/Content");
            game.Do("wait 1");
            // The sale's popup shows its price at five dollars.
            Assert.Equal("$5.00", TestGame.Text("NewYearSale_BuyPopup(Clone)/Content/PurchaseButton/Price"));
            int cash = User.Cash;
            game.Do("tap NewYearSale_BuyPopup(Clone)/Content/PurchaseButton");
            game.Do("wait 3");
            Assert.Equal("The purchase did not go through.", TestGame.Text("PurchasePromptBox(Clone)/Content/FailedView"));
            game.Do("tap PurchasePromptBox(Clone)/Content/OKButton");
            game.Do("wait 1");
            Assert.Equal(cash, User.Cash);

            // A 200-second wait alone covers all the time that was left, so the sale must be
            // Closed whatever the earlier steps took.
            game.Do("wait 200");
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.Feature_NewYear_Sale));
            Assert.False(TestGame.Shows("NewYearGiftEntry/Content"));
        }
    }
}
