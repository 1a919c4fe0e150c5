// Stand-in for the framework's UseStatsManager: counts the app's boots and keeps the count saved.
using Core.Utils;

namespace Core
{
    public class UseStatsManager : MonoSingleton<UseStatsManager>
    {
        private const string NUMBER_OF_BOOTS = "number_of_boots";

        private int m_numberOfBoots;

        protected override void Init()
        {
            m_numberOfBoots = SaveDataManager.GetInt(NUMBER_OF_BOOTS) + 1;
            SaveDataManager.SetInt(NUMBER_OF_BOOTS, m_numberOfBoots);
        }

        public int GetNumberOfBoots()
        {
            return m_numberOfBoots;
        }
    }
}
