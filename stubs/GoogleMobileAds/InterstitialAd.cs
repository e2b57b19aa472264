// Stand-in for GoogleMobileAds.Api (Google Mobile Ads SDK): InterstitialAd, AdRequest and its Builder. No ad
// network: an ad requested with LoadAd is loaded from the next frame on, as a network answer comes later
// (with Application.internetReachability NotReachable it stays unloaded); Show raises OnAdOpening, logs
// "ads: interstitial shown", raises OnAdClosed, and the ad is used up; Destroy drops it.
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

        // The frame of the request; -1 while none is pending or loaded.
        private int m_requestFrame = -1;

        public InterstitialAd(string p_adUnitId)
        {
        }

        public void LoadAd(AdRequest p_request)
        {
            m_requestFrame = Application.internetReachability != NetworkReachability.NotReachable ? Time.frameCount : -1;
        }

        public bool IsLoaded() => m_requestFrame >= 0 && Time.frameCount > m_requestFrame;

        public void Destroy() => m_requestFrame = -1;

        public void Show()
        {
            if (!IsLoaded()) return;
            m_requestFrame = -1;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Engine.Log("ads: interstitial shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
