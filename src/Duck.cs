/*
 * Drives one duck from spawn to catch or crash. Initialise places it at x = ±500 in a lane and
 * starts C_Move. Unless the duck is a bomb, it also jitters the face and starts one random face
 * animation. C_Move plays a short entry arc, moves FAST ducks past ±700, then reports a crash to
 * GameController and destroys the duck. Catch instead stops C_Move, spawns gore for non-bombs,
 * reports the catch and destroys the duck.
 */
using UnityEngine;
using System.Collections;

public class Duck : MonoBehaviour {
	/// <summary>
	/// Absolute x a FAST duck must pass to leave; from a start of -500 that is 1200 units of
	/// travel.
	/// </summary>
	private const float fallOffX = 700f;
	/// <summary>
	/// Start value of the entry-arc counter in C_Move, which drops by 1000 per second, so the arc
	/// lasts about 0.1 s.
	/// </summary>
	private const float gravity = 100f;

	private duckMoveType moveType;
	private duckType duckType;
	/// <summary>
	/// Used as the horizontal speed, in units per second, for FAST movement.
	/// </summary>
	private float attribute;
	private Vector2 orgPos;
	private bool goLeft;
	
	[SerializeField]
	private tk2dSprite sprite;
	[SerializeField]
	private GameObject body;
	[SerializeField]
	private GameObject head1;
	[SerializeField]
	private GameObject head2;
	[SerializeField]
	private GameObject tail;
	[SerializeField]
	private GameObject bone;
	
	[SerializeField]
	private Transform bodyPos;
	[SerializeField]
	private Transform headPos;
	[SerializeField]
	private Transform tailPos;

	/// <summary>
	/// Set once the duck is caught; CanCatch then refuses any further catch.
	/// </summary>
	private bool earned;

	[SerializeField]
	private Transform pupil;
	[SerializeField]
	private Transform eyeWhite;
	[SerializeField]
	private Transform beak;

	[SerializeField]
	private GameObject bloodSquirtPrefab;

	public void Initialise(duckMoveType type, duckType duckType, float attribute, Transform lane,bool goLeft)
	{
		moveType = type;
		this.duckType = duckType;
		this.attribute = attribute;
		this.goLeft = goLeft;

		if(goLeft) {
			// Negating the current x scale mirrors the duck so it faces left.
			transform.localScale = new Vector3(transform.localScale.x * -1,transform.localScale.y,transform.localScale.z);
		}

		// Right-to-left ducks start at x = 500 and others at -500, at the lane's height; orgPos
		// anchors the entry arc.
		transform.position = new Vector3(goLeft?500:-500,lane.position.y,transform.position.z);
		orgPos = transform.position;
		// Started by name so that Catch can stop it with StopCoroutine("C_Move").
		StartCoroutine("C_Move");

		if(duckType == global::duckType.BOMB) {
			// Bombs lose their face parts, and none of the face coroutines below is started for
			// them.
			Destroy(pupil.gameObject);
			Destroy(eyeWhite.gameObject);
			Destroy(beak.gameObject);
		} else {
			// The same offset moves the eye white and the pupil, so the pupil keeps its place in
			// the eye.
			Vector3 off = new Vector3(Random.Range(-15f,5f),Random.Range(-2f,5f),0);
			eyeWhite.transform.localPosition += off;
			pupil.transform.localPosition += off;

			Vector3 off2 = new Vector3(Random.Range(-5f,5f),Random.Range(-10f,5f),0);
			beak.transform.localPosition += off2;

			// Integer Random.Range excludes the max, so anim is 0 to 4, with one animation for
			// each value.
			int anim = Random.Range(0,5);
			switch(anim) {
				case 0: StartCoroutine(BeakReflex());
					break;
				case 1: StartCoroutine(Curious());
					break;
				case 2: StartCoroutine(Angry());
					break;
				case 3: StartCoroutine(Smart());
					break;
				case 4: StartCoroutine(Fear());
					break;
			}
		}
	}

	private IEnumerator BeakReflex()
	{
		bool beakOpen = true;

		tk2dSprite beakSprite = beak.GetComponent<tk2dSprite>();

		Vector2 lastPlayerShoot = GameController.Instance.lastShootPos;
		
		while(true) {
			Vector2 currLastPlayerShoot = GameController.Instance.lastShootPos;
			// The beak toggles only when lastShootPos changes, so a second shot at the exact same
			// spot leaves it as it is.
			if(currLastPlayerShoot != lastPlayerShoot) {
				lastPlayerShoot = currLastPlayerShoot;
				
				beakOpen = !beakOpen;
				if(beakOpen) {
					beakSprite.SetSprite("duckMouth");
				} else {
					beakSprite.SetSprite("duckMouth2");
				}
			}

			yield return null;
		}
	}

	private IEnumerator Curious()
	{
		Vector2 eyePos = pupil.transform.localPosition;
		Vector2 destinationLocal = eyePos;

		while(true) {
			Vector2 lastPlayerShoot = GameController.Instance.lastShootPos;

			Vector2 eyeWorldPos = pupil.transform.position;
			// The target is the rest position plus 7 units toward the last shot. Each frame the
			// pupil covers a tenth of the remaining gap, so it eases in.
			destinationLocal = eyePos + (lastPlayerShoot-eyeWorldPos).normalized * 7f;

			// While lastShootPos is zero, the pupil is not moved.
			if(lastPlayerShoot != Vector2.zero) {
				Vector2 localPos = pupil.transform.localPosition;
				pupil.transform.localPosition = localPos + (destinationLocal-localPos)/10f;	
			}

			yield return null;
		}
	}

	private IEnumerator Angry()
	{
		// Tilts the eye white to a fixed world angle, then flaps the beak every 0.1 s.
		eyeWhite.rotation = Quaternion.Euler(new Vector3(0,0,-20));

		tk2dSprite beakSprite = beak.GetComponent<tk2dSprite>();

		while(true) {
		 	beakSprite.SetSprite("duckMouth");
			yield return new WaitForSeconds(0.1f);
			beakSprite.SetSprite("duckMouth2");
			yield return new WaitForSeconds(0.1f);
		}
	}

	private IEnumerator Smart()
	{
		Vector3 eyePos = pupil.transform.localPosition;

		eyeWhite.rotation = Quaternion.Euler(new Vector3(0,0,20));
		tk2dSprite beakSprite = beak.GetComponent<tk2dSprite>();
		beakSprite.SetSprite("duckMouth2");
		while(true) {
			pupil.transform.localPosition = new Vector3(eyePos.x,eyePos.y,eyePos.z);
			// The pupil rests for 0.8 to 2 s, then glances 5 units left and 1 down for 0.15 s.
			yield return new WaitForSeconds(Random.Range(0.8f,2f));
			pupil.transform.localPosition = new Vector3(eyePos.x-5,eyePos.y-1,eyePos.z);
			yield return new WaitForSeconds(0.15f);
		}
	}

	private IEnumerator Fear()
	{
		Vector3 eyePos = pupil.transform.localPosition;
		Vector3 beakPos = beak.transform.localPosition;
		while(true) {
			// Alternates beak and pupil between two offsets every 0.05 s, about ten shakes a
			// second.
			beak.transform.localPosition = new Vector3(beakPos.x+2,beakPos.y,beakPos.z);
			pupil.transform.localPosition = new Vector3(eyePos.x+2,eyePos.y,eyePos.z);
			yield return new WaitForSeconds(0.05f);
			beak.transform.localPosition = new Vector3(beakPos.x,beakPos.y+1,beakPos.z);
			pupil.transform.localPosition = new Vector3(eyePos.x,eyePos.y-1,eyePos.z);
			yield return new WaitForSeconds(0.05f);
		}
	}

	private IEnumerator C_Move()
	{
		float y = gravity;
		while(y > 0) {
			// The duck starts displaced toward its off-screen side and raised, then slides into
			// place; with goLeft false and orgPos.x = -500, the first frame is at x = -600, y =
			// lane + 33.3.
			transform.position = new Vector3(orgPos.x - (goLeft?-1:1)*y,orgPos.y + y/3f,0);
			yield return null;
			y -= Time.deltaTime * 1000f;
		}

		// Snaps to the exact anchor, because the last step can take y below zero.
		transform.position = new Vector3(orgPos.x,orgPos.y,0);

		switch(moveType) {
			case duckMoveType.FAST:
				// Move types other than FAST skip straight to Rolloff.
				while(!goLeft && transform.position.x < fallOffX || goLeft && transform.position.x > -fallOffX) {
					transform.Translate(new Vector3((goLeft?-1:1) * attribute * Time.deltaTime,0,0));
					yield return null;
				}
				break;
		}

		yield return StartCoroutine(Rolloff(attribute));
		
	}

	private IEnumerator Rolloff(float xSpeed)
	{
		// Reports the crash with the current position, type and side, then destroys the duck.
		GameController.Instance.OnDuckCrash(transform.position,duckType,goLeft);
		Destroy(gameObject);
		yield break;
	}

	private bool CanCatch()
	{
		return !GameController.Instance.isGameOver() && !earned;
	}

	public void Catch(Vector2 clickPos)
	{
		if(!CanCatch()) {
			Debug.Log("CANNOT CATCH");
			return;
		}

		// Bombs get no sound or gore but are still reported to OnCatchDuck with their type.
		if(duckType == global::duckType.BOMB) {
		} else {
			if(duckType == global::duckType.COIN) {
				SoundManager.Instance.PlaySound("scoreHigh");
			} else {
				SoundManager.Instance.PlaySound("score");
			}

			SpawnBloodAndGore(clickPos);
		}
		
		earned = true;
		// Stopping C_Move keeps it from reaching Rolloff and reporting a crash for a caught duck,
		// since Destroy only takes effect at the end of the frame.
		StopCoroutine("C_Move");
		GameController.Instance.OnCatchDuck(transform.position,duckType);
		Destroy(gameObject);
	}

	public void SpawnBloodAndGore(Vector2 pos)
	{
		SoundManager.Instance.PlayBloodSound();

		//Spawn Blood splash
		BloodManager.Instance.CreateBlood(pos,40);
		//Spawn body
		GameObject newBody = (GameObject)Instantiate(body);
		// Each gore piece gets the duck's current scale, which includes the left-facing flip.
		newBody.GetComponent<Gore>().Initialise(bodyPos.position,transform.localScale);
		//Spawn head
		GameObject headType = Random.Range(0,2)==0?head1:head2;
		GameObject newHead = (GameObject)Instantiate(headType);
		newHead.GetComponent<Gore>().Initialise(headPos.position,transform.localScale);
		//Spawn tail
		GameObject newTail = (GameObject)Instantiate(tail);
		newTail.GetComponent<Gore>().Initialise(tailPos.position,transform.localScale);

		if(duckType == global::duckType.COIN) {
			newBody.GetComponent<tk2dSprite>().color = Color.green;
			newHead.GetComponent<tk2dSprite>().color = Color.green;
			newTail.GetComponent<tk2dSprite>().color = Color.green;
		} 

		//Blood squrits
		Instantiate(bloodSquirtPrefab,transform.position + new Vector3(0,50f,0),Quaternion.identity);

		//Bones
		for(int i=0; i<5; i++) {
			GameObject newBone = (GameObject)Instantiate(bone);
			// Five bones are scattered in a square from -50 to 49 units, centred near 100 units
			// above the duck.
			newBone.GetComponent<Gore>().Initialise(transform.position + new Vector3(Random.Range(-50,50),100+Random.Range(-50,50),0),transform.localScale);
		}
	}
}
