using QuabeRex;
using Xunit;

public class BoosterTests
{
    /// <summary>
    /// MorePropBuyPanel is opened on the way back from the shop (DiamondShopBox.OnClose) when the
    /// shop was opened for it; nothing in the game opens that shop first, so the test does.
    /// </summary>
    [Fact]
    public void TheBoosterBoxOpensOnTheWayBackFromTheShopAndBuys()
    {
        using (var game = LevelTests.InLevelOne())
        {
            UserModel user = Singleton<GameManager>.Instance.User;
            user.AddCash(1000, TrackGotSource.DeepLink);
            var info = new PropBuyInfo((int)PropsType.Spoon, 2, null);
            PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.BuyPropItem, info, typeof(MorePropBuyPanel)), false);
            game.Do("wait 1");
            game.Do("tap DiamondShop(Clone)/Content/CloseButton");
            game.Do("wait 1");
            int cash = user.Cash;
            int spoons = user.GetProp(PropsType.Spoon, true);
            Assert.Equal("Buy Spoon", TestGame.Text("LevelFailPropBuyBox(Clone)/Content/BuyName"));

            game.Do("tap LevelFailPropBuyBox(Clone)/Content/BuyButton");
            game.Do("wait 1");

            Assert.False(TestGame.Shows("LevelFailPropBuyBox(Clone)"));
            Assert.True(user.Cash < cash);
            Assert.True(user.GetProp(PropsType.Spoon, true) > spoons);
        }
    }
}
