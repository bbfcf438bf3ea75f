/*
 * Pops the object in on every enable, from 0.8 scale to a 1.0 peak and settling at 0.9; with
 * removeAfterTime set it waits time seconds, swells and shrinks again, then deactivates the
 * object.
 */
using UnityEngine;
using System.Collections;

public class Popout : MonoBehaviour {

    [SerializeField]
    bool removeAfterTime;
	[SerializeField]
	float time;

	void OnEnable (){
	StartCoroutine(Appear());
	}

	IEnumerator Appear(){
		transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		float speed = 10f;
		
		while (true){
			// From 0.8, x and y go 0.88, 0.94, 0.98, 1.0, 1.0, 0.98, 0.94, 0.88, and the loop ends
			// there.
			speed -= 2f;
			float actualSpeed = Mathf.Min(13, speed);
			
			transform.localScale += new Vector3(speed * 	.01f , speed * .01f, 0);
			if (actualSpeed < 0){
				
			  	if (transform.localScale.x < .9f){
					break;
		   		}
		    }
			yield return new WaitForSeconds(.001f);
	   	}

		transform.localScale = new Vector3(.9f, .9f,.9f);

		if (removeAfterTime){
			yield return new WaitForSeconds(time);
			speed = 10f;
			while (true){
				speed -= 2f;
				float actualSpeed = Mathf.Min(13, speed);
				
				transform.localScale += new Vector3(speed * .01f , speed * .01f, 0);
				if (actualSpeed < -10){
					
		 		  	if (transform.localScale.x < .9f){
						break;
		 		    }
				}
				yield return new WaitForSeconds(.001f);
	  		}
		   gameObject.SetActive(false);
		}
	}
			
}
