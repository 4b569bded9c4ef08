/*
 * Contract for SDK-wide setup: initialization with an app id, app volume and mute, and iOS
 * pause-on-background behavior.
 */
namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
        void Initialize(string appId);
        void SetApplicationVolume(float volume);
        void SetApplicationMuted(bool muted);
        void SetiOSAppPauseOnBackground(bool pause);
    }

}
