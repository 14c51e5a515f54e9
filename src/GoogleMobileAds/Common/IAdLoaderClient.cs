#region

using System;
using GoogleMobileAds.Api;

#endregion

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Client used by adLoader to construct custom native ads.
    /// </summary>
    public interface IAdLoaderClient
    {
        /// <summary>
        /// Occurs when a native ad fails to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Occurs when a native ad is loaded.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Makes an ad request. Additional targeting options can be
        /// supplied with the AdRequest object.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}
