#region


#endregion

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the type of a native ad.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// A custom native ad.
        /// </summary>
        CustomTemplate,
    }
}
