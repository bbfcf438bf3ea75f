/*
 * Gives a tk2d sprite button press feedback through uiItem's OnDown and OnUp events, attached in
 * Start. A press swaps to the down sprite, drops alpha to 0.6, holds the scale at holdScale and
 * lowers accompanyingText by 10 units. A release restores the sprite captured on enable, full
 * alpha and the text position, then bounces the scale back to 1.
 */
using UnityEngine;
using System.Collections;

public class ReleaseEffect : MonoBehaviour {
	[SerializeField] 
	Transform accompanyingText;
	[SerializeField] 
	tk2dUIItem uiItem;
	
	[SerializeField] 
	float holdScale;
	[SerializeField] 
	float bounceSpeed;
	[SerializeField] 
	float decaySpeed;

	bool inEffect = false;
	
	[SerializeField] 
	string downSpriteName; 
   	[SerializeField] 
	bool dontBounce;
	string upSpriteName;
	void Start (){
		if (uiItem != null){
			uiItem.OnDown += ActivateEffectDown;
			uiItem.OnUp += ActivateEffectUp;
		}
	}
	void OnEnable(){
		Color col = GetComponent<tk2dSprite>().color;
	transform.localScale = new Vector3(1,1,1);	
		// A bounce cut short by disabling never clears the flag itself.
		inEffect = false;
	
		// The sprite showing at enable time is the one a release restores.
		upSpriteName = GetComponent<tk2dSprite>().CurrentSprite.name;
	}
	public void ActivateEffectUp(){
		if (downSpriteName != string.Empty)
			GetComponent<tk2dSprite>().SetSprite(upSpriteName);
		
		if (accompanyingText){
			accompanyingText.position += new Vector3(0,10,0);
		}
		// inEffect stops a second bounce from starting while one runs, and a coroutine is started
		// only on an active object.
		if (!inEffect && gameObject.activeSelf && !dontBounce){
			StartCoroutine (EffectUp());
		}
	}

	public void ActivateEffectDown(){
		if (downSpriteName != string.Empty)
			GetComponent<tk2dSprite>().SetSprite(downSpriteName);
		
		if (accompanyingText){
			accompanyingText.position -= new Vector3(0,10,0);
		}
		if (!inEffect && gameObject.activeSelf && !dontBounce){
			StartCoroutine (EffectDown());
		}
	}

	IEnumerator EffectDown(){
		transform.localScale = new Vector3(holdScale, holdScale, holdScale);	
		Color col = GetComponent<tk2dSprite>().color;	
		GetComponent<tk2dSprite>().color = new Color(col.r, col.g, col.b, .6f);
		inEffect = false;
		yield break;
	}

	IEnumerator EffectUp(){
		inEffect = true;
		Color col = GetComponent<tk2dSprite>().color;	
		GetComponent<tk2dSprite>().color = new Color(col.r, col.g, col.b, 1);
	transform.localScale = new Vector3(holdScale, holdScale, holdScale);	
		
		float speed = bounceSpeed;
		
		while (true){
			// With holdScale 0.9, bounceSpeed 10 and decaySpeed 5, the scale goes 0.95, 0.95,
			// 0.90. At that point y is below 1 with a negative speed, so the loop ends and the
			// scale snaps to 1.
			speed -= decaySpeed;
			float actualSpeed = Mathf.Min(bounceSpeed, speed);
			
			transform.localScale += new Vector3(speed * .01f , speed * .01f, 0);
			if (actualSpeed < 0){
				
		 		  	if (transform.localScale.y < 1f){
				break;
		 		    }
		    }
			yield return new WaitForFixedUpdate();
	   }

		transform.localScale = new Vector3(1,1,1);
		inEffect = false;
		
	}
	public void ShowOriginal(){
		Color col = GetComponent<tk2dSprite>().color;
	GetComponent<tk2dSprite>().color = new Color(col.r, col.g, col.b, 1);
	transform.localScale = new Vector3(1,1,1);
	}
}
