/*
 * Drives the game player through scripted clicks, waits and shows, then checks the printed lines
 * and the saved PlayerPrefs.json for each shop path. Most tests start from Returning, which runs a
 * first start and rewrites the saved gold and diamonds so the next Run begins with known balances.
 * Prices are read back from the changing labels: 1000 gold falling to 800 after unlocking ball
 * item-2 shows its price of 200. Tests that need paid store purchases switch the run to
 * PaidPlayer.dll, and one replaces the server's shopconfig.csv before the start that loads it.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The ball, road and treasure shops, the premium and free shops, in-app purchases, remove ads, the ads.
/// Shop rows are named item-Id after their shopconfig row; the treasure shop's rows sit in TreasureShop/List,
/// the premium shop's in shopList.</summary>
public class ShopTests
{
    /// <summary>A returning player (one start done) with the given gold and diamonds saved.</summary>
    static PlayerRun Returning(int gold = 100, int diamonds = 10, PlayerRun run = null)
    {
        // The eight-second first run writes PlayerPrefs.json, and a run passed in by the caller
        // keeps its own settings such as Dll.
        run = (run ?? new PlayerRun()).Run("wait 8");
        string p = Path.Combine(run.DataDir, "PlayerPrefs.json");
        // Each regex swaps only the digits after its key, so a missing key leaves the file and
        // that balance unchanged.
        string s = Regex.Replace(File.ReadAllText(p), "\"PlayerGold\": \\d+", "\"PlayerGold\": " + gold);
        File.WriteAllText(p, Regex.Replace(s, "\"PlayerDiamon\": \\d+", "\"PlayerDiamon\": " + diamonds));
        return run;
    }

    [Fact]
    public void BallAndRoadShopsUnlockWithGoldOrAnAdAndSelect()
    {
        var run = Returning(gold: 1000).Run("wait 6", "click btnShop", "wait 1", "click BtnBall", "wait 1",
            "click item-2", "show BallShop", "click BallShop/BtnUnlock", "show lbGold", "click BallShop/BtnSelect", "wait 1",
            "show View3DBall/Ball/Ball2(Clone)", "click item-5", "show BallShop/Description",
            "click item-4", "click BallShop/BtnUnlockADS", "wait 1", "show lbGold",
            "click BtnRoad", "wait 1", "show View3DBall/Ball", "click item-7", "click RoadShop/BtnUnlock", "click RoadShop/BtnSelect", "show lbGold");
        run.Has("Value: 200");
        run.Has("lbGold: 800");
        run.Has("Ball2(Clone) at");
        run.Has("Description: Unlocked through achievements");
        // 800 appears twice, after the gold unlock and again after item-4's ad unlock, so the ad
        // took no gold.
        Assert.Equal(2, Regex.Matches(run.Output, "lbGold: 800").Count);
        // The ball preview is gone once the road tab is open.
        run.Has("error: no active object View3DBall/Ball");
        run.Has("lbGold: 500");
        // Ball 1 is owned from the start, 2 came from gold and 4 from the ad, while item-5 stays
        // locked behind achievements; road item-7 cost 800 minus 500, that is 300, and unlocked
        // road 2.
        Assert.Equal("1,2,4", run.Pref("UnlockedBall"));
        Assert.Equal("1,2", run.Pref("UnlockedRoad"));
        Assert.Equal(("2", "2"), (run.Pref("CurrBall"), run.Pref("CurrRoad")));
        // Each unlock counts toward its achievement: two balls, one road.
        Assert.Equal(("2", "1"), (run.Pref("achi-BUY_BALL"), run.Pref("achi-BUY_ROAD")));
    }

    [Fact]
    public void TreasureShopCreditsWhatEachRowEarns()
    {
        var run = Returning(gold: 1000, diamonds: 60).Run("wait 6", "click btnShop", "wait 1", "show TreasureShop/List/item-12",
            "click item-11/BtnPay", "show lbGold", "show lbDiamon", "click item-17/BtnPay", "show lbLive",
            "click item-19/BtnPay", "click item-10/BtnPayADS", "wait 1", "show lbGold", "show lbDiamon", "show item-10");
        run.Has("Value: $0.99");
        // From 1000 gold and 60 diamonds, item-11 leaves 1500 gold and 55 diamonds, a trade of 5
        // diamonds for 500 gold.
        run.Has("lbGold: 1500");
        run.Has("lbDiamon: 55");
        // Lives can go past the maximum of 12.
        run.Has("lbLive: 17/12");
        // Across items 17 and 19 and item-10's ad, gold rises by another 100 and diamonds fall by
        // 50.
        run.Has("lbGold: 1600");
        run.Has("lbDiamon: 5");
        run.Has("LbReceived");
        double now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Both timers are Unix seconds about 86400, one day, ahead, with a few minutes' slack for
        // the run's length.
        Assert.InRange(double.Parse(run.Pref("TimeResetFreeGold"), System.Globalization.CultureInfo.InvariantCulture), now + 86000, now + 86500);
        Assert.InRange(double.Parse(run.Pref("Infinite24hLive"), System.Globalization.CultureInfo.InvariantCulture), now + 86000, now + 86500);
    }

    [Fact]
    public void AnAdsRowWaitsUntilItsResetTime()
    {
        // The first run claims item-13's ad reward, taking diamonds from 10 to 15.
        var run = Returning().Run("wait 6", "click btnShop", "wait 1", "click item-13/BtnPayADS", "wait 1");
        run.Run("wait 6", "click btnShop", "wait 1", "click item-13/BtnPayADS", "show lbDiamon");
        // In the next run the button is inactive, so the click fails and the balance stays 15.
        run.Has("error: no active button item-13/BtnPayADS");
        run.Has("lbDiamon: 15");
        // Rewriting the saved reset time to 1 puts it long past, which brings the button back and
        // pays another 5.
        File.WriteAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"), Regex.Replace(run.Prefs, "\"TimeResetFreeDiamon\": \"[^\"]*\"", "\"TimeResetFreeDiamon\": \"1\""));
        run.Run("wait 6", "click btnShop", "wait 1", "click item-13/BtnPayADS", "wait 1", "show lbDiamon");
        run.Has("lbDiamon: 20");
    }

    [Fact]
    public void PremiumShopListsACurrencyAndFreeShopOffersWhatIsNotOwned()
    {
        var run = Returning(gold: 1000).Run("wait 6", "click btnMoreDiamon", "wait 1", "show PremiumShop",
            "click shopList/item-14/BtnPay", "show lbDiamon", "click btnCloseSub", "wait 1",
            "click btnFreeItem", "wait 1", "show Background/Title", "show shopList/item-4", "click shopList/item-4/BtnPayADS", "wait 1", "show shopList/item-4", "show shopList/item-8");
        run.Has("Title: DIAMONDS");
        // Only output before the purchase is counted, so the three Diamonds rows are those the
        // premium shop lists.
        Assert.Equal(3, Regex.Matches(run.Output.Split("> click shopList/item-14")[0], "Type: Diamonds").Count);
        // With 1000 gold, item-14 raises diamonds from 10 to 30.
        run.Has("lbDiamon: 30");
        run.Has("Title: FREE ITEMS");
        run.Has("Value: Lucky Ball");
        // Claiming Lucky Ball by ad removes its row while Neon Road is still offered, and the ball
        // lands in UnlockedBall.
        run.Has("error: no active object shopList/item-4");
        run.Has("Value: Neon Road");
        Assert.Equal("1,4", run.Pref("UnlockedBall"));
    }

    [Fact]
    public void TooLittleCurrencyOpensThePremiumShopAndTakesNothing()
    {
        // Three buys fall short: item-14 and item-19 in the treasure shop, then ball item-3.
        var run = Returning(gold: 100, diamonds: 10).Run("wait 6", "click btnShop", "wait 1", "click item-14/BtnPay", "wait 1", "show PremiumShop",
            "click btnCloseSub", "wait 1", "click item-19/BtnPay", "wait 1", "show Background/Title", "click btnCloseSub", "wait 1",
            "click BtnBall", "wait 1", "click item-3", "click BallShop/BtnUnlock", "wait 1", "show Background/Title", "show lbGold", "show lbDiamon", "show lbLive");
        // Item-14's shortfall shows the gold list, the later two the diamond list.
        run.Has("Title: GOLDS");
        Assert.Equal(2, Regex.Matches(run.Output, "Title: DIAMONDS").Count);
        // No balance changes and no ball is saved.
        run.Has("lbGold: 100");
        run.Has("lbDiamon: 10");
        run.Has("lbLive: 12/12");
        Assert.DoesNotContain("UnlockedBall", run.Prefs);
    }

    [Fact]
    public void AnOwnedItemIsNotSoldAgain()
    {
        var run = Returning(gold: 1000).Run("wait 6", "click btnShop", "wait 1", "click BtnBall", "wait 1",
            "click item-2", "click BallShop/BtnUnlock", "click item-1", "click item-2", "click BallShop/BtnUnlock", "click BallShop/BtnUnlockADS", "show lbGold");
        // The trailing newline keeps this from matching the BtnUnlockADS error line.
        run.Has("error: no active button BallShop/BtnUnlock\n");
        run.Has("error: no active button BallShop/BtnUnlockADS");
        run.Has("lbGold: 800");
        // No rewarded video starts for an owned ball, and only the first unlock counts toward the
        // achievement.
        run.HasNot("IronSource: rewarded video");
        Assert.Equal("1", run.Pref("achi-BUY_BALL"));
    }

    [Fact]
    public void StoreStartsWithTheUsdRowsAndADeclinedPurchaseCreditsNothing()
    {
        var run = Returning().Run("wait 6", "click btnShop", "wait 1", "click item-12/BtnPayUSD", "click item-20/BtnPayUSD",
            "call UISupport.ShowPopup RemoveADS 0", "wait 1", "click 4.BtnBuyNow", "wait 1", "show lbGold");
        // The default player's store lists four products and declines both purchases, so neither
        // the treasure buy nor the RemoveADS popup's BtnBuyNow credits anything.
        run.Has("[IAP] initialized with 4 products");
        run.Has("[IAP] purchase treasure-12: not paid");
        run.Has("[IAP] purchase treasure-21: not paid");
        run.Has("lbGold: 100");
        // ADSOn and VIP stay blank and gold stays 100.
        Assert.Equal(("", "", "100"), (run.Pref("ADSOn"), run.Pref("VIP"), run.Pref("PlayerGold")));
    }

    [Fact]
    public void APaidPurchaseCreditsItsRowOnce()
    {
        // Returning takes the paid run, so every start in this test uses the paid player.
        var run = Returning(run: new PlayerRun { Dll = "PaidPlayer.dll" });
        // The server config is replaced after the first start, so the next start loads just these
        // two rows.
        File.WriteAllText(Path.Combine(run.Server, "shopconfig.csv"), "Id,Name,EarnType,Earn,PriceType,Price,ShopType\n"
            + "12,Chest of Gold,GOLD,2000,USD,0.99,TREASURE\n30,Star Ball,BALL,3,USD,1.99,TREASURE\n");
        run.Run("wait 6", "click btnShop", "wait 1", "click item-12/BtnPayUSD", "click item-30/BtnPayUSD", "wait 1", "show lbGold");
        run.Has("[IAP] initialized with 2 products");
        // Gold 100 plus Chest of Gold's 2000 gives 2100, credited once, and Star Ball's Earn of 3
        // adds ball 3.
        run.Has("lbGold: 2100");
        Assert.Equal(("2100", "1,3"), (run.Pref("PlayerGold"), run.Pref("UnlockedBall")));
    }

    [Fact]
    public void RemoveAdsOnceBoughtTurnsTheAdsOff()
    {
        // The first start uses the default player, with its ads on.
        var run = new PlayerRun().Run("wait 8");
        Assert.Contains("IronSource: init", run.Output);
        run.Has("IronSource: banner loaded and shown");
        // Only the purchase run and later ones use the paid player.
        run.Dll = "PaidPlayer.dll";
        run.Run("wait 6", "click btnShop", "wait 1", "call UISupport.ShowPopup RemoveADS 0", "wait 1", "click 4.BtnBuyNow", "wait 1");
        run.Has("[IAP] purchase treasure-21: paid");
        run.Has("IronSource: banner hidden");
        // ADSOn at 0 keeps the next run from loading a banner or an interstitial.
        Assert.Equal("0", run.Pref("ADSOn"));
        run.Run("wait 6", "call AdsManager.RequestInterstitialVideo", "wait 1");
        run.HasNot("IronSource: banner loaded");
        run.HasNot("IronSource: interstitial shown");
        run.HasNot("loadInterstitial");
    }

    [Fact]
    public void InterstitialKeepsTheAdsTimeGap()
    {
        var run = new PlayerRun();
        // AdsTime of 10 sets the gap, counted in the same seconds as the waits.
        run.Remote["AdsTime"] = "10";
        run.Run("wait 8").Run("wait 6", "call AdsManager.RequestInterstitialVideo", "wait 5",
            "call AdsManager.RequestInterstitialVideo", "wait 1", "call AdsManager.RequestInterstitialVideo", "wait 10", "call AdsManager.RequestInterstitialVideo");
        // Trace: the request six seconds in shows nothing, the one five seconds later shows, one a
        // second after that is held back by the gap, and one ten seconds on shows again.
        Assert.Equal(2, Regex.Matches(run.Output, "interstitial shown").Count);
        Assert.DoesNotContain("interstitial shown", run.Output.Split("> wait 5")[0]);
        Assert.DoesNotContain("interstitial shown", run.Output.Split("> wait 10")[0].Split("> wait 1")[1]);
    }

    [Fact]
    public void ARewardedVideoPaysExactlyTheAskedReward()
    {
        // Two ads are claimed: item-13's reward of 5 diamonds and road row item-8.
        var run = Returning().Run("wait 6", "click btnShop", "wait 1", "click item-13/BtnPayADS", "wait 1",
            "click BtnRoad", "wait 1", "click item-8", "click RoadShop/BtnUnlockADS", "wait 1", "show lbGold", "show lbDiamon");
        run.Has("lbGold: 100");
        run.Has("lbDiamon: 15");
        Assert.DoesNotContain("UnlockedBall", run.Prefs);
        // Row item-8 unlocks road 3, only the road achievement moves and gold is untouched.
        Assert.Equal("1,3", run.Pref("UnlockedRoad"));
        Assert.Equal(("0", "1"), (run.Pref("achi-BUY_BALL"), run.Pref("achi-BUY_ROAD")));
    }
}
