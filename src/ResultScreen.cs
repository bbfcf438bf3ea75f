/*
 * Result panel that starts hidden, sends menu presses to a fader transition and retry presses to a
 * game reset, and is shown through Initialise.
 */
using UnityEngine;

public class ResultScreen : MonoBehaviour {

	[SerializeField]
	tk2dUIItem menuButton;
	[SerializeField]
	tk2dUIItem retryButton;
	[SerializeField]
	string menuScreenName = "game";
	
	void Awake (){
		gameObject.SetActive(false);
	  menuButton.OnUp 	+= GoToMenu;
	  retryButton.OnUp 	+= RetryStage;
  	}
		
	void GoToMenu(){
		Fader.Instance.TransitTo(menuScreenName);
	}
	
	void RetryStage(){
	   // The panel closes only when the reset reports success.
	   if (GameController.Instance.ResetGame())
	       gameObject.SetActive(false);	
	}

		
	public void Initialise(int score){
		gameObject.SetActive(true);	
		GetComponent<Soomla.Store.Example.ResultBoard>().ShowScore(score);	
		SocialGlobalVar.hasRewardedThisRound = false;
	}
}
