using ApolloServerObjects;
using ApolloRequests;
using Kanga;
using System;
using System.Collections;
using System.Linq.Expressions;
using UnityEngine;

namespace ApolloServerObjects
{
    /// <summary>
    /// Mirrors one rocket document from the game server. Each field is filled through the key
    /// registered for it in AddMappings, not by its C# name.
    /// </summary>
    [Serializable]
    public class ShipData : ServerObjectDocument
    {
        // List of Keys that exist at the ROOT level of the document
        public string baseInventoryItemCode;
        public string upgradeInventoryItemCode;
        public string powerupType;
        //
        // Classes and Local Variables to mirror server objects go below!
        //
        [Serializable]
        public class LevelStats : ServerObjectBase
        {
            /// <summary>
            /// One entry of a level's upgrade cost list. ShipCollection only acts on entries whose
            /// relatedObjectType is "currency".
            /// </summary>
            [Serializable]
            public class UpgradeCost : ServerObjectBase
            {
                public string relatedObjectType;
                public int value;

                // list of formattable keyslist to map back to server object
                protected override void AddMappings() {
                    // Server keys are snake_case; a renamed key on the server leaves the field at
                    // its default.
                    AddMapping<string>("related_object_type", () => relatedObjectType);
                    AddMapping<int>("value", () => value);
                }
            }
        //
        // List of Server Keys
        public float startCharge;
            public float chargeSpeed;
            public UpgradeCost[] upgradeCosts;

            // list of formattable keys to map back to server object
            protected override void AddMappings(){

            // Each entry of statsByLevel holds one level's stats. Index 0 is the first level and
            // the last index is the final level.
            AddMapping<float>("start_charge", () => startCharge);
                AddMapping<float>("charge_speed", () => chargeSpeed);
                AddMapping<UpgradeCost[]>("upgrade_costs", () => upgradeCosts);
            }
        }

        public LevelStats[] statsByLevel;

        /// <summary>
        /// base.AddMappings runs first so the document keys shared by all server objects are
        /// registered before the rocket keys.
        /// </summary>
        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping<string>("base_inventory_item_code", () => baseInventoryItemCode);
            AddMapping<string>("upgrade_inventory_item_code", () => upgradeInventoryItemCode);
            AddMapping<string>("powerup_type", () => powerupType);
            // Nested arrays map through the same mechanism, so LevelStats and UpgradeCost must
            // keep their own AddMappings overrides.
            AddMapping<LevelStats[]>("stats_by_level", () => statsByLevel);
        }
  
}
}

namespace ApolloRequests
{

    /// <summary>
    /// Responses are cached to disk. When a cached hit matches cacheSearch, cacheCallback fires
    /// straight away and successCallback follows, so callers must handle being called twice.
    /// </summary>
    public static class ShipDataRequest
    { /// <summary>
      /// Gets Ships
      /// <para>Gets rockets</para>
      /// </summary>
      /// <param name="options">Options to run the request with (deafults are provided)</param>
      /// <param name="cacheSearch">The details of the cache to search for (calls the callbacks straight away)</param>
      /// <param name="errorCallback">The callback for failures</param>
        /// <param name="successCallback">The callback for successes</param>
        /// <param name="cacheCallBack">The callback for if we are in cache (will also hit the success callback after)</param>
        public static void GetShips(KangaRequests.BaseOptions options, CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            //Create an request with all required data
            var request = new Request
            {
                method = "GET",
                endpoint = "/apollo/rockets",
                cacheToDisk = true,
                hitCacheSearch = cacheSearch
            };
            //Update request data args with individual options
            options.UpdateArgs(request.requestData.args);
            // Read after UpdateArgs so the group id is taken from the same options object passed
            // to the queue.
            var requestGroupId = options.requestGroupId;
            //Queue the Request
            ApolloServer.Instance.QueueRequest(request, requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
        }
    }
}
