// Stand-in for the ad service's client (GoogleMobileAds.Api): the ad service is not rebuilt. A load
// succeeds; showing a loaded ad plays it at once (a rewarded video rewards, then closes; an
// interstitial closes), is printed and kept in `shown`, and leaves it unloaded; a destroyed banner is
// gone. While a test sets `connected` to false, a load gets no answer and the ad stays unloaded.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api {
	public static class MobileAds {
		public static bool connected = true;
		public static readonly List<string> shown = new List<string>();

		public static void Initialize(string appId) { }

		internal static void Show(string ad) {
			shown.Add(ad);
			Console.WriteLine("ad: " + ad);
		}

		internal static void Reset() {
			connected = true;
			shown.Clear();
			BannerView.onScreen = null;
			RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
		}
	}

	public class AdRequest {
		public class Builder {
			public AdRequest Build() => new AdRequest();
		}
	}

	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message;
	}

	public class Reward : EventArgs {
	}

	public class CustomNativeEventArgs : EventArgs {
	}

	public class BannerView {
		// The banner on the screen, if any.
		public static BannerView onScreen;
		bool destroyed;

		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

		public void LoadAd(AdRequest request) {
			if (MobileAds.connected && !destroyed) onScreen = this;
		}

		// Nothing is drawn: the banner takes no pixels.
		public float GetHeightInPixels() => 0f;
		public float GetWidthInPixels() => 0f;

		public void Destroy() {
			destroyed = true;
			if (onScreen == this) onScreen = null;
		}
	}

	public class InterstitialAd {
		bool loaded;

		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request) => loaded |= MobileAds.connected;
		public bool IsLoaded() => loaded;

		public void Show() {
			if (!loaded) return;
			loaded = false;
			MobileAds.Show("interstitial");
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class RewardBasedVideoAd {
		public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
		bool loaded;

		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<Reward> OnAdRewarded;

		public void LoadAd(AdRequest request, string adUnitId) => loaded |= MobileAds.connected;
		public bool IsLoaded() => loaded;

		public void Show() {
			if (!loaded) return;
			loaded = false;
			MobileAds.Show("rewarded video");
			OnAdRewarded?.Invoke(this, new Reward());
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
