using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Analytics;

public static class Ads
{
    private static InterstitialAd _adMobInterstitial;

    private static System.Action _callback;

    public static void LoadAdmobAd()
    {
        string adUnitId;
#if UNITY_ANDROID
        adUnitId = "ca-app-pub-0000000000000000/0000000000";

#elif UNITY_IPHONE
        adUnitId = "ca-app-pub-0000000000000000/0000000000";
#else
        adUnitId = "ca-app-pub-0000000000000000/0000000000";
#endif

        if (_adMobInterstitial == null || !_adMobInterstitial.IsLoaded())
        {
            _adMobInterstitial = new InterstitialAd(adUnitId);

            AdRequest request = new AdRequest.Builder().Build();

            _adMobInterstitial.LoadAd(request);
        }
    }

    public static void ShowAd(System.Action callBack = null)
    {
        _callback = callBack;

        if (SaveGame.Instance.IAPFullVersion || !Application.isMobilePlatform)
        {
            if (_callback != null)
            {
                _callback();
            }
            return;
        }

        if (_adMobInterstitial != null && _adMobInterstitial.IsLoaded())
        {
            _adMobInterstitial.OnAdClosed += Interstitial_OnAdClosed;
            _adMobInterstitial.OnAdLeavingApplication += Interstitial_OnAdClosed;
            _adMobInterstitial.OnAdFailedToLoad += Interstitial_OnAdClosed;
            _adMobInterstitial.Show();
        }
        else
        {
            LoadAdmobAd();
            if (_callback != null)
            {
                _callback();
            }
        }
    }

    private static void Interstitial_OnAdClosed(object sender, System.EventArgs e)
    {
        LoadAdmobAd();

        Analytics.CustomEvent("Ad", new Dictionary<string, object>()
        { { "Org", "Admob" }, { "Return", "Show" } });

        if (_callback != null)
        {
            _callback();
        }
    }
}
