using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

public class SideColumnTests
{
    /// <summary>
    /// A copy of the servers' data whose schedule has the activity of the given type start at the
    /// given time for a new user (level 0), and the game started with it, on the home map with the
    /// launch's letter claimed and the box the activity shows by itself closed.
    /// </summary>
    internal static TestGame OnTheMapWith(string type, long startAt)
    {
        var game = new TestGame(null, ScheduleWith(type, startAt));
        game.Do("wait 6");
        game.Do("tap ClaimButton");
        game.Do("wait 4");
        // An opening cutscene's dialogue waits for taps.
        ActivityTests.WatchCutscene(game);
        if (UIBoxOverlay.HasBox())
        {
            game.Do("back");
            game.Do("wait 1");
        }
        return game;
    }

    /// <summary>
    /// A copy of the servers' data whose schedule has the activity of the given type start at the
    /// given time for a new user (level 0).
    /// </summary>
    internal static string ScheduleWith(string type, long startAt)
    {
        string data = TestGame.CopyOfServerData();
        string schedule = Path.Combine(data, "activities.json");
        JsonNode json = JsonNode.Parse(File.ReadAllText(schedule));
        foreach (JsonNode row in json["activities"].AsArray())
        {
            if ((string)row["type"] == type)
            {
                row["epoch"] = startAt;
                row["config"]["level"] = 0;
                if (row["config"]["previewLevel"] != null)
                {
                    row["config"]["previewLevel"] = 0;
                }
            }
        }
        File.WriteAllText(schedule, json.ToJsonString());
        return data;
    }

    internal static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    [Fact]
    public void AnOpenActivityShowsItsEntryWithItsCountdownAndATapOpensItsPanel()
    {
        using (var game = OnTheMapWith("DailyEvent_LuckyStreak", Now() - 60))
        {
            Assert.False(TestGame.Shows("MapUILuckyStreak(Clone)"));
            Assert.Matches(new Regex(@"^2d 23:5\d:\d\d$"), TestGame.Text("LuckyStreakActivityEntry/Content/LuckyStreakMapIcon(Clone)/Status1/Time"));

            game.Do("tap LuckyStreakActivityEntry/Content");
            game.Do("wait 1");

            Assert.True(TestGame.Shows("MapUILuckyStreak(Clone)"));
        }
    }

    [Fact]
    public void TheEntryOfAnActivityWhoseTimeIsOverStaysHidden()
    {
        using (var game = OnTheMapWith("DailyEvent_LuckyStreak", Now() - 72 * 3600 - 60))
        {
            Assert.False(TestGame.Shows("LuckyStreakActivityEntry/Content"));
        }
    }

    [Fact]
    public void TheBlackCatSaleAndTheChristmasLoginShowTheirEntriesBeforeTheyOpen()
    {
        using (var game = OnTheMapWith("Feature_Halloween_Blackcat", Now() + 3600))
        {
            Assert.Matches(new Regex(@"^59:\d\d$"), TestGame.Text("HalloweenGiftEntry/Content/BlackCatSaleEntry(Clone)/Text"));

            game.Do("tap HalloweenGiftEntry/Content");
            game.Do("wait 1");

            Assert.True(TestGame.Shows("Halloween_BlackCatSaleBeforeStart(Clone)"));
        }
        using (var game = OnTheMapWith("ChristmasLogin", Now() + 3600))
        {
            Assert.Matches(new Regex(@"^59:\d\d$"), TestGame.Text("ChristmasLoginActivityEntry/Content/ChristmasLoginEntry(Clone)/Text"));
        }
    }

    [Fact]
    public void TheHintOfAnActivityNotYetOpenTellsItsOpeningDateAndTime()
    {
        long startAt = Now() + 3600;
        using (var game = OnTheMapWith("SnowballEvent", startAt))
        {
            game.Do("tap SnowBallActivityEntry/Content");
            game.Do("wait 1");

            DateTime open = DateTimeOffset.FromUnixTimeSeconds(startAt).LocalDateTime;
            Assert.Equal(string.Format("Starts on {0:D2}/{1:D2}/{2} at {3:D2}:{4:D2}.", open.Month, open.Day, open.Year, open.Hour, open.Minute),
                TestGame.Text("PreOpenEventPop(Clone)/Content/OneCondition/Row1/Text"));
        }
    }

    [Fact]
    public void AnEventWhosePreviewRunsOutDuringALevelIsNotClosedByIt()
    {
        // The preview's countdown runs out a few seconds into the level.
        using (var game = OnTheMapWith("SnowballEvent", Now() + 20))
        {
            ActivityController snowball = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.SnowballEvent);
            LevelTests.IntoTheNextLevel(game);
            Assert.True(snowball.GetUserModel().preStartTimeLeft > 0);
            game.Do("wait 10");
            Assert.Equal(ActivityPeriod.PreStarted, snowball.GetPeriod());

            LevelTests.WinTheTutorialLevel(game);
            game.Do("tap StarAwards(Clone)/Content/ContinueButton");
            game.Do("wait 8");
            Assert.True(TestGame.Shows("SnowBallActivityEntry/Content"));
            Assert.NotEqual(ActivityPeriod.Closed, snowball.GetPeriod());
        }
    }
}
