using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the seconds lost when a target walks off, rises like PointsLabel and removes itself.
/// </summary>
public class PenaliseLabel : MonoBehaviour {
	[SerializeField]
	private tk2dTextMesh label;
	
	public void Initialise(int penalty, bool goingLeft)
	{
		label.text = "-" + penalty.ToString();
		StartCoroutine(Appear());
	}
	
	private IEnumerator Appear()
	{
		float orgY = transform.position.y;
		for(float i=0; i<20f; i+= Time.deltaTime*1000f) {
			transform.position = new Vector3(transform.position.x,orgY + i,transform.position.z);
			transform.localScale = new Vector3(0.5f + 0.5f * (i / 20f),0.5f + 0.5f * (i / 20f),1f);
			yield return null;
		}
		
		transform.position = new Vector3(transform.position.x,orgY + 20,transform.position.z);
		transform.localScale = new Vector3(1,1,1);
		
		yield return new WaitForSeconds(0.6f);
		
		Destroy(gameObject);
	}
}
