// Stand-in for the Google Mobile Ads Unity plugin 2.x (GoogleMobileAds.Api), an ad service. Banners
// and interstitials load and show nothing, but raise their events and write what they do to the log.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public enum AdPosition { TopRight }

    public enum Gender { Male }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public Builder AddKeyword(string keyword) { return this; }
            public Builder SetGender(Gender gender) { return this; }
            public Builder SetBirthday(DateTime birthday) { return this; }
            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment) { return this; }
            public Builder AddExtra(string key, string value) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { if (AdLoaded != null) AdLoaded(this, EventArgs.Empty); }
        public void Show() { Debug.Log("Ad: banner shown"); }
        public void Hide() { Debug.Log("Ad: banner hidden"); }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> AdLoaded, AdOpened, AdClosing, AdClosed, AdLeftApplication;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { if (AdLoaded != null) AdLoaded(this, EventArgs.Empty); }

        public void Destroy() { }

        /// <summary>Opens and closes at once.</summary>
        public void Show()
        {
            Debug.Log("Ad: interstitial shown");
            if (AdOpened != null) AdOpened(this, EventArgs.Empty);
            if (AdClosing != null) AdClosing(this, EventArgs.Empty);
            if (AdClosed != null) AdClosed(this, EventArgs.Empty);
        }
    }
}
