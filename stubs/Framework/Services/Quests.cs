// Stand-in for the framework's Quests: missions from the server data, completed by objective events, their rewards paid when the start screen's mission widget appears.
using System;
using System.Collections.Generic;
using Core.Events;
using Core.Utils;

namespace Quests
{
    public class TargetValueMetadata
    {
        public int value;

        public TargetValueMetadata(int value)
        {
            this.value = value;
        }
    }

    [Serializable]
    public class Quest : Kanga.ServerObjectDocument
    {
        public string questId;
        public string objective;
        public int target;
        public int reward;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("id", () => questId);
            AddMapping("objective", () => objective);
            AddMapping("target", () => target);
            AddMapping("reward", () => reward);
        }
    }

    public class QuestSystem
    {
        private const string COMPLETE_KEY = "quest_complete";
        private const string PAID_KEY = "quest_paid";

        private static QuestSystem s_instance;

        private List<Quest> m_quests = new List<Quest>();

        public static QuestSystem Instance
        {
            get { return s_instance ?? (s_instance = new QuestSystem()); }
        }

        internal void SetQuests(List<Quest> quests)
        {
            m_quests = quests;
        }

        public void SendQuestObjectiveEvent(string objective, TargetValueMetadata metadata)
        {
            foreach (Quest quest in m_quests)
            {
                if (quest.objective == objective && metadata.value >= quest.target)
                {
                    SaveDataManager.SetBool(COMPLETE_KEY, quest.questId, true);
                }
            }
        }

        internal void PayCompletedQuests()
        {
            foreach (Quest quest in m_quests.ToArray())
            {
                if (SaveDataManager.GetBool(COMPLETE_KEY, quest.questId, false) && !SaveDataManager.GetBool(PAID_KEY, quest.questId, false))
                {
                    SaveDataManager.SetBool(PAID_KEY, quest.questId, true);
                    MissionEvents.SendMissionRewardedEvent(quest.reward);
                }
            }
        }
    }

    // Sits on the start screen (a child of the StartScreen object, so the screen is awake first).
    public class MissionWidget : BaseBehaviour
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            UIEvents.SendMissionWidgetCreatedEvent();
            QuestSystem.Instance.PayCompletedQuests();
        }
    }
}

namespace Kanga
{
    public static class QuestSystemKanga
    {
        private const string QUEST_TYPE = "quest";

        public static void Initialize()
        {
            ServerObjectFactory.RegisterType<Quests.Quest>(QUEST_TYPE);
            var request = new Request
            {
                method = "GET",
                endpoint = "/quests",
                cacheToDisk = true,
                hitCacheSearch = new CacheSearchCriteria { type = typeof(Quests.Quest), includeInServerResponse = false }
            };
            Server.Instance.QueueRequest(request, 0, QuestsFailed, QuestsFetched, QuestsFetched, 0);
        }

        private static void QuestsFailed(System.Collections.Hashtable error)
        {
        }

        private static void QuestsFetched(ResponseObjectHandler objHandler)
        {
            var quests = new List<Quests.Quest>();
            foreach (string key in objHandler.GetOrder())
            {
                var quest = objHandler.GetHit<Quests.Quest>(key);
                if (quest != null) quests.Add(quest);
            }
            Quests.QuestSystem.Instance.SetQuests(quests);
        }
    }
}
