#region


#endregion

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Possible genders an ad request can specify.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Indicates that the user's gender is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Indicates that the user is male.
        /// </summary>
        Male = 1,

        /// <summary>
        /// Indicates that the user is female.
        /// </summary>
        Female = 2,
    }
}
