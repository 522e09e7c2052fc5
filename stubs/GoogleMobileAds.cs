// Stand-in for the mobile ads SDK: nothing is fetched; a loaded ad "shows" by printing and is closed at once.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class InterstitialAd
    {
        protected bool Loaded;

        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Loaded = true;
        }

        public bool IsLoaded()
        {
            return Loaded;
        }

        /// <summary>
        /// An interstitial shows once; afterwards it is no longer loaded.
        /// </summary>
        public void Show()
        {
            if (!Loaded) return;
            Loaded = false;
            Console.WriteLine("Ad shown");
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}
