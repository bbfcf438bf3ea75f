/*
 * Runs a shooting-gallery round. A start button spends a token and starts C_PlayGame, which spawns
 * targets on the lanes in waves while C_IncreaseSpeed raises their speed every 15 seconds. Update
 * reads the pointer each frame: it checks the weapon buttons on layer 5 first, then fires the
 * selected gun at targets on layer 8. OnCatchDuck and OnDuckCrash adjust the score, the combo
 * multiplier and the timer, and the timer's onTimeOver event calls GameOver. GameOver stops both
 * loops and clears the lanes. C_PlayGame and C_IncreaseSpeed are started and stopped by string
 * name, so renaming either breaks StartGame, ResetGame and GameOver.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ordinal order matters only for readability; OnCatchDuck and CreateDuck switch on each value, so
/// a new type needs a case in both.
/// </summary>
public enum duckType {
	SMALL, MED, LARGE, COIN, BOMB
}

/// <summary>
/// How a target moves once it has hopped in; Duck.C_Move walks FAST targets across the lane.
/// </summary>
public enum duckMoveType {
	FAST
}

public enum GunType {
	Revolver, MachineGun, GrenadeLauncher
}

public class GameController : MonoBehaviour {
	private const string AppleID = "YOUR_APPLE_APP_ID";
	private const string GooglePlayURL = "https://play.google.com/store/apps/details?id=com.valmerel.duckblast";

	/// <summary>
	/// Set in Awake, so Instance returns null to any caller that runs before this component wakes.
	/// </summary>
	private static GameController instance;
		
	[SerializeField] private GameObject logo;
	[SerializeField] private GameObject tapAnywhere;
	[SerializeField] private GameObject credits;
	
	[SerializeField] private GameObject duckPrefab;
	[SerializeField] private GameObject pointsPrefab;
	[SerializeField] private GameObject penaltyPrefab;
	
	[SerializeField] private tk2dTextMesh scoreText;
	private int score = 0;
	/// <summary>
	/// Combo count: each catch raises it before points are multiplied, and a revolver or
	/// machine-gun shot that hits nothing resets it to zero.
	/// </summary>
	private int scoreMultiplier = 0;
	
	[SerializeField] private ResultScreen resultScreen;
	[SerializeField] private tk2dUIItem pauseButton;
	
	[SerializeField] private Transform[] tables;
	
	private const float initialSpeed = 250f;
	
	/// <summary>
	/// Speed handed to each target as it spawns. It starts each round at 250, and C_IncreaseSpeed
	/// raises it.
	/// </summary>
	private float duckSpeed;
	/// <summary>
	/// Set by C_IncreaseSpeed and cleared by C_PlayGame after it has inserted one longer pause
	/// between waves.
	/// </summary>
	private bool levelledUp = false;
	private const float timeToLevelUp = 15f;
	private const float timeBetweenWaves = 0.9f;
	private const float addTimeBetweenLevels = 2.4f;
	
	[SerializeField] private TimerBar timer;
	[SerializeField] private GameObject timerBack;
	private const float penalty = 1f;
	
	// Weapons
	private float speedIncreasePerLevel = 350f;
	/// <summary>
	/// Only the value before the first round; C_PlayGame switches to the revolver at the start of
	/// every round.
	/// </summary>
	private GunType gunType = GunType.GrenadeLauncher;
	
	// Revolver
	[SerializeField] private GameObject flashPrefab;
	
	// Machine gun
	[SerializeField] private GameObject flashMGPrefab;
	private const float machineGunCooldown = 0.12f;
	/// <summary>
	/// Counts down every frame, even on the splash screen. The machine gun fires only once it
	/// reaches zero or below.
	/// </summary>
	private float MGCooldown = 0f;
	
	// Grenade launcher
	[SerializeField] private GameObject grenadePrefab;
	[SerializeField] private GameObject explodePrefab;
	[SerializeField] private GameObject explodeBigPrefab;
	[SerializeField] private WeaponButton[] weaponButtons;
	/// <summary>
	/// World-space launch point that C_GrenadePath places every grenade at before its flight.
	/// </summary>
	private float grenadeStartX = 230f;
	private float grenadeStartY = -504f;
	
	[SerializeField] private TokenStuff iapStuff;
	
	/// <summary>
	/// World position of the latest revolver or machine-gun shot, or of the latest grenade blast.
	/// </summary>
	public Vector2 lastShootPos;
	
	/// <summary>
	/// Together with gameOver, this flag blocks all shooting in Update while either is true.
	/// </summary>
	private bool splashScreen = false;
	private bool gameOver = false;
	public bool gamePlaying = false;
	
	[SerializeField] private tk2dUIItem startGameBtn;
	[SerializeField] private tk2dUIItem freeGameBtn;
	
	public static GameController Instance {
		get {
			return instance;
		}
	}
	
	private void Awake(){
		instance = this;
	}
	
	// Use this for initialization
	private void Start () {
		splashScreen = true;
		iapStuff.Enable();
		
		scoreText.text = string.Empty;
		timer.gameObject.SetActive(false);
		timerBack.SetActive(false);
		
		foreach(WeaponButton button in weaponButtons){
			button.gameObject.SetActive(false);
		}
		
		// Subscribed once here; the handlers stay attached for the life of this component.
		startGameBtn.OnUp += StartGame;
		freeGameBtn.OnUp += showFreeGameAd;
	}
	
	private void StartGame(){
		// When no token can be spent, nothing changes and the splash screen stays up.
		if(SocialController.Instance.SpendToken()){
			SocialController.Instance.PlayGame();
			// Stopping first ensures that only one spawn loop runs if a round is already going.
			StopCoroutine("C_PlayGame");
			StartCoroutine("C_PlayGame");
			splashScreen = false;
			logo.SetActive(false);
			tapAnywhere.SetActive(false);
			credits.SetActive(false);
		}	
	}
	
	private void showFreeGameAd(){
		Ads.Instance.ShowMoreGames();
	}
	
	// Update is called once per frame
	private void Update () {
		// A press that lands on a weapon button only switches guns and does not fire in that
		// frame.
		MGCooldown -= Time.deltaTime;
		if(!splashScreen && !gameOver){
			bool pressedOnWeaponButton = false;
		
			if(Input.GetMouseButton(0)){			
				pressedOnWeaponButton = HandleWeaponUI();
			}
			
			if(!pressedOnWeaponButton){
				switch(gunType){					
					case GunType.Revolver: {
						if(Input.GetMouseButtonDown(0)){
							SoundManager.Instance.PlaySound("revolver", 1f);
							
							Vector2 mousePos, contactPos;
							Duck duck = this.GetClosestDuck(out mousePos, out contactPos);
							
							Instantiate(flashPrefab, mousePos, Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 360))));
							lastShootPos = mousePos;
						
							if(duck != null){
								duck.Catch(contactPos);
							} else {
								scoreMultiplier = 0;
							}
						}
					}
					break;
					case GunType.MachineGun: {
						// Fires while held, at most once per 0.12 s cooldown, which is about eight
						// shots a second.
						if(Input.GetMouseButton(0) && MGCooldown <= 0f){
							SoundManager.Instance.PlaySound("mc", 1f);
							
							Vector2 mousePos, contactPos;
							Duck duck = this.GetClosestDuck(out mousePos, out contactPos);
							
							Instantiate(flashMGPrefab, mousePos, Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 360))));
							lastShootPos = mousePos;
							
							if(duck != null){
								duck.Catch(contactPos);
							} else {
								scoreMultiplier = 0;
							}
							MGCooldown = machineGunCooldown;
						}
					}
					break;
					case GunType.GrenadeLauncher:
						if(Input.GetMouseButtonDown(0)){
							SoundManager.Instance.PlaySound("launcher", 1f);
							
							Vector2 mousePos, contactPos;
							// A grenade hits nothing at launch; its hits are resolved where it
							// lands, at the end of C_GrenadePath.
							Duck duck = this.GetClosestDuck(out mousePos, out contactPos);
						
							GameObject grenade = (GameObject) Instantiate(grenadePrefab, mousePos, Quaternion.identity);
							// Started by enumerator rather than by name, so the name-based
							// StopCoroutine calls do not reach it.
							StartCoroutine(C_GrenadePath(grenade.transform, mousePos));
						}
					break;
				}	
			}
		}	
	}
	
	private IEnumerator C_GrenadePath(Transform grenade, Vector2 destination){
		// time runs from 0 to 2 at eight times real time, so a flight lasts about 0.25 s. dirX and
		// dirY are half the offset, so the straight-line part reaches the destination at time 2.
		float time = 0f;
		
		grenade.position = new Vector3(grenadeStartX, grenadeStartY, 0f);
		
		float dirX = (destination.x - grenadeStartX) / 2f;
		float dirY = (destination.y - grenadeStartY) / 2f;
		
		float cumulativeY = 0f;
		
		while(time < 2f){
			// This adds (1 - time) * 4 each frame: the grenade rises while time < 1 and falls back
			// after. The sum is built per frame, so the drawn end point depends on frame rate,
			// while hits use the destination.
			cumulativeY -= (time - 1f) * 4f;
			
			grenade.position = new Vector3(grenadeStartX + dirX * time, grenadeStartY + dirY * time + cumulativeY * 10f , 0f);
			RotateToVector(grenade, new Vector3(dirX, dirY, 0f));
			
			// Scale shrinks from 3 toward 1 as the grenade flies away.
			grenade.localScale = new Vector3(3f - time, 3f - time, 1f);
			
			yield return null;
			time += Time.deltaTime * 8f;
		}
		
		Instantiate(explodePrefab, grenade.position, Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 360))));
		lastShootPos = grenade.position;
		Destroy(grenade.gameObject);
		
		// Every layer-8 collider within 150 units of the aimed point is caught at its own
		// position, so one blast can catch several targets or a bomb.
		Collider2D[] hits = Physics2D.OverlapCircleAll(destination, 150f, 1 << 8);
		foreach(Collider2D duckCollider in hits){
			duckCollider.GetComponent<Duck>().Catch(duckCollider.transform.position);
		}
		
		SoundManager.Instance.PlaySound("explode", 1f);
	}
	
	// Point the grenade along its flight direction
	private void RotateToVector(Transform transform, Vector3 forwardDir) {
		float rotSpeed = 5f;
		
        if (forwardDir != Vector3.zero) {
            // Atan2 measures from +X. The 90-degree offset makes a zero rotation point along +Y.
            float z = Mathf.Atan2(forwardDir.y, forwardDir.x) * Mathf.Rad2Deg - 90;
            Quaternion rot = Quaternion.AngleAxis(z, Vector3.forward);
            // Eases toward the flight direction over several frames instead of snapping to it.
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * rotSpeed);
        }
    }
	
	// Handle Weapon UI
	private bool HandleWeaponUI(){
		Vector2 mousePos =  Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// A zero-direction raycast works as a point test at the pointer on layer 5. The hit object
		// is expected to carry a WeaponButton.
		RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero, 1000, 1 << 5);
		
		if(hit.collider != null){
			SwitchToWeapon(hit.collider.GetComponent<WeaponButton>().type);
			return true;
		}
		
		return false;
	}
	
	// Switch weapons
	private void SwitchToWeapon(GunType type){
		foreach(WeaponButton button in weaponButtons){
			// Activates the button or buttons matching the type and deactivates all the others.
			if(button.type == type)
				button.Activate();
			else
				button.Deactivate();
		}
		gunType = type;
	}
	
	private Duck GetClosestDuck(out Vector2 mousePos, out Vector2 contactPos){
		mousePos =  Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// Point test on layer 8. Among overlapping targets, the one whose centre is nearest the
		// pointer wins. With no hit, it returns null and contactPos stays zero.
		RaycastHit2D[] hits = Physics2D.RaycastAll(mousePos, Vector2.zero, 1000, 1 << 8);
		
		Duck duck = null;
		float closestDistance = 99999f;
		Vector2 hitPoint = Vector2.zero;
		if(hits.Length > 0){
			for(int i = 0; i < hits.Length; i++){
			
				float distance = Vector2.Distance(mousePos, hits[i].transform.position);
				if(distance < closestDistance){
					closestDistance = distance;
					duck = hits[i].transform.GetComponent<Duck>();
					hitPoint = hits[i].point;
				}
			}
		}
		
		contactPos = hitPoint;
		return duck;
	}
	
	private IEnumerator C_PlayGame(){
		gamePlaying = true;
		score = 0;
		scoreMultiplier = 0;
		scoreText.text = "0";
		gameOver = false;
		
		timer.gameObject.SetActive(true);
		timerBack.SetActive(true);
		
		// Enable Weapon buttons
		foreach(WeaponButton btn in weaponButtons){
			btn.gameObject.SetActive(true);	
		}
		
		// Every round begins with the revolver.
		SwitchToWeapon(GunType.Revolver);
		
		duckSpeed = initialSpeed;
		speedIncreasePerLevel = 350f;
		
		levelledUp = false;
		StartCoroutine("C_IncreaseSpeed");
		
		// Clears, by tag, targets left over from the previous round.
		GameObject[] leftOverDucks = GameObject.FindGameObjectsWithTag("duck");
		foreach(GameObject duck in leftOverDucks){
			Destroy(duck.gameObject);
		}
		
		foreach(Transform lane in tables){
			lane.gameObject.SetActive(true);
		}
		
		timer.Initialise();
		// GameOver removes this handler again, so a round that ends through GameOver leaves no
		// subscription behind.
		timer.onTimeOver += GameOver;
		
		while(true){
			int laneIdx = 0;
			foreach(Transform lane in tables){
				// Picks an integer from 0 to 100: below 10 SMALL, 10–29 MED, 30–54 LARGE, 55–72
				// COIN, 73–84 BOMB. The 16 values from 85 to 100 leave the lane empty for this
				// wave.
				int prob = Random.Range(0, 101);
				// laneIdx == 1 makes only the second lane's targets travel left.
				if(prob < 10)
					StartCoroutine(C_Straight(lane, duckType.SMALL, laneIdx == 1));
				else if(prob < 30)
					StartCoroutine(C_Straight(lane, duckType.MED, laneIdx == 1));
				else if(prob < 55)
					StartCoroutine(C_Straight(lane, duckType.LARGE, laneIdx == 1));
				else if(prob < 73)
					StartCoroutine(C_Straight(lane, duckType.COIN, laneIdx == 1));
				else if(prob < 85)
					StartCoroutine(C_Straight(lane, duckType.BOMB, laneIdx == 1));
				
				laneIdx++;
			}
			
			// Waves come every 0.9 s. After a level-up, one gap stretches to 0.9 + 2.4 = 3.3 s.
			yield return new WaitForSeconds(timeBetweenWaves);
			if(levelledUp){
				yield return new WaitForSeconds(addTimeBetweenLevels);
				levelledUp = false;
			}
		}
	}
	
	private IEnumerator C_IncreaseSpeed(){
		while(true){
			yield return new WaitForSeconds(timeToLevelUp);
			
			// The step shrinks by 50 per level, down to a floor of 50. Speeds run 250, 600, 900,
			// 1150, 1350, 1500, 1600, then rise by 50 per level.
			duckSpeed += speedIncreasePerLevel;
			speedIncreasePerLevel -= 50f;
			if(speedIncreasePerLevel < 50f){
				speedIncreasePerLevel = 50f;
			}
			
			Debug.Log("SPEED : " + duckSpeed);
			levelledUp = true;
		}
	}
	
	private IEnumerator C_Straight(Transform lane, duckType type, bool goLeft){
		// A random stagger of up to about 0.6 s keeps one wave's targets from appearing in step.
		yield return new WaitForSeconds(Random.Range(0f, 0.59999996f));
		// A round that ended during the delay spawns nothing.
		if(gameOver) yield break;
		
		// Coin targets move 500 units faster than the current speed.
		if(type == duckType.COIN)
			CreateDuck(type).Initialise(duckMoveType.FAST, type, duckSpeed + 500f, lane, goLeft);
		else
			CreateDuck(type).Initialise(duckMoveType.FAST, type, duckSpeed, lane, goLeft);
			
		yield break;
	}
	
	private Duck CreateDuck(duckType type){
		// Spawned at x = -640. Initialise then receives the lane and direction.
		GameObject duckObj = (GameObject) Instantiate(duckPrefab, new Vector3(-640, 0, 0), Quaternion.identity);
		
		switch(type){
		case duckType.SMALL:
			duckObj.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			break;
		case duckType.MED:
			duckObj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			break;
		case duckType.LARGE:
			duckObj.transform.localScale = new Vector3(1f, 1f, 1f);
			break;
		case duckType.COIN:
			duckObj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			// A coin reuses the plain sprite tinted green, while a bomb swaps to the "bomb"
			// sprite.
			duckObj.GetComponent<tk2dSprite>().color = Color.green;
			break;
		case duckType.BOMB:
			duckObj.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
			duckObj.GetComponent<tk2dSprite>().SetSprite("bomb");
			break;
		}
		
		return duckObj.GetComponent<Duck>();
	}
	
	public void OnCatchDuck(Vector3 pos, duckType type){
		// This local shadows the field, so the running total is reached through this.score.
		int score = 0;
		
		// The multiplier is raised before scoring, so the first catch in a streak counts once. For
		// example, a SMALL catch after two catches gives 10 × 3 = 30.
		scoreMultiplier++;
		
		switch(type){
		case duckType.SMALL:
			score += 10;
			timer.AddTime(5f);
			break;
		case duckType.MED:
			score += 5;
			timer.AddTime(2f);
			break;
		case duckType.LARGE:
			score += 3;
			timer.AddTime(1f);
			break;
		// Coins give points but no time.
		case duckType.COIN: 
			score += 30;
			break;
		case duckType.BOMB: 
			SoundManager.Instance.PlaySound("ExplosionBig");
			Instantiate(explodeBigPrefab, pos, Quaternion.Euler(new Vector3(0f, 0f, Random.Range(0, 360))));
			
			// A bomb adds no points and shows no label; the round ends through the timer.
			timer.InstantGameOver();
			break;
		}
		
		if(type != duckType.BOMB){
			GameObject pointsObject = (GameObject) Instantiate(pointsPrefab, pos + new Vector3(0f, 100f, 0f), Quaternion.identity);
			pointsObject.GetComponent<PointsLabel>().Initialise(score, scoreMultiplier);
			
			this.score += score * scoreMultiplier;
			scoreText.text = this.score.ToString();
		}
	}
	
	public void OnDuckCrash(Vector3 pos, duckType type, bool goingLeft){
		// If not bomb or coin
		if(type != duckType.BOMB && type != duckType.COIN){
			// Only escaping SMALL, MED and LARGE targets cost a second. Bombs and coins may pass
			// freely.
			SoundManager.Instance.PlaySound("wrong");
			timer.AddTime(-penalty);
			
			// The x offset is +100 when the target goes left and -100 when it goes right, placing
			// the label behind its heading.
			GameObject popup = (GameObject) Instantiate(penaltyPrefab, pos + new Vector3((goingLeft ? -1 : 1) * -100, 50f, 0f), Quaternion.identity);
			popup.GetComponent<PenaliseLabel>().Initialise(1, goingLeft);
		}
	}

	private void GameOver(){
		// The guard makes repeat calls, from the timer or a bomb, do nothing once the round has
		// ended.
		if(!gameOver){		
			Debug.Log("GAMEOVER");
			
			GameObject[] leftOverDucks = GameObject.FindGameObjectsWithTag("duck");
			foreach(GameObject duck in leftOverDucks){
				duck.GetComponent<Duck>().SpawnBloodAndGore(duck.transform.position);
				Destroy(duck.gameObject);
			}
			
			// Hide Weapon buttons
			foreach(WeaponButton btn in weaponButtons){
				btn.gameObject.SetActive(false);	
			}
			
			scoreText.text = string.Empty;
			timerBack.SetActive(false);
			
			StopCoroutine("C_PlayGame");
			gameOver = true;
			
			iapStuff.Enable();
			
			StopCoroutine("C_IncreaseSpeed");
			timer.onTimeOver -= GameOver;
			
			gamePlaying = false;
			// The final score is reported before being set to -1. It stays -1 until C_PlayGame
			// resets it.
			SocialController.Instance.GameOver(score);
			score = -1;
		}
	}
	
	public bool ResetGame(){
		// Same restart as StartGame without hiding the splash elements. It returns false when no
		// token could be spent.
		if(SocialController.Instance.SpendToken()){
			SocialController.Instance.PlayGame();
			StopCoroutine("C_PlayGame");
			StartCoroutine("C_PlayGame");
			return true;
		} 
		return false;
	}
	
	public bool isGameOver(){
		return gameOver;
	}
}
