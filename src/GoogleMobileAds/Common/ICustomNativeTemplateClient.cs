using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    // Client interface for interacting with custom native template ads on the native side.
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Returns the ID of the custom template behind this ad; the other members read or act on
        /// that ad's named assets.
        /// </summary>
        string GetTemplateId();

        // Returns the asset as bytes.
        byte[] GetImageByteArray(string key);

        // Returns a list of available assets.
        List<string> GetAvailableAssetNames();

        // Returns the string asset with given key.
        string GetText(string key);

        // Called when native ad user clicked a native ad to make a click.
        void PerformClick(string assetName);

        // Informs the ad system that the native ad assets are being displayed and an
        // impression should be recorded.
        void RecordImpression();
    }
}
