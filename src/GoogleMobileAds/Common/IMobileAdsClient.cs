using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
   // MobileAdsClient interface.
   public interface IMobileAdsClient
   {
      // Initializes the MobileAds API.
      void Initialize(string appId);

      // Sets the global app volume.
      void SetApplicationVolume(float volume);

      // Sets the global app mute state.
      void SetApplicationMuted(bool muted);

      // Sets iOS Unity apps to pause when they are put in the background and unpause when they are
      // moved to the foreground. This also sets 'UnityAutorunSuspendiOSAudio = false' on iOS so
      // audio will not stop when in the background.
      //
      // Note: This method is a no-op on Android.
      void SetiOSAppPauseOnBackground(bool pause);
   }
}
