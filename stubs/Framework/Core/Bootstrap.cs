// Stand-in for the framework's Bootstrap: the boot object that runs the game's init steps in order when it wakes.
using System;
using System.Collections.Generic;
using Core.Utils;

namespace Core
{
    public abstract class Bootstrap : MonoSingleton<Bootstrap>
    {
        protected List<Action> m_initList;

        protected override void Init()
        {
            MonoSingleton<UseStatsManager>.Instance.Touch();

            m_initList = new List<Action>
            {
                InitDebugger,
                InitServer,
                InitGameSettings,
                InitSaveDataManager,
                InitCrossPromotionInterstitialsAndBanners,
                InitAdsCanShowInterstitial,
                InitProductManager,
                CheckProjectEnableSlowDeviceCheck
            };
            AmmendInitList();

            for (int i = 0; i < m_initList.Count; i++)
            {
                m_initList[i]();
            }
        }

        protected virtual void InitDebugger()
        {
        }

        protected virtual void InitServer()
        {
        }

        protected virtual void InitGameSettings()
        {
        }

        protected virtual void InitSaveDataManager()
        {
        }

        protected virtual void InitCrossPromotionInterstitialsAndBanners()
        {
        }

        protected virtual void InitAdsCanShowInterstitial()
        {
        }

        protected virtual void InitProductManager()
        {
        }

        protected virtual void CheckProjectEnableSlowDeviceCheck()
        {
            SlowDeviceCheck.Enable();
        }

        protected virtual void AmmendInitList()
        {
        }
    }
}
