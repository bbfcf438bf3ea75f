using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace Soomla.Store.Example {
	
	/// <summary>
	/// Result screen logic: posts the high score to Parse, loads the top five and the player's
	/// rank, asks top-five players for a name, and handles ad rewards and Facebook sharing.
	/// </summary>
	public class ResultBoard : MonoBehaviour {
	
		[SerializeField]
		GameObject leaderBoard;
		[SerializeField]
		GameObject noLeaderBoard;

		[SerializeField]
		GameObject facebookButton;
		[SerializeField]
		GameObject rewardAdButton;
	
		[SerializeField]
		GameObject nameInput;
		[SerializeField]
		GameObject nameInputButton;
	
		[SerializeField]
		GameObject submitNamePopup;

		bool rewardedAlready = false;
		bool closeSubmitNamePopup = false;

		string submittedName;
	
		[SerializeField]
		ScoreBoard scoreBoard;
		int playerRank;
		bool completedRankRetrieval = false;
		int playerTopRank;
		bool completedTopRetrieval = false;

		bool _FBListeningPost;
		bool uploadPhotoFail = false;
		bool uploadPhotoComplete = false;
		string photoURL = null;
		bool postingToFB = false;

		List<string> _logs = new List<string>();
		
		
		
		void Start (){
			if (!SocialGlobalVar.blockFB)
				facebookButton.GetComponent<tk2dUIItem>().OnUp += FacebookShare;
			else{
				facebookButton.SetActive(false);
			}
			rewardAdButton.GetComponent<tk2dUIItem>().OnUp += AdReward;
			
		}

		void AdReward(){
			// Cleared so Update grants the reward for the next completed video.
			rewardedAlready = false;
			Ads.Instance.ShowRewardedVideo();
		}

		public void ShowScore (int playerScore){
			gameObject.SetActive(true);
			StartCoroutine(BeginLeaderboard(playerScore));
		}	

		IEnumerator BeginLeaderboard(int playerScore){
			scoreBoard.Restart();
			submitNamePopup.SetActive(false);
			scoreBoard.SetPlayerScore(playerScore);
			Debug.Log("DISPLAY SCORE : " + playerScore);
			ParseUser user = ParseUser.CurrentUser;
			
			// Waits for a Parse login unless the game is marked offline; the coroutine cannot
			// continue past this while neither happens.
			while (user == null && !SocialGlobalVar.isOffline){
				user = ParseUser.CurrentUser;
				yield return null;
			}
			
			
			
			if (user != null && !SocialGlobalVar.isOffline){
			
				// Only a higher score is uploaded; the online score stays the best seen.
				int currOnlineScore = user.Get<int>("Score");
					int highScore = 0;
				
				if (currOnlineScore < playerScore){
				
					bool waitingToSendScore = true;
					
					user["Score"] = playerScore;
	  				user.SaveAsync().ContinueWith(t => {
		  				if (t.IsCanceled || t.IsFaulted){
							// A failed save, like a failed top-five query, switches the session to
							// offline mode.
							SocialGlobalVar.isOffline = true;
						}
						waitingToSendScore = false;
	  				});
					
					// Waits for the save, so the leaderboard read below includes this score.
					while (waitingToSendScore){yield return null;}
	
					scoreBoard.SetPlayerPrevHighScore(currOnlineScore, true);
					highScore = playerScore;
					Debug.Log("COMPLTE SENDING...");
				
					yield return new WaitForSeconds(.4f);
				}else{
					scoreBoard.SetPlayerPrevHighScore(currOnlineScore, false);
					highScore = currOnlineScore;
				}
			
				// Ranks use the best score, not this round's, when this round did not beat it.
				RetrieveScoreAndRank(highScore);
			
				while (!completedRankRetrieval || !completedTopRetrieval){
					yield return null;
				}

				int confirmedPlayerRank = -1;
				// A position found in the top-five list wins over the counted rank; both are -1
				// when the queries fail.
				if (playerTopRank != -1){
					confirmedPlayerRank = playerTopRank;
				}else if (playerRank != -1){
					confirmedPlayerRank = playerRank;
				}
				
				scoreBoard.SetPlayerRank(confirmedPlayerRank);
			
			
				if (confirmedPlayerRank <= 5 && confirmedPlayerRank != -1 && !SocialPlayerDetails.Instance.HasSubmittedName()){
					submitNamePopup.SetActive(true);
										
					// Blocks until SubmitPlayerName or RefuseSubmitPlayerName sets the flag.
					while (!closeSubmitNamePopup){
						yield return null ;
					}
					
					if (SocialPlayerDetails.Instance.HasSubmittedName()){	
						scoreBoard.SetScoreRow(confirmedPlayerRank, submittedName, highScore);
					}
					closeSubmitNamePopup = false;
					Debug.Log("Name submission success");
				}else if (SocialPlayerDetails.Instance.HasSubmittedName()){
					scoreBoard.SetScoreRow(confirmedPlayerRank, ParseUser.CurrentUser.Get<string>("Name"), highScore);
				}
			
			
			
			
			}else{
				Debug.Log("NOT LOGGED IN");
			}
		}
	
		public void SubmitPlayerName(){
			submittedName = nameInput.GetComponent<tk2dUITextInput>().Text;
			Debug.Log(submittedName);
			SocialPlayerDetails.Instance.SubmitName(submittedName);
			SocialPlayerDetails.Instance.SubmittedName();
			submitNamePopup.SetActive(false);
			closeSubmitNamePopup = true;
		}
	
		public void RefuseSubmitPlayerName(){
			submitNamePopup.SetActive(false);
			nameInput.SetActive(false);
			closeSubmitNamePopup = true;
		}
	

		void RetrieveScoreAndRank(int playerScore){
			
			Debug.Log("RETRIEVING...");
		
			// The top-five query and the rank count run in parallel; the caller waits on both
			// completion flags.
			var scores  = ParseUser.Query.OrderByDescending("Score").Limit(5);
		
		 	completedRankRetrieval = false;
		 	completedTopRetrieval = false;
			playerTopRank = -1;
			playerRank = -1;
			scores.FindAsync().ContinueWith(t => {	
				
				if (!t.IsFaulted && !t.IsCanceled) {
				 
					IEnumerable<ParseUser> results = t.Result;

					// Ranks are 1-based to match ScoreBoard row numbers.
					int startIndex = 1;
					
					foreach (ParseUser score in results) {
						if (ParseUser.CurrentUser.HasSameId(score)){
							scoreBoard.HighlightRow(startIndex);
							playerTopRank = startIndex;
						}else{
							scoreBoard.RemoveHighlight(startIndex);
						}
						scoreBoard.SetScoreRow(startIndex, score.Get<string>("Name"), score.Get<int>("Score"));
						startIndex ++;
					}	

			    }else{
					for (int x = 1 ; x <= 5 ; x ++){
						scoreBoard.SetScoreRow(x, "Unknown", 0);
					}
					// A failed top-five query switches the whole session to offline mode, hiding
					// online features in Update.
					SocialGlobalVar.isOffline = true;
				}
				
				completedTopRetrieval = true;
			});
		
			// Rank counts strictly higher scores: with 3 players above, rank is 4; ties share a
			// rank.
			var countQuery = ParseUser.Query.WhereGreaterThan("Score", playerScore);
			
			countQuery.CountAsync().ContinueWith(t=> {
				  if (!t.IsFaulted && !t.IsCanceled){
					  	playerRank = t.Result + 1;
				  }
				  completedRankRetrieval = true;
              });
			
		}
		
		public void FacebookShare(){
			StartCoroutine(C_ShareScreenToFB());
		}
		
		public IEnumerator C_ShareScreenToFB () {
			
			// Suppresses ads until the Facebook post result arrives in OnFBPost.
			SocialGlobalVar.blockNextAd = true;
			MNP.ShowPreloader("Please Wait", "Uploading Your Score...");
				
			Debug.Log("Uploading To FB... be patient.");
			int width = Screen.width;
			int height = Screen.height;
			
			// ReadPixels needs the frame fully rendered, so capture waits for end of frame.
			yield return new WaitForEndOfFrame();
			
			Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, true);
			texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			texture.Apply();
			
			uploadPhotoComplete = false;
			uploadPhotoFail = false;
			// Stays "error" when the upload fails, and the post still goes out with it.
			photoURL = "error";
			UploadPhoto(texture);
			while (!uploadPhotoFail && !uploadPhotoComplete){
					yield return null;
				}
			yield return new WaitForSeconds(1);

			Debug.Log("URL: " + photoURL);
			
			MNP.HidePreloader();
			
			// Subscribed once per instance so repeated shares don't trigger OnFBPost multiple
			// times.
			if (!_FBListeningPost){
		
				SPFacebook.instance.OnPostingCompleteAction += OnFBPost;
				_FBListeningPost = true;
			}
			
			postingToFB = true;
			
			SPFacebook.instance.PostWithAuthCheck(string.Empty,
			                                      SocialGlobalVar.GooglePlayURL, 
			                                      SocialGlobalVar.FBPostTitle, 
			                                      SocialGlobalVar.FBPostCaption, 
			                                     "I got " + SocialGlobalVar.currScore + "! Can you beat my score? ...... " + SocialGlobalVar.FBPostDescription, 
			                                     photoURL, 
			                                     string.Empty, 
			                                     string.Empty, 
			                                     string.Empty);
			_logs.Add("FB POSTING...");
			
		}
		
		void UploadPhoto(Texture2D _photoTexture){
			
			
				TextureScale.Bilinear(_photoTexture, Screen.width, Screen.height);
			
			var screenshot = _photoTexture.EncodeToPNG();

			string uploadedName = "Score";
			var image = new ParseFile(uploadedName + ".png", screenshot);
			bool breakTask = false;
			// Saves the file, then a Photo object referencing it; breakTask makes the second step
			// skip when the file save failed.
			image.SaveAsync().ContinueWith(task => {
						  if (task.IsCanceled || task.IsFaulted) {
							// Handle the image creation error.
							 
							    uploadPhotoFail = true;
							    uploadPhotoComplete = true;
						  } else {
						    // The image was created successfully. Save a photo with a reference to the image.
						    		ParseObject photo = new ParseObject("Photo");
						    		photo["photo"] = image;
						    	return photo.SaveAsync();
						  }
						  breakTask = true;
						  return task;
					  }).Unwrap().ContinueWith(task => {
						  if (breakTask) {
							  return;
						  }
						  if (task.IsCanceled || task.IsFaulted) {
						    // Handle the photo save error.
							 
							    uploadPhotoFail = true;
							    uploadPhotoComplete = true;
						  } else {
						    // The photo was saved successfully.
							    
							    uploadPhotoComplete = true;
						 	 	// The URL is only available after the file save succeeded.
						 	 	photoURL = image.Url.AbsoluteUri;
						  }
					  });
		}
	   
	
		void OnFBPost(FBResult result){
			if (postingToFB){
				
				if (result.Error == null)
					new MobileNativeMessage("Facebook Share", "Completed!");
				else
					new MobileNativeMessage("Facebook Share", "Failed to share your score on Facebook.");
					
				SocialGlobalVar.blockNextAd = false;
			}
		 	postingToFB = false;
		}
		
		
		void Update () {
			if (SocialGlobalVar.isLoggedIn && !SocialGlobalVar.isOffline){
						
				if (!SocialGlobalVar.blockFB){
					
					facebookButton.SetActive(FB.IsInitialized);
					// hasRewardedThisRound is set elsewhere after a video; the tokens are granted
					// once per AdReward press.
					if (!SocialGlobalVar.hasRewardedThisRound ){
						rewardAdButton.SetActive(true);
					}else{
						if (!rewardedAlready){
							GameStore.Instance.GiveToken(SocialGlobalVar.tokenPerRewardVid);
							rewardedAlready = true;
						}
						rewardAdButton.SetActive(false);
						
					}
					
				}
	
				leaderBoard.SetActive(true);
				noLeaderBoard.SetActive(false);
	   		}else{
				facebookButton.SetActive(false);
				rewardAdButton.SetActive(false);
	   	    	leaderBoard.SetActive(false);
				noLeaderBoard.SetActive(true);
	  		}
			
			//For Testing Purposes, in the editor only
			#if UNITY_EDITOR
			if (Input.GetKeyDown(KeyCode.R)){
				ShowScore(Random.Range(0, 400));
		  	}
			#endif
		}
	}
}
