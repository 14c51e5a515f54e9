#region

using GoogleMobileAds.Api;

#endregion

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Interface to initialize the Google Mobile Ads SDK.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// To be called once prior to loading any ads.
        /// You should have your AdMob application ID set in the Unity Editor.
        /// This function will be ignored for subsequent calls.
        /// </summary>
        void Initialize(string appId);

        /// <summary>
        /// Sets the application's volume.
        /// </summary>
        /// <param name="volume">Volume being a value in the range from 0.0 to 1.0.</param>
        void SetApplicationVolume(float volume);

        /// <summary>
        /// Sets the application's muted state. The default value is false.
        /// </summary>
        /// <param name="muted">If set to <c>true</c> muted.</param>
        void SetApplicationMuted(bool muted);

        /// <summary>
        /// Sets whether to pause app on background. (iOS only)
        /// </summary>
        /// <param name="pause">If set to <c>true</c> pause.</param>
        void SetiOSAppPauseOnBackground(bool pause);
    }
}
