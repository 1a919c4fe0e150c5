/*
 * Tests the game run in two ways: whole sessions driven by console scripts, and single rules
 * checked on components whose private fields are set through reflection. GameplayTests builds
 * command lists of waits, touch downs and ups, taps on named widget methods and "show", then hands
 * them to GameRun.Play. The output is split at each "> show", so element 0 holds what was printed
 * before the first show and element k what the k-th show printed and everything after it. Edit and
 * Ship rewrite a copied server data file before the run boots. GameplayRuleTests swaps the
 * settings singleton's m_gameSettings in its constructor and puts it back in Dispose; the "static"
 * xUnit collection keeps these tests from running in parallel with each other.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ApolloServerObjects;
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A run and its powerups.</summary>
    public class GameplayTests
    {
        // The tutorial ends at 1.1 s; seed 7: two missiles meet at 8.5 s, one hits the user at 9.5 s.
        static readonly string[] TUTORIAL = { "wait 1", "down LeftTouchArea", "up LeftTouchArea", "down RightTouchArea", "up RightTouchArea", "down LeftTouchArea", "up LeftTouchArea" };
        /// <summary>
        /// Prefix of the analytics line printed at game over. Its presence tells whether a run has
        /// ended, and its key=value fields are checked directly.
        /// </summary>
        const string STATS = "[analytics] rocketdodge_game_over_stats ";

        /// <summary>
        /// Puts the tutorial before the given commands, so the run is already playing when they
        /// start. Because of the split, the result's index 0 is the output before the first "show".
        /// </summary>
        static string[] Play(GameRun run, params string[] then) => run.Play(TUTORIAL.Concat(then).ToArray()).Split("> show");

        /// <summary>
        /// Singleline lets ".*?" cross newlines. The lazy match runs from the first "flares" to the
        /// nearest following "start_charge": 0.0, and count 1 rewrites only that one match. For
        /// example, Ship("nuke", "1.0") turns that stretch into nuke…"start_charge": 1.0 and keeps
        /// the text between through $1. If nothing matches, the file is left as it is.
        /// </summary>
        static GameRun Ship(string powerup, string startCharge) => Edit("apollo_rocket.json", json => new Regex("flares(.*?)\"start_charge\": 0.0", RegexOptions.Singleline)
            .Replace(json, powerup + "$1\"start_charge\": " + startCharge, 1));

        /// <summary>
        /// Copies the server data for a new run and rewrites one file in that copy. This has to
        /// happen before Play, because the game reads the file when the run boots.
        /// </summary>
        static GameRun Edit(string name, Func<string, string> change)
        {
            var run = new GameRun();
            string file = Path.Combine(run.CopyServerData(), name);
            File.WriteAllText(file, change(File.ReadAllText(file)));
            return run;
        }

        // Real ms to the game over.
        static long TimePlayed(GameRun run, params string[] then) => long.Parse(Regex.Match(string.Concat(Play(run, then)), "stats .* time=(\\d+)").Groups[1].Value);

        /// <summary>
        /// Has asserts that every part appears in the text; Not asserts that none of them does.
        /// </summary>
        static void Has(string text, params string[] parts) => Array.ForEach(parts, p => Assert.Contains(p, text));
        static void Not(string text, params string[] parts) => Array.ForEach(parts, p => Assert.DoesNotContain(p, text));

        /// <summary>
        /// Commands after a game over: wait out the offer, decline it, go home from the results,
        /// and tap to start the next run.
        /// </summary>
        static readonly string[] AGAIN = { "wait 1.1", "tap OneMoreChanceWidget.OnNoThanksPressed", "tap ResultScreen.OnHomePressed", "wait 1", "tap StartScreen.TapAnywherePressed", "wait 1" };

        [Fact]
        public void TutorialEndsOnReleasesOfBothSidesAndStartsTheRun()
        {
            // First show comes right after the right-side release (o[1]). Then the last left press
            // is played and shows follow 1.9 s later (o[2]) and 0.2 s after that (o[3]). A test
            // game over and AGAIN start a second run, whose tutorial input is replayed before the
            // final show (o[4]).
            string[] o = new GameRun().Play(TUTORIAL.Take(5).Append("show").Concat(TUTORIAL.Skip(5)).Concat(new[] { "wait 1.9", "show", "wait 0.2", "show", "tap GameScreen.GameOverTest" }).Concat(AGAIN).Concat(TUTORIAL.Skip(1)).Append("show").ToArray()).Split("> show");
            Has(o[1], "Arrows: ", "[analytics] tutorial_complete");
            Has(o[2], "FtueMessage: \"Dodge the missiles!\"");
            // The powerup bar is absent at the first two shows and present at the third, 0.2 s
            // later. It is absent again right after the second run's tutorial.
            Assert.Equal(new[] { false, false, true, false }, o.Skip(1).Select(p => p.Contains("PowerupBar")));
            Has(o[4], "FtueMessage");
            // tutorial_complete is logged once across both runs, even though the second run gets
            // the same tutorial input.
            Assert.Single(Regex.Matches(string.Concat(o), "tutorial_complete"));
        }

        [Fact]
        public void MissilesThatMeetExplodeAndScoreTheComboAndTheUserTurns()
        {
            // 1.1 + 7.6 = 8.7 s falls after the 8.5 s meeting and before the 9.5 s hit, so the
            // score holds just the two-missile combo.
            string[] o = Play(new GameRun(), "wait 7.6", "show");
            Has(o[1], "Score: \"2\"", "BestScore: \"2\"", "ComboMeter: \"x3\"");
            // Both runs use the same seed, so the game-over times can differ only because holding
            // the left side and holding the right side steer differently.
            Assert.NotEqual(TimePlayed(new GameRun(), "down LeftTouchArea", "wait 7"), TimePlayed(new GameRun(), "down RightTouchArea", "wait 7"));
        }

        [Fact]
        public void AHitEndsTheRunWithStatsAndAnOffer()
        {
            // 1.1 + 8.5 = 9.6 s is already past the 9.5 s hit, yet the first show comes before the
            // stats. The stats appear during the following second.
            string[] o = Play(new GameRun(), new[] { "wait 8.5", "show", "wait 1", "show" }.Concat(AGAIN.Take(4)).Append("show").ToArray());
            Not(o[0], STATS);
            // The line is checked in two parts so the time field, which is real milliseconds and
            // varies, is never compared.
            Has(o[1], STATS + "score=2 xp_awarded=2 coin_amount=2 vehicle_id=rocket_basic highest_combo=1 time=", " world_id=0 ability_used=0 high_score=2");
            Has(o[2], "OneMoreChanceButton");
            Has(o[3], "DeltaCoinsText: \"+30\"");
        }

        [Theory]
        [InlineData("OnOneMoreChancePressed")]
        [InlineData("OnNoThanksPressed")]
        [InlineData("wait 5.1")]
        [InlineData("offline")]
        public void OneMoreChanceAfterAVideoElseResults(string answer)
        {
            // Offline, the "offline" command is sent before the run and the answer slot becomes a
            // no-op wait. Otherwise the answer is a tap on the named widget method, or "wait 5.1",
            // which lets the offer run out.
            bool offline = answer == "offline";
            // Shows are at 1.1 + 9.6 = 10.7 s (o[1]), 3.3 s after the answer (o[2]) and 30 s later
            // (o[3]). By the last show every case must be on the result screen.
            string[] o = Play(new GameRun(), offline ? answer : "wait 0", "wait 9.6", "show", offline ? "wait 0" : answer.StartsWith("On") ? "tap OneMoreChanceWidget." + answer : answer, "wait 3.3", "show", "wait 30", "show");
            Has(o[3], "ResultScreen");
            // Accepting plays a rewarded video and restarts with ReadyGo. The run's score goes
            // from 2 before the chance to 28 by the final result.
            if (answer == "OnOneMoreChancePressed")
            {
                Has(o[1], "OneMoreChanceButton", "[ads] rewarded video one_more_chance");
                Has(o[2], "ReadyGo", "one_last_chance score_before=2 score_after=28 ");
                Has(o[3], "Score: \"28\"");
                return;
            }
            // Any other answer shows no ad and no second chance. Offline, the results are already
            // up at the first show because no offer appears.
            Not(string.Concat(o), "[ads]", "one_last_chance");
            Has(o[offline ? 1 : 2], "ResultScreen");
        }

        [Fact]
        public void SlowMotionNearAHitStretchesTheRun()
        {
            // Same seed and script in both runs. With the game.json key raised from 1 to 10, the
            // logged real time to game over must be shorter than with the default.
            Assert.True(TimePlayed(new GameRun(), "wait 10") > TimePlayed(Edit("game.json", json => json.Replace("DownMultiplier\": 1", "DownMultiplier\": 10")), "wait 10"));
        }

        [Fact]
        public void PauseStopsTheRunUntilResume()
        {
            // Pauses are during the tutorial (o[1]), 3 s into the run (o[2]), after 10 s paused
            // then a resume command (o[3]), after tapping the popup's resume button (o[4]), and
            // after 7.5 s more of play (o[5]).
            string[] o = new GameRun().Play(new[] { "wait 1", "pause", "show", "resume" }.Concat(TUTORIAL.Skip(1)).Concat(new[] { "wait 3", "pause", "show",
                "wait 10", "resume", "show", "tap PopupPausedAfterSoftReset.OnResumePressed", "show", "wait 7.5", "pause", "show" }).ToArray()).Split("> show");
            // The popup appears only for the pause during the run. It stays after the plain resume
            // command and closes only through its own button.
            Assert.Equal(new[] { false, true, true, false, false }, o.Skip(1).Select(p => p.Contains("PopupPausedAfterSoftReset")));
            // Ten seconds spent paused, longer than the time to the 9.5 s hit, still end nothing.
            // The run ends only once play has resumed.
            Not(o[0] + o[1] + o[2] + o[3], STATS);
            Has(o[4] + o[5], STATS, "OneMoreChanceButton");
        }

        [Fact]
        public void TestButtonsRaiseTheirEvents()
        {
            // Only "wait 1" is sent, so the test buttons fire without the tutorial. The game-over
            // button ends the run, and the stats line carries the score shown.
            Has(new GameRun().Play("wait 1", "tap GameScreen.RocketExplodedTest", "tap GameScreen.RocketExplodedTest", "show", "tap GameScreen.GameOverTest", "wait 1.1"), "Score: \"3\"", "ComboMeter: \"x3\"", STATS + "score=3 ");
        }

        [Fact]
        public void BarFiresWhenFullByShipStatsCountingUses()
        {
            // Full 5 s after the bar shows (0.5 + 0.1/s).
            string output = string.Concat(Play(Ship("flares", "0.5"), new[] { "wait 6.8", "down PowerupBar", "wait 0.4", "down PowerupBar", "down PowerupBar", "tap GameScreen.GameOverTest" }
                .Concat(AGAIN).Concat(TUTORIAL.Skip(1)).Concat(new[] { "wait 2.1", "tap GameScreen.GameOverTest", "wait 1.1" }).ToArray()));
            // Both stats lines are matched in the order of the runs.
            Assert.Equal(new[] { "1", "0" }, Regex.Matches(output, "ability_used=(\\d)").Select(m => m.Groups[1].Value));
        }

        // Flares: a lone explosion; nuke: three (1+2+3); shield: the hit (3 at x3), no game over.
        [Theory]
        [InlineData("flares", "wait 4.1", "wait 2.5", 1)]
        [InlineData("nuke", "wait 5", "wait 1.5", 6)]
        [InlineData("shield", "wait 7", "wait 2.4", 5)]
        public void PowerupsExplodeMissiles(string powerup, string before, string after, int score)
        {
            // A start charge of 1.0 makes the bar full at once, so the press fires the powerup
            // when "before" ends. The show comes after "after": for the shield case that is 1.1 +
            // 7 + 2.4 = 10.5 s, past the 9.5 s hit.
            string[] o = Play(Ship(powerup, "1.0"), before, "down PowerupBar", after, "show");
            Not(string.Concat(o), STATS);
            Has(o[1], "Score: \"" + score + "\"");
        }
    }

    /// <summary>The rules of a run and its powerups.</summary>
    [Collection("static")]
    public class GameplayRuleTests : IDisposable
    {
        /// <summary>
        /// Instance fields of any visibility only; static fields are not searched.
        /// </summary>
        const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// Field initializers run before the constructor body, so the previous settings are
        /// captured before the constructor replaces them.
        /// </summary>
        readonly object m_oldSettings = Get(ApolloGameSettingsManager.Instance, "m_gameSettings");
        /// <summary>
        /// Gives the combo bar two drain times. Tests change gameplaySettings further, and the
        /// object is thrown away when the test is disposed.
        /// </summary>
        readonly ApolloGameSettings m_settings = new ApolloGameSettings
        {
            gameplaySettings = new ApolloGameSettings.GameplaySettings { comboBarTimes = new[] { 1f, 0.5f } },
            ftueSettings = new ApolloGameSettings.FTUESettings(),
        };

        public GameplayRuleTests() => Set(ApolloGameSettingsManager.Instance, "m_gameSettings", m_settings);
        public void Dispose() => Set(ApolloGameSettingsManager.Instance, "m_gameSettings", m_oldSettings);

        /// <summary>
        /// GetField on a derived type does not return private fields declared in its base classes,
        /// so the loop climbs BaseType until one declares the name. The name must exist somewhere
        /// in the chain.
        /// </summary>
        static FieldInfo Field(object target, string name)
        {
            Type t = target.GetType();
            while (t.GetField(name, ANY) == null) t = t.BaseType;
            return t.GetField(name, ANY);
        }

        static object Get(object target, string name) => Field(target, name).GetValue(target);
        static void Set(object target, string name, object value) => Field(target, name).SetValue(target, value);
        /// <summary>
        /// Calls a parameterless method by name, such as the Unity Update and LateUpdate messages,
        /// or the ComboMeter coroutine, whose IEnumerator it returns.
        /// </summary>
        static object Call(object target, string method) => target.GetType().GetMethod(method, ANY).Invoke(target, null);

        /// <summary>
        /// The object is made inactive before components are added, so Unity holds back Awake and
        /// OnEnable. Tests set fields first and activate afterwards. Each name in "with" gets a new
        /// GameObject.
        /// </summary>
        static T Asleep<T>(params string[] with) where T : Component
        {
            var go = new GameObject();
            go.SetActive(false);
            go.AddComponent<UI.UIAnimator>();
            T component = go.AddComponent<T>();
            Array.ForEach(with, f => Set(component, f, new GameObject()));
            return component;
        }

        [Fact]
        public void ComboCountsByFrameAndDrainsByTable()
        {
            ComboBar combo = Asleep<ComboBar>("m_timer");
            var meter = new GameObject().AddComponent<Text>();
            Set(combo, "m_comboMeter", meter);
            // Activated only after m_comboMeter is set, so whatever runs on enable already sees
            // the meter.
            combo.gameObject.SetActive(true);
            int score = Scoring.GetScore();
            // Two explosions before one LateUpdate count as one frame: the score rises by 2 and
            // the meter shows x3.
            GameEvents.SendRocketExplodedEvent();
            GameEvents.SendRocketExplodedEvent();
            Call(combo, "LateUpdate");
            Assert.Equal((score + 2, "x3"), (Scoring.GetScore(), meter.text));
            // A third explosion in a later frame adds 3 more (from +2 to +5) and moves the meter
            // to x4.
            GameEvents.SendRocketExplodedEvent();
            Call(combo, "LateUpdate");
            Call(combo, "LateUpdate");
            Assert.Equal((score + 5, "x4"), (Scoring.GetScore(), meter.text));
            // The drain coroutine is stepped with no real frames in between. With multiplier 4 it
            // yields 30 or 31 times, with multiplier 1 it yields 60 or 61 times, and in both cases
            // it ends with the meter back at x1.
            foreach ((int multiplier, int frames) in new[] { (4, 30), (1, 60) })
            {
                Set(combo, "m_multiplier", multiplier);
                var drain = (IEnumerator)Call(combo, "ComboMeter");
                int n = 0;
                while (drain.MoveNext()) n++;
                Assert.InRange(n, frames, frames + 1);
                Assert.Equal("x1", meter.text);
            }
            // Destroyed at once so the bar is no longer subscribed to the static events in later
            // tests.
            EngineLoop.DestroyNow(combo.gameObject);
        }

        [Theory]
        [InlineData(10, 2f, 0, 10, 25)]
        [InlineData(30, 3f, 0, 10, 25)]
        [InlineData(0, 1f, 5, 10)]
        [InlineData(0, 0f)]
        public void MissileSpeedIsTheLastTierReached(int spawned, float speed, params int[] tiers)
        {
            Gameplay gameplay = Asleep<Gameplay>();
            Set(gameplay, "m_user", Asleep<User>());
            Set(gameplay, "m_currentPlanet", Asleep<Planet>());
            Set(gameplay, "m_rocketPrefabs", new[] { Asleep<Enemy>() });
            Set(gameplay, "m_totalNumberEnemiesSpawned", spawned);
            // The ++i makes tier i's move speed i + 1 and its turn speed 10(i + 1). With tiers
            // {0,10,25}, 10 spawned gives move 2 and turn 20, and 30 gives 3 and 30. With {5,10}
            // and none spawned, the first tier (1) still applies.
            m_settings.gameplaySettings.enemySpeeds = tiers.Select((at, i) => new ApolloGameSettings.GameplaySettings.EnemySpeeds
                { enemiesSpawned = at, minMoveSpeed = ++i, maxMoveSpeed = i, minTurnSpeed = 10 * i, maxTurnSpeed = 10 * i }).ToArray();
            Call(gameplay, "SpawnRocket");
            float move = (float)Get(gameplay.GetEnemy(0), "m_speed"), turn = (float)Get(gameplay.GetEnemy(0), "m_turn");
            // With no tiers, speed is passed as 0. Move and turn must then fall in the fixed
            // ranges 1.5–1.6 and 2–7 instead of matching exact values.
            Assert.True(speed > 0f ? (move, turn) == (speed, speed * 10) : move >= 1.5f && move <= 1.6f && turn >= 2f && turn <= 7f);
        }

        [Theory]
        [InlineData(0, "LLR", 3)]
        [InlineData(0, "LLLR", 4)]
        [InlineData(3, "L", 1)]
        public void TutorialEndsOnBothSidesOrWhenPlayedEnough(int played, string releases, int endsAt)
        {
            // The saved play count decides the rule. A fresh player needs releases on both sides;
            // after three plays, a single release ends the tutorial.
            SaveDataManager.SetInt("tutorial_played_count", played);
            FTUEWidget ftue = Asleep<FTUEWidget>("m_arrows", "m_ftueMessage");
            var message = (GameObject)Get(ftue, "m_ftueMessage");
            ftue.gameObject.SetActive(true);
            for (int i = 0; i < releases.Length; i++)
            {
                var side = releases[i] == 'L' ? InputEvents.InputType.LEFT : InputEvents.InputType.RIGHT;
                InputEvents.SendInputEvent(InputEvents.PressType.DOWN, side);
                InputEvents.SendInputEvent(InputEvents.PressType.UP, side);
                // The widget must stay active until the endsAt-th release. With "LLR" and endsAt
                // 3, it is active after the first two releases and inactive after the third.
                Assert.Equal(i + 1 < endsAt, ftue.IsActive());
            }
            // The message object is left active, and the play count rises by exactly one.
            Assert.Equal((true, played + 1), (message.activeSelf, SaveDataManager.GetInt("tutorial_played_count")));
            EngineLoop.DestroyNow(ftue.gameObject);
        }

        [Fact]
        public void LowestTimeScaleWinsWithSoundNotInPause()
        {
            var audio = MonoSingleton<AudioManager>.Instance;
            // Fills the clip list with 40 one-second clips only if none are loaded, so the
            // slowdown channel can be fetched in a bare scene.
            if (Get(audio, "m_clips") == null) Set(audio, "m_clips", Enumerable.Range(0, 40).Select(i => new AudioClip { length = 1f }).ToList());
            AudioSource channel = audio.GetChannel(AudioChannels.CHANNEL_SLOWDOWNSFX).GetAudioSource();
            Gameplay gameplay = Asleep<Gameplay>();
            Application.internetReachability = NetworkReachability.NotReachable;
            // Three requests within one frame. The first Update applies 0.1 rather than the lowest
            // request of 0.05, and starts the slowdown sound.
            Array.ForEach(new[] { 0.5f, 0.05f, 0.8f }, gameplay.RequestTimeScale);
            Action update = () => Call(gameplay, "Update");
            update();
            Assert.Equal((0.1f, true), (Time.timeScale, channel.isPlaying));
            // With no new requests the scale returns to 1 and the sound stops, so each request
            // lasts one update.
            update();
            Assert.Equal((1f, false), (Time.timeScale, channel.isPlaying));
            // A timeScale of 0 stands for pause. The request leaves it at 0, and once unpaused the
            // request held from before applies 0.5.
            Time.timeScale = 0f;
            gameplay.RequestTimeScale(0.5f);
            update();
            float paused = Time.timeScale;
            Time.timeScale = 1f;
            update();
            float after = Time.timeScale;
            // Time scale and reachability are restored before the assert, which may throw, so a
            // failure does not carry them into later tests.
            Time.timeScale = 1f;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Assert.Equal((0f, 0.5f), (paused, after));
        }

        [Theory]
        [InlineData(0f, 0.1f, 5f, 0.5f)]
        [InlineData(1f, 0.1f, 1f, 0.5f)]
        [InlineData(0.5f, 0.5f, 3f, 1f)]
        public void ChargeFollowsStatsNotFasterThanMinimum(float start, float speed, float seconds, float charge)
        {
            // Worked cases: 0 + 0.1 × 5 = 0.5. A start of 1 still reads 0.5 after 1 s, which is 1
            // s out of the 2-s argument. 0.5 + 0.5 × 3 passes 1 and is held at 1. Compared to 4
            // decimals.
            Assert.Equal(charge, PowerupBar.GetCharge(start, speed, 2f, seconds), 4);
        }
    }
}
