namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Native ad types.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Native ad template that is rendered using assets provided directly by the Google 
        /// Mobile Ads SDK.
        /// </summary>
        CustomTemplate
    }
}
