/*
 * Shop purchase tests; both expect a buy to end without coins. BuyTheFirstCoinPack claims the
 * start letter and buys the first coin pack. It returns the coins held before the buy, so each
 * test can compare against them.
 */
using QuabeRex;
using UnityEngine.Purchasing;
using Xunit;

public class PurchaseTests
{
    private static int BuyTheFirstCoinPack(TestGame game)
    {
        game.Do("wait 6");
        game.Do("tap ClaimButton");
        game.Do("wait 2");
        // The coins are read after the claim, so the letter's own reward is not counted as a
        // purchase.
        int cash = Singleton<GameManager>.Instance.User.Cash;
        game.Do("tap goldPropertyView");
        game.Do("wait 1");
        Assert.Equal("$2.00", TestGame.Text("Item1/BuyButton/Price"));
        game.Do("tap Item1/BuyButton");
        game.Do("wait 3");
        return cash;
    }

    [Fact]
    public void ABuyInTheShopIsNotPaidAndGivesNoCoins()
    {
        using (var game = new TestGame())
        {
            int cash = BuyTheFirstCoinPack(game);

            Assert.Equal("The purchase did not go through.", TestGame.Text("PurchasePromptBox(Clone)/Content/FailedView"));
            Assert.Equal(cash, Singleton<GameManager>.Instance.User.Cash);
        }
    }

    [Fact]
    public void AStorePaymentTheBillingCheckDoesNotConfirmGivesNoCoins()
    {
        using (var game = new TestGame())
        {
            // The store is told to report the next coins.pack1 purchase as paid, yet the test
            // still expects no coins.
            StandardPurchasingModule.Instance().SetNextPurchasePaid("coins.pack1");

            int cash = BuyTheFirstCoinPack(game);
            // Five extra seconds give any late grant time to show before the coins are compared.
            game.Do("wait 5");

            Assert.Equal(cash, Singleton<GameManager>.Instance.User.Cash);
        }
    }
}
