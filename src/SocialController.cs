/*
 * Singleton link between gameplay, ads, the token store and player stats. PlayGame caches a
 * game-over interstitial, counts the game and disables iapStuff. GameOver shows that ad and waits
 * for it to close, then opens the result screen, re-enables iapStuff and, on the third game, asks
 * for a rating. SpendToken passes through to GameStore.
 */
using UnityEngine;
using System.Collections;

public class SocialController : MonoBehaviour {

	static SocialController instance;
	
	[SerializeField]
	TokenStuff iapStuff;
	
	public static SocialController Instance{
		 get {return instance;}	
	}
	
     [SerializeField]
	ResultScreen resultScreen;
	void Awake(){
		// Instance is set in Awake, so it is available to other objects' Start methods.
		instance = this;
	}
	
	void Start(){
		iapStuff.Enable();
	}
	
	public void PlayGame(){
		if (Ads.Instance != null){
			Ads.Instance.CacheRandomInterstitial(AdType.GAMEOVER);
		}
	
		SocialPlayerDetails.Instance.AddNewGame();
		iapStuff.Disable();
	}

	public void GameOver(int score){
		StartCoroutine(C_GameOver(score));
	}

    IEnumerator C_GameOver(int score){
		SocialGlobalVar.currScore = score;
		if (Ads.Instance != null && Ads.Instance.ShowInterstitial(AdType.GAMEOVER)){
			
			bool waitForAdClose = true;
            Ads.Instance.logs.Add("Wait for ad to close...");
			// The handler is removed once the ad has closed, so game overs do not pile them up.
			Ads.CloseAd onClose = delegate() {
							waitForAdClose = false;
						};
			Ads.Instance.onCloseAd += onClose;
			// If onCloseAd never fires, the result screen is never shown.
			while (waitForAdClose){ yield return null; }
			Ads.Instance.onCloseAd -= onClose;
		
		}
        	
		resultScreen.Initialise(score);
		iapStuff.Enable();
		
		int timesPlayed = SocialPlayerDetails.Instance.GetGamesPlayed();
		
		// The popup appears only when exactly three games have been counted.
		if (timesPlayed == 3){
			
			MobileNativeRateUs ratePopUp = new MobileNativeRateUs("Like the game?", "Please give us a rating!");
	        // set application ID for iOS
	        ratePopUp.SetAppleId(SocialGlobalVar.AppleID);
	        // set application URL for Android
	        ratePopUp.SetAndroidAppUrl(SocialGlobalVar.GooglePlayURL);
	        ratePopUp.Start();
			Debug.Log("Rate us popup");
		}
	
    }

    public bool SpendToken(){
        bool purchaseToken = Soomla.Store.Example.GameStore.Instance.SpendToken();
		if (!purchaseToken){
			new MobileNativeMessage(SocialGlobalVar.noTokenTitle, SocialGlobalVar.noTokenDesc);
		}
		return purchaseToken;
	}


}
