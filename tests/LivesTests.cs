/*
 * Tests asking friends for lives, across restarts and across two players. AskFriends lowers lives
 * by one, sends the ask from the lives box and returns the friend count shown there.
 * OnTheSameServers copies a save's "servers" folder into another save, so that one player sees
 * what another sent. The two-player test goes back and forth: the player asks, the friend accepts,
 * and the player reads the gift. Each copy needs the previous game to have been disposed.
 */
using System.IO;
using QuabeRex;
using Xunit;

public class LivesTests
{
    /// <summary>
    /// Asks every friend for a life from the lives box (a life short of full), and returns how many
    /// friends the ask box offered.
    /// </summary>
    private static string AskFriends(TestGame game)
    {
        // Lives are lowered before the box opens, so the ask button is offered.
        Singleton<GameManager>.Instance.User.EnergyStatus.ReduceEnergy(1);
        game.Do("tap _energyPropertyView");
        game.Do("wait 1");
        game.Do("tap AskButton");
        game.Do("wait 1");
        // The count is read before sending, since sending changes the box.
        string count = TestGame.Text("SendAndAskLifeBox(Clone)/Content/FriendCount");
        game.Do("tap SendAndAskLifeBox(Clone)/Content/SendButton");
        game.Do("wait 2");
        return count;
    }

    [Fact]
    public void AskingFriendsTwiceInADayIsRefusedAlsoAfterARestart()
    {
        string save;
        using (var game = new TestGame())
        {
            game.Do("wait 6");
            game.Do("tap ClaimButton");
            game.Do("wait 2");
            // A new user has two friends to ask on their first ask of the day.
            Assert.Equal("2", AskFriends(game));
            save = game.SaveFolder;
        }
        using (var game = new TestGame(save))
        {
            game.Do("wait 6");
            // Zero after the restart means the day's ask was kept in the save.
            Assert.Equal("0", AskFriends(game));
            // The friends are still there, so the zero comes from the refusal and not from a lost
            // friend list.
            Assert.Equal(2, Singleton<GameManager>.Instance.User.GetFriendCount());
        }
    }

    /// <summary>
    /// The servers' stand-in keeps what it was sent in the save folder; another player on the same
    /// servers gets a copy of it.
    /// </summary>
    private static string OnTheSameServers(string from, string to = null)
    {
        // With no target, a new unique temporary folder becomes a fresh save.
        to = to ?? Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        string servers = Path.Combine(to, "servers");
        Directory.CreateDirectory(servers);
        foreach (string file in Directory.GetFiles(Path.Combine(from, "servers")))
        {
            // The copy overwrites, so copying back onto an existing save replaces its older server
            // files.
            File.Copy(file, Path.Combine(servers, Path.GetFileName(file)), true);
        }
        return to;
    }

    [Fact]
    public void AnAskReachesTheFriendWhoseAcceptSendsALifeBack()
    {
        string friendSave = MailTests.SaveWithTheMailBoxOpen();
        // The player starts on the friend's server files, so the friend is one of the three
        // offered.
        string save = OnTheSameServers(friendSave);
        string uid;
        using (var game = new TestGame(save))
        {
            game.Do("wait 6");
            game.Do("tap ClaimButton");
            game.Do("wait 2");
            uid = Singleton<GameManager>.Instance.User.devId;
            Assert.Equal("3", AskFriends(game));
        }
        using (var game = new TestGame(OnTheSameServers(save, friendSave)))
        {
            game.Do("wait 6");
            // The ask is found by the asker's devId, and its ID names the row tapped below.
            MailData ask = MailManager.current.GetMailListByType(MailBoxUI.TabType.GiftRequest).Find(m => m.FromUid == uid);
            game.Do("tap HopUIMailBoxEntry/Content");
            game.Do("wait 2");
            game.Do("tap " + ask.ID + "/AcceptButton");
            game.Do("wait 2");
        }
        using (var game = new TestGame(OnTheSameServers(friendSave, save)))
        {
            game.Do("wait 6");
            // A gift from any sender other than "mm_team_mia" counts as the friend's life.
            Assert.Contains(MailManager.current.GetMailListByType(MailBoxUI.TabType.Gift), m => m.FromUid != "mm_team_mia");
        }
    }
}
