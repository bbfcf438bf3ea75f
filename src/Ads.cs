using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ChartboostSDK;
using UnityEngine.Advertisements;

// NONE comes first: the default value reads as "nothing cached".
public enum AdType { NONE, LAUNCH, GAMEOVER, MENU }
public enum AdPlatform { NONE, CB, PH, HZ, UA }

public class Ads : MonoBehaviour
{
	private static Ads instance;
	private DateTime lastAdShowTime;
	private bool requestingCB, requestingPH, requestingHZ, requestingUA;
	private bool showingManualAd = false;
	private AdType cachedAdType;
	private AdPlatform cachedAdPlatform;
	private bool isShowingInterstitial = false;
	private bool failAd = false;
	private bool closeAd = false;

	public List<string> logs = new List<string>();

	public delegate void CloseAd();
	public event CloseAd onCloseAd;
	public delegate void ClickMoreGames();
	public event ClickMoreGames onClickMoreGames;

	public static Ads Instance
	{
		get { return instance; }
	}
	
	void Awake() 
	{
		instance = this;
		DontDestroyOnLoad(gameObject);

		//HEYZAP
		HeyzapAds.start(SocialGlobalVar.heyZapID, HeyzapAds.DISABLE_MEDIATION | HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING);
		HZInterstitialAd.AdDisplayListener hzInterListener = delegate(string adState, string adTag) {
			if (adState.Equals("hide")) 
			{
				HZ_OnCloseAd();
			}
			if (adState.Equals("failed"))
			{
				HZ_didFailToLoad();
			}
		};
		HZInterstitialAd.setDisplayListener(hzInterListener);

		//HEYZAP REWARDED
		HZIncentivizedAd.AdDisplayListener hzRewardListener = delegate(string adState, string adTag) {
			if (adState.Equals("hide")) 
			{
				HZ_OnCloseRewardedVideos();
			}
			if (adState.Equals("failed"))
			{
				HZ_didFailToLoadRewardedVideo();
			}
		};
		HZIncentivizedAd.setDisplayListener(hzRewardListener);

		HZIncentivizedAd.fetch();

		#if !UNITY_EDITOR
		//PLAYHAVEN
		Playhaven.init(SocialGlobalVar.androidAppToken, SocialGlobalVar.androidAppSecret, null);
		Playhaven.requestAppOpen();
		PlayhavenManager.contentRequestFailedEvent += PH_didFailToLoad;
		PlayhavenManager.contentDismissedEvent += PH_OnCloseAd;
		#endif

		//UNITY ADS
		if (Advertisement.isSupported)
		{
			Advertisement.allowPrecache = true;
			Advertisement.Initialize(SocialGlobalVar.UnityAdGameID, false);
		}

		//CHARTBOOST
		Chartboost.didFailToLoadInterstitial += CB_didFailToLoad;
		Chartboost.didDismissInterstitial += CB_OnCloseAd;
		Chartboost.didClickInterstitial += CB_OnCloseAd;

		Chartboost.didDismissMoreApps += CB_OnCloseMoreGames;
		Chartboost.didFailToLoadMoreApps += CB_OnCloseMoreGames;

		Chartboost.didDismissRewardedVideo += CB_OnCloseRewardedVideos;
		Chartboost.didFailToLoadRewardedVideo += CB_didFailToLoadRewardedVideo;

		Chartboost.didDisplayMoreApps += CB_OnDisplay;
		Chartboost.didDisplayInterstitial += CB_OnDisplay;
		Chartboost.didDisplayRewardedVideo += CB_OnDisplay;

		lastAdShowTime = DateTime.Now;
		CacheRandomInterstitial(AdType.GAMEOVER);
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			Playhaven.requestAppOpen();
			ShowInterstitial(AdType.LAUNCH);
		}
	}

	public void CacheRandomInterstitial(AdType adType)
	{
		if(adType == AdType.NONE)
			Debug.LogError("Cannot cache null ad");

		int CB_bound = SocialGlobalVar.CB_Prob;
		int PH_bound = CB_bound + SocialGlobalVar.PH_Prob;
		int HZ_bound = PH_bound + SocialGlobalVar.HZ_Prob;
		int UA_bound = HZ_bound + SocialGlobalVar.UA_Prob;

		int rand = UnityEngine.Random.Range(0, 100);

		if(UA_bound != 100)
		{
			Debug.LogError("Probability of Ads must be 100");
		}

		if(rand < CB_bound)
		{
			CacheInterstitial(adType, AdPlatform.CB);
		}
		else if (rand < PH_bound)
		{
			CacheInterstitial(adType, AdPlatform.PH);
		}
		else if(rand < HZ_bound)
		{
			CacheInterstitial(adType, AdPlatform.HZ);
		}
		else if(rand < UA_bound)
		{
			CacheInterstitial(adType, AdPlatform.UA);
		}
	}

	private void CacheInterstitial(AdType adType, AdPlatform adPlatform)
	{
		logs.Add("Caching " + adPlatform + "(" + adType + ")");
		cachedAdType = adType;
		cachedAdPlatform = adPlatform;

		switch(cachedAdPlatform)
		{
		case AdPlatform.CB:
			Chartboost.cacheInterstitial(CBLocation.Default);
			break;
		case AdPlatform.PH:
			Playhaven.preloadContentRequest(getTag(adType), null);
			break;
		case AdPlatform.HZ:
			HZInterstitialAd.fetch();
			break;
		}
	}

	public void ShowRewardedVideo()
	{
		if (!isShowingInterstitial){
			showingManualAd = true;
			StartCoroutine(C_ShowRewardedVideo());
		}
	}

	private IEnumerator C_ShowRewardedVideo()
	{
		failAd = false;
		closeAd = false;

		isShowingInterstitial = true;

		bool isTimeout = false;
		int displayChance = 10;

		float timeout = 0;

		ShowRewardedVideoNow();
		MNP.ShowPreloader("Please Wait", "Loading...");

		while(true) 
		{
			while(!failAd && !closeAd)
			{
				timeout += Time.deltaTime;

				if(timeout > 5f)
				{
					logs.Add("Timeout");
					new MobileNativeMessage("Sorry!", "No Ad Found!");
					isTimeout = true;
					OnCloseAd();
					break;
				}
				yield return null;
			}

			if(isTimeout)
			{
				break;
			}
			else if(closeAd)
			{
				SocialGlobalVar.hasRewardedThisRound = true;

				lastAdShowTime = DateTime.Now;
				break;
			}
			else if(failAd)
			{
				if(displayChance == 0)
				{
					logs.Add("Failed too many times!");
					new MobileNativeMessage("Sorry!", "No Ad Found!");
					OnCloseAd();
					break;
				}
				failAd = false;

				displayChance--;
				logs.Add("fail to display, chances left : " + displayChance);
				ShowRewardedVideoNow();
			}
		}

		MNP.HidePreloader();
		MNP.HidePreloader();

		yield return new WaitForSeconds(1f);

		isShowingInterstitial = false;

		logs.Add("DISPLAY REWARD COMPLETE!!!");
	}
	private void ShowRewardedVideoNow()
	{
		int CB_bound = SocialGlobalVar.CB_Rewarded_Prob;
		int HZ_bound = CB_bound + SocialGlobalVar.HZ_Rewarded_Prob;
		int UA_bound = HZ_bound + SocialGlobalVar.UA_Rewarded_Prob;

		int rand = UnityEngine.Random.Range(0, 100);

		if(UA_bound != 100)
		{
			Debug.LogError("Probability of Ads must be 100");
		}
		
		if(rand < CB_bound)
		{
			ShowRewardedVideoNow(AdPlatform.CB);
		}
		else if(rand < HZ_bound)
		{
			ShowRewardedVideoNow(AdPlatform.HZ);
		}
		else if(rand < UA_bound)
		{
			ShowRewardedVideoNow(AdPlatform.UA);
		} 
	}

	private void ShowRewardedVideoNow(AdPlatform platform)
	{
		switch(platform)
		{
		case AdPlatform.CB:
			logs.Add("Show Rewarded Videos (CB)");
			Chartboost.showRewardedVideo(CBLocation.Default);
			break;
		case AdPlatform.UA:
			logs.Add("Show Rewarded Videos (UA)");
			if (Advertisement.isReady())
			Advertisement.Show("rewardedVideoZone", new ShowOptions{ 
				pause = true,
				resultCallback = result => {
					if(result == ShowResult.Failed)
						UA_didFailToLoadRewardedVideo();
					else
						UA_OnCloseRewardedVideos();
				}
			});
			else
				UA_didFailToLoadRewardedVideo();
			break;
		case AdPlatform.HZ:
			logs.Add("Show Rewarded Videos (HZ)");
			HZIncentivizedAd.show();
			break;
		}
	}

	public void ShowMoreGames()
	{
		showingManualAd = true;
		MNP.ShowPreloader("Please Wait", "Loading...");
		int rand = UnityEngine.Random.Range(0, 100);
		
		if(rand < SocialGlobalVar.PH_Prob_MENU)
		{
			logs.Add("Show More Games (PH)");
			Playhaven.sendContentRequest(getTag(AdType.MENU), true, true);
		}
		else
		{
			logs.Add("Show More Games (CB)");
			Chartboost.showMoreApps(CBLocation.Default);
		}
	}
	
	public bool ShowInterstitial(AdType adType)
	{
		if(adType == AdType.NONE)
			Debug.LogError("Cannot show null ad");

		if(!canShowInterstitial(adType))
		{
			logs.Add("Cannot show " + adType);
			return false;
		}
		if(cachedAdPlatform == AdPlatform.NONE || adType != cachedAdType)
		{
			logs.Add("Not cached... requesting a random cache.");
			CacheRandomInterstitial(adType);
		}

		logs.Add("Showing " + cachedAdPlatform + "(" + cachedAdType + ")");

		lastAdShowTime = DateTime.Now;

		StartCoroutine(C_ShowInterstitial());
		return true;
	}

	private IEnumerator C_ShowInterstitial()
	{
		failAd = false;
		closeAd = false;
		ShowInterstitialNow(cachedAdPlatform, cachedAdType);
		isShowingInterstitial = true;

		bool isTimeout = false;
		int displayChance = 5;

		float timeout = 0;

		MNP.ShowPreloader("Please Wait", "Loading...");

		while(true) 
		{
			while(!failAd && !closeAd)
			{
				timeout += Time.deltaTime;

				if(timeout > 5f)
				{
					logs.Add("Timeout");
					isTimeout = true;
					OnCloseAd();
					break;
				}
				yield return null;
			}

			if(isTimeout)
			{
				break;
			}
			else if(closeAd)
			{
				break;
			}
			else if(failAd)
			{
				if(displayChance == 0)
				{
					logs.Add("Failed too many times!");
					OnCloseAd();
					break;
				}
				failAd = false;

				displayChance--;
				logs.Add("fail to display, chances left : " + displayChance);
				CacheRandomInterstitial(cachedAdType);
				ShowInterstitialNow(cachedAdPlatform, cachedAdType);
			}
		}

		MNP.HidePreloader();
		MNP.HidePreloader();

		yield return new WaitForSeconds(1f);
		cachedAdType = AdType.NONE;
		cachedAdPlatform = AdPlatform.NONE;
		isShowingInterstitial = false;

		logs.Add("AD DISPLAY COMPLETE!!!");
	}

	private bool canShowInterstitial(AdType adType)
	{
		if(showingManualAd && adType == AdType.LAUNCH)
			return false;

		DateTime currentDate = DateTime.Now;
		TimeSpan difference = currentDate - lastAdShowTime;
		
		if(isShowingInterstitial) 
			return false;
		
		if (GameController.Instance != null && adType == AdType.LAUNCH && !SocialGlobalVar.blockNextAd && !SocialGlobalVar.isPRO
			&& !GameController.Instance.gamePlaying)
		{
			logs.Add("Launching Launch Ad");
			return true;
		}
		
		if (difference.TotalSeconds >= SocialGlobalVar.SecBetweenAds || adType == AdType.MENU)
		{
			if(adType != AdType.MENU && SocialGlobalVar.isPRO)
				return false;
			if(adType == AdType.LAUNCH && SocialGlobalVar.blockNextAd)
			{
				SocialGlobalVar.blockNextAd = false;
				return false;
			}
		}
		else
		{
			SocialGlobalVar.blockNextAd = false;
			return false;
		}
		
		return true;
	}
	
	private void ShowInterstitialNow(AdPlatform platform, AdType adType)
	{
		string tag = getTag(adType);

		switch(platform)
		{
		case AdPlatform.PH:
			Playhaven.sendContentRequest(tag, true, true);
			break;
		case AdPlatform.CB:
			Chartboost.showInterstitial(CBLocation.Default);
			break;
		case AdPlatform.HZ:
			HZInterstitialAd.show();
			break;
		case AdPlatform.UA:
			if (Advertisement.isReady())
				Advertisement.Show(null, new ShowOptions{ pause = true, resultCallback = result => {
					if(result == ShowResult.Failed)
						UA_didFailToLoad();
					else
						UA_OnCloseAd();
				}});
			else
				UA_didFailToLoad();
			break;
		};
	}

	#region CALLBACKS

	//CHARTBOOST
	private void CB_OnDisplay(CBLocation loc)
	{
		logs.Add("CB Ad Showing!");
		MNP.HidePreloader();
	}
	private void CB_didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
	{
		logs.Add("CB Rewarded Video Failed!");
		OnFailToLoad();
	}
	
	//HEYZAP
	private void HZ_didFailToLoadRewardedVideo()
	{
		logs.Add("HZ Rewarded Video Failed!");
		OnFailToLoad();
	}
	
	//UNITY AD
	private void UA_didFailToLoadRewardedVideo()
	{
		logs.Add("UA Rewarded Video Failed!");
		OnFailToLoad();
	}
	
	//CHARTBOOST
	private void CB_OnCloseRewardedVideos(CBLocation loc)
	{
		logs.Add("CB RewardedAd Closed!");
		showingManualAd = false;

		MNP.HidePreloader();
		OnCloseAd();
	}
	private void CB_OnCloseRewardedVideos(CBLocation loc, CBImpressionError err)
	{
		logs.Add("CB RewardedAd Closed!");
		showingManualAd = false;
		
		MNP.HidePreloader();
		OnCloseAd();
	}

	//UNITY
	private void UA_OnCloseRewardedVideos()
	{
		logs.Add("UA RewardedAd Closed!");
		showingManualAd = false;

		MNP.HidePreloader();
		OnCloseAd();
	}
	
	//HEYZAP
	private void HZ_OnCloseRewardedVideos()
	{
		logs.Add("HZ RewardedAd Closed!");
		showingManualAd = false;
		HZIncentivizedAd.fetch();
		
		MNP.HidePreloader();
		OnFailToLoad();
		OnCloseAd();
	}

	//CHARTBOOST
	private void CB_OnCloseMoreGames(CBLocation loc)
	{
		logs.Add("CB MoreGames Closed!");
		showingManualAd = false;
		MNP.HidePreloader();
	}
	private void CB_OnCloseMoreGames(CBLocation loc, CBImpressionError err)
	{
		logs.Add("CB MoreGames Closed!");
		showingManualAd = false;
		MNP.HidePreloader();
	}
	
	//PLAYHAVEN
	private void PH_OnCloseMoreGames()
	{
		logs.Add("PH MoreGames Closed!");
		showingManualAd = false;
		MNP.HidePreloader();
	}

	//CHARTBOOST
	private void CB_OnCloseAd(CBLocation loc)
	{
		logs.Add("CB Ad Closed!");
		OnCloseAd();
	}
	
	//PLAYHAVEN
	private void PH_OnCloseAd(string placement, string error)
	{
		if(placement == getTag(AdType.MENU))
		{
			PH_OnCloseMoreGames();
			return;
		}
		logs.Add("PH Ad Closed!");
		OnCloseAd();
	}
	
	//HEYZAP
	private void HZ_OnCloseAd()
	{
		logs.Add("HZ Ad Closed!");
		OnCloseAd();
	}
	
	//UNITY AD
	private void UA_OnCloseAd()
	{
		logs.Add("UA Ad Closed!");
		OnCloseAd();
	}
	
	private void OnCloseAd()
	{
		closeAd = true;

		if(onCloseAd != null)
			onCloseAd();

	}

	//CHARTBOOST
	private void CB_didFailToLoad(CBLocation location, CBImpressionError error)
	{
		logs.Add("CB Ad Failed!");
		OnFailToLoad();
	}
	
	//PLAYGHAVEN
	private void PH_didFailToLoad(string placement, string error)
	{
		if(placement == getTag(AdType.MENU))
		{
			PH_OnCloseMoreGames();
			return;
		}
		logs.Add("PH Ad Failed!");
		OnFailToLoad();
	}
	
	//HEYZAP
	private void HZ_didFailToLoad()
	{
		logs.Add("HZ Ad Failed!");
		OnFailToLoad();
	}
	
	//UNITY AD
	private void UA_didFailToLoad()
	{
		logs.Add("UA Ad Failed!");
		OnFailToLoad();
	}

	private void OnFailToLoad()
	{
		failAd = true;
	}

	private string getTag(AdType type)
	{
		switch(type)
		{
		case AdType.GAMEOVER:
			return "level_complete";
		case AdType.LAUNCH:
			return "game_launch";
		case AdType.MENU:
			return "main_menu";
		}
		return string.Empty;
	}
	#endregion
}
