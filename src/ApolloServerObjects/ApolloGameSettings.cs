/*
 * Defines the shape of the server's game settings document, which ApolloServer registers under the
 * "game" type. The root ApolloGameSettings extends KangaObjects.GameSettings and holds nested
 * groups for gameplay tuning, ad timing, in-app product IDs, FTUE counts and currency rewards.
 * Every class derives from Kanga.ServerObjectBase and overrides AddMappings, pairing a JSON key
 * string with a lambda that points at its field. Nested groups, and arrays of them, are mapped
 * through the same AddMapping call as plain numbers and strings. Field initializers give the
 * values a freshly constructed object carries, which is what ApolloGameSettingsManager.Initialize
 * starts from.
 */
using System;

namespace ApolloServerObjects
{
    [Serializable]
    public class ApolloGameSettings : KangaObjects.GameSettings
    {
        [Serializable]
        public class GameplaySettings : Kanga.ServerObjectBase
        {
            [Serializable]
            public class EnemySpeeds : Kanga.ServerObjectBase
            {
                /// <summary>
                /// Element type of GameplaySettings.enemySpeeds; each array element gets its own
                /// set of these five values through the mappings below.
                /// </summary>
                public float enemiesSpawned;
                public float minTurnSpeed;
                public float maxTurnSpeed;
                public float minMoveSpeed;
                public float maxMoveSpeed;

                protected override void AddMappings()
                {
                    // Each key string here repeats its field's name exactly, so the server
                    // document uses the same names.
                    AddMapping("enemiesSpawned", () => enemiesSpawned);
                    AddMapping("minTurnSpeed", () => minTurnSpeed);
                    AddMapping("maxTurnSpeed", () => maxTurnSpeed);
                    AddMapping("minMoveSpeed", () => minMoveSpeed);
                    AddMapping("maxMoveSpeed", () => maxMoveSpeed);
                }
            }
            
            public float coinMultiplier = 1.0F;
            /// <summary>
            /// Default bounds of 50 and 100; the mapped keys repeat these field names as spelled.
            /// </summary>
            public int asteriodMinReward = 50;
            public int asteriodMaxReward = 100;
            public bool noAdsGivesFreePlanetTravel = true;
            public bool noAdsGivesFreeAsteroidChest = true;
            /// <summary>
            /// Array fields have no initializer, so comboBarTimes and enemySpeeds are null on a
            /// freshly constructed object.
            /// </summary>
            public float[] comboBarTimes;
            public bool noAdsGivesFreeOneLastChance = true;
            public bool freeAsteriodPrize = true;
            public float minPowerUpChargeTime = 2.0F;
            public int adForCoinsAmount = 20;
            public bool showXPButton = true;
            public bool watchVideoToTravelPlanets;
            public EnemySpeeds[] enemySpeeds;

            public float playerMoveSpeed = 1.5f;
            public float playerTurnSpeed = 5f;
            public float checkSlowMoDistancePlayerIsBehind = 0.3f;
            public float checkSlowMoDistancePlayerIsInFront = 0.9f;
            public float checkSlowMoRequiredAimDegrees = 11.5f;
            public float enemyMinAngleToPlayer = 10;

            public float slowDownMultiplier = 1;

            /// <summary>
            /// Keys are not listed in declaration order, for example enemyMinAngleToPlayer comes
            /// before checkSlowMoRequiredAimDegrees. Each key is paired with its field by its own
            /// lambda.
            /// </summary>
            protected override void AddMappings()
            {
                AddMapping("coinMultiplier", () => coinMultiplier);
                AddMapping("asteriodMinReward", () => asteriodMinReward);
                AddMapping("asteriodMaxReward", () => asteriodMaxReward);
                AddMapping("noAdsGivesFreePlanetTravel", () => noAdsGivesFreePlanetTravel);
                AddMapping("noAdsGivesFreeAsteroidChest", () => noAdsGivesFreeAsteroidChest);
                AddMapping("comboBarTimes", () => comboBarTimes);
                AddMapping("noAdsGivesFreeOneLastChance", () => noAdsGivesFreeOneLastChance);
                AddMapping("freeAsteriodPrize", () => freeAsteriodPrize);
                AddMapping("minPowerUpChargeTime", () => minPowerUpChargeTime);
                AddMapping("adForCoinsAmount", () => adForCoinsAmount);
                AddMapping("showXPButton", () => showXPButton);

                AddMapping("watchVideoToTravelPlanets", () => watchVideoToTravelPlanets);
                AddMapping("enemySpeeds", () => enemySpeeds);
                AddMapping("playerMoveSpeed", () => playerMoveSpeed);
                AddMapping("playerTurnSpeed", () => playerTurnSpeed);
                AddMapping("checkSlowMoDistancePlayerIsBehind", () => checkSlowMoDistancePlayerIsBehind);
                AddMapping("checkSlowMoDistancePlayerIsInFront", () => checkSlowMoDistancePlayerIsInFront);
                AddMapping("enemyMinAngleToPlayer", () => enemyMinAngleToPlayer);
                AddMapping("checkSlowMoRequiredAimDegrees", () => checkSlowMoRequiredAimDegrees);
                AddMapping("slowDownMultiplier", () => slowDownMultiplier);
            }
        }

        [Serializable]
        public class AdSettings : Kanga.ServerObjectBase
        {
            [Serializable]
            public class InterstitialLocation : Kanga.ServerObjectBase
            {
                public string location;
                public bool canShow;

                protected override void AddMappings()
                {
                    AddMapping("location", () => location);
                    AddMapping("canShow", () => canShow);
                }
            }

            /// <summary>
            /// ApolloGameSettingsManager compares these against millisecond differences. The two
            /// cooldowns are checked against epoch-time gaps since the last interstitial or reward
            /// ad. The two start delays are checked against time since app start, and the
            /// first-time delay counts only when the boot count is at most 1.
            /// </summary>
            public long interstitialGlobalCoolDown;
            public long rewardAdInterstitialCooldown;
            public long firstTimeInterstitialStartDelay;
            public long interstitialStartDelay;
            /// <summary>
            /// CanShowInterstitialAtLocation searches this array in order, so only the first entry
            /// for a location counts. A location with no entry never shows an interstitial.
            /// </summary>
            public AdSettings.InterstitialLocation[] interstitialLocationSettings;

            protected override void AddMappings()
            {
                AddMapping("interstitialGlobalCoolDown", () => interstitialGlobalCoolDown);
                AddMapping("rewardAdInterstitialCooldown", () => rewardAdInterstitialCooldown);
                AddMapping("firstTimeInterstitialStartDelay", () => firstTimeInterstitialStartDelay);
                AddMapping("interstitialStartDelay", () => interstitialStartDelay);
                AddMapping("interstitialLocationSettings", () => interstitialLocationSettings);
            }
        }

        [Serializable]
        public class IAPProducts : Kanga.ServerObjectBase
        {
            /// <summary>
            /// No initializers, so all three IDs are null on a freshly constructed object.
            /// </summary>
            public string noAdsProductID;
            public string ship1ProductID;
            public string ship2ProductID;

            protected override void AddMappings()
            {
                AddMapping("noAdsProductID", () => noAdsProductID);
                AddMapping("ship1ProductID", () => ship1ProductID);
                AddMapping("ship2ProductID", () => ship2ProductID);
            }
        }

        [Serializable]
        public class FTUESettings : Kanga.ServerObjectBase
        {
            /// <summary>
            /// Both counts default to 3 on a freshly constructed object.
            /// </summary>
            public int screenTappedRequirement = 3;
            public int fullFTUECount = 3;

            protected override void AddMappings()
            {
                AddMapping("screenTappedRequirement", () => screenTappedRequirement);
                AddMapping("fullFTUECount", () => fullFTUECount);
            }
        }

        [Serializable]
        public class CurrencySettings : Kanga.ServerObjectBase
        {
            /// <summary>
            /// No initializer, so this is 0 on a freshly constructed object.
            /// </summary>
            public int currencyRewardToGiveOnRatingHigh;

            protected override void AddMappings()
            {
                AddMapping("currencyRewardToGiveOnRatingHigh", () => currencyRewardToGiveOnRatingHigh);
            }
        }

        public GameplaySettings gameplaySettings;
        public AdSettings adSettings;
        public IAPProducts iapProducts;
        public FTUESettings ftueSettings;
        public CurrencySettings currencySettings;
		/// <summary>
		/// No initializer, so this array is null on a freshly constructed object.
		/// </summary>
		public float[] planetScoreMultiplier;

        protected override void AddMappings()
        {
            // Calling the base first keeps whatever mappings KangaObjects.GameSettings adds
            // alongside these. The nested classes derive straight from ServerObjectBase and make
            // no such call.
            base.AddMappings();
            AddMapping("gameplaySettings", () => gameplaySettings);
            AddMapping("adSettings", () => adSettings);
            AddMapping("iapProducts", () => iapProducts);
            // This is the only key here that differs from its field name: the document names the
            // group FTUESettings, while the field is ftueSettings.
            AddMapping("FTUESettings", () => ftueSettings);
            AddMapping("currencySettings", () => currencySettings);
			AddMapping("planetScoreMultiplier", () => planetScoreMultiplier);
        }
    }
}
