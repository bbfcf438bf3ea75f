/*
 * Fades a full-screen black sprite: Start fades it from opaque to clear, and TransitTo fades it to
 * opaque and then loads the named level. Alpha moves by 0.05 per fixed step, so each fade takes
 * about twenty steps. goingElsewhere lets only the first TransitTo take effect and tells the fade
 * whether to load.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour 
{
	private static Fader instance;
	public bool blockFadeIn;

	[SerializeField]
	private tk2dSprite sprite;
	private bool goingElsewhere;

	public static Fader Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Awake () 
	{
		Time.timeScale = 1f;
		instance = this;
		sprite.gameObject.SetActive(true);
	}

	void Start()
	{
		Application.targetFrameRate = 60;
		FadeIn();
	}

	/// <summary>
	/// Runs the FadeOut coroutine, so the overlay goes from black to clear and reveals the scene.
	/// </summary>
	public void FadeIn()
	{
		StartCoroutine(FadeOut());
	}

	public void TransitTo(string appName)
	{
		if(!goingElsewhere)
		{
			Time.timeScale = 1f;
			StartCoroutine(FadeIn(appName));
			goingElsewhere = true;
		}
	}
	
	public void FadeInWithoutTransiting()
	{
		// With an empty name and goingElsewhere false, this fades to black and stays there without
		// loading.
		StartCoroutine(FadeIn(string.Empty));
	}
	
	private IEnumerator FadeIn(string appName)
	{
		sprite.gameObject.SetActive(true);
		for(float i = 0; i < 1f; i += 0.05f)
		{
			sprite.color = new Color(0, 0, 0, i);
			yield return new WaitForFixedUpdate();
		}
		sprite.color = new Color(0, 0, 0, 1);
		
		// TransitTo sets the flag right after StartCoroutine returns at the first yield, so it is
		// already true by the time the loop ends.
		if (goingElsewhere)
		{
			Application.LoadLevel(appName);
		}
	}

	private IEnumerator FadeOut()
	{
		sprite.gameObject.SetActive(true);
		for(float i = 1; i > 0; i -= 0.05f)
		{
			sprite.color = new Color(0, 0, 0, i);
			yield return new WaitForFixedUpdate();
		}
		sprite.color = new Color(0, 0, 0, 0);
		sprite.gameObject.SetActive(false);
	}
}
