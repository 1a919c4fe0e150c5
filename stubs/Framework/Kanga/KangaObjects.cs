// Stand-in for the framework's KangaObjects and KangaRequests: the base settings document, the player, the request options.
using System;
using System.Collections;
using Kanga;

namespace KangaObjects
{
    /// <summary>
    /// The framework's part of the "game" settings document; a game derives its own from it.
    /// </summary>
    [Serializable]
    public class GameSettings : ServerObjectDocument
    {
        [Serializable]
        public class PushNotificationInfo : ServerObjectBase
        {
            public long timeInMilliSeconds;
            public string title;
            public string message;

            protected override void AddMappings()
            {
                AddMapping("timeInMilliSeconds", () => timeInMilliSeconds);
                AddMapping("title", () => title);
                AddMapping("message", () => message);
            }
        }

        [Serializable]
        public class XPSystemSettings : ServerObjectBase
        {
            public float xpModifier = 1f;
            public int videoForLevelUpXPRange;
            public bool giveRemainingXpAfterLevelUp;
            /// <summary>
            /// The XP needed to pass each level, from level 1.
            /// </summary>
            public int[] xpPerLevel;

            protected override void AddMappings()
            {
                AddMapping("xpModifier", () => xpModifier);
                AddMapping("videoForLevelUpXPRange", () => videoForLevelUpXPRange);
                AddMapping("giveRemainingXpAfterLevelUp", () => giveRemainingXpAfterLevelUp);
                AddMapping("xpPerLevel", () => xpPerLevel);
            }
        }

        public PushNotificationInfo[] pushNotificationInfos;
        public XPSystemSettings xpSystemSettings;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("pushNotificationInfos", () => pushNotificationInfos);
            AddMapping("xpSystemSettings", () => xpSystemSettings);
        }
    }

    [Serializable]
    public class Player : ServerObjectDocument
    {
        public class Acquisition
        {
            public string status;
            public string campaign;
            public string source;
        }

        public string playerId;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("playerId", () => playerId);
        }
    }
}

namespace KangaRequests
{
    public class BaseOptions
    {
        public int cacheTimeOut;
        public int requestGroupId;

        public void UpdateArgs(Hashtable args)
        {
            args["cacheTimeOut"] = cacheTimeOut;
            args["requestGroupId"] = requestGroupId;
        }
    }
}
