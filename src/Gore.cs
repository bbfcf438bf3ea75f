/*
 * Flings a gore piece with a random upward force and spin, then destroys it two seconds after
 * Initialise.
 */
using UnityEngine;
using System.Collections;

public class Gore : MonoBehaviour {
	private float angVelocity;
	private float degree;
	
	public void Initialise(Vector2 pos, Vector2 scale){
		transform.localScale = new Vector3(scale.x, scale.y, 1f);
		transform.position = pos;
		// Mass follows height, so a piece with scale.y 2 gets mass 1, and taller pieces fly less
		// far under the same force range.
		rigidbody2D.mass = scale.y / 2f;
		
		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.rotation = Random.Range(-50, 50);
		rigidbody2D.AddForce(new Vector2(Random.Range(-8000, 8000), Random.Range(5000, 20000)));
		
		StartCoroutine(decay());
		
		angVelocity = Random.Range(-10f, 10f);
	}
	
	private void Update(){
		// The spin is added per frame, not per second, so the spin rate follows the frame rate.
		degree += angVelocity;
		transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, degree));
	}
	
	private IEnumerator decay(){
		yield return new WaitForSeconds(2f);
		
		Destroy(this.gameObject);
	}
}
