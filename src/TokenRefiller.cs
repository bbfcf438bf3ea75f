/*
 * Grants tokens over time while the player is below the maximum, checking once per second against
 * a timestamp in PlayerPrefs so refills continue across restarts. ProcessTimer hands whole elapsed
 * intervals to GameStore and publishes the seconds left in SocialGlobalVar.refillTime.
 */
using UnityEngine;
using System.Collections;
using Soomla.Store.Example;
using Soomla.Store;
using System;

public class TokenRefiller : MonoBehaviour {
	DateTime lastTokenRefillTime;
	
	void Start() {
		StartCoroutine(CountDown());
	}
	
	IEnumerator CountDown() {
        while (true) {
            int seconds;
            ProcessTimer(out seconds);
            yield return new WaitForSeconds(1f);
        }
    }
	
	public int ProcessTimer(out int remainderMin)
	{
		int len = SocialGlobalVar.secToRefill;
		
		if(SocialGlobalVar.tokens < SocialGlobalVar.maxTokens){
			double timeSince = getElapsedTime();
			double mod = timeSince % len;
			
			// Moving the stored time back by the leftover seconds keeps partial progress: with
			// 900-second intervals and 2000 seconds elapsed, mod is 200, two tokens are due, the
			// next one comes in 700 seconds, and the stored time becomes 200 seconds ago.
			PlayerPrefs.SetString("LastRefillTime", DateTime.Now.AddSeconds(-mod).ToString());
			
			int numToAdd = (int)(timeSince / len);
			int remainder = (int)(len - mod);
			
			// Clamps so tokens never pass maxTokens; at 4 of 5, the two tokens above become one.
			if(numToAdd + SocialGlobalVar.tokens > SocialGlobalVar.maxTokens) {
				numToAdd = SocialGlobalVar.maxTokens - SocialGlobalVar.tokens;
			}
			GameStore.Instance.GiveToken(numToAdd);
			
			SocialGlobalVar.refillTime = remainder;
		}else{
			// While tokens are full, the stored time keeps moving to now, so the countdown starts
			// fresh once a token is spent.
			PlayerPrefs.SetString("LastRefillTime", DateTime.Now.ToString());
			SocialGlobalVar.refillTime = -100;
		}
		
		remainderMin = 0;
		return 0;
	}
	
	double getElapsedTime()
	{
		string lastRefillTime = PlayerPrefs.GetString("LastRefillTime", string.Empty);
        if (lastRefillTime == string.Empty) { // This happens if the player starts to play for the first time.
            lastRefillTime = DateTime.Now.ToString();
            PlayerPrefs.SetString("LastRefillTime", lastRefillTime);
        }
		
		lastTokenRefillTime = DateTime.Parse(lastRefillTime);
		
		return (DateTime.Now - lastTokenRefillTime).TotalSeconds;
	}
	
}
