/*
 * Static flags and counters shared across scripts for the whole run of the app; nothing here is
 * saved.
 */
using UnityEngine;

public static class GlobalVar {
	public static bool FBListening = false;
	public static bool isIAPInstantiated = false;
	public static bool isIAPStoreInstantiated = false;
	public static bool isAdsInstantiated = false;
	public static bool isPlayerDetailsInstantiated = false;
	
	public static bool isLoggedIn = false;
	
	public static bool isBuying = false;
	public static bool storeReady = false;
	
	public static bool boughtUnlock = false;
	
	public static bool isOffline = false;
	
	public static int tokens = 0;
	public static float refillTime;
	public static bool blockFB = false;
	
	/// <summary>
	/// 15 * 60 = 900 seconds.
	/// </summary>
	public static int secToRefill = 15*60;
	
	public static string noTokenTitle = "Sorry...";
	public static string noTokenDesc = "You have no tokens left. Wait for it to refill or buy more from the shop!";
	/// <summary>
	/// Upper token count; the first two strings are the text for the out-of-tokens message.
	/// </summary>
	public static int maxTokens = 10;
}
