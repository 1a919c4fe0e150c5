// Stand-in for the framework's Core.Ads and the ad network: rewarded videos play for a few seconds of game time; no cross promotion or special offers are configured.
using System;
using System.Collections;
using Core.Events;
using Core.Utils;
using Kanga.Market;
using UnityEngine;

namespace Core.Ads
{
    public class AdsManager : MonoSingleton<AdsManager>
    {
        public enum VideoResult
        {
            Finished,
            Failed,
            FailedNoInternet
        }

        public const float REWARDED_VIDEO_SECONDS = 3f;

        private Func<string, bool> m_canShowInterstitialAtLocation;
        private bool m_purchasedNoAds;

        public void SetCanShowIntersitialAtLocationDelegate(Func<string, bool> canShowAtLocation)
        {
            m_canShowInterstitialAtLocation = canShowAtLocation;
        }

        // A rewarded video is always loaded; without a network, showing it fails.
        public bool CanShowUserRequestedAd(string location)
        {
            return true;
        }

        public void ShowUserRequestedAd(Action<VideoResult> onResult, string location)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                onResult(VideoResult.FailedNoInternet);
                return;
            }
            Console.WriteLine("[ads] rewarded video " + location);
            StartCoroutine(PlayRewardedVideo(onResult));
        }

        private IEnumerator PlayRewardedVideo(Action<VideoResult> onResult)
        {
            yield return new WaitForSeconds(REWARDED_VIDEO_SECONDS);
            AdEvents.SendRewardAdShownEvent();
            onResult(VideoResult.Finished);
        }

        // With no-ads bought, interstitials are never shown; the caller always continues.
        public void TryToShowInterstitial(string location, Action onDone)
        {
            bool noAds = m_purchasedNoAds || ProductManager.Instance.HasPurchasedNoAds();
            if (!noAds && m_canShowInterstitialAtLocation != null && m_canShowInterstitialAtLocation(location))
            {
                Console.WriteLine("[ads] interstitial " + location);
                AdEvents.SendInterstitialAdShownEvent();
            }
            if (onDone != null) onDone();
        }

        public void OnPurchasedNoAds()
        {
            m_purchasedNoAds = true;
        }
    }

    public class CrossPromotionInterstitialPopup
    {
        public static void ConfigureCrossPromotionAds(string interstitialLocation, string bootLocation)
        {
        }

        public static void TryShowBootPromotionInterstitial()
        {
        }
    }

    public class CrossPromotionBanner
    {
        public static void ConfigureCrossPromotionBannerAds(string bannerLocation)
        {
        }
    }

    public class CrossPromotionManager : MonoSingleton<CrossPromotionManager>
    {
        public bool CanShowCrossPromotionAtLocation(string location)
        {
            return false;
        }
    }

    public class CrossPromotionAmbient : BaseBehaviour
    {
        public void Init(string crossPromoLocation, string screenLocation)
        {
        }
    }

    public class SpecialOfferManager : MonoSingleton<SpecialOfferManager>
    {
        public void TryShowSpecialOfferAtLocation(string location)
        {
        }
    }
}
