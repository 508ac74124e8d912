namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The native ad's type.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Only one type exists, so the default value is CustomTemplate.
        /// </summary>
        CustomTemplate,
    }
}
