// Stand-ins for the ad networks' SDKs: Chartboost, Heyzap, Playhaven and Unity Ads. A show prints
// "[ad] network kind", then on the next frame reports the ad displayed and on the one after that
// closed, through that SDK's own callbacks. Caching and fetching succeed silently.
using System;
using UnityEngine;

static class AdNetwork {
	internal static void Show(string what, Action displayed, Action closed) {
		Console.WriteLine("[ad] " + what);
		Engine.Later(() => {
			if (displayed != null) displayed();
			Engine.Later(closed);
		});
	}
}

public static class HeyzapAds {
	public const int DISABLE_MEDIATION = 1;
	public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 2;

	/// <summary>
	/// Starts nothing here and ignores the id and flags, while Heyzap's start sets up its SDK.
	/// </summary>
	public static void start(string publisherId, int flags) { }
}

public static class HZInterstitialAd {
	public delegate void AdDisplayListener(string adState, string adTag);
	static AdDisplayListener listener;

	public static void setDisplayListener(AdDisplayListener l) { listener = l; }
	public static void fetch() { }
	public static void show() { AdNetwork.Show("heyzap interstitial", () => listener("show", "default"), () => listener("hide", "default")); }
}

public static class HZIncentivizedAd {
	public delegate void AdDisplayListener(string adState, string adTag);
	static AdDisplayListener listener;

	public static void setDisplayListener(AdDisplayListener l) { listener = l; }
	public static void fetch() { }
	public static void show() { AdNetwork.Show("heyzap rewarded video", () => listener("show", "default"), () => listener("hide", "default")); }
}

public static class Playhaven {
	public static void init(string token, string secret, object options) { }
	public static void requestAppOpen() { }
	public static void preloadContentRequest(string placement, object options) { }

	public static void sendContentRequest(string placement, bool showsOverlayImmediately, bool showsLoading) {
		AdNetwork.Show("playhaven " + placement, null, () => {
			if (PlayhavenManager.contentDismissedEvent != null) PlayhavenManager.contentDismissedEvent(placement, null);
		});
	}
}

public static class PlayhavenManager {
	public static Action<string, string> contentRequestFailedEvent;
	public static Action<string, string> contentDismissedEvent;
}

namespace ChartboostSDK {
	public class CBLocation {
		public static readonly CBLocation Default = new CBLocation();
	}

	public enum CBImpressionError { Internal, NoAdFound }

	public static class Chartboost {
		public static Action<CBLocation> didDismissInterstitial, didClickInterstitial, didDisplayInterstitial;
		public static Action<CBLocation> didDismissMoreApps, didDisplayMoreApps;
		public static Action<CBLocation> didDismissRewardedVideo, didDisplayRewardedVideo;
		public static Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadMoreApps, didFailToLoadRewardedVideo;

		/// <summary>
		/// Caches nothing here, whereas Chartboost downloads the ad ahead of a show.
		/// </summary>
		public static void cacheInterstitial(CBLocation location) { }
		public static void showInterstitial(CBLocation location) { Show("interstitial", location, () => didDisplayInterstitial, () => didDismissInterstitial); }
		public static void showMoreApps(CBLocation location) { Show("more apps", location, () => didDisplayMoreApps, () => didDismissMoreApps); }
		public static void showRewardedVideo(CBLocation location) { Show("rewarded video", location, () => didDisplayRewardedVideo, () => didDismissRewardedVideo); }

		static void Show(string kind, CBLocation location, Func<Action<CBLocation>> displayed, Func<Action<CBLocation>> dismissed) {
			AdNetwork.Show("chartboost " + kind, () => {
				if (displayed() != null) displayed()(location);
			}, () => {
				if (dismissed() != null) dismissed()(location);
			});
		}
	}
}

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool initialised;
		public static bool allowPrecache;

		public static bool isSupported { get { return true; } }

		public static void Initialize(string gameId, bool testMode) { initialised = true; }
		public static bool isReady() { return initialised; }

		public static void Show(string zoneId, ShowOptions options) {
			AdNetwork.Show("unityads " + (zoneId ?? "interstitial"), null, () => {
				// Every ad reports Finished here and options.pause is ignored, whereas Unity Ads
				// can also report Skipped or Failed.
				if (options.resultCallback != null) options.resultCallback(ShowResult.Finished);
			});
		}
	}
}
