/*
 * Shows the current token count against the maximum, for example "3 / 5", and rewrites the label
 * every physics step.
 */
using UnityEngine;

public class TokenLeftLabel : MonoBehaviour {
	[SerializeField]
	private tk2dTextMesh label;
	
	private void FixedUpdate() {
		label.text = SocialGlobalVar.tokens + " / " + SocialGlobalVar.maxTokens;
	}
	
	private string addLeadingZeroes(int val)
    {
		return val.ToString ("D3");
	}
}
