using Helpshift;
using QuabeRex;
using Xunit;

/// <summary>
/// What reaches the game from outside it: award and support links the device hands over, the
/// support screens and the notification prompt.
/// </summary>
public class SupportTests
{
    [Fact]
    public void AnAwardLinkGivesItsAwardsOnceAndRefusesASecondClaim()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            int cash = Singleton<GameManager>.Instance.User.Cash;
            // The gift is opened in two steps: the first Continue reveals the awards and the
            // second collects them.
            game.Do("link hop://award/?key=welcome_gift");
            game.Do("wait 3");
            Assert.True(TestGame.Shows("OpenGiftView(Clone)/Content/GiftBox/DeepLinkAward"));
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 1");
            // This award is 200 coins, which is the amount the cash check below expects to be
            // added.
            Assert.Equal("200", TestGame.Text("Awards/AwardItem(Clone)#0/Num"));
            game.Do("tap OpenGiftView(Clone)/Content/ContinueButton");
            game.Do("wait 2");
            Assert.Equal(cash + 200, Singleton<GameManager>.Instance.User.Cash);

            // Claiming the same key again shows an error box and leaves the coins at the first
            // claim's total.
            game.Do("link hop://award/?key=welcome_gift");
            game.Do("wait 3");

            Assert.Equal("This gift was already claimed.", TestGame.Text("DeepLinkAwardErrorBox(Clone)/Content/Message"));
            Assert.Equal(cash + 200, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    [Fact]
    public void SupportAndASupportLinkOpenTheFaqThroughHelpshift()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            game.Do("tap SettingButton");
            game.Do("wait 1");
            game.Do("tap SupportButton");
            // The link is sent while the settings box is still open, and both calls are expected
            // in the record, each with contact shown after the FAQs.
            game.Do("link hop://helpshift/?faqid=12");

            Assert.Contains("showFAQs {enableContactUs=after_viewing_faqs}", HelpshiftSdk.RecordedCalls);
            Assert.Contains("showSingleFAQ 12 {enableContactUs=after_viewing_faqs}", HelpshiftSdk.RecordedCalls);
        }
    }
}
