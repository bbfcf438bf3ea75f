/*
 * Loads the scene named "game" as soon as this object starts.
 */
using UnityEngine;

public class Forwarder : MonoBehaviour 
{
	private void Start ()
	{
		Application.LoadLevel("game");
	}
}
