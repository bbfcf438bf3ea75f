/*
 * Shows a floating score with an optional multiplier, then grows, rises and destroys itself.
 * Initialise writes the score, keeps at most one multiplier label and starts Appear.
 */
using UnityEngine;
using System.Collections;

public class PointsLabel : MonoBehaviour {

	[SerializeField]
	private tk2dTextMesh scoreLabel;
	[SerializeField]
	private tk2dTextMesh multiplierLow;
	[SerializeField]
	private tk2dTextMesh multiplierMed;
	[SerializeField]
	private tk2dTextMesh multiplierHigh;
	
	public void Initialise(int score, int multiplier)
	{
		scoreLabel.text = score.ToString();

		// The bands are 1 or less for none, 2 to 4 for low, 5 to 9 for medium and 10 up for high;
		// a multiplier of 7 shows "X7" in the medium label.
		if(multiplier <= 1) {
			multiplierLow.gameObject.SetActive(false);
			multiplierMed.gameObject.SetActive(false);
			multiplierHigh.gameObject.SetActive(false);
		} else if (multiplier < 5) {
			multiplierLow.text = "X"+multiplier.ToString();
			multiplierMed.gameObject.SetActive(false);
			multiplierHigh.gameObject.SetActive(false);
		} else if (multiplier < 10) {
			multiplierMed.text = "X" + multiplier.ToString();
			multiplierHigh.gameObject.SetActive(false);
			multiplierLow.gameObject.SetActive(false);
		} else {
			multiplierHigh.text = "X" + multiplier.ToString();
			multiplierMed.gameObject.SetActive(false);
			multiplierLow.gameObject.SetActive(false);
		}

		StartCoroutine(Appear());
	}

	private IEnumerator Appear()
	{
			float orgY = transform.position.y;
		// i grows by 1000 per second, so the 20-unit rise and the scaling from 0.5 to 1 take about
		// 0.02 s.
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
