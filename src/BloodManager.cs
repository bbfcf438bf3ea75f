/*
 * Keeps a fixed pool of 100 blood particles made in Awake and hands them out through the static
 * Instance, which exists only once Awake has run. Idle particles sit in a stack, and live ones
 * join a queue in the order they were handed out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BloodManager : MonoBehaviour {
	private const int maxBloodParticles = 100;

	private static BloodManager instance;
	
	[SerializeField]
	private GameObject bloodParticles;
	private Stack<GameObject> unusedBloods;
	private Queue<GameObject> usedBloods;
	
	public static BloodManager Instance
	{
		get {
			return instance;
		}
	}
	
	private void Awake()
	{
		instance = this;
	
		unusedBloods = new Stack<GameObject>(maxBloodParticles);
		usedBloods = new Queue<GameObject>(maxBloodParticles);

		for(int i=0; i<maxBloodParticles; i++) {
			GameObject blood = (GameObject)Instantiate(bloodParticles);
			unusedBloods.Push(blood);
			blood.SetActive(false);
		}
	}
	
	public void CreateBlood(Vector2 pos, int amt)
	{
		for(int i=0; i<amt; i++) {
			CreateOneBlood(pos);
		}
	}
	
	private void CreateOneBlood(Vector2 pos)
	{
		GameObject blood = null;
		if(unusedBloods.Count > 0) {
			blood = unusedBloods.Pop();
		} else {
			// No idle particle is left, so the oldest live one is taken over and restarted at the
			// new spot.
			blood = usedBloods.Dequeue();
		}
		usedBloods.Enqueue(blood);
		blood.SetActive(true);
		blood.GetComponent<Blood>().Initialise(pos);
	}
}
