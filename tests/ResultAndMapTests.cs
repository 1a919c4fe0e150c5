/*
 * Tests the result screen's coins and XP, the planet reward after a level up, the map and travel,
 * all through console scripts, plus rules checked by setting private and static fields. Scripts
 * are '|'-joined strings built from the constants. Play splits them into commands and splits the
 * output at each "> show", so index 0 is everything before the first show. ResultAndMapRuleTests
 * swaps the settings singleton's m_gameSettings for a local object in its constructor and restores
 * it in Dispose. The "static" collection keeps these tests from running in parallel with others
 * that touch the same singletons.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ApolloServerObjects;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Xunit.Assert;

namespace Game.Tests
{
    /// <summary>Through the console: a run's pay, XP and planet reward; the map and travel.</summary>
    public class ResultAndMapTests
    {
        /// <summary>
        /// BOOM adds one test explosion. END forces a game over, declines the offer and waits,
        /// which leaves the run on the result screen.
        /// </summary>
        const string BOOM = "tap GameScreen.RocketExplodedTest", END = "tap GameScreen.GameOverTest|wait 2|tap OneMoreChanceWidget.OnNoThanksPressed|wait 1";
        /// <summary>
        /// MAP goes home first. NOT_NOW ends in '|' so it can be put straight in front of another
        /// script.
        /// </summary>
        const string HOME = "tap ResultScreen.OnHomePressed|wait 1", MAP = HOME + "|tap StartScreen.PressedMap|wait 3", NOT_NOW = "tap PlanetRewardPopup.OnClosePressed|";
        /// <summary>
        /// Starts a second run from the results and ends it after three explosions, scoring 3 × 4 /
        /// 2 = 6.
        /// </summary>
        const string AGAIN = HOME + "|tap StartScreen.TapAnywherePressed|wait 2|" + BOOM + "|" + BOOM + "|" + BOOM + "|" + END;

        // First boot, a run of n explosions (score n(n+1)/2) to the result, then the commands; split at each show.
        static string[] Play(int n, string then, GameRun run = null) =>
            (run ?? new GameRun()).Play(("wait 1|" + string.Concat(Enumerable.Repeat(BOOM + "|", n)) + END + "|" + then).Split('|')).Split("> show");

        /// <summary>
        /// Asserts that every part is a substring of the text.
        /// </summary>
        static void Has(string text, params string[] parts) => Array.ForEach(parts, p => Contains(p, text));

        // No missions: their rewards would change the coins.
        static GameRun NoMissions()
        {
            var run = new GameRun();
            // Written after the data is copied and before any boot, so the game loads an empty
            // quest list.
            File.WriteAllText(Path.Combine(run.CopyServerData(), "quests.json"), "[]");
            return run;
        }

        [Fact]
        public void ResultPaysCoinsAndXPSavedAndGoesHome()
        {
            var run = NoMissions();
            string file = Path.Combine(run.ServerData, "game.json");
            // ServerData names the folder NoMissions already copied. string.Replace changes every
            // "…Multiplier": [1.0 in the file, not only the first.
            File.WriteAllText(file, File.ReadAllText(file).Replace("xpModifier\": 1.0", "xpModifier\": 0.3").Replace("Multiplier\": [1.0", "Multiplier\": [1.5"));
            string[] shown = Play(5, "show|" + HOME + "|show", run);
            // Five explosions score 15. The expected coins and XP fit 15 × 1.5 = 22.5 and 15 × 0.3
            // = 4.5, each rounded down.
            Has(shown[1], "Score: \"15\"\n    BestScore: \"15\"\n    Coins: \"22\"\n    Xp: \"4\"");
            Contains("StartScreen", shown[2]);
            // A second Play on the same run boots again, so the balance and progress shown come
            // from saved data.
            Has(run.Play("wait 1", "show"), "ValueText: \"22\"", "ProgressText: \"4/20\"");
        }

        [Fact]
        public void CoinWidgetTakesAChangeFromZeroAtOnceAndCountsUpLaterOnes()
        {
            // Missions are off, so each three-explosion run pays exactly 6 coins.
            string[] shown = Play(3, "show|" + AGAIN + "|wait 0.2|show|wait 3|show", NoMissions());
            // Going from zero, the label shows the whole 6 at the first show.
            Has(shown[1], "ValueText: \"6\"");
            Has(shown[2], "DeltaCoinsText: \"+6\"");
            // At 0.2 s the second payment is shown as +6 while the balance label has not reached
            // 12. It reaches 12 by the show 3 s later.
            DoesNotContain("ValueText: \"12\"", shown[2]);
            Has(shown[3], "ValueText: \"12\"");
        }

        [Fact]
        public void CoinWidgetCountsOnFromTheLabelWhenTheBalanceChangesWhileCounting()
        {
            // The combo mission pays 50 on the start screen; the free prize pays 1.5 s after its press.
            string[] shown = Play(6, NOT_NOW + HOME + "|tap StartScreen.OnFreePrizeButtonPressed|wait 2|show|wait 4|show");
            // Reads the first balance label in a show's text.
            int Coins(string show) => int.Parse(System.Text.RegularExpressions.Regex.Match(show, "ValueText: \"(\\d+)\"").Groups[1].Value);
            // The start screen pays twice while counting up. The later show must be higher, so the
            // count goes on from the label's current value.
            True(Coins(shown[1]) < Coins(shown[2]));
        }

        [Fact]
        public void XPBarFollowsEachPayment()
        {
            string[] shown = Play(6, "show|" + NOT_NOW + AGAIN + "|show");
            // Six explosions give 21 XP against 20 for level 1: level 2 with 21 − 20 = 1 of 40.
            Has(shown[1], "LevelText: \"2\"\n    ProgressText: \"1/40\"");
            // The second run's 6 XP move progress from 1 to 7 of 40.
            Has(shown[2], "ProgressText: \"7/40\"");
        }

        [Fact]
        public void RemainingXPButtonShowsNearALevelAndGivesTheRest()
        {
            string[] shown = Play(3, "show|" + AGAIN + "|show|tap GiveRemainingXPButton.GiveRemainingXP|show");
            // Hidden after the first run at 6 XP, shown after the second at 12 XP. Tapping it
            // completes level 1, so the planet reward popup opens.
            DoesNotContain("VideoForXP", shown[1]);
            Has(shown[2], "VideoForXPButton: \"Get the XP\"");
            DoesNotContain("VideoForXP", shown[3]);
            Has(shown[3], "LevelText: \"2\"\n    ProgressText: \"0/40\"", "PlanetRewardPopup");
        }

        [Fact]
        public void LevelUpOffersThePlanetNotNowLeavesAPrizeAndAMapBadge()
        {
            string[] shown = Play(6, "show|" + NOT_NOW + HOME + "|show");
            // Declining the reward logs next_option=not now. Back home, the free prize appears and
            // the map button carries a badge.
            Has(shown[1], "PlanetNameText: \"Ember\"\n    MultiplierText: \"x1.5\"", "world_unlocked world_id=1 next_option=not now");
            Has(shown[2], "FreePrize", "\"Map\" [button, interactable]\n      Badge");
        }

        [Fact]
        public void TravelFromTheRewardWatchesAVideoAndLands()
        {
            string[] shown = Play(6, "tap PlanetRewardPopup.OnPressed|wait 6|show");
            // Accepting plays a rewarded video first, then logs the unlock and the travel from
            // planet 0 to 1. The run then lands on the new planet.
            Has(shown[0], "[ads] rewarded video", "world_unlocked world_id=1 next_option=now", "travel_to_planet travel_from=0 travel_to=1");
            Has(shown[1], "StartScreen\n    PlanetName: \"Ember\"");
        }

        [Fact]
        public void MapShowsUnlockedAndLockedMarkersAndModels()
        {
            // The taps on SetAsMap come after the only show, so their output is part of element 1
            // as well.
            string map = Play(6, NOT_NOW + MAP + "|show|tap Planet1(Clone).SetAsMap|tap UnknownPlanet(Clone)#2.SetAsMap|tap UnknownPlanet(Clone)#3.SetAsMap")[1];
            Has(map, "\"Terra\"\n        BestText: \"21\"", "\"Ember\"\n        BestText: \"0\"\n        MultiplierText: \"1.5\"",
                "NewBadge", "ProgressLine\n        NavigationLine", "no active UnknownPlanet(Clone)#3");
            // Splitting into 4 pieces means 3 markers show the unknown "-" and "???" texts.
            // Likewise, 3 parts are not interactable and 1 object is reported inactive.
            Equal(4, map.Split("BestText: \"-\"\n        MultiplierText: \"???\"").Length);
            Equal(4, map.Split("not interactable").Length);
            Equal(2, map.Split("no active").Length);
        }

        [Fact]
        public void DraggingTheMapIsNoTap()
        {
            // The pointer moves from y 500 to 300 between down and up, so the release is a drag
            // and must not travel. A second down and up with no move counts as a tap and travels
            // to the current planet, 0.
            string[] shown = Play(0, MAP + "|mouse 1 500|tap PlanetWidget.OnPointerDown|mouse 1 300|tap PlanetWidget.OnDragDelegate|" +
                "tap PlanetWidget.OnPointerUp|wait 2|show|tap PlanetWidget.OnPointerDown|tap PlanetWidget.OnPointerUp");
            DoesNotContain("travel_to_planet", shown[0]);
            Has(shown[1], "MapScreen", "travel_to_planet travel_from=0 travel_to=0");
        }

        [Fact]
        public void TappingAnUnlockedPlanetTravelsSavesItAndClearsTheMapAndBadge()
        {
            var run = new GameRun();
            // The same run is used again at the end, so the last boot reads what this session
            // saved.
            string[] shown = Play(6, NOT_NOW + MAP + "|tap PlanetWidget#1.OnPointerDown|tap PlanetWidget#1.OnPointerUp|wait 5|show|tap UnknownPlanet(Clone).SetAsMap", run);
            Has(shown[0], "[ads] rewarded video", "travel_to_planet travel_from=0 travel_to=1");
            // After travelling, the start screen shows the new planet with no best score yet, and
            // the map's unknown marker is no longer active.
            Has(shown[1], "StartScreen\n    PlanetName: \"Ember\"\n    BestScore: \"0\"", "no active UnknownPlanet");
            DoesNotContain("Badge", shown[1]);
            Has(run.Play("wait 1", "show"), "PlanetName: \"Ember\"");
        }

        [Fact]
        public void BackOnTheMapReturnsToTheCurrentPlanet()
        {
            // Back from the map still logs a travel, from 0 to 0, and returns the start screen to
            // the first planet.
            Has(string.Concat(Play(0, MAP + "|tap MapScreen.OnBackPressed|wait 3|show")), "travel_to_planet travel_from=0 travel_to=0", "StartScreen\n    PlanetName: \"Terra\"");
        }
    }

    /// <summary>Their rules: XP levels, the remaining-XP button (capped at the planet count), the map's scroll clamp.</summary>
    [Collection("static")]
    public class ResultAndMapRuleTests : IDisposable
    {
        /// <summary>
        /// Non-public fields, instance or static. Public fields are not found by Field here.
        /// </summary>
        const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;
        readonly object m_old = Get(ApolloGameSettingsManager.Instance, "m_gameSettings");
        readonly ApolloGameSettings m_settings = new ApolloGameSettings
        {
            xpSystemSettings = new KangaObjects.GameSettings.XPSystemSettings { videoForLevelUpXPRange = 10, xpPerLevel = new[] { 20, 40, 70 } },
            gameplaySettings = new ApolloGameSettings.GameplaySettings(),
        };

        public ResultAndMapRuleTests() => Set(ApolloGameSettingsManager.Instance, "m_gameSettings", m_settings);

        public void Dispose() => Set(ApolloGameSettingsManager.Instance, "m_gameSettings", m_old);

        // A field of the object; of a Type, a static one.
        static FieldInfo Field(object target, string name) => (target as Type ?? target.GetType()).GetField(name, ANY);

        /// <summary>
        /// Passing a Type reads or writes a static field, with a null target.
        /// </summary>
        static object Get(object target, string name) => Field(target, name).GetValue(target is Type ? null : target);

        static void Set(object target, string name, object value) => Field(target, name).SetValue(target is Type ? null : target, value);

        /// <summary>
        /// Writes the saved level and XP that XPManager.Instance is then used with.
        /// </summary>
        static XPManager SetXP(int level, int xp)
        {
            SaveDataManager.SetInt("xp_level", level);
            SaveDataManager.SetInt("xp_amount", xp);
            return XPManager.Instance;
        }

        [Fact]
        public void XPLevelsCarryOverAndStopWhereTheTableEnds()
        {
            // With table {20,40,70}, level 1 with 15 XP needs 5 more. WillLevelUp is true for 5
            // and false for 4.
            XPManager xp = SetXP(1, 15);
            Equal((5, true, false), (xp.GetXPRequiredToLevelUp(), xp.WillLevelUp(5), xp.WillLevelUp(4)));
            // 15 + 30 = 45 passes level 1's 20, which leaves level 2 with 45 − 20 = 25 of 40.
            xp.GiveXP(30);
            Equal((2, 25), (xp.GetLevel(), xp.GetXP()));
            // 25 + 200 = 225 is used up by 40 and 70 to reach level 4. Past the table's end, XP is
            // held at the last entry, 70, and no amount levels up.
            xp.GiveXP(200);
            Equal((4, 70, false), (xp.GetLevel(), xp.GetXP(), xp.WillLevelUp(1000)));
        }

        [Theory]
        [InlineData(true, 1, 12, true, true, 2, 2)]
        [InlineData(false, 1, 12, false, false, 1, 12)]
        [InlineData(true, 2, 35, false, false, 2, 35)]
        public void RemainingXPButtonShowsNearALevelBelowThePlanetCount(bool allowed, int level, int xp, bool giveRange, bool shown, int newLevel, int newXP)
        {
            // Installs an inactive PlanetSystem with two containers as the static current
            // instance. This makes the planet count 2.
            var planets = new GameObject();
            planets.SetActive(false);
            Set(typeof(PlanetSystem), "s_currentInstance", planets.AddComponent<PlanetSystem>());
            Set(PlanetSystem.CurrentInstance, "m_planetContainers", new Transform[2]);
            m_settings.gameplaySettings.showXPButton = allowed;
            m_settings.xpSystemSettings.giveRemainingXpAfterLevelUp = giveRange;
            XPManager xpManager = SetXP(level, xp);
            var video = new GameObject();
            var button = new GameObject().AddComponent<GiveRemainingXPButton>();
            Set(button, "m_videoForXPButton", video);
            // Case 1: 12 of 20 needs 8, within the range of 10, and level 1 is below 2 planets, so
            // the button shows. With giveRange set, the tap gives the whole range: 12 + 10 = 22
            // gives level 2 with 2.
            button.Configure();
            Equal(shown, video.activeSelf);
            if (shown) button.GiveRemainingXP();
            // Case 3 is near a level too (35 of 40) but already at level 2, so it is hidden. In
            // every case the button ends up hidden.
            Equal((false, newLevel, newXP), (video.activeSelf, xpManager.GetLevel(), xpManager.GetXP()));
        }

        [Fact]
        public void ScrollStaysWithinItsLimitsAndCoastsAfterRelease()
        {
            var map = new GameObject().AddComponent<MapScreen>();
            // A maximum of 100 and a ratio of 1 make canvas movement equal to scroll change.
            Set(typeof(MapScreen), "s_maxScroll", 100f);
            Set(typeof(MapScreen), "s_canvasToScreenRatio", 1f);
            float moved = 0f;
            Action<float, float> dragged = (world, canvas) => moved = canvas;
            GameEvents.MapDragged += dragged;
            Set(map, "m_scroll", 5f);
            Set(map, "m_diff", 10f);
            // Releases with m_diff set to 10, which starts the coasting.
            map.OnPointerUp();
            // 0: a fixed step after release coasts on 90% of the last diff.
            foreach (var (diff, scroll, passed) in new[] { (12f, 0f, 5f), (-30f, 30f, -30f), (-200f, 100f, -70f), (0f, 91f, 9f) })
            {
                typeof(MapScreen).GetMethod(diff == 0f ? "FixedUpdate" : "Scroll", ANY).Invoke(map, diff == 0f ? null : new object[] { diff });
                Equal((scroll, passed), ((float)Get(map, "m_scroll"), moved));
            }
            // Unsubscribes from the static event so the lambda does not run in later tests.
            GameEvents.MapDragged -= dragged;
        }

        [Fact]
        public void AFirstDragWithNoVerticalMoveLeavesTheRatioForTheNextDrag()
        {
            var map = new GameObject().AddComponent<MapScreen>();
            if (Camera.main == null) new GameObject { tag = "MainCamera" }.AddComponent<Camera>();
            // −1 is set before and after the drags, so this test and later ones start from the
            // same static value.
            Set(typeof(MapScreen), "s_worldToScreenRatio", -1f);
            Set(map, "m_scroll", 50f);
            float moved = 0f;
            Action<float, float> dragged = (world, canvas) => moved = world;
            GameEvents.MapDragged += dragged;
            Input.mousePosition = new Vector3(0f, 500f, 0f);
            // The first drag has no vertical move. Only the second, 10 px down, must report a
            // movement that is neither zero nor NaN.
            map.OnPointerDown();
            map.OnDragDelegate();
            Input.mousePosition = new Vector3(0f, 490f, 0f);
            map.OnDragDelegate();
            GameEvents.MapDragged -= dragged;
            Set(typeof(MapScreen), "s_worldToScreenRatio", -1f);
            False(float.IsNaN(moved) || moved == 0f);
        }

        [Fact]
        public void MarkersBelowTheLevelShowTheirPlanetAndTakeTapsTheRestAreUnknown()
        {
            // Configure reads the containers, current planet (0), camera, canvas and multipliers.
            var planets = new GameObject();
            planets.SetActive(false);
            Set(typeof(PlanetSystem), "s_currentInstance", planets.AddComponent<PlanetSystem>());
            // Three containers make three planets, all sharing one transform.
            Set(PlanetSystem.CurrentInstance, "m_planetContainers", new[] { planets.transform, planets.transform, planets.transform });
            Set(PlanetSystem.CurrentInstance, "m_currentPlanet", planets.AddComponent<Planet>());
            if (Camera.main == null) new GameObject { tag = "MainCamera" }.AddComponent<Camera>();
            Set(UI.ScreenManager.Instance, "m_canvas", new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>());
            Set(typeof(PlanetWidget), "s_calculatedDiff", true);
            m_settings.planetScoreMultiplier = new[] { 1f, 1.5f };
            var data = ScriptableObject.CreateInstance<PlanetSystemData>();
            // Planet names A, B and C. The multipliers are 1 for planet 0 and 1.5 for planet 1.
            data.planets = "ABC".Select(c => new PlanetSystemData.PlanetData { name = c + "" }).ToArray();
            // Planet 0 at level 1; at level 2, planet 1 (level - 1) and planet 2 (the level).
            foreach (var (index, level, shown) in new[] { (0, 1, "A 1 0 True True"), (1, 2, "B 1.5 21 True True"), (2, 2, "??? ??? - False False") })
            {
                // Saves that planet's best score as index × 21: 0, 21 and 42.
                SaveDataManager.SetInt("BestScore", index + "", index * 21);
                var go = new GameObject();
                go.SetActive(false);
                var widget = go.AddComponent<PlanetWidget>();
                // Every non-public field gets an object so Configure finds none null. GameObject
                // fields get new objects, arrays get an empty Image array, component types
                // declared in a namespace get a new component, and anything else keeps its value.
                foreach (FieldInfo f in typeof(PlanetWidget).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                {
                    Type t = f.FieldType;
                    f.SetValue(widget, t == typeof(GameObject) ? new GameObject() : t.IsArray ? new Image[0] : t.Namespace != null && t.IsSubclassOf(typeof(Component)) ? new GameObject().AddComponent(t) : f.GetValue(widget));
                }
                Set(widget, "m_planetSystemData", data);
                widget.Configure(index, level, 0.5f, null);
                string TextOf(string name) => ((Text)Get(widget, name)).text;
                // Planet 2 is the level itself at level 2, so its saved 42 is hidden behind "-".
                // Its button is not interactable, and its known part is inactive.
                Equal(shown, $"{TextOf("m_nameText")} {TextOf("m_multiplierText")} {TextOf("m_bestText")} {((Button)Get(widget, "m_button")).interactable} {((GameObject)Get(widget, "m_known")).activeSelf}");
            }
        }
    }
}
