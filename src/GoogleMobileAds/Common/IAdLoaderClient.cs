using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    // AdLoaderClient interface.
    public interface IAdLoaderClient
    {
        // Invoked when a custom native ad is loaded.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Invoked when an Ad Loader fails to load an ad.  The request that generated
        // the ad failure is passed to the method.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Called to request an ad.
        void LoadAd(AdRequest request);
    }
}
