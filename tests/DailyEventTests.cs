/*
 * Each test puts a new user on the home map with one scheduled activity whose start is set in the
 * past, then wins level 1 through the helper below. It checks the activity's map, box and
 * start-box texts and its reward through coins, boosters or unlimited-life seconds. After a long
 * wait it checks that the period reads Closed and the entry is hidden. Some tests also check that
 * the balance has not changed since the win, so closing pays nothing twice.
 */
using QuabeRex;
using Xunit;

/// <summary>
/// The Christmas login, find ducks, food truck and the two streak activities, each opened now by
/// the schedule for a new user: a win of level 1 counts for it, its reward lands once, and it
/// closes when its time is up.
/// </summary>
public class DailyEventTests
{
    /// <summary>
    /// Level 1 from the home map through the tutorial's swap to its win, and on from the win box
    /// with the given number of taps; the coins the level gave.
    /// </summary>
    private static int WinLevelOne(TestGame game, int taps = 1)
    {
        // The map's play button opens the start box, and the shared helper carries on from there
        // to the win.
        game.Do("tap PlayButton");
        game.Do("wait 1");
        // The returned coins are the level's own reward, so callers can tell them apart from the
        // activity's award when comparing cash.
        return ActivityRunTests.WinLevelOne(game, taps);
    }

    [Fact]
    public void ALuckyStreakWinPaysItsTierOnceAndTheNextStartBoxShowsTheStreak()
    {
        // The start is set 72 hours less 150 seconds before now, and the Closed checks after the
        // 120-second wait rely on the schedule's end falling within that span.
        using (var game = SideColumnTests.OnTheMapWith("DailyEvent_LuckyStreak", SideColumnTests.Now() - 72 * 3600 + 150))
        {
            // Read before the win so that the level's coins and the streak's tier can both be
            // counted on top of it.
            int cash = Singleton<GameManager>.Instance.User.Cash;

            int coins = WinLevelOne(game);

            Assert.Equal("Streak 1", TestGame.Text("LuckyStreakActivityEntry/Content/LuckyStreakMapIcon(Clone)/Status2/Text"));
            // The first streak tier adds 10 coins on top of the level's coins.
            Assert.Equal(cash + coins + 10, Singleton<GameManager>.Instance.User.Cash);
            game.Do("tap LuckyStreakActivityEntry/Content");
            game.Do("wait 1");
            Assert.Equal("You have a streak of 1 win! Keep it going!", TestGame.Text("MapUILuckyStreak(Clone)/Content/ChatBubble/Text"));
            game.Do("back");
            game.Do("wait 1");
            game.Do("tap PlayButton");
            game.Do("wait 1");
            Assert.Equal("Streak 1", TestGame.Text("Startbox(Clone)/luckyStreakUI/info/Text"));
            game.Do("tap Startbox(Clone)/Content/CloseButton");
            // This runs the clock past the activity's end.
            game.Do("wait 120");

            Assert.False(TestGame.Shows("LuckyStreakActivityEntry/Content"));
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_LuckyStreak));
            // Same total as right after the win, so the streak tier is not paid again when the
            // activity closes.
            Assert.Equal(cash + coins + 10, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    [Fact]
    public void AGuitarStreakWinPutsItsBoosterOnTheNextBoardAndQuittingWarnsOfTheStreak()
    {
        using (var game = SideColumnTests.OnTheMapWith("DailyEvent_GuitarStreak", SideColumnTests.Now() - 72 * 3600 + 150))
        {
            game.Do("tap GuitarNPC/NPC/Collider");
            game.Do("wait 0.5");
            // The musician's bubble shows any one of three lines, so all three are allowed.
            Assert.Contains(TestGame.Text("SpeechBubble(Clone)/Content/BackgroundImage/Text"),
                new[] { "Want to hear a song?", "Keep winning, and I'll keep playing!", "This one is for you!" });

            WinLevelOne(game);

            Assert.Equal("1 win in a row!", TestGame.Text("GuitarStreakMain(Clone)/Content/Streak/Text"));
            game.Do("tap GuitarStreakMain(Clone)/Content/PlayButton");
            game.Do("wait 1");
            game.Do("tap Startbox(Clone)/Content/PlayButton");
            game.Do("wait 8");
            // With the streak won, the next board starts with exactly one bomb, a cross, which is
            // the streak's booster.
            CellModel[] bombs = Engine.Instance.GetActiveCells(Engine.Instance.grid, cell => cell.HasElement() && cell.element.isBomb);
            Assert.Single(bombs);
            Assert.Equal(BombType.Cross, (BombType)bombs[0].element.subType);

            // One swap first, so the level is already under way when the player quits.
            Assert.True(LevelGateTests.SwipeOne(game, pair => true));
            game.Do("wait 3");
            game.Do("tap BtSetting");
            game.Do("wait 1");
            game.Do("tap BtExit");
            game.Do("wait 1");
            game.Do("tap QuitButton");
            game.Do("wait 1");
            Assert.Equal("If you quit now, you will lose your streak and its boosters!", TestGame.Text("GuitarStreakGiveUp(Clone)/Content/Text"));
            game.Do("tap GuitarStreakGiveUp(Clone)/Content/CloseButton");
            // Closing the warning still goes on with the quit: after this wait the map scene is
            // back.
            game.Do("wait 8");
            Assert.True(Singleton<GameManager>.Instance.isMapScene());
            game.Do("wait 120");

            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_GuitarStreak));
            Assert.False(TestGame.Shows("GuitarStreakActivityEntry/Content"));
        }
    }

    [Fact]
    public void DucksFoundOnTheMapAndByAWinCountAndEveryFifthPaysUnlimitedLivesOnce()
    {
        using (var game = SideColumnTests.OnTheMapWith("DailyEvent_Ducks", SideColumnTests.Now() - 72 * 3600 + 150))
        {
            // The user model is changed directly to set up the count before the map's ducks are
            // tapped.
            FindDucksActivityUserModel ducks = Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks);
            // Three found before, shown as the map shows them: this round's seven reach two awards,
            // at 5 and 10.
            ducks.ducksCount = 3;
            FindDucksActivityEntry.Instance.UpdateView(true);
            int found = 0;
            // Not every spot shows a duck; only those showing are tapped, and each disappears at
            // once.
            foreach (string point in new[] { "Duck_e_1", "Duck_e_2", "Duck_e_3", "Duck_e_4", "Duck_e_5", "Duck_h_1", "Duck_h_2", "Duck_h_3", "Duck_h_4" })
            {
                if (TestGame.Shows(point + "/Duck"))
                {
                    game.Do("tap " + point);
                    Assert.False(TestGame.Shows(point + "/Duck"));
                    found++;
                }
            }
            game.Do("wait 5");
            EnergyStatus lives = Singleton<GameManager>.Instance.User.EnergyStatus;

            // 3 + 7 found makes 10, which passes the awards at 5 and 10, so the progress wraps to
            // 0/5.
            Assert.Equal(7, found);
            Assert.Equal("0/5", TestGame.Text("FindDucksActivityEntry/Content/MapEntryIcon(Clone)/ProgressText"));
            game.Do("tap FindingDucksMapEnergyUI(Clone)/Content/CollectButton");
            game.Do("wait 2");
            // Two awards of one hour each give 7200 seconds; the lower bound leaves room for the
            // seconds that pass during the waits.
            Assert.InRange(lives.UnLimitEnergyRemainTime, 7100, 7200);
            // Four more before the win: it reaches the award at 15, which pays its one hour alone.
            ducks.ducksCount = 14;
            // The win adds one duck, 14 + 1 = 15, which reaches the next award; three taps go on
            // from the win box.
            WinLevelOne(game, 3);
            game.Do("back");
            game.Do("wait 4");
            // At exactly 15 the progress wraps again, to 0/5.
            Assert.Equal("0/5", TestGame.Text("FindDucksActivityEntry/Content/MapEntryIcon(Clone)/ProgressText"));
            game.Do("tap FindingDucksMapEnergyUI(Clone)/Content/CollectButton");
            game.Do("wait 120");

            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_Ducks));
            Assert.False(TestGame.Shows("FindDucksActivityEntry/Content"));
            Assert.False(TestGame.Shows("Duck_e_1/Duck"));
            // A third hour makes 10800 seconds, and the wider lower bound covers the win and the
            // 120-second wait running down the unlimited time.
            Assert.InRange(lives.UnLimitEnergyRemainTime, 10500, 10800);
        }
    }

    [Fact]
    public void AFoodTruckWinServesOneMoreAndItsCountPaysItsAwardOnce()
    {
        using (var game = SideColumnTests.OnTheMapWith("DailyEvent_FoodTruck_B", SideColumnTests.Now() - 72 * 3600 + 150))
        {
            // Before any food is served, the box shows 0 of 30 and the next award as 20.
            game.Do("tap MapFoodTruck_House");
            game.Do("wait 1");
            Assert.Equal("0/30", TestGame.Text("MapUIFoodTruckBox(Clone)/Content/Count"));
            Assert.Equal("20", TestGame.Text("MapUIFoodTruckBox(Clone)/Content/NextAward/Award1/_awardBottomText"));
            game.Do("back");
            game.Do("wait 1");
            // One served before: this win reaches the first award, at 2.
            Singleton<ActivityManager>.Instance.GetUserModel<FoodTruckActivityUserModel>(ActivityType.DailyEvent_FoodTruck_B).foodCount = 1;
            int cash = Singleton<GameManager>.Instance.User.Cash;

            // The win serves one more, bringing the count from 1 to 2, the first award.
            int coins = WinLevelOne(game);

            // The award at 2 pays 20 coins on top of the level's coins.
            Assert.Equal(cash + coins + 20, Singleton<GameManager>.Instance.User.Cash);
            game.Do("tap FoodTruckActivityEntry/Content");
            game.Do("wait 1");
            Assert.Equal("2/30", TestGame.Text("MapUIFoodTruckBox(Clone)/Content/Count"));
            game.Do("back");
            game.Do("wait 120");

            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_FoodTruck_B));
            Assert.False(TestGame.Shows("FoodTruckActivityEntry/Content"));
            // Unchanged after closing, so the award lands once.
            Assert.Equal(cash + coins + 20, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    [Fact]
    public void AChristmasLoginWinMarksItsDayAndItsClosingAwardsLandOnce()
    {
        using (var game = SideColumnTests.OnTheMapWith("ChristmasLogin", SideColumnTests.Now() - 72 * 3600 + 150))
        {
            UserModel user = Singleton<GameManager>.Instance.User;
            // The entry shows a countdown such as "2:45" or "02:45", with the leading zero
            // optional.
            Assert.Matches(@"^0?2:\d\d$", TestGame.Text("ChristmasLoginActivityEntry/Content/ChristmasLoginEntry(Clone)/Text"));
            game.Do("tap ChristmasLoginActivityEntry/Content");
            game.Do("wait 1");
            // Day 1 shows as arriving before the win and as arrived after it.
            Assert.True(TestGame.Shows("ChristmasLoginCalendar(Clone)/Content/Days/Day1/Arriving"));
            game.Do("back");
            game.Do("wait 1");
            int squares = user.GetStartProp(StartPropType.Square, false);

            // Two taps carry on from the win box to the calendar checked below.
            WinLevelOne(game, 2);

            Assert.True(TestGame.Shows("ChristmasLoginCalendar(Clone)/Content/Days/Day1/Arrived"));
            game.Do("tap ChristmasLoginCalendar(Clone)/Reward");
            game.Do("wait 120");
            Assert.Equal(ActivityPeriod.Closed, Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.ChristmasLogin));
            Assert.False(TestGame.Shows("ChristmasLoginActivityEntry/Content"));
            // After the close, one square start booster has been added before the awards view is
            // collected.
            Assert.Equal(squares + 1, user.GetStartProp(StartPropType.Square, false));
            game.Do("tap CollectAwardsView(Clone)/Content/CollectButton");
            game.Do("wait 30");

            Assert.False(TestGame.Shows("CollectAwardsView(Clone)"));
            // Collecting the awards view adds no second square; what it adds is unlimited-life
            // time, checked next.
            Assert.Equal(squares + 1, user.GetStartProp(StartPropType.Square, false));
            // The range allows for the seconds run down since the unlimited lives were added.
            Assert.InRange(user.EnergyStatus.UnLimitEnergyRemainTime, 7000, 7200);
        }
    }
}
