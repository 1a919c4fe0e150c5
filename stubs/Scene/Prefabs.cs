// Stand-in for the host's prefabs: the five screens with their widgets, and the popups at their Resources paths, built in code.
using Core.Notifications;
using Core.Utils;
using UI.Popups;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scene
{
    internal static partial class SceneBuilder
    {
        /// <summary>
        /// A ship cell's state events: "+Name" shows that object, "-Name" hides it. A locked ship cannot be selected.
        /// </summary>
        private static readonly string[] CELL_EVENTS =
        {
            "m_configureLocked +UnlockWidgets -UpgradeWidgets -SelectButton +PadlockObject",
            "m_configureUnlocked -UnlockWidgets +UpgradeWidgets +SelectButton -PadlockObject",
            "m_configureCoinUnlock +CoinsToUnlockWidget +CoinsToUpgradeWidget -AdsToUnlockWidget -AdsToUpgradeWidget -IAPToUnlockWidget",
            "m_configureAdUnlock -CoinsToUnlockWidget -CoinsToUpgradeWidget +AdsToUnlockWidget +AdsToUpgradeWidget -IAPToUnlockWidget",
            "m_configureIAPUnlock -CoinsToUnlockWidget -CoinsToUpgradeWidget -AdsToUnlockWidget -AdsToUpgradeWidget +IAPToUnlockWidget",
            "m_configureFullyUpgraded -UnlockWidgets -UpgradeWidgets -CoinsToUpgradeWidget -AdsToUpgradeWidget +FullyUpgraded +SelectButton -PadlockObject"
        };

        /// <summary>
        /// The screen prefabs in ScreenID order.
        /// </summary>
        private static UI.Screen[] Screens()
        {
            return new UI.Screen[] { BuildStart(), BuildGame(), BuildResult(), BuildMap(), BuildShipSelect() };
        }

        private static T NewScreen<T>(string name) where T : UI.Screen
        {
            GameObject go = UIPrefab(name);
            ((RectTransform)go.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
            T screen = go.AddComponent<T>();
            Set(screen, "m_uiAnimator", UIAnim(go));
            return screen;
        }

        private static UI.Screen BuildStart()
        {
            StartScreen start = Fill(NewScreen<StartScreen>("StartScreen"), "m_crossPromoAmbientModel");
            Quiet(Get<CoinWidget>(start, "m_coinWidget"));
            Get<GameObject>(start, "m_settings").SetActive(false);
            Wire(Get<GameObject>(start, "m_freePrize"), start, "OnFreePrizeButtonPressed", "Free prize");
            Wire(Get<GameObject>(start, "m_noAds"), start, "OnNoAdsPressed", "No ads");
            Wire(Child(start.gameObject, "PlayButton"), start, "TapAnywherePressed", "Tap to play");
            GameObject map = Child(start.gameObject, "MapButton");
            Wire(map, start, "PressedMap", "Map");
            Badge(map, new Notification(string.Empty, MapScreen.MAP));
            Wire(Child(start.gameObject, "ShipButton"), start, "PressedShip", "Ships");
            Wire(Child(start.gameObject, "SettingsButton"), start, "PressedSettings", "Settings");
            Add<Quests.MissionWidget>(start.gameObject, "MissionWidget");
            return start;
        }

        /// <summary>
        /// The count-up's delta text and icon show only while it runs.
        /// </summary>
        private static void Quiet(CoinWidget coins)
        {
            Get<Text>(coins, "m_deltaCoinsText").enabled = false;
            Get<GameObject>(coins, "m_deltaCoinIcon").SetActive(false);
        }

        private static UI.Screen BuildGame()
        {
            GameScreen game = NewScreen<GameScreen>("GameScreen");
            GameObject go = game.gameObject;
            Fill(game, "m_oneMoreChanceWidget");
            Get<PowerupBar>(game, "m_powerupBar").gameObject.SetActive(false);
            Set(Get<PowerBar>(Get<PowerupBar>(game, "m_powerupBar"), "m_powerBar"), "fullColor", Color.white);

            GameObject ftueObject = Child(go, "FTUEWidget");
            FTUEWidget ftue = ftueObject.AddComponent<FTUEWidget>();
            Set(ftue, "m_uiAnimator", UIAnim(ftueObject));
            Fill(ftue);
            Label(Get<GameObject>(ftue, "m_arrows"), "Tap left and right to turn");
            GameObject message = Get<GameObject>(ftue, "m_ftueMessage");
            UIAnim(message);
            Label(message, "Dodge the missiles!");

            GameObject combo = Child(go, "ComboBar");
            UIAnim(combo);
            Fill(combo.AddComponent<ComboBar>());

            Set(Child(go, "LeftTouchArea").AddComponent<InputTouchArea>(), "m_type", InputEvents.InputType.LEFT);
            Set(Child(go, "RightTouchArea").AddComponent<InputTouchArea>(), "m_type", InputEvents.InputType.RIGHT);

            // The offer sits over the rest, hidden until a game over.
            OneMoreChanceWidget chance = Add<OneMoreChanceWidget>(go, "OneMoreChanceWidget");
            GameObject question = Get<GameObject>(chance, "m_question");
            Wire(Child(question, "OneMoreChanceButton"), chance, "OnOneMoreChancePressed", "One more chance");
            Wire(Child(question, "NoThanksButton"), chance, "OnNoThanksPressed", "No thanks");
            chance.gameObject.SetActive(false);
            Set(game, "m_oneMoreChanceWidget", chance.gameObject);
            return game;
        }

        private static UI.Screen BuildResult()
        {
            ResultScreen result = Fill(NewScreen<ResultScreen>("ResultScreen"));
            Quiet(Get<CoinWidget>(result, "m_coinWidget"));
            GiveRemainingXPButton xpButton = Get<GiveRemainingXPButton>(result, "m_giveRemainingXPButton");
            Wire(Get<GameObject>(xpButton, "m_videoForXPButton"), xpButton, "GiveRemainingXP", "Get the XP");
            Wire(Child(result.gameObject, "HomeButton"), result, "OnHomePressed", "Home");
            return result;
        }

        private static UI.Screen BuildMap()
        {
            MapScreen map = NewScreen<MapScreen>("MapScreen");
            GameObject widget = UIPrefab("PlanetWidget");
            UIAnim(widget);
            Set(map, "m_planetWidgetModel", Fill(widget.AddComponent<PlanetWidget>()));
            Fill(map);
            Wire(Get<Button>(map, "m_backButton").gameObject, map, "OnBackPressed", "Back");
            return map;
        }

        private static UI.Screen BuildShipSelect()
        {
            ShipSelectScreen select = NewScreen<ShipSelectScreen>("ShipSelectScreen");
            Set(select, "m_shipCellPrefab", ShipCellPrefab());
            Set(select, "m_slideTransition", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f)));
            Fill(select);
            Wire(Get<GameObject>(select, "m_leftArrow"), select, "MoveLeft", "<");
            Wire(Get<GameObject>(select, "m_rightArrow"), select, "MoveRight", ">");
            Wire(Child(select.gameObject, "BackButton"), select, "Back", "Back");
            return select;
        }

        /// <summary>
        /// The unlock widgets sit in one group and the upgrade widgets in another; the cell's events show the right ones.
        /// </summary>
        private static ShipCell ShipCellPrefab()
        {
            GameObject go = UIPrefab("ShipCell");
            ShipCell cell = go.AddComponent<ShipCell>();
            GameObject unlock = Switched(Child(go, "UnlockWidgets"));
            GameObject upgrade = Switched(Child(go, "UpgradeWidgets"));
            Switched(Label(Child(go, "FullyUpgraded"), "Fully upgraded"));
            Set(cell, "m_iapToUnlockWidget", Widget<IAPToUnlockWidget>(unlock, "IAPToUnlockWidget", "OnIAPUnlockPressed"));
            Set(cell, "m_coinsToUnlockWidget", Widget<CoinsToUnlockWidget>(unlock, "CoinsToUnlockWidget", "OnUnlockPressed"));
            Set(cell, "m_adsToUnlockWidget", Widget<AdsToUnlockWidget>(unlock, "AdsToUnlockWidget", "OnUnlockPressed"));
            Set(cell, "m_coinsToUpgradeWidget", Widget<CoinsToUnlockWidget>(upgrade, "CoinsToUpgradeWidget", "OnUnlockPressed"));
            Set(cell, "m_adsToUpgradeWidget", Widget<AdsToUnlockWidget>(upgrade, "AdsToUpgradeWidget", "OnUnlockPressed"));
            GameObject select = Child(go, "SelectButton");
            select.AddComponent<ActiveSwitch>();
            Set(cell, "m_selectButton", Wire(select, cell, "OnSelectShipPressed"));
            Set(cell, "m_selectButtonText", select.AddComponent<Text>());
            Set(cell, "m_flarePowerUp", s_ships.flarePowerup);
            Set(cell, "m_nukePowerUp", s_ships.nukePowerup);
            Set(cell, "m_shieldPowerUp", s_ships.shieldPowerup);
            Fill(cell);
            Get<GameObject>(cell, "m_padlockObject").AddComponent<ActiveSwitch>();
            foreach (string bar in new[] { "m_startCharge", "m_chargeSpeed" })
            {
                Set(Get<PowerBar>(cell, bar), "fullColor", Color.white);
            }
            Badge(Get<NotificationHolder>(cell, "m_shipNotification").gameObject);
            Badge(Get<NotificationHolder>(cell, "m_upgradeNotification").gameObject);

            // Coins towards this vehicle: the press collects and reports.
            CollectCoinWidget coins = Add<CollectCoinWidget>(go, "CollectCoinWidget");
            Wire(coins.gameObject, coins, "CollectCoins");
            Wire(coins.gameObject, cell, "SendEventCoinsTowardsShip");

            foreach (string line in CELL_EVENTS)
            {
                string[] calls = line.Split(' ');
                UnityEvent configure = Get<UnityEvent>(cell, calls[0]);
                for (int i = 1; i < calls.Length; i++)
                {
                    configure.AddPersistentListener(Find(go, calls[i].Substring(1)).GetComponent<ActiveSwitch>(), calls[i][0] == '+' ? "On" : "Off");
                }
            }
            return cell;
        }

        private static T Widget<T>(GameObject parent, string name, string method) where T : Component
        {
            T widget = Add<T>(parent, name);
            Wire(widget.gameObject, widget, method);
            Switched(widget.gameObject);
            return widget;
        }

        /// <summary>
        /// Hidden until a UnityEvent shows it.
        /// </summary>
        private static GameObject Switched(GameObject go)
        {
            go.AddComponent<ActiveSwitch>();
            go.SetActive(false);
            return go;
        }

        private static void Badge(GameObject go, params Notification[] notifications)
        {
            NotificationWidget widget = Fill(go.AddComponent<NotificationWidget>());
            Set(widget, "m_notifications", notifications);
        }

        private static void Popups()
        {
            Popup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", "No connection", "CloseButton", "OnClosePressed", "OK");
            Popup<PopupNoConnection>("Prefabs/Popups/PopUpNoRewardAds", "No video available", "CloseButton", "OnClosePressed", "OK");
            Popup<PopupPausedAfterSoftReset>(PopupPausedAfterSoftReset.PREFAB_NAME, "Paused", "ResumeButton", "OnResumePressed", "Resume");
            Popup<PopupForceUpgrade>(PopupForceUpgrade.PREFAB_NAME, "A new version is available", "UpgradeButton", "OnUpgradePressed", "Upgrade");
            Popup<PlanetRewardPopup>(PlanetRewardPopup.PREFAB_NAME, "New planet unlocked", "TravelButton", "OnPressed", "Travel", "NotNowButton", "OnClosePressed", "Not now");
            PopupVideoForCoins video = Popup<PopupVideoForCoins>(PopupVideoForCoins.PREFAB_NAME, "Free prize");
            Wire(Get<GameObject>(video, "m_buttonOpen"), video, "OnOpenPressed", "Open");
            Wire(Get<GameObject>(video, "m_buttonOpenLater"), video, "OnClosePressed", "Later");
        }

        /// <summary>
        /// A popup prefab registered at its Resources path; buttons come as (object name, method, label) triples.
        /// </summary>
        private static T Popup<T>(string path, string title, params string[] buttons) where T : PopupBase
        {
            GameObject go = UIPrefab(path.Substring(path.LastIndexOf('/') + 1));
            Label(Child(go, "Title"), title);
            T popup = Fill(go.AddComponent<T>());
            for (int i = 0; i < buttons.Length; i += 3)
            {
                Wire(Child(go, buttons[i]), popup, buttons[i + 1], buttons[i + 2]);
            }
            Resources.Register(path, go);
            return popup;
        }
    }
}
