/*
 * Shows whole minutes until the next token: 130 seconds gives 3.17, shown as 3, while the -100
 * full-tokens value gives a number below zero and clears the label.
 */
using UnityEngine;

public class TokenRefillTime : MonoBehaviour {
	[SerializeField]
	private tk2dTextMesh label;
	
	private void FixedUpdate() {
		float minutes = (SocialGlobalVar.refillTime / 60) + 1;
		if(minutes > 0) {
			label.text = ""+(int)minutes + "minutes";
		}else{
			label.text = "";
		}
	}
}
