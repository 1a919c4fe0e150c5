// Stand-in for the framework's Core.Events: the static event holders that the framework raises.
using System;

namespace Core.Events
{
    public static class CurrencyEvents
    {
        public static event Action<int> CurrencyUpdated;

        public static void SendCurrencyUpdatedEvent(int newBalance)
        {
            if (CurrencyUpdated != null) CurrencyUpdated(newBalance);
        }
    }

    public static class AdEvents
    {
        public static event Action RewardAdShown;
        public static event Action InterstitialAdShown;
        public static event Action CrossPromotionAdShown;

        public static void SendRewardAdShownEvent()
        {
            if (RewardAdShown != null) RewardAdShown();
        }

        public static void SendInterstitialAdShownEvent()
        {
            if (InterstitialAdShown != null) InterstitialAdShown();
        }
    }

    public static class InventoryEvents
    {
        public static event Action<bool> InventoryFetched;

        public static void SendInventoryFetchedEvent(bool fromCache)
        {
            if (InventoryFetched != null) InventoryFetched(fromCache);
        }
    }

    public static class MissionEvents
    {
        public static event Action<int> MissionRewarded;

        public static void SendMissionRewardedEvent(int reward)
        {
            if (MissionRewarded != null) MissionRewarded(reward);
        }
    }

    public static class MarketEvents
    {
        public static event Action ProductsFetched;

        public static void SendProductsFetchedEvent()
        {
            if (ProductsFetched != null) ProductsFetched();
        }
    }
}
