/*
 * Waits 2.5 seconds after the scene starts, then has the shared Fader fade out and load levelName.
 */
using UnityEngine;
using System.Collections;

public class FadeForwarder : MonoBehaviour 
{
	[SerializeField]
	private string levelName;

	private void Start ()
	{
		StartCoroutine(FadeAfterSomeTime());
	}
	
	private IEnumerator FadeAfterSomeTime()
	{
		yield return new WaitForSeconds(2.5f);
			
		Fader.Instance.TransitTo(levelName);
	}
}
