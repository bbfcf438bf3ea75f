/*
 * Resets a reused blood particle at a point and throws it, with a random pale tint, a random size
 * with matching mass, cleared velocity and one random push that leans upward.
 */
using UnityEngine;

public class Blood : MonoBehaviour {
	
	
	// Use this for initialization
	public void Initialise (Vector2 pos) {
	 
		float size = Random.Range(0.3f,0.8f);
		float color = Random.Range(0.8f,1f);
		GetComponent<tk2dSprite>().color = new Color(color,color,color);
		transform.localScale = new Vector3(size/1.5f,size/1.5f,1);
		rigidbody2D.mass = size * 0.8f;
		transform.position = pos;
		rigidbody2D.velocity = Vector2.zero;
		rigidbody2D.rotation = Random.Range(0,260);
		rigidbody2D.AddForce(new Vector2(Random.Range(-10000f,10000f),Random.Range(-3000f,20000)));
	}
}
