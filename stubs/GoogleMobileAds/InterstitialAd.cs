// Stand-in for GoogleMobileAds.Api (Google Mobile Ads SDK): InterstitialAd, AdRequest and its Builder. No ad
// network: LoadAd loads at once (unless Application.internetReachability is NotReachable: then it
// stays unloaded); Show raises OnAdOpening, logs "ads: interstitial shown", raises
// OnAdClosed, and the ad is used up.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        private bool m_loaded;

        public InterstitialAd(string p_adUnitId)
        {
        }

        public void LoadAd(AdRequest p_request)
        {
            m_loaded = Application.internetReachability != NetworkReachability.NotReachable;
        }

        public bool IsLoaded() => m_loaded;

        public void Show()
        {
            if (!m_loaded) return;
            m_loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Engine.Log("ads: interstitial shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
