#region

using System.Collections.Generic;

#endregion

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Client interface for working with CustomNativeTemplateAd.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Gets the custom native ad template ID.
        /// </summary>
        string GetTemplateId();

        /// <summary>
        /// Gets the image asset for the given asset name.
        /// </summary>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Gets a list of available asset names.
        /// </summary>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Gets a string asset for the given asset name.
        /// </summary>
        string GetText(string key);

        /// <summary>
        /// Performs the click action for the given asset template name.
        /// </summary>
        void PerformClick(string assetName);

        /// <summary>
        /// Records an impression.
        /// </summary>
        void RecordImpression();
    }
}
