/*
 * Tests the mail box, using saves prepared by a first game and then reopened. SaveOfANewPlayer
 * claims the launch letter, applies the given change to the user, marks the data for sync, waits
 * and returns the folder. The using block closes that game before the folder is reused.
 * SaveWithTheMailBoxOpen is that save with the first task finished, and the lives tests use it
 * too. Served mail is claimed and refused and then checked after a restart. Local mail is checked
 * within one session.
 */
using QuabeRex;
using Xunit;

public class MailTests
{
    /// <summary>
    /// The save of a new player changed as given, and synced.
    /// </summary>
    public static string SaveOfANewPlayer(System.Action<UserModel> change)
    {
        using (var game = new TestGame())
        {
            game.Do("wait 6");
            game.Do("tap ClaimButton");
            game.Do("wait 2");
            // The change runs after the letter is claimed, so it applies to the user that the
            // launch has already set up.
            change(Singleton<GameManager>.Instance.User);
            // Marking the data dirty lets the change sync during the three-second wait before the
            // folder is returned.
            Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
            game.Do("wait 3");
            return game.SaveFolder;
        }
    }

    /// <summary>
    /// The save of a new player who has done the first task, which opens the mail box.
    /// </summary>
    public static string SaveWithTheMailBoxOpen()
    {
        return SaveOfANewPlayer(user => user.GetTaskInfo("T_EntranceGreetVisitor").SetStatus(TaskStatus.Finish, true));
    }

    [Fact]
    public void AServedMailIsReadAndClaimedIntoTheSaveAndAFriendsAskIsRefused()
    {
        string save = SaveWithTheMailBoxOpen();
        int cash;
        using (var game = new TestGame(save))
        {
            game.Do("wait 6");
            // Read after the load and before any claim, so the asserts below measure only the
            // welcome mail.
            cash = Singleton<GameManager>.Instance.User.Cash;
            game.Do("tap HopUIMailBoxEntry/Content");
            game.Do("wait 2");
            game.Do("tap mail_welcome/AcceptButton");
            game.Do("wait 2");
            Assert.Equal("Thanks for moving in. Here are some coins to get you started.", TestGame.Text("MailLetterPaper(Clone)/Content/Text"));
            game.Do("tap MailLetterPaper(Clone)/Content/ClaimButton");
            game.Do("wait 3");

            Assert.Equal("Leo asks you for a life.", TestGame.Text("mail_lives_ask/Title"));
            game.Do("tap mail_lives_ask/RefuseButton");
            game.Do("wait 1");
            Assert.False(MailManager.current.HasMail("mail_lives_ask"));
            // Only the welcome mail adds cash: 100 coins; refusing the ask adds nothing.
            Assert.Equal(cash + 100, Singleton<GameManager>.Instance.User.Cash);
        }
        // A second start on the same save: the claimed and the refused mail stay gone, and the
        // boosters mail, left alone, is still there.
        using (var game = new TestGame(save))
        {
            game.Do("wait 6");
            Assert.Equal(cash + 100, Singleton<GameManager>.Instance.User.Cash);
            Assert.False(MailManager.current.HasMail("mail_welcome"));
            Assert.False(MailManager.current.HasMail("mail_lives_ask"));
            Assert.True(MailManager.current.HasMail("mail_boosters"));
        }
    }

    [Fact]
    public void ALocalMailArrivesAfterTheFirstTasksAndIsClaimed()
    {
        using (var game = new TestGame())
        {
            game.Do("wait 6");
            game.Do("tap ClaimButton");
            game.Do("wait 2");
            UserModel user = Singleton<GameManager>.Instance.User;
            // Both tasks are finished on the model in this session, with no restart, and the local
            // mail appears when the box opens.
            user.GetTaskInfo("T_EntranceGreetVisitor").SetStatus(TaskStatus.Finish, true);
            user.GetTaskInfo("T_EntranceMeettheNeighbors").SetStatus(TaskStatus.Finish, true);
            int cash = user.Cash;

            game.Do("tap HopUIMailBoxEntry/Content");
            game.Do("wait 2");
            game.Do("tap Localmail_Neighbors/AcceptButton");
            game.Do("wait 2");
            Assert.Equal("The neighbors left you a gift.", TestGame.Text("MailLetterPaper(Clone)/Content/Text"));
            game.Do("tap MailLetterPaper(Clone)/Content/ClaimButton");
            game.Do("wait 3");

            // The neighbours' mail adds 50 coins.
            Assert.Equal(cash + 50, user.Cash);
            Assert.False(MailManager.current.HasMail("Localmail_Neighbors"));
        }
    }
}
