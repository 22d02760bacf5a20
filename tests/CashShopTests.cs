/*
 * Drives the cash shop through scripted play steps and checks its prices, its purchase outcomes
 * and what each outcome saves. Each test starts a run with Play.Start, reads displayed values as
 * strings through Play.Get, collects log text with Play.Log and inspects saved data through ES2.
 * Purchases reach the shop either through its buy buttons, which this run answers as declined, or
 * through Pay, which hands ProcessPurchase a product directly so the paid path can run. The store
 * controller is static, so one test clears it by reflection before starting.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Purchasing;
using Xunit;

public class CashShopTests
{
    // The store's own answer, paid: only a test makes it.
    static void Pay(string id)
    {
        // Builds a consumable product with the given id and feeds it straight to the shop's
        // purchase handler, skipping the button and the store round trip; ids are lower case, as
        // in the failure log below.
        CashShop.Instance.ProcessPurchase(new PurchaseEventArgs(new Product(id, ProductType.Consumable)));
    }

    [Fact]
    public void The_store_shows_the_six_prices()
    {
        Play.Start("frames 2");
        // The six product names map in order to their price labels and are joined with spaces, so
        // a missing or reordered price fails the single string compare.
        Assert.Equal("$0.99 $1.99 $3.99 $14.99 $29.99 $49.99", string.Join(" ", new[] { "StarterPackage", "Gold_200", "Gold_400", "Gold_1600", "Gold_3800", "Gold_7700" }
            .Select(p => Play.Get("CashShop." + p + "_Price"))));
    }

    [Fact]
    public void Buying_is_answered_unpaid_and_saves_nothing()
    {
        // The coupon pop-up is opened before the shop, and opening the shop must leave it closed.
        Play.Start("frames 2", "Coupon.Show_CouponInputPopUp", "CashShop.Open_CashShop_Window");
        Assert.Equal("False", Play.Get("Coupon.CouponInput_Pop"));
        Assert.Equal("True", Play.Get("CashShop.CashShop_Window"));

        // A known product is declined with PaymentDeclined, while Gold_100 has no product and only
        // logs not found; neither path saves Gold or NoAds.
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'gold_1600', PurchaseFailureReason: PaymentDeclined", Play.Log("CashShop.Button_Buy_Gold_1600", "frames 1"));
        Assert.Contains("not found", Play.Log("CashShop.Button_Buy_Gold_100", "frames 1"));
        Assert.False(ES2.Exists("Gold"));
        Assert.False(ES2.Exists("NoAds"));
    }

    [Fact]
    public void A_paid_starter_package_adds_gold_stops_ads_and_closes_the_shop()
    {
        Play.Start("frames 2", "CashShop.Open_CashShop_Window");
        // Before paying, an interstitial request is logged; after the starter package nothing is
        // logged, so that purchase stops ads.
        Assert.Contains("Interstitial ad requested", Play.Log("Admop_Ads.ShowInterstitialAd"));
        Pay("starterpackage");
        Assert.Equal("1500", Play.Get("UI_OutGame.Gold_T"));
        Assert.True(ES2.Load<bool>("Bought_StarterPackage"));
        Assert.Equal("False", Play.Get("CashShop.CashShop_Window"));
        Assert.Equal("False", Play.Get("UI_OutGame.BackGroundButton_Popup"));
        Assert.Equal("", Play.Log("Admop_Ads.ShowInterstitialAd"));
    }

    [Fact]
    public void Check_Network_is_false_while_unreachable()
    {
        Play.Start("Application.internetReachability = NotReachable");
        // Reachability is set before start and switched mid-run, and Check_Network follows the
        // current value on each call.
        Assert.Equal("False", Play.Do("CashShop.Check_Network"));
        Play.Do("Application.internetReachability = ReachableViaLocalAreaNetwork");
        Assert.Equal("True", Play.Do("CashShop.Check_Network"));
    }

    [Fact]
    public void Restoring_needs_the_store_and_an_Apple_platform()
    {
        // The store's references are static: forget an earlier test's store, as a fresh launch would.
        typeof(CashShop).GetField("storeController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Play.Start();
        // Right after Play.Start, with no frames stepped, the store is not initialized; two frames
        // later it is, and restoring is refused on the Linux player.
        Assert.Contains("RestorePurchases FAIL. Not initialized.", Play.Log("CashShop.RestorePurchase"));
        Assert.Contains("Not supported on this platform. Current = LinuxPlayer", Play.Log("frames 2", "CashShop.RestorePurchase"));
    }

    /// <summary>
    /// Each row holds a product id, the gold it saves, the reward part it shows (null for none) and
    /// the inclusive range its sprite number must fall in.
    /// </summary>
    [Theory]
    [InlineData("gold_200", 200, null, 0, 0)]
    [InlineData("gold_1600", 1600, "Human", 7, 14)]
    [InlineData("gold_3800", 3800, "Zombie", 23, 30)]
    [InlineData("gold_7700", 7700, "Weapon", 4, 12)]
    public void Each_product_adds_its_gold_and_the_large_ones_a_reward(string id, int gold, string shown, int low, int high)
    {
        Play.Start("frames 2", "CashShop.Open_CashShop_Window");
        Pay(id);
        Assert.Equal(gold, ES2.Load<int>("Gold"));
        Assert.Equal("False", Play.Get("CashShop.CashShop_Window"));
        Assert.Equal(shown != null ? "True" : "False", Play.Get("UI_OutGame.CashShop_Reward"));
        if (shown == null)
            return;
        foreach (string part in new[] { "Human", "Zombie", "Weapon" })
            Assert.Equal(part == shown ? "True" : "False", Play.Get("CashShop." + part + ".gameObject"));
        string sprite = Play.Get("CashShop." + shown + ".spriteName");
        // The number after the sprite name's first underscore is the reward index; for example, a
        // name ending in _12 gives 12, which must lie within low and high.
        int n = int.Parse(sprite.Substring(sprite.IndexOf('_') + 1));
        Assert.InRange(n, low, high);
        // Human and Zombie rewards are both saved under Human_Own_, weapons under Weapon_Own_.
        Assert.True(ES2.Load<bool>((shown == "Weapon" ? "Weapon_Own_" : "Human_Own_") + n));
        if (shown == "Weapon")
        {
            // Weapon rewards come in steps of four, and the shown sprite is sized to half the
            // atlas sprite's height.
            Assert.Equal(0, n % 4);
            Assert.Equal(CashShop.Instance.Weapon.atlas.GetSprite(sprite).height / 2, CashShop.Instance.Weapon.height);
        }
    }

    [Fact]
    public void The_starter_package_is_bought_once()
    {
        Play.Start("frames 2");
        Pay("starterpackage");
        // A second buy of the starter package starts no purchase and shows Already purchase, so
        // gold stays at the single 1500.
        Assert.DoesNotContain("Purchasing product", Play.Log("CashShop.Button_Buy_StarterPackage"));
        Assert.Equal("Already purchase", Play.Get("UI_HUDCombat.Centermassage_Up"));
        Assert.Equal(1500, ES2.Load<int>("Gold"));
    }
}
