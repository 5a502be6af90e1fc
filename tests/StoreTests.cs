/*
 * Exercises the store page opened by the "store" step. It covers prop buying with coins, the
 * not-enough-coins alert, the coin panel that asks the Android side to pay when in-app purchase is
 * on, and the return to whatever opened the store. Panels are swapped by moving them along x, so
 * the assertions read positions: the panel at x 0 is the one in view. A buy tap on the coin panel
 * credits nothing by itself, so the cases call CoinsBought to credit the package.
 */
using GameVanilla.Game.Scenes;
using UnityEngine;
using Xunit;

public class StoreTests
{
    private static StorePage Store()
    {
        return GameObject.Find("StoreUIRoot").GetComponent<StorePage>();
    }

    private static float X(string name)
    {
        return GameObject.Find(name).transform.position.x;
    }

    [Fact]
    public void PropsAreBoughtWithCoins()
    {
        Session.Play("store");
        Config.SharedConfig.MyCoin = 160;
        // 160 coins buy exactly one of each prop and leave 0. With the next case this gives the
        // prices: hint 10, bomb 30, refresh 30, time 90.
        string output = Session.Then("tap:btnBuyHint", "tap:btnBuyBomb", "tap:btnBuyRefresh", "tap:btnBuyTime");
        Config c = Config.SharedConfig;
        Assert.Equal(new[] { 0, 1, 1, 1, 1 }, new[] { c.MyCoin, c.MyHint, c.MyBomb, c.MyRefresh, c.MyAddTime });
        Assert.Equal("0", Store().CoinLabel.text);
        Assert.Equal("1", Store().TimeLabel.text);
        Assert.DoesNotContain("alert", output);

        // With 0 coins the hint buy is refused, an alert is shown and the count stays at 1.
        output = Session.Then("tap:btnBuyHint");
        Assert.Contains("alert: Not enough coins | You don't have enough coins. Clear levels", output);
        Assert.Equal(1, c.MyHint);

        // The storeBar tap adds a SupportNot child under StoreBack, and tapping that removes it.
        Session.Then("tap:storeBar");
        Assert.NotNull(GameObject.Find("StoreBack").transform.Find("SupportNot"));
        Session.Then("tap:SupportNot");
        Assert.Null(GameObject.Find("SupportNot"));
    }

    [Fact]
    public void EachPriceNeedsEnoughCoinsAndWithPurchasesTheAlertLeadsToTheCoinPanel()
    {
        Session.Play("store");
        Config c = Config.SharedConfig;
        c.MyCoin = 89;
        // 89 coins cannot pay the 90 for time. Refresh and bomb at 30 each leave 29, after which
        // neither can be bought again. 9 coins cannot pay the 10 for a hint.
        Store().BuyAddTime();
        Assert.Equal(89, c.MyCoin);
        Store().BuyRefresh();
        Store().BuyBomb();
        Assert.Equal(29, c.MyCoin);
        Store().BuyBomb();
        Store().BuyRefresh();
        Assert.Equal(new[] { 29, 1, 1, 0 }, new[] { c.MyCoin, c.MyBomb, c.MyRefresh, c.MyAddTime });
        c.MyCoin = 9;
        Store().BuyHint();
        Assert.Equal(0, c.MyHint);
        Assert.Equal(0, X("BuyPropPanel"));

        // With in-app purchase supported, the refusal points to the coin store and swaps the
        // panels, moving the prop panel to x -12 and the coin panel to x 0.
        c.SupportIAP = true;
        string output = Session.Then("tap:btnBuyHint");
        Assert.Contains("You can buy coins in the coin store.", output);
        Assert.Equal(-12, X("BuyPropPanel"));
        Assert.Equal(0, X("BuyCoinPanel"));
    }

    [Fact]
    public void CoinsArePaidThroughTheAndroidSideAndCreditedOnlyWhenBought()
    {
        // Without in-app purchase the coin button only alerts, and the coin panel stays off at x
        // 12.
        string output = Session.Play("store", "tap:BuyCoinText");
        Assert.Contains("alert: Not available now.", output);
        Assert.Equal(12, X("BuyCoinPanel"));

        output = Session.Play("iap:on", "store", "tap:BuyCoinText", "tap:buy6");
        Assert.Equal(0, X("BuyCoinPanel"));
        // The buy tap only calls doPay with the price. The coin count stays 0.
        Assert.Contains("currentActivity.doPay(6)", output);
        Assert.Equal(0, Config.SharedConfig.MyCoin);

        // Prices 3, 6, 15 and 20 credit 96, 199, 599 and 999 coins. Coins are reset to 0 each
        // round so the credited amount equals the package.
        int[] prices = { 3, 6, 15, 20 };
        int[] coins = { 96, 199, 599, 999 };
        for (int i = 0; i < prices.Length; i++)
        {
            Config.SharedConfig.MyCoin = 0;
            Session.Then("tap:buy" + prices[i]);
            Store().CoinsBought();
            Assert.Equal(coins[i], Config.SharedConfig.MyCoin);
            Assert.Equal(coins[i].ToString(), Store().CoinLabel1.text);
        }

        // Closing the coin panel moves the prop panel back to 0 and the coin panel to 12.
        Session.Then("tap:btnCloseBuyCoin");
        Assert.Equal(0, X("BuyPropPanel"));
        Assert.Equal(12, X("BuyCoinPanel"));
    }

    [Fact]
    public void OpenedForCoinsTheStoreStartsOnTheCoinPanelAndItsCloseLeavesTheStore()
    {
        Session.Play("iap:on");
        // Set before the store opens, the flag starts it on the coin panel. Closing that panel
        // then leaves the store entirely and clears the flag.
        StorePage.GoCoinPanel = true;
        Session.Then("store");
        Assert.Equal(0, X("BuyCoinPanel"));
        Session.Then("tap:btnCloseBuyCoin");
        Assert.Null(GameObject.Find("StoreBack"));
        Assert.False(StorePage.GoCoinPanel);
    }

    [Fact]
    public void LeavingTheStoreReturnsToWhatOpenedIt()
    {
        // Opened from the main menu, Home returns to the Main page and removes the store's back,
        // UI root and camera.
        Session.Play("store", "tap:btnHomeStore");
        Assert.Equal(MainMenu.Page.Main, MainMenu.Instance.currentPage);
        Assert.Null(GameObject.Find("StoreBack"));
        Assert.Null(GameObject.Find("StoreUIRoot"));
        Assert.Null(GameObject.Find("StorePageCamera"));
        Assert.False(StorePage.Valid);

        // Opened from Playground, the store turns the mask on. Escape closes it, turns the mask
        // off and passes the purchases into the ToolBar counts and the add-time label.
        Session.Play("levels", "tap:level1", "store");
        Config.SharedConfig.MyCoin = 200;
        Assert.True(Playground.Instance.Mask.enabled);
        Session.Then("tap:btnBuyHint", "tap:btnBuyHint", "tap:btnBuyBomb", "tap:btnBuyTime", "key:escape");
        ToolBar bar = GameObject.Find("ToolBar").GetComponent<ToolBar>();
        Assert.Equal(new[] { 2, 1, 0 }, new[] { bar.HintNumber, bar.BombNumber, bar.RefreshNumber });
        Assert.Equal("1", GameObject.Find("AddTimeLabel").GetComponent<UILabel>().text);
        Assert.False(Playground.Instance.Mask.enabled);
        Assert.False(Playground.Instance.IsShowingStorePage);
        Session.Then("store", "tap:btnBuyBomb");
        // Home is tapped twice before the close finishes, yet the bomb count only goes from 1 to
        // 2.
        Game.Tap("btnHomeStore");
        Game.Tap("btnHomeStore");
        Session.Then("wait:1");
        Assert.Equal(2, bar.BombNumber);

        // Each match3 setup n hides GamePools while the store is open. Leaving reopens the n-th
        // entry here, and the pools and background tiles come back.
        string[] opened = { "booster 1", "booster 2", "booster 3", "booster 4", "no moves or time popup" };
        for (int n = 1; n <= 5; n++)
        {
            string output = Session.Play("match3:" + n, "store");
            Assert.False(GameObject.Find("GamePools"));
            output = Session.Then("tap:btnHomeStore");
            Assert.Contains("match3: " + opened[n - 1] + " opened", output);
            Assert.True(GameObject.Find("GamePools"));
            Assert.True(GameObject.Find("BackgroundTiles"));
        }
    }
}
