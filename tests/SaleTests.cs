using QuabeRex;
using Xunit;

public class SaleTests
{
    /// <summary>
    /// The home map of a player past level 6, whom the schedule offers the daily tea bundle, with the
    /// boxes shown over it before the tea bundle's closed.
    /// </summary>
    private static TestGame OnTheMapWithTheTeaSale()
    {
        string save = MailTests.SaveOfANewPlayer(user => user.LevelStatus.Reset(7));
        var game = new TestGame(save);
        game.Do("wait 6");
        for (int i = 0; i < 3 && !TestGame.Shows("ASetofNewSales_Tea(Clone)"); i++)
        {
            game.Do("back");
            game.Do("wait 2");
        }
        return game;
    }

    [Fact]
    public void TheTeaBundlesBuyEndsUnpaidWithItsPrompt()
    {
        using (var game = OnTheMapWithTheTeaSale())
        {
            int cash = Singleton<GameManager>.Instance.User.Cash;
            Assert.Equal("Tea time sale", TestGame.Text("ASetofNewSales_Tea(Clone)/Content/Title"));
            Assert.Equal("$5.00", TestGame.Text("ASetofNewSales_Tea(Clone)/Content/PurchaseButton/Price"));

            game.Do("tap ASetofNewSales_Tea(Clone)/Content/PurchaseButton");
            game.Do("wait 3");

            Assert.Equal("The purchase did not go through.", TestGame.Text("PurchasePromptBox(Clone)/Content/FailedView"));
            Assert.Equal(cash, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    [Fact]
    public void TheCombinationBundleShowsInTheShopWithItsPriceAndIcon()
    {
        using (var game = OnTheMapWithTheTeaSale())
        {
            game.Do("tap ASetofNewSales_Tea(Clone)/Content/CloseButton");
            game.Do("wait 2");
            game.Do("tap goldPropertyView");
            game.Do("wait 1");

            Assert.Equal("Tea time set", TestGame.Text("Gift/CombinationItem/Name"));
            Assert.Equal("$5.00", TestGame.Text("Gift/CombinationItem/BuyButton/Price"));
            Assert.True(TestGame.Shows("Gift/CombinationItem/IconContainer/ASetofNewSales_TeaIcon"));
        }
    }
}
