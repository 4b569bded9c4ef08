/*
 * Runs the AdMob banner, interstitial and rewarded video ads. It reads removedAds from Environment
 * and calls MainController.revive when a revive reward arrives. Start initializes the SDK and sets
 * a cooldown flag that clears after 120 s, then initAds creates each format, hooks up callbacks
 * that reload on failure or close, and starts the first loads. Showing either full-screen ad
 * restarts a 125 s cooldown. rewardType records why a rewarded video was shown, so the reward
 * callback knows what to grant.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.SceneManagement;

namespace Topple
{
    public class AdManager : MonoBehaviour {

        private BannerView bannerView;       // bottom ad
        private InterstitialAd interstitialAd;   // inbetween level ad
        private RewardBasedVideoAd rewardedVideo;   // video ad for revive

        public float height;    // height of the banner
        public float width;     // width of the banner
        private bool adCooldown;    // true if ad was shown in the past 2 minutes
        private Environment env;
        private MainController mc;
        private string rewardType;  // reward to give to the user
        // Use this for initialization
        private void Start() {
            // Both components come from this GameObject and must be set before initAds, which
            // reads env.removedAds.
            this.env = GetComponent<Environment>();
            this.mc = GetComponent<MainController>();
            MobileAds.Initialize("YOUR_ADMOB_APP_ID");
            this.height = 0;
            this.width = 0;
            // The cooldown starts as true, so no between-level ad can appear during the first 120
            // s of a session.
            this.adCooldown = true;
            Invoke("resetAdCooldown", 120);
            this.rewardType = string.Empty;
            initAds();
        }

        private void loadBannerAd() {
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }

        private void loadInterstitialAd() {
            AdRequest request = new AdRequest.Builder().Build();
            interstitialAd.LoadAd(request);
        }

        private void loadRewardedVideo() {
            AdRequest request = new AdRequest.Builder().Build();
            this.rewardedVideo.LoadAd(request, "YOUR_REWARDED_AD_UNIT_ID");
        }

        // show the interstitial ad. return true if shown
        private bool showInterstitial() {
            if (interstitialAd.IsLoaded()) {
                this.adCooldown = true;
                // Cancelling any pending reset first means only this newest 125 s timer clears the
                // flag.
                CancelInvoke("resetAdCooldown");
                Invoke("resetAdCooldown", 125);
                interstitialAd.Show();
                return true;
            } else {
                // If the ad is not ready, a new load is requested, and returning false lets the
                // caller try the other format.
                loadInterstitialAd();
                return false;
            }
        }

        private void resetAdCooldown() {
            this.adCooldown = false;
        }

        // show reward ad with no reward
        private bool showRewardedVideo() {
            if(rewardedVideo.IsLoaded()) {
                this.adCooldown = true;
                CancelInvoke("resetAdCooldown");
                Invoke("resetAdCooldown", 125);
                rewardedVideo.Show();
                return true;
            } else {
                loadRewardedVideo();
                return false;
            }
        }

        public bool showReviveVideo() {
            // Setting this before the show makes HandleRewardedVideoRewarded call revive when the
            // reward is granted.
            this.rewardType = "revive";
            return showRewardedVideo();
        }

        // between levels, display a rewarded or interstitial video if the round lasted over 30 s
        public void showBetweenLevelAd(float roundTime) {
            // Clearing this means a rewarded video shown between levels grants nothing, even if an
            // earlier revive request left the field set.
            this.rewardType = string.Empty;
            if(env.removedAds) {
                return;
            }
            // For example, a 45 s round with the cooldown cleared flips a coin to pick
            // interstitial or rewarded first, with the other as fallback. A round of exactly 30 s
            // shows nothing.
            if (roundTime > 30 && !adCooldown) {
                if (Random.Range(0f, 1f) < 0.5f) {
                    if (!showInterstitial()) {
                        showRewardedVideo();
                    }
                } else {
                    if (!showRewardedVideo()) {
                        showInterstitial();
                    }
                }
            }
        }

        // initialize every ad format and set their callbacks
        private void initAds() {
            string bannerAdUnitId = "YOUR_BANNER_AD_UNIT_ID";
            string interstitialAdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

            this.bannerView = new BannerView(bannerAdUnitId, AdSize.SmartBanner, AdPosition.Bottom);
            this.interstitialAd = new InterstitialAd(interstitialAdUnitId);
            this.rewardedVideo = RewardBasedVideoAd.Instance;
            // The banner size is read right after the banner is created, before any load request.
            this.height = bannerView.GetHeightInPixels();
            this.width = bannerView.GetWidthInPixels();

            this.bannerView.OnAdFailedToLoad += this.HandleBannerLoadFail;
            this.interstitialAd.OnAdFailedToLoad += this.HandleInterstitialLoadFail;
            this.interstitialAd.OnAdClosed += this.HandleInterstitialClosed;
            this.rewardedVideo.OnAdFailedToLoad += this.HandleRewardedVideoLoadFail;
            this.rewardedVideo.OnAdClosed += this.HandleRewardedVideoClosed;
            this.rewardedVideo.OnAdRewarded += this.HandleRewardedVideoRewarded;

            this.loadBannerAd();
            this.loadInterstitialAd();
            this.loadRewardedVideo();

            // When ads are removed, the banner is still created and loaded here before being
            // destroyed.
            if(env.removedAds) {
                removeBannerAd();
            }
        }

        public void removeBannerAd() {
            this.bannerView.Destroy();
        }

        /// <summary>
        /// Each load failure immediately requests another load, so these retries repeat for as long
        /// as loads keep failing.
        /// </summary>
        public void HandleBannerLoadFail(object sender, AdFailedToLoadEventArgs args) {
            this.loadBannerAd();
            Debug.Log("Banner ad failed to load");
        }

        public void HandleInterstitialLoadFail(object sender, AdFailedToLoadEventArgs args) {
            this.loadInterstitialAd();
            Debug.Log("Interstitial failed to load");
        }

        public void HandleInterstitialClosed(object sender, System.EventArgs args) {
            // Reloading on close means an ad should be ready for the next call to
            // showInterstitial.
            this.loadInterstitialAd();
        }

        public void HandleRewardedVideoLoadFail(object sender, AdFailedToLoadEventArgs args) {
            this.loadRewardedVideo();
            Debug.Log("Rewarded video failed to load");
        }

        public void HandleRewardedVideoClosed(object sender, System.EventArgs args) {
            this.loadRewardedVideo();
        }

        public void HandleRewardedVideoRewarded(object sender, Reward args) {
            // An empty rewardType matches nothing, so no reward is given.
            if(this.rewardType.Equals("revive")) {
                mc.revive();
            }
        }
    }
}
