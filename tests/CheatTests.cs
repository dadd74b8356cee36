/*
 * Drives the tester panel through TestGame's text commands ("wait", "tap", "type") and checks the
 * result in the UI, the user model, the activities and the Android notification centre.
 * ShowCheatPanel opens the panel straight from PopupPanelManager, and TapCheatButton finds a
 * button by its label. Each test sets its state first, opens the panel, acts through it, then
 * asserts. The entry test also collects logged exceptions to show that the handlers ran cleanly.
 */
using System.Collections.Generic;
using Host;
using QuabeRex;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tester tools. The cheat server refuses every user, so the game never shows them: each test
/// begins behind that check with its own call, as an authorised tester would be.
/// </summary>
public class CheatTests
{
    private static void ShowCheatPanel(TestGame game)
    {
        PopupPanelManager.Current.ShowCheatBox();
        // One second of game time passes so that the panel opened above has been created before
        // Shows looks for its clone.
        game.Do("wait 1");
        Assert.True(TestGame.Shows("CheatPanel(Clone)"));
    }

    /// <summary>
    /// Taps the tester panel's button that bears the label.
    /// </summary>
    private static void TapCheatButton(TestGame game, string label)
    {
        Transform buttons = Player.Find("CheatPanel(Clone)/Content/Scroll/Buttons").transform;
        // The loop index is the child's position, and the tap path carries it after '#': with the
        // label on the third child, the command is "tap Buttons/CheatButton(Clone)#2".
        for (int i = 0; i < buttons.childCount; i++)
        {
            // GetComponentInChildren takes the button's first Text, and the match is exact, so the
            // first button with that label is tapped and any later duplicate is not.
            if (buttons.GetChild(i).GetComponentInChildren<Text>().text == label)
            {
                game.Do("tap Buttons/CheatButton(Clone)#" + i);
                return;
            }
        }
        // Fails with the label named when no button bears it, so a renamed button is not skipped
        // silently.
        Assert.Fail("no tester button " + label);
    }

    [Fact]
    public void TheTesterEntryIsHiddenFromTheStartOfTheLaunch()
    {
        using (var game = new TestGame())
        {
            // Checked at once and again after a second, so an entry shown only late in the launch
            // still fails the test.
            Assert.False(TestGame.Shows("Cheat/View/CheatButton"));
            game.Do("wait 1");
            Assert.False(TestGame.Shows("Cheat/View/CheatButton"));
        }
    }

    [Fact]
    public void TheTesterEntryOpensThePanelWhoseButtonsRunTheirHandlers()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            var exceptions = new List<string>();
            Application.LogCallback onLog = (condition, stackTrace, type) =>
            {
                // Only LogType.Exception is collected; errors and warnings logged by the handlers
                // do not fail the test.
                if (type == LogType.Exception)
                {
                    exceptions.Add(condition);
                }
            };
            Application.logMessageReceived += onLog;
            // The entry is switched on by hand, since the game itself never shows it.
            Cheat.Current.gameObject.SetActive(true);
            game.Do("tap Cheat/View/CheatButton");
            game.Do("wait 1");
            // Read after the panel opens and before the button, so the later assert measures only
            // the +10000.
            int cash = Singleton<GameManager>.Instance.User.Cash;

            TapCheatButton(game, "+10000 Cash");
            game.Do("type CheatPanel(Clone)/Content/Input 2");
            TapCheatButton(game, "Change Test Bubble Index");
            // Unhooked before the asserts, so the static log event keeps no handler that refers to
            // this test's list.
            Application.logMessageReceived -= onLog;

            Assert.Equal(cash + 10000, Singleton<GameManager>.Instance.User.Cash);
            Assert.Equal("Bubble:-1/0", TestGame.Text("Cheat/View/TestSpeechBubble/Text"));
            Assert.Empty(exceptions);
        }
    }

    [Fact]
    public void SaveMoneyChangeMoneyAddsToTheRunningPiggyBank()
    {
        using (var game = SideColumnTests.OnTheMapWith("DailyEvent_SaveMoney", SideColumnTests.Now() - 60))
        {
            ShowCheatPanel(game);
            // The amount goes into the panel's input before the tap, because the handler takes it
            // from there. Expecting exactly 50 means the bank held nothing before.
            game.Do("type CheatPanel(Clone)/Content/Input 50");

            TapCheatButton(game, "Save Money Change Money");

            SaveMoneyActivityController saveMoney = (SaveMoneyActivityController)ActivityManager.Instance.GetController(ActivityType.DailyEvent_SaveMoney);
            Assert.Equal(50, saveMoney.GetMoney());
        }
    }

    [Fact]
    public void FakeUserChooseShowsTheSyncChoice()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            ShowCheatPanel(game);

            TapCheatButton(game, "Fake User Choose");
            game.Do("wait 2");

            // The two columns are compared with each other, not with a fixed sum.
            Assert.Equal(TestGame.Text("UserSyncChooseBox(Clone)/Content/Local/Cash"), TestGame.Text("UserSyncChooseBox(Clone)/Content/Server/Cash"));
        }
    }

    /// <summary>
    /// A notification to schedule while notifications are off asks the player first, during the
    /// launch: not now drops it, yes allows notifications and schedules it; the answer is tracked.
    /// </summary>
    [Theory]
    [InlineData("NotNowButton", "2", 0)]
    [InlineData("OKButton", "1", 1)]
    public void ANotificationAsksToAllowNotificationsFirst(string answer, string tracked, int scheduled)
    {
        using (var game = new TestGame())
        {
            // Steps the engine by 1/30 of a second until the launch flag is set, so the panel
            // opens as soon as the launch ends and not after a fixed wait.
            while (!Singleton<GameManager>.Instance.isLaunched)
            {
                EngineHost.Run(1 / 30f);
            }
            ShowCheatPanel(game);
            game.Do("type CheatPanel(Clone)/Content/Input Your lives are full 30");
            TapCheatButton(game, "Set a notification");
            game.Do("wait 1");
            Assert.Equal("Notifications are turned off.", TestGame.Text("Notifications(Clone)/Content/Message"));

            game.Do("tap Notifications(Clone)/Content/" + answer);
            game.Do("wait 12");

            // Only notifications with this exact text are counted, so others already scheduled do
            // not change the count: 0 for "NotNowButton", 1 for "OKButton".
            Assert.Equal(scheduled, AndroidNotificationCenter.ScheduledNotifications.FindAll(n => n.Notification.Text == "Your lives are full").Count);
            // Assert.Single requires exactly one notifySetting event; its first value is the
            // answer, "2" or "1" as given in the data row.
            Assert.Equal(tracked, (string)Assert.Single(LauncherTests.TrackedEvents(game, "notifySetting"))["values"][0]);
        }
    }
}
