/// <summary>
/// Holds shared state and tuning values as static fields, so the store, token, ad and social
/// scripts read and write the same flags and numbers without holding references to each other.
/// Nothing here runs code; each value keeps its initializer until another script assigns it.
/// </summary>
public static class SocialGlobalVar 
{
	public static bool FBListening;
	
	public static bool isIAPInstantiated;
	public static bool isIAPStoreInstantiated;
	/// <summary>
	/// Set by SocialPlayerDetails.Instance on its first call, so later calls return the existing
	/// component instead of building another one.
	/// </summary>
	public static bool isSocialPlayerDetailsInstantiated;
	public static bool isLoggedIn;
	public static bool isBuying;
	public static bool storeReady;
	public static bool boughtUnlock;
	public static bool isOffline;

	public static int currScore;

	public static int tokens;
	/// <summary>
	/// Seconds until the next token while tokens are below maxTokens; TokenRefiller sets it to -100
	/// when tokens are full, and TokenRefillTime shows an empty label for that value.
	/// </summary>
	public static float refillTime;
	public static int secToRefill = 900; //15 minutes
	public static string noTokenTitle = "Sorry...";
	public static string noTokenDesc = "You have no tokens left. Wait for it to refill, watch an ad, or buy more from the shop!";
	public static int maxTokens = 5;
	public static int tokenPerRewardVid = 2;

	public static string FBPostTitle = "Beat My Score in Duck Blast";
	public static string FBPostCaption = "";
	public static string FBPostDescription = "Want to shoot birds? Step right up to the front of this 3-lane carnival style duck shooter and sniper game.";

	public static bool blockFB;

	public static string AppleID = "YOUR_APPLE_APP_ID";
	public static string GooglePlayURL = "https://play.google.com/store/apps/details?id=com.valmerel.duckblast";

	public static bool hasRewardedThisRound;

	public static bool isPRO;
	public static bool blockNextAd;
	
	/// <summary>
	/// PH_Prob, CB_Prob, HZ_Prob and UA_Prob add up to 100, and so do the three rewarded values
	/// below.
	/// </summary>
	public static int PH_Prob = 30;
	public static int CB_Prob = 30;
	public static int HZ_Prob = 20;
	public static int UA_Prob = 20;
	public static int SecBetweenAds = 200;
	
	//MENU SETTINGS
	public static int PH_Prob_MENU = 50;
	
	//REWARDED VIDEO
	public static int CB_Rewarded_Prob = 33;
	public static int HZ_Rewarded_Prob = 33;
	public static int UA_Rewarded_Prob = 34;
	
	public static string androidAppToken = "YOUR_ANDROID_APP_TOKEN";
	public static string androidAppSecret = "YOUR_ANDROID_APP_SECRET";

	public static string iosAppToken = "YOUR_IOS_APP_TOKEN";
	public static string iosAppSecret = "YOUR_IOS_APP_SECRET";

	public static string heyZapID = "YOUR_HEYZAP_ID";
	public static string UnityAdGameID = "YOUR_UNITY_ADS_GAME_ID";
}
