// Stand-in for the framework's Core.XP.XPManager: the player's level (from 1) and XP, saved; XP per level from the game settings.
using System;
using Core.Utils;

namespace Core.XP
{
    public class XPManager : MonoSingleton<XPManager>
    {
        private const string LEVEL_KEY = "xp_level";
        private const string XP_KEY = "xp_amount";

        public static event Action XPChanged;

        public int GetLevel()
        {
            return SaveDataManager.GetInt(LEVEL_KEY, 1);
        }

        // XP gathered toward passing the current level.
        public int GetXP()
        {
            return SaveDataManager.GetInt(XP_KEY, 0);
        }

        // XP the current level needs in all; at the top level (no entry left), the last entry.
        public int GetNextLevelXPForLevel()
        {
            int[] xpPerLevel = GetXPPerLevel();
            if (xpPerLevel.Length == 0) return 0;
            return xpPerLevel[Math.Min(GetLevel(), xpPerLevel.Length) - 1];
        }

        public int GetXPRequiredToLevelUp()
        {
            return Math.Max(0, GetNextLevelXPForLevel() - GetXP());
        }

        public bool WillLevelUp(int xpRange)
        {
            return !IsMaxLevel() && GetXPRequiredToLevelUp() <= xpRange;
        }

        // The level stops where xpPerLevel ends (its length + 1); there the bar stays full.
        public void GiveXP(int amount)
        {
            int[] xpPerLevel = GetXPPerLevel();
            int level = GetLevel();
            int xp = GetXP() + amount;
            while (level <= xpPerLevel.Length && xp >= xpPerLevel[level - 1])
            {
                xp -= xpPerLevel[level - 1];
                level++;
            }
            if (level > xpPerLevel.Length)
            {
                xp = Math.Min(xp, xpPerLevel.Length == 0 ? 0 : xpPerLevel[xpPerLevel.Length - 1]);
            }
            SaveDataManager.SetInt(LEVEL_KEY, level);
            SaveDataManager.SetInt(XP_KEY, xp);
            if (XPChanged != null) XPChanged();
        }

        private bool IsMaxLevel()
        {
            return GetLevel() > GetXPPerLevel().Length;
        }

        private static int[] GetXPPerLevel()
        {
            var xpSystemSettings = ApolloGameSettingsManager.Instance.GetGameSettings().xpSystemSettings;
            return xpSystemSettings != null && xpSystemSettings.xpPerLevel != null ? xpSystemSettings.xpPerLevel : new int[0];
        }
    }
}
