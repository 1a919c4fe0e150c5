/*
 * Opens the ship select screen in scripted game runs and checks the printed screen dumps and
 * analytics lines, then tests the ship, collection and screen rules directly in memory. Every
 * scripted test enters through Ships and reads each dump through Shows, so cell indexes stay
 * fixed: index 1 is the first ship's cell and index 4 also holds the text after the last cell,
 * where the arrows are printed. The rule tests build ships from Ship and Level and reach private
 * members by reflection. They change shared singletons such as the settings, bank, save data and
 * notification state, so their class sits in the "static" xunit collection, whose tests do not run
 * in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Core.Audio;
using Core.Notifications;
using Core.Utils;
using Kanga.Market;
using UnityEngine;
using Xunit;
using LevelStats = ApolloServerObjects.ShipData.LevelStats;
using UpgradeCost = ApolloServerObjects.ShipData.LevelStats.UpgradeCost;

namespace Game.Tests
{
    /// <summary>Ship select, from the start screen's ship button.</summary>
    public class ShipSelectTests
    {
        private const string COLLECT = "tap CollectCoinWidget.CollectCoins";
        /// <summary>
        /// The wait gives time to pass before the next command. Two of these in a row unlock the ad
        /// ship, as WatchedAdsCountThenUnlock shows.
        /// </summary>
        private const string ADS = "tap AdsToUnlockWidget.OnUnlockPressed\nwait 3.5";

        /// <summary>
        /// Plays twice on the same run and returns only the second play's output. That play waits,
        /// presses the start screen's ship button, waits again, then runs the caller's commands.
        /// </summary>
        private static string Ships(GameRun run, params string[] commands)
        {
            // The output of this warm-up play is dropped, so checks that count or search lines
            // only see output from opening the screen onward.
            run.Play("wait 1");
            return run.Play(new[] { "wait 1", "tap StartScreen.PressedShip", "wait 1" }.Concat(commands).ToArray());
        }

        /// <summary>Each show split at its cells: [0] before them, then Scout, Comet, Meteor, Nova.</summary>
        private static string[][] Shows(string output) => output.Split("> show").Skip(1).Select(s => s.Split("ShipCell\n")).ToArray();

        [Fact]
        public void CellsCentreOnTheEquippedShipArrowsStopAtEnds()
        {
            // Starting on the first ship, three moves right reach the fourth cell of four. The
            // two-second wait lets the slide finish before the second show.
            string right = "tap ShipSelectScreen.MoveRight\n";
            string[][] shows = Shows(Ships(new GameRun(), "show", right + right + right + "wait 2", "show"));

            // On opening, the first ship's cell carries a not-interactable "Selected" button, so
            // it is the equipped ship.
            Assert.Contains("\"Selected\" [button, not interactable]\n        Title: \"Scout\"", shows[0][1]);
            Assert.Contains("Title: \"Shield\"", shows[0][3]);
            // Only the first ship starts unlocked; the other three cells carry a padlock.
            Assert.Equal(new[] { false, true, true, true }, shows[0].Skip(1).Select(c => c.Contains("PadlockObject")));
            // Reads the arrows from the last cell string of each show, as pairs of left and right.
            var arrows = new[] { shows[0][4], shows[1][4] }.SelectMany(t => new[] { t.Contains("LeftArrow"), t.Contains("RightArrow") });
            // The first show has only the right arrow, because the view is at the first cell.
            // After three moves only the left arrow remains.
            Assert.Equal(new[] { false, true, true, false }, arrows);
        }

        [Fact]
        public void SelectEquipsTheShipForTheNextRun()
        {
            var run = new GameRun();
            // Two ad watches unlock the ad ship. Two cells are then selected one after the other,
            // and the screen is left and reopened so the dump reflects saved state.
            string[] cells = Shows(Ships(run, ADS, ADS, "tap ShipCell.OnSelectShipPressed", "tap ShipCell#2.OnSelectShipPressed",
                "tap ShipSelectScreen.Back", "wait 1", "tap StartScreen.PressedShip", "wait 1", "show"))[0];
            // After reopening, only the third cell reads "Selected", so the later selection
            // replaced the earlier one.
            Assert.Equal(new[] { false, false, true, false }, cells.Skip(1).Select(c => c.Contains("\"Selected\"")));
            // Reopening centres on the equipped third cell, so the left arrow is interactable and
            // the right arrow is also present.
            Assert.Contains("LeftArrow: \"<\" [button, interactable]\n    RightArrow", cells[4]);

            // Touch presses made through the left and right touch areas in the order left, right,
            // left, played once the run has started.
            string left = "down LeftTouchArea\nup LeftTouchArea\n", tutorial = left + "down RightTouchArea\nup RightTouchArea\n" + left;
            // The run's output naming rocket_ads shows that the selection carried into gameplay.
            Assert.Contains("vehicle_id=rocket_ads", run.Play("wait 1", "tap StartScreen.TapAnywherePressed", "wait 0.5", tutorial + "wait 15"));
        }

        [Fact]
        public void CoinsPayUpgradesTooFewPayNothing()
        {
            string upgrade = "tap CoinsToUpgradeWidget.OnUnlockPressed";
            // Eight coin collections come first. The first upgrade and a show follow, then a
            // second upgrade, an attempt to unlock the coin ship, and a final show.
            string output = Ships(new GameRun(), COLLECT, COLLECT, COLLECT, COLLECT, COLLECT, COLLECT, COLLECT, COLLECT,
                upgrade, "show", upgrade, "tap CoinsToUnlockWidget.OnUnlockPressed", "show");

            // The first upgrade paid 50 coins and moved the first ship to level 2.
            Assert.Contains("count=50 level_of_upgrade=2", output);
            // After that upgrade the next cost reads 100. After the second upgrade the second show
            // reads FullyUpgraded.
            Assert.Contains("CostText: \"100\"", Shows(output)[0][1]);
            Assert.Contains("FullyUpgraded", Shows(output)[1][1]);
            // The coins left after both upgrades don't unlock the coin ship, so no rocket_coins
            // line appears.
            Assert.DoesNotContain("vehicle_id=rocket_coins", output);
            Assert.DoesNotContain("tap:", output);
        }

        [Fact]
        public void WatchedAdsCountThenUnlock()
        {
            string output = Ships(new GameRun(), ADS, "show", ADS, "show");

            // After one ad the ad ship's cell shows its progress as 1/2.
            Assert.Contains("CostText: \"1/2\"", Shows(output)[0][3]);
            // The second ad is reported with count=2, taking the ship to level 1 of 2.
            Assert.Contains("ad_watch count=2 level_of_upgrade=1 max_level_of_upgrade=2 vehicle_id=rocket_ads", output);
            // The unlocked ad ship loses its padlock and is selected at once.
            Assert.DoesNotContain("PadlockObject", Shows(output)[1][3]);
            Assert.Contains("SelectButton: \"Selected\"", Shows(output)[1][3]);
        }

        [Fact]
        public void PurchaseShowsPriceButUnpaidUnlocksNothing()
        {
            string buy = "tap IAPToUnlockWidget.OnIAPUnlockPressed";
            // The first tap goes to the store while online. The second happens after the "offline"
            // command.
            string output = Ships(new GameRun(), buy, "wait 1", "offline", buy, "wait 1", "show");

            Assert.Contains("PriceText: \"$1.99\"", output);
            // Exactly one purchase request reaches the store. The offline tap shows
            // PopUpNoConnection instead.
            Assert.Single(output.Split("[store] purchase ship_one").Skip(1));
            // A request that is never paid leaves the fourth ship locked.
            Assert.Contains("PadlockObject", Shows(output)[0][4]);
            Assert.Contains("PopUpNoConnection", output);

            var unknown = new GameRun();
            string game = Path.Combine(unknown.CopyServerData(), "game.json");
            // Blanks the ship_one product id in this run's copied game.json before the game loads
            // it.
            File.WriteAllText(game, File.ReadAllText(game).Replace("\"ship_one\"", "\"\""));
            // With an empty product id, the price text reads "NULL".
            Assert.Contains("PriceText: \"NULL\"", Ships(unknown, "show"));
        }

        [Fact]
        public void PaidPurchaseUnlocksEquipsAndKeepsTheShip()
        {
            var run = new GameRun();
            run.Play("wait 1");
            // Marks ship_one as purchased in save data before the screen opens, so the unlock tap
            // is treated as paid.
            run.Save("store_purchased_ship_one", 1);
            string output = Ships(run, "tap IAPToUnlockWidget.OnIAPUnlockPressed", "show");

            // The paid unlock is reported as an upgrade paid in the ship_one currency.
            Assert.Contains("vehicle_upgrade currency_type=ship_one count=1 level_of_upgrade=1 max_level_of_upgrade=2 vehicle_id=rocket_iap", output);
            // Opening the screen again on the same run shows the ship still unlocked and equipped,
            // with its next cost of 150.
            string nova = Shows(Ships(run, "show"))[0][4];
            Assert.DoesNotContain("PadlockObject", nova);
            Assert.Contains("CostText: \"150\"\n        SelectButton: \"Selected\"", nova);
        }

        [Fact]
        public void BadgesShowWhatCoinsAfford()
        {
            // Three collections, then a show, then five more collections and another show.
            string[][] shows = Shows(Ships(new GameRun(), COLLECT, COLLECT, COLLECT, "show", COLLECT, COLLECT, COLLECT, COLLECT, COLLECT, "show"));

            // After three collections only the first ship shows an upgrade badge. After eight,
            // only the second ship shows an unlock badge.
            Assert.Equal(new[] { true, false, false, false }, shows[0].Skip(1).Select(c => c.Contains("UpgradeNotification\n          Badge")));
            Assert.Equal(new[] { false, true, false, false }, shows[1].Skip(1).Select(c => c.Contains("ShipNotification\n          Badge")));
        }

        [Fact]
        public void BackReturnsToTheStartScreen()
        {
            // The start screen dump has no ship cells, so index [0] holds the whole dump.
            string show = Shows(Ships(new GameRun(), "tap ShipSelectScreen.Back", "wait 1", "show"))[0][0];

            Assert.Contains("StartScreen", show);
            Assert.DoesNotContain("ShipSelectScreen", show);
        }

        [Fact]
        public void CoinsTowardsAShipArePaidAndReported()
        {
            // Collects from the second coin widget, then returns to the start screen to read the
            // balance there.
            string output = Ships(new GameRun(), "tap CollectCoinWidget#1.CollectCoins", "show", "tap ShipSelectScreen.Back", "wait 1", "show");

            // The second cell shows the +20 gained towards it.
            Assert.Contains("Text: \"+20\"", Shows(output)[0][2]);
            Assert.Contains("coins_towards_vehicle vehicle_id=rocket_coins balance=20 amount=20", output);
            // The same 20 coins appear as the start screen's balance.
            Assert.Contains("ValueText: \"20\"", Shows(output)[1][0]);
        }
    }

    /// <summary>The ship level and notification rules.</summary>
    [Collection("static")]
    public class ShipRuleTests
    {
        /// <summary>Three levels; level i's cost buys level i + 1 (0: store only).</summary>
        private static ShipData Ship(bool ownedFromStart, int firstCost = 150)
        {
            // A fresh GUID per ship keeps codes and ids apart across tests that share static save
            // and notification state.
            var ship = ScriptableObject.CreateInstance<ShipData>();
            ship.title = ship.code = "test_" + Guid.NewGuid().ToString("N");
            ship.ownedFromStart = ownedFromStart;
            ship.serverData = new ApolloServerObjects.ShipData { upgradeInventoryItemCode = ship.code + "_up" };
            ship.serverData.statsByLevel = new[] { Level(0.1f, firstCost), Level(0.2f, 100), Level(0.3f, 200) };
            return ship;
        }

        private static LevelStats Level(float stat, int coins)
        {
            // A zero coin amount gives an empty cost array, not a cost of zero.
            var costs = coins == 0 ? new UpgradeCost[0] : new[] { new UpgradeCost { relatedObjectType = "currency", value = coins } };
            return new LevelStats { startCharge = stat, chargeSpeed = stat, upgradeCosts = costs };
        }

        [Fact]
        public void LevelsGiveLockCostsStatsAndMaxed()
        {
            // A ship not owned from the start sits at level 0 and is locked. Its next cost is
            // level 0's 150, it has no current cost, and it uses level 0's stats.
            ShipData ship = Ship(false);
            Assert.True(ship.isLocked);
            Assert.Equal(150, ship.nextUpgradeCost.value);
            Assert.Null(ship.upgradeCost);
            Assert.Equal(0.1f, ship.currentStartCharge);

            // Trace at level 2: the current cost and stats come from index 1 (100 and 0.2), and
            // the next cost comes from index 2 (200).
            ship.upgradeLevel = 2;
            Assert.False(ship.isLocked || ship.HasMaxedUpgrades());
            Assert.Equal(200, ship.nextUpgradeCost.value);
            Assert.Equal(100, ship.upgradeCost.value);
            Assert.Equal(0.2f, ship.currentChargeSpeed);

            // Level 3 equals the number of levels, so the ship is maxed and has no next cost.
            ship.upgradeLevel = 3;
            Assert.True(ship.HasMaxedUpgrades());
            Assert.Null(ship.nextUpgradeCost);

            // Sets the ship product id in the shared settings. A ship whose first level has no
            // coin cost then has no next upgrade cost.
            ApolloGameSettingsManager.Instance.GetGameSettings().iapProducts = new ApolloServerObjects.ApolloGameSettings.IAPProducts { ship1ProductID = "ship_one" };
            Assert.Null(Ship(false, 0).nextUpgradeCost);
        }

        [Fact]
        public void StatLimitsSpanEveryServedShipAndSkipTheUnserved()
        {
            ShipData basic = Ship(true), wide = Ship(false), unserved = Ship(false);
            // This ship's stats span 0.05 to 0.4 and so widen both limits. The unserved ship has
            // no server data and must be skipped.
            wide.serverData.statsByLevel = new[] { Level(0.05f, 150), Level(0.4f, 0) };
            unserved.serverData = null;
            var collection = ScriptableObject.CreateInstance<ShipCollection>();
            collection.ships = new[] { basic, wide, unserved }.ToList();
            // CalculateStatExtremes is private, so it is invoked by reflection.
            typeof(ShipCollection).GetMethod("CalculateStatExtremes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(collection, null);
            collection.RefreshShipNotifications(false);
            // The first ship's 0.1 to 0.3 lies inside the second ship's range, so both limits come
            // out as (0.05, 0.4).
            Assert.Equal((new Vector2(0.05f, 0.4f), new Vector2(0.05f, 0.4f)), (collection.chargeStartLimits, collection.chargeSpeedLimits));
        }

        [Fact]
        public void RightStopsAtTheLastCellWhenAShipHasNone()
        {
            const BindingFlags ANY = BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo clips = typeof(AudioManager).GetField("m_clips", ANY);
            // Fills AudioManager's private clip list with 40 one-second clips, but only when the
            // shared instance has none yet.
            if (clips.GetValue(AudioManager.Instance) == null) clips.SetValue(AudioManager.Instance, Enumerable.Range(0, 40).Select(i => new AudioClip { length = 1f }).ToList());
            var go = new GameObject();
            // The object is made inactive before the component is added, so Unity doesn't run
            // Awake on a screen whose fields are not yet set.
            go.SetActive(false);
            var screen = go.AddComponent<ShipSelectScreen>();
            var collection = ScriptableObject.CreateInstance<ShipCollection>();
            // Four null ships but only three cells, so the last ship has no cell.
            collection.ships = new ShipData[4].ToList();
            Action<string, object> set = (name, value) => typeof(ShipSelectScreen).GetField(name, ANY).SetValue(screen, value);
            set("m_ships", collection);
            set("m_slideTransition", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f)));
            set("m_rectToMove", new GameObject("Cells", typeof(RectTransform)).GetComponent<RectTransform>());
            set("m_instantiatedCells", new ShipCell[3].ToList());
            set("m_rightArrow", new GameObject());
            screen.MoveRight();
            screen.MoveRight();
            screen.MoveRight();
            // Three presses stop at the third and last cell, whose position is -2100. There is no
            // fourth position to move to.
            Assert.Equal(-2100f, ((Vector2)typeof(ShipSelectScreen).GetField("m_targetPosition", ANY).GetValue(screen)).x);
        }

        [Fact]
        public void AffordableLockedOrEquippedUpgradeUnreadRestRead()
        {
            // Two ships are owned from the start. Of the two locked ships, one costs 100 and one
            // costs 150.
            ShipData equipped = Ship(true), other = Ship(true), affordable = Ship(false, 100), expensive = Ship(false);
            var collection = ScriptableObject.CreateInstance<ShipCollection>();
            collection.ships = new[] { other, equipped, affordable, expensive }.ToList();
            // Equips a ship through save data.
            SaveDataManager.SetString("equipped_ship", equipped.title);
            var notifications = NotificationRefresher.Instance;
            // Marks the other ship's upgrade and the expensive ship's unlock as unread first, so
            // the refresh has to clear them.
            notifications.SendLocalNotification(other.upgradeID, "upgrade");
            notifications.SendLocalNotification(expensive.shipID, "inventory");

            // With 120 coins, the 100-coin unlock is affordable and the 150-coin unlock is not.
            BankManager.Instance.SetCurrencyBalance("coin", 120);
            collection.RefreshShipNotifications(false);
            Func<string, string, bool> unread = (id, type) => notifications.IsAnyUnread(new[] { new Notification(id, type) });
            // After the refresh, the equipped ship's upgrade and the affordable ship's unlock are
            // unread. The other ship's upgrade and the expensive ship's unlock are read.
            Assert.True(unread(equipped.upgradeID, "upgrade") && unread(affordable.shipID, "inventory"));
            Assert.False(unread(other.upgradeID, "upgrade") || unread(expensive.shipID, "inventory"));
        }
    }
}
