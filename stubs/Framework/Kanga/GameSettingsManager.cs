// Stand-in for the framework's Kanga GameSettingsManager: the settings object, filled from the server's "game" document.
using Core.Utils;
using KangaObjects;

namespace Kanga
{
    /// <summary>
    /// The settings are fetched while the singleton wakes, so they are in place before the first
    /// screen opens. The last reply is cached on disk and answers first, so an offline boot uses it.
    /// </summary>
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        private const string SETTINGS_ENDPOINT = "/game/settings";

        protected GameSettings m_gameSettings;

        protected override void Init()
        {
            Initialize();
            var request = new Request
            {
                method = "GET",
                endpoint = SETTINGS_ENDPOINT,
                cacheToDisk = true,
                hitCacheSearch = new CacheSearchCriteria { type = m_gameSettings.GetType() }
            };
            Server.Instance.QueueRequest(request, 0, null, SettingsFetched, SettingsFetched, 0);
        }

        protected virtual void Initialize()
        {
            m_gameSettings = new GameSettings();
        }

        private void SettingsFetched(ResponseObjectHandler objHandler)
        {
            foreach (string key in objHandler.GetOrder())
            {
                GameSettings settings = objHandler.GetHit<GameSettings>(key);
                if (settings != null && m_gameSettings.GetType().IsInstanceOfType(settings))
                {
                    m_gameSettings = settings;
                }
            }
        }

        public GameSettings GetGameSettings()
        {
            return m_gameSettings;
        }
    }
}
