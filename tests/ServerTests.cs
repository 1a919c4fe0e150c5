/*
 * Tests how server data reaches the game. Whole sessions check that edited JSON changes the game,
 * that rocket replies are cached and reused, that a player is created only once, that a newer
 * version forces an update, and the exact order of requests. EditServerData takes a lambda that
 * changes the parsed JSON. ServerRuleTests builds settings and rocket documents with
 * ServerObjectFactory, merges rocket replies into a ship collection, queues an offline request on
 * ApolloServer, and compares version strings. Its static constructor registers both document types
 * once, before any of its tests run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ApolloServerObjects;
using Kanga;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Doc = ApolloServerObjects.ShipData;

namespace Game.Tests
{
    /// <summary>The game's data comes from the stand-in server.</summary>
    public class ServerTests
    {
        [Fact]
        public void ServerSettingsChangeTheGame()
        {
            var run = new GameRun();
            run.EditServerData("game.json", json => json["gameplaySettings"]["adForCoinsAmount"] = 35);
            // A first short boot runs before the checked one; only the second boot's output is
            // asserted.
            run.Play("wait 0.1");
            string output = run.Play("wait 0.1", "tap StartScreen.PressedShip", "wait 0.5", "show");

            Assert.Contains("Text: \"+35\"", output);
        }

        [Fact]
        public void RocketsAreCachedAndTheCacheAnswersOnTheNextBoot()
        {
            var run = new GameRun();
            // Sets the first rocket's cost for level index 1 to 77. The next boot fetches and
            // caches it.
            run.EditServerData("apollo_rocket.json", json => json[0]["stats_by_level"][1]["upgrade_costs"][0]["value"] = 77);
            run.Play("wait 0.1");
            // The fresh reply names no rocket: the shop's rockets can only come from the cache.
            File.WriteAllText(Path.Combine(run.ServerData, "apollo_rocket.json"), "[]");
            string output = run.Play("wait 0.1", "tap StartScreen.PressedShip", "wait 0.5", "show");

            // The request is still made on this boot; the 77 shown can only have come from the
            // cache.
            Assert.Contains("[server] GET /apollo/rockets", output);
            Assert.Contains("CostText: \"77\"", output);
        }

        [Fact]
        public void FirstBootMakesAPlayerAndLaterBootsReuseIt()
        {
            var run = new GameRun();
            string first = run.Play("wait 0.1");
            string second = run.Play("wait 0.1");

            // The player is created on the first boot, and rockets are fetched again straight
            // afterwards. The saved prefs keep the game id, so the second boot sends no creation
            // request.
            Assert.Contains("[server] POST /auth/new\n[server] GET /apollo/rockets", first);
            Assert.Contains("\"kanga_auth_game_id\":\"apollo\"", File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json")));
            Assert.DoesNotContain("/auth/new", second);
        }

        [Fact]
        public void ANewerServerVersionForcesAnUpdateThatBackCannotClose()
        {
            var run = new GameRun();
            run.EditServerData("version.json", json => json["version"] = "1.0.7");
            // Presses upgrade, then sends back while the popup is up.
            string output = run.Play("wait 0.2", "tap PopupForceUpgrade.OnUpgradePressed", "back", "wait 0.2", "show");

            Assert.Contains("[analytics] forced_upgrade_popup", output);
            Assert.Contains("[device] open url http://onelink.to/example", output);
            // Only the output after "> back" is searched, so the popup must still be listed after
            // the back command.
            Assert.Contains("ForceUpgradePopup", output.Substring(output.IndexOf("> back")));
        }

        [Fact]
        public void AnOfflineBootAfterAnOnlineOneOpensFromTheCache()
        {
            var run = new GameRun();
            run.Play("wait 0.1");
            // The online boot before this one filled the cache. This offline boot makes no
            // request, throws nothing and still opens the start screen.
            string output = run.Play("offline", "wait 1", "show");

            Assert.DoesNotContain("[server]", output);
            Assert.DoesNotContain("Exception", output);
            Assert.Contains("StartScreen", output);
            // The XP per level comes from the cached settings.
            Assert.Contains("ProgressText: \"0/20\"", output);
        }

        [Fact]
        public void EveryRequestPrintsOneServerLine()
        {
            string output = new GameRun().Play("wait 0.1");
            // Substring(9) drops the 9-character "[server] " prefix.
            var lines = output.Split('\n').Where(line => line.StartsWith("[server] ")).Select(line => line.Substring(9));

            // Settings, quests and rockets come first; after the player is created, rockets are
            // requested once more.
            Assert.Equal("GET /game/settings|GET /quests|GET /apollo/rockets|POST /auth/new|GET /apollo/rockets", string.Join("|", lines));
        }
    }

    [Collection("static")]
    public class ServerRuleTests
    {
        static ServerRuleTests()
        {
            ServerObjectFactory.RegisterType<ApolloGameSettings>("game");
            ServerObjectFactory.RegisterType<Doc>("apollo_rocket");
        }

        /// <summary>
        /// Doc names the server document type, which is separate from the ShipData asset used
        /// below. JObject.Parse accepts the single-quoted JSON, and the code is inserted as is.
        /// </summary>
        private static Doc Rocket(string code, string stats)
        {
            return (Doc)ServerObjectFactory.Create("apollo_rocket", JObject.Parse("{'base_inventory_item_code':'" + code + "','stats_by_level':" + stats + "}"));
        }

        [Fact]
        public void SettingsMapByTheirServerKeysIntoNestedObjectsAndArrays()
        {
            // 5000000000 is larger than an int can hold, so the field must be a long. Both
            // FTUESettings and ftueSettings keys are given.
            var settings = (ApolloGameSettings)ServerObjectFactory.Create("game", JObject.Parse(@"{
                'pushNotificationInfos':[{'timeInMilliSeconds':5000000000}],
                'xpSystemSettings':{'xpPerLevel':[7,9]},
                'gameplaySettings':{'comboBarTimes':[4.5,3],'enemySpeeds':[{'maxMoveSpeed':2.5}]},
                'adSettings':{'interstitialLocationSettings':[{'location':'a','canShow':true}]},
                'FTUESettings':{'screenTappedRequirement':5},'ftueSettings':{'screenTappedRequirement':9},
                'planetScoreMultiplier':[1,2.5]}"));

            Assert.Equal(5000000000L, settings.pushNotificationInfos[0].timeInMilliSeconds);
            Assert.Equal(new[] { 7, 9 }, settings.xpSystemSettings.xpPerLevel);
            Assert.Equal(new[] { 4.5f, 3f }, settings.gameplaySettings.comboBarTimes);
            Assert.Equal(2.5f, settings.gameplaySettings.enemySpeeds[0].maxMoveSpeed);
            Assert.Equal(20, settings.gameplaySettings.adForCoinsAmount);
            Assert.True(settings.adSettings.interstitialLocationSettings[0].canShow);
            // The 5 comes from the 'FTUESettings' key, which shows the server key differs from the
            // field name and 'ftueSettings' is ignored. adForCoinsAmount, which is absent, keeps
            // 20.
            Assert.Equal(5, settings.ftueSettings.screenTappedRequirement);
            Assert.Equal(new[] { 1f, 2.5f }, settings.planetScoreMultiplier);
        }

        [Fact]
        public void RocketsMergeByCodeAndSetTheChargeSpeedExtremes()
        {
            var collection = ScriptableObject.CreateInstance<ShipCollection>();
            var ships = new List<ShipData>();
            foreach (string code in new[] { "rocket_basic", "rocket_coins", "rocket_ads" })
            {
                ships.Add(ScriptableObject.CreateInstance<ShipData>());
                ships[ships.Count - 1].code = code;
            }
            // rocket_ads already holds data and no reply matches it. rocket_other in the reply
            // matches no ship.
            Doc earlier = Rocket("rocket_ads", "[{'charge_speed':0.2},{'charge_speed':0.9}]");
            ships[2].serverData = earlier;
            collection.ships = ships;
            var reply = new ResponseObjectHandler();
            reply.Add("0", Rocket("rocket_basic", "[{'charge_speed':0.1},{'charge_speed':0.3,'upgrade_costs':[{'related_object_type':'currency','value':50}]}]"));
            reply.Add("1", Rocket("rocket_coins", "[{'charge_speed':0.05},{'charge_speed':0.4}]"));
            reply.Add("2", Rocket("rocket_other", "[{'charge_speed':0.01},{'charge_speed':5}]"));

            collection.GetShipsSuccess(reply);

            Assert.Equal("currency", ships[0].serverData.statsByLevel[1].upgradeCosts[0].relatedObjectType);
            Assert.Equal(50, ships[0].serverData.statsByLevel[1].upgradeCosts[0].value);
            Assert.Same(earlier, ships[2].serverData);
            // The limits come only from ships' data after the merge: the lowest is 0.05 from
            // rocket_coins and the highest 0.9 from the data rocket_ads kept. rocket_other's 0.01
            // and 5 are left out.
            Assert.Equal(new Vector2(0.05f, 0.9f), collection.chargeSpeedLimits);
        }

        [Fact]
        public void OfflineTheCacheAnswersItsTypeThenTheErrorCallback()
        {
            var server = new GameObject().AddComponent<ApolloServer>();
            // Seeds the offline cache with one rocket document and one settings document.
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "server_cache")).FullName, "GET_rule_test.json");
            File.WriteAllText(file, "{'documents':[{'_type':'apollo_rocket','_id':'cached_rocket'},{'_type':'game','_id':'cached_game'}]}");
            var calls = new List<string>();
            ResponseObjectHandler cached = null;
            try
            {
                Application.internetReachability = NetworkReachability.NotReachable;
                // Offline, the cache callback gets only the cached documents of the searched type,
                // then the error callback reports no_internet. The success callback is never
                // called.
                server.QueueRequest(new Request { method = "GET", endpoint = "/apollo/rockets", hitCacheSearch = new CacheSearchCriteria { type = typeof(Doc) } }, 0, error => calls.Add("error " + error["error"]), reply => calls.Add("success"), reply => { calls.Add("cache"); cached = reply; }, 0);
            }
            finally
            {
                // Reachability is restored and the file deleted even if queueing throws. The
                // asserts come after this, so a failing assert does not leave them behind.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                File.Delete(file);
            }

            Assert.Equal(new[] { "cache", "error no_internet" }, calls);
            Assert.NotNull(cached.GetHit<Doc>("cached_rocket"));
            Assert.DoesNotContain("cached_game", cached.GetOrder());
        }

        [Theory]
        [InlineData("1.0.7", true)]
        [InlineData("1.0.10", true)]
        [InlineData("1.0.6", false)]
        [InlineData("1.0.5", false)]
        public void OnlyANewerServerVersionIsAnUpdate(string serverVersion, bool update)
        {
            // A newer server version is an update; an equal or lower one is not. The 1.0.10 case
            // shows the parts compare as numbers, since as text "1.0.10" sorts before "1.0.6".
            Assert.Equal(update, new GameObject().AddComponent<ApolloServer>().IsUpdateAvailable(serverVersion));
        }
    }
}
