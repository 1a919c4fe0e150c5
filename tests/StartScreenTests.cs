/*
 * Plays the start screen in scripted game runs and checks the printed analytics, store, ads and
 * device lines and the screen dumps. Several tests first edit or overwrite the run's copied server
 * JSON, or seed save data, before the first play loads them. After cuts the output at the last
 * echo of a command, so a check sees only what followed it. InterstitialGateTests calls
 * ApolloGameSettingsManager.CanShowInterstitialAtLocation directly: it moves the static real-time
 * clock, records ad shows and counts boots. It shares that static state, so it sits in the
 * "static" collection and resets the state in a finally block.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Core;
using Core.Events;
using Newtonsoft.Json.Linq;
using Xunit;
using AdSettings = ApolloServerObjects.ApolloGameSettings.AdSettings;

namespace Game.Tests
{
    /// <summary>The start screen's buttons and the platform callbacks.</summary>
    public class StartScreenTests
    {
        private const string TAP_START = "tap StartScreen.";

        /// <summary>
        /// Substring throws if the echoed command isn't in the output, so a missing command fails
        /// the test.
        /// </summary>
        private static string After(string output, string command) => output.Substring(output.LastIndexOf("> " + command));

        [Fact]
        public void TapToPlayShowsOneInterstitialAndStartsARun()
        {
            var run = new GameRun();
            // A negative global cooldown takes the cooldown out of play, so the two taps test only
            // the one-ad-per-play rule.
            run.EditServerData("game.json", json => json["adSettings"]["interstitialGlobalCoolDown"] = -1);
            run.Play("wait 0.1");
            string output = run.Play("wait 31", TAP_START + "TapAnywherePressed", TAP_START + "TapAnywherePressed", "wait 1", "show");

            // Two taps produce only one interstitial_play line.
            Assert.Single(Regex.Matches(output, "interstitial_play"));
            Assert.Contains("  GameScreen", After(output, "show"));
        }

        [Fact]
        public void NoAdsAsksTheStoreOnlineOnly()
        {
            var run = new GameRun();
            run.Play("wait 0.1");
            // The online tap logs analytics and then asks the store. The offline tap logs nothing
            // and shows PopUpNoConnection.
            string output = run.Play("wait 0.1", TAP_START + "OnNoAdsPressed", "offline", TAP_START + "OnNoAdsPressed", "show");

            Assert.Contains("[analytics] no_ads_pressed location=home\n[store] purchase no_ads", output);
            Assert.Single(Regex.Matches(output, "no_ads_pressed"));
            Assert.Contains("NoAds: \"No ads\"", After(output, "show"));
            Assert.Contains("PopUpNoConnection", After(output, "show"));
        }

        [Fact]
        public void FreePrizeIsFreeFirstThenAfterAVideoAndCountsDown()
        {
            var run = new GameRun();
            // Turns off freeAsteriodPrize, then seeds two free prizes in save data.
            run.EditServerData("game.json", json => json["gameplaySettings"]["freeAsteriodPrize"] = false);
            run.Play("wait 0.1");
            run.Save("free_prizes_to_show", 2);
            string output = run.Play("wait 0.1", TAP_START + "OnFreePrizeButtonPressed", "wait 3", "show",
                TAP_START + "OnFreePrizeButtonPressed", "wait 9", "show");

            // Keeps only the output before the second tap, which covers the first prize.
            string first = output.Substring(0, output.LastIndexOf("> tap"));
            Assert.DoesNotContain("[ads]", first);
            Assert.Contains("FreePrize:", After(first, "show"));
            // The second prize plays a rewarded video first.
            Assert.Contains("[ads] rewarded video", After(output, "tap"));
            // With both prizes used, the button no longer shows.
            Assert.DoesNotContain("FreePrize:", After(output, "show"));
            Assert.DoesNotContain("next_option=not now", output);
            // Each prize paid now is between 50 and 99 coins, and the balance shown equals their
            // sum.
            var paid = Regex.Matches(output, @"amount=(\d+) \S+ next_option=now\n").Select(m => int.Parse(m.Groups[1].Value));
            Assert.All(paid, amount => Assert.InRange(amount, 50, 99));
            Assert.Contains("ValueText: \"" + paid.Sum() + "\"", After(output, "show"));
        }

        [Fact]
        public void AMissionDoneInARunPaysOnTheStartScreen()
        {
            var run = new GameRun();
            // Writes a one-quest file before the game loads it: the quest completes when one
            // missile chases the player and pays 500.
            File.WriteAllText(Path.Combine(run.CopyServerData(), "quests.json"),
                "[{\"id\":\"q\",\"objective\":\"HaveXMissilesChasingYou\",\"target\":1,\"reward\":500}]");
            string output = run.Play("wait 0.1", "up LeftTouchArea", "up RightTouchArea", "up LeftTouchArea", "wait 20",
                "tap ResultScreen.OnHomePressed", "wait 4", "show");

            // Trace: if the run ends with 37 coins, the start screen must show 537.
            int coins = int.Parse(Regex.Match(output, @"game_over_stats .*coin_amount=(\d+)").Groups[1].Value);
            Assert.Contains("ValueText: \"" + (coins + 500) + "\"", After(output, "show"));
        }

        [Fact]
        public void MapShipsSettingsAndNoAdsState()
        {
            var run = new GameRun();
            run.Play("wait 0.1");
            // Opens settings and shows, then presses map and ship in turn.
            string map = run.Play("wait 0.1", TAP_START + "PressedSettings", "show", TAP_START + "PressedMap", TAP_START + "PressedShip", "wait 1", "show");
            // Marks no_ads as purchased between the two plays.
            run.Save("store_purchased_no_ads", 1);
            string ships = run.Play("wait 0.1", "show", TAP_START + "PressedShip", "wait 1", "show");

            Assert.Contains("    Settings\n", map);
            Assert.Contains("MapScreen", After(map, "show"));
            Assert.DoesNotContain("cosmetics_pressed", map);
            // Takes the second play's output before its first tap: with no_ads bought, the start
            // screen has neither the NoAds button nor the banner backdrop.
            string start = ships.Substring(0, ships.IndexOf("> tap"));
            Assert.DoesNotContain("NoAds", start);
            Assert.DoesNotContain("BannerBackdrop", start);
            // The ship press pressed after the map opened logs no cosmetics_pressed, but the same
            // press from the start screen does.
            Assert.Contains("cosmetics_pressed", ships);
            Assert.Contains("ShipSelectScreen", After(ships, "show"));
        }

        [Fact]
        public void AttributionDataReachesThePlayerHandler()
        {
            var run = new GameRun();
            const string TAP = "tap AppsFlyerTrackerCallbacks.";
            // The JSON is left unclosed, so each call appends its own status and closing brace.
            const string DATA = TAP + "didReceiveConversionData {\"media_source\":\"m\",\"campaign\":\"c\"";
            string output = run.Play("wait 0.1", DATA + ",\"af_status\":\"Organic\"}", DATA + "}", DATA + ",\"af_status\":\"Non-organic\"}",
                TAP + "didReceiveConversionDataWithError e", TAP + "onAppOpenAttributionFailure e");

            // An organic status reports empty source and campaign even when they are supplied.
            Assert.Contains("adAttribution status=Organic source= campaign=\n", output);
            // With no status, all three fields are empty.
            Assert.Contains("adAttribution status= source= campaign=\n", output);
            // Only a non-organic status passes source and campaign through. The two error
            // callbacks add no attribution line.
            Assert.Contains("adAttribution status=Non-organic source=m campaign=c\n> " + TAP, output);
            // The stored attribution is JSON inside a JSON string, so its quotes are escaped.
            Assert.Contains("{\\\"status\\\":\\\"Non-organic\\\"", File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json")));
        }

        [Fact]
        public void PauseSchedulesNotificationsAndResumeCancels()
        {
            string output = new GameRun().Play("wait 0.1", "pause", "resume");
            var bare = new GameRun();
            // Removes the whole pushNotificationInfos property: the token's Parent is its
            // JProperty.
            bare.EditServerData("game.json", json => json["pushNotificationInfos"].Parent.Remove());
            string none = bare.Play("wait 0.1", "pause", "resume");

            // 86400000 ms is 24 hours and 259200000 ms is 72 hours.
            Assert.Contains("> pause\n[device] notification scheduled in 86400000 ms: The missiles are waiting - ", output);
            Assert.Contains("in 259200000 ms: Your rocket misses you", output);
            Assert.Contains("> resume\n[device] notifications cancelled", output);
            Assert.DoesNotContain("notification scheduled", none);
        }

        [Fact]
        public void StoreProductsComeFromTheSettings()
        {
            var run = new GameRun();
            // Replaces both product ids, so the purchases must use these ids rather than fixed
            // ones.
            run.EditServerData("game.json", json => json["iapProducts"] = JObject.Parse("{\"noAdsProductID\":\"remove_ads\",\"ship1ProductID\":\"nova\"}"));
            run.Play("wait 0.1");
            string output = run.Play("wait 0.1", TAP_START + "OnNoAdsPressed", TAP_START + "PressedShip", "wait 1",
                "tap IAPToUnlockWidget.OnIAPUnlockPressed", "show");

            Assert.Contains("[store] purchase remove_ads", output);
            Assert.Contains("[store] purchase nova", output);
            Assert.Contains("PriceText: \"$1.99\"", output);
        }
    }

    /// <summary>The interstitial gate.</summary>
    [Collection("static")]
    public class InterstitialGateTests
    {
        private static bool At(double seconds, string location = "play", System.Action shown = null)
        {
            // Moves the static clock, optionally records a show at that time, then asks the gate.
            UnityEngine.Time.s_real = seconds;
            shown?.Invoke();
            return ApolloGameSettingsManager.CanShowInterstitialAtLocation(location);
        }

        private static AdSettings.InterstitialLocation Location(string location, bool canShow) => new AdSettings.InterstitialLocation { location = location, canShow = canShow };

        /// <summary>Both ads shown long ago, as if never: no cooldown holds.</summary>
        private static void Forget()
        {
            // Records both ad kinds at -1e6 seconds, so no cooldown can reach any time the test
            // uses.
            At(-1e6, "play", ApolloGameSettingsManager.UpdateLastRewardAdTime);
            At(-1e6, "play", AdEvents.SendInterstitialAdShownEvent);
        }

        [Fact]
        public void StartDelaysCooldownsAndLocations()
        {
            // Saves the static clock so the finally block can restore it.
            double real = UnityEngine.Time.s_real;
            // The settings are in milliseconds: start delays of 30 s and 120 s for the first boot,
            // a 60 s global cooldown, and a 30 s cooldown after a reward ad. "home" is listed
            // twice.
            ApolloGameSettingsManager.Instance.GetGameSettings().adSettings = new AdSettings
            {
                interstitialStartDelay = 30000, firstTimeInterstitialStartDelay = 120000,
                interstitialGlobalCoolDown = 60000, rewardAdInterstitialCooldown = 30000,
                interstitialLocationSettings = new[] { Location("play", true), Location("home", false), Location("home", true) }
            };
            var boots = typeof(UseStatsManager).GetField("m_numberOfBoots", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                Forget();
                // On the first boot the 120 s delay applies: false at 100 s, true at 120.5 s.
                boots.SetValue(UseStatsManager.Instance, 1);
                Assert.False(At(100));
                Assert.True(At(120.5));
                boots.SetValue(UseStatsManager.Instance, 2);
                // From the second boot the 30 s delay applies. It is still false at exactly 30 s.
                Assert.False(At(30));
                Assert.True(At(30.5));

                // An interstitial shown at 200 s blocks until 200 + 60 = 260 s.
                Assert.False(At(200, "play", AdEvents.SendInterstitialAdShownEvent));
                Assert.False(At(260));
                Assert.True(At(260.5));
                // A reward ad at 300 s blocks interstitials until 300 + 30 = 330 s.
                Assert.False(At(300, "play", ApolloGameSettingsManager.UpdateLastRewardAdTime));
                Assert.False(At(330));
                Assert.True(At(330.5));

                // At 400 s both cooldowns are over, so only the location decides. "home" is
                // refused even though its second entry allows it, and "shop" is not listed at all.
                Assert.False(At(400, "home"));
                Assert.False(At(400, "shop"));
            }
            finally
            {
                // Records both ad kinds far in the past again, so later tests in the collection
                // don't inherit these cooldowns.
                Forget();
                UnityEngine.Time.s_real = real;
            }
        }
    }
}
