/*
 * Shows its GameObject only while canShow is set and no unlock was bought; an inactive object gets
 * no Update, so it stays hidden until something such as Enable reactivates it.
 */
using UnityEngine;

public class TokenStuff : MonoBehaviour {
	
	bool canShow = true;
	
	public void Enable() {
		canShow = true;
		gameObject.SetActive(true);
	}
	
	void Update() {
		if(canShow && !SocialGlobalVar.boughtUnlock) {
			gameObject.SetActive(true);
		}else{
			gameObject.SetActive(false);
		}
	}
	
	public void Disable() {
		canShow = false;
		gameObject.SetActive(false);
	}
}
