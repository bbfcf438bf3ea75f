/*
 * Pause overlay: PauseAndShow shows it and freezes time, and every button sets timeScale back to 1
 * before leaving.
 */
using UnityEngine;

public class PauseScreen : MonoBehaviour {
	[SerializeField] private tk2dUIItem menuButton;
	[SerializeField] private tk2dUIItem retryButton;
	[SerializeField] private tk2dUIItem crossButton;
	
	[SerializeField] private GameObject pauseButton;
	
	private void Awake(){
		menuButton.OnUp += GoToMenu;
		retryButton.OnUp += RetryStage;
		// Closes the overlay and resumes the current round.
		crossButton.OnUp += delegate() { 
			Time.timeScale = 1f;
			this.gameObject.SetActive(false);
			pauseButton.SetActive(true);
		};
	}
	
	public void PauseAndShow(){
		this.gameObject.SetActive(true);
		Time.timeScale = 0f;
	}
	
	private void GoToMenu(){
		Time.timeScale = 1f;
		// Reloads the "game" scene, which starts over from the splash screen.
		Application.LoadLevel("game");
	}
	
	private void RetryStage(){
		// The return value is ignored, so the overlay closes whether or not a token was spent.
		GameController.Instance.ResetGame();
		Time.timeScale = 1f;
		this.gameObject.SetActive(false);
		pauseButton.SetActive(true);
	}
}
