namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender for demographic targeting.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown comes first, so a default Gender value is Unknown.
        /// </summary>
        Unknown,
        Male,
        Female
    }
}
