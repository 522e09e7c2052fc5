using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    // Native ad formats, which need to be registered when building the request.
    public enum NativeAdType
    {
       // Used for requesting custom native template ads.
       CustomTemplate = 0
    }
}
