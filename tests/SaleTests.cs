/*
 * Tests of the tea bundle sale, started from a server data copy whose schedule opened the sale a
 * minute ago. OnTheMapWithTheTeaSale claims the start letter and leaves the sale's own box open.
 * One test buys from that box, and the other closes it and finds the bundle in the shop.
 */
using QuabeRex;
using Xunit;

public class SaleTests
{
    /// <summary>
    /// The home map of a new player whom the schedule offers the tea bundle now, with the bundle's
    /// box, which shows by itself.
    /// </summary>
    private static TestGame OnTheMapWithTheTeaSale()
    {
        // Starting the sale 60 seconds ago makes it already running at launch instead of only
        // scheduled.
        var game = new TestGame(null, SideColumnTests.ScheduleWith("Combination_Tea_Sale", SideColumnTests.Now() - 60));
        game.Do("wait 6");
        game.Do("tap ClaimButton");
        game.Do("wait 4");
        return game;
    }

    [Fact]
    public void TheTeaBundlesBuyEndsUnpaidWithItsPrompt()
    {
        using (var game = OnTheMapWithTheTeaSale())
        {
            // Coins are taken before the buy so an unpaid purchase can be shown to add none.
            int cash = Singleton<GameManager>.Instance.User.Cash;
            Assert.Equal("Tea time sale", TestGame.Text("ASetofNewSales_Tea(Clone)/Content/Title"));
            Assert.Equal("$10.00", TestGame.Text("ASetofNewSales_Tea(Clone)/Content/PurchaseButton/Price"));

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
            // The sale's box is closed first so the shop can be opened from the coin view.
            game.Do("tap ASetofNewSales_Tea(Clone)/Content/CloseButton");
            game.Do("wait 2");
            game.Do("tap goldPropertyView");
            game.Do("wait 1");

            Assert.Equal("Tea time set", TestGame.Text("Gift/CombinationItem/Name"));
            Assert.Equal("$10.00", TestGame.Text("Gift/CombinationItem/BuyButton/Price"));
            // The icon is checked by its object name inside the item's icon container.
            Assert.True(TestGame.Shows("Gift/CombinationItem/IconContainer/ASetofNewSales_TeaIcon"));
        }
    }
}
