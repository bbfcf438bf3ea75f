// The scenes, built in code from the game's own classes with every serialized field set, as the
// engine's scene files would: splash, boot and game. Art is blank: sprites carry only a name.
using System;
using System.Reflection;
using UnityEngine;
using Soomla.Store.Example;

public static class Scenes {
	/// <summary>
	/// Set each time the game scene is built and read by Host.Show to print the timer; it keeps
	/// pointing at the bar of the last game scene built.
	/// </summary>
	public static Transform timerBar;

	public static void Register() {
		// The splash scene shows the logo under the fader and forwards to the level named in
		// FadeForwarder's levelName field, here the game scene.
		Engine.RegisterScene("splash", () => {
			Services();
			Fader();
			Sprite("logo", null, 0, 0);
			Add<FadeForwarder>(Obj("forwarder", null, 0, 0), "levelName", "game");
		});
		// The boot scene starts only the services and hands on to Forwarder, with no fader or art.
		Engine.RegisterScene("boot", () => {
			Services();
			Add<Forwarder>(Obj("forwarder", null, 0, 0));
		});
		Engine.RegisterScene("game", Game);
	}

	/// <summary>The objects that live on from the first scene: sign-in, store and ads.</summary>
	static void Services() {
		// The store is made first because AnonymousLogin receives it through its store field;
		// sign-in and store share one object.
		GameObject services = Obj("services", null, 0, 0);
		GameStore store = Add<GameStore>(services);
		Add<AnonymousLogin>(services, "store", store);
		Add<Ads>(Obj("ads", null, 0, 0));
	}

	static void Fader() {
		GameObject fader = Obj("fader", null, 0, 0);
		// The black overlay is a child of the fader and is what Fader's sprite field receives.
		tk2dSprite overlay = Sprite("fade", fader.transform, 0, 0).GetComponent<tk2dSprite>();
		overlay.color = Color.black;
		Add<Fader>(fader, "sprite", overlay);
	}

	static void Game() {
		Fader();
		GameObject sound = Obj("sound", null, 0, 0);
		sound.AddComponent<AudioSource>();
		// Each clip carries only its name, and the arrays keep the order listed here.
		Add<SoundManager>(sound, "soundClips", Clips("revolver", "mc", "launcher", "explode", "ExplosionBig", "wrong", "score", "scoreHigh"),
			"bloodClips", Clips("blood1", "blood2", "blood3"));

		// Prefabs live under an inactive parent, so they never run themselves.
		GameObject prefabs = Obj("prefabs", null, 0, 0);
		prefabs.SetActive(false);
		Transform p = prefabs.transform;
		// The blood body is a sprite with a Rigidbody2D, handed to BloodManager as bloodParticles.
		GameObject blood = Body("blood", p);
		blood.AddComponent<Blood>();
		Add<BloodManager>(Obj("bloodManager", null, 0, 0), "bloodParticles", blood);

		GameObject duck = Sprite("duck", p, 0, 0);
		// The duck tag is how Host.Show finds live targets, and layer 8 keeps them apart from the
		// weapon buttons on layer 5; the collider is 150 by 150.
		duck.tag = "duck";
		duck.layer = 8;
		Add<Collider2D>(duck, "size", new Vector2(150, 150));
		GameObject eyeWhite = Sprite("eyeWhite", duck.transform, 30, 30);
		GameObject pupil = Sprite("pupil", duck.transform, 30, 30);
		// The object is named beak though its sprite is duckMouth; Host.Show checks the object's
		// name, not the sprite, when deciding "no face".
		GameObject beak = Sprite("beak", duck.transform, 55, 10);
		beak.GetComponent<tk2dSprite>().SetSprite("duckMouth");
		// The gore pieces are bodies under the inactive prefab parent, while bodyPos, headPos and
		// tailPos are child offsets of the duck, such as headPos at 35, 35 from its centre.
		Add<Duck>(duck, "sprite", duck.GetComponent<tk2dSprite>(), "body", Gore("body", p), "head1", Gore("head1", p), "head2", Gore("head2", p),
			"tail", Gore("tail", p), "bone", Gore("bone", p), "bodyPos", Obj("bodyPos", duck.transform, 0, -10).transform,
			"headPos", Obj("headPos", duck.transform, 35, 35).transform, "tailPos", Obj("tailPos", duck.transform, -50, 0).transform,
			"pupil", pupil.transform, "eyeWhite", eyeWhite.transform, "beak", beak.transform, "bloodSquirtPrefab", Sprite("bloodSquirt", p, 0, 0));

		GameObject points = Label("points", "points", p);
		GameObject penalty = Label("penalty", "penaltyText", p);
		// The penalty label comes from Label like the points label, so the PenaliseLabel added
		// here finds the PointsLabel it calls on the same object.
		penalty.AddComponent<PenaliseLabel>();

		// The round's screen.
		tk2dTextMesh scoreText = Text("score", null, "", 0, 440);
		GameObject timer = Obj("timer", null, 0, 480);
		// The bar is kept in timerBar for Host.Show and is also the transform whose x scale
		// TimerBar sets.
		timerBar = Sprite("timerBar", timer.transform, 0, 0).transform;
		Add<TimerBar>(timer, "bar", timerBar);
		GameObject timerBack = Sprite("timerBack", null, 0, 480);
		// The pause button is a child of the timer's back at 590, -10, so it sits at 590, 470 in
		// world space.
		tk2dUIItem pauseButton = Button("pause", timerBack.transform, 590, -10, true);
		// The weapon buttons share y -440 and sit 140 apart, from -520 for the revolver to -240
		// for the launcher.
		WeaponButton[] weapons = {
			Weapon("revolver", GunType.Revolver, -520), Weapon("machinegun", GunType.MachineGun, -380), Weapon("launcher", GunType.GrenadeLauncher, -240)
		};
		// The three lanes, at y 250, 50 and -150, are what GameController receives as tables.
		Transform[] lanes = { Obj("lane1", null, 0, 250).transform, Obj("lane2", null, 0, 50).transform, Obj("lane3", null, 0, -150).transform };

		// The menu.
		GameObject logo = Sprite("logo", null, 0, 300);
		// The free button is placed relative to the logo at 0, 300, so it lands at -200, -350.
		tk2dUIItem freeGame = Button("free", logo.transform, -200, -650, true);
		GameObject tapAnywhere = Obj("tapAnywhere", null, 0, 0);
		Text("tapText", tapAnywhere.transform, "Tap start to play", 0, -100);
		tk2dUIItem startGame = Button("start", tapAnywhere.transform, 0, -200, false);
		GameObject credits = Sprite("credits", null, 0, -480);

		// Tokens and the store.
		GameObject tokens = Obj("tokenStuff", null, 400, 400);
		TokenStuff tokenStuff = Add<TokenStuff>(tokens);
		GameObject storeScreen = Obj("storeScreen", tokens.transform, -400, -400);
		Text("storeTitle", storeScreen.transform, "Token Store", 0, 200);
		tk2dUIItem storeButton = Button("store", tokens.transform, 150, 0, true);
		Add<StoreButton>(storeButton.gameObject, "tokens10Btn", Button("10", storeScreen.transform, -200, 50, true), "tokens50Btn", Button("50", storeScreen.transform, 0, 50, true),
			"tokensUnlimited", Button("unlimited", storeScreen.transform, 200, 50, true), "restoreBtn", Button("restore", storeScreen.transform, -100, -100, true),
			"closeStoreBtn", Button("close", storeScreen.transform, 100, -100, false), "storeScreen", storeScreen);
		// The store's buttons are all made inside storeScreen before it is switched off, so they
		// exist while hidden.
		storeScreen.SetActive(false);
		tk2dTextMesh tokensLeft = Text("tokensLeft", tokens.transform, "", 0, 0);
		Add<TokenLeftLabel>(tokensLeft.gameObject, "label", tokensLeft);
		tk2dTextMesh refillTime = Text("refillTime", tokens.transform, "", 0, -40);
		Add<TokenRefillTime>(refillTime.gameObject, "label", refillTime);
		// TokenRefiller takes no fields, so it is added directly rather than through Add.
		Obj("tokenRefiller", null, 0, 0).AddComponent<TokenRefiller>();

		// The result screen.
		GameObject result = Obj("result", null, 0, 0);
		Text("resultTitle", result.transform, "Results", 0, 400);
		GameObject board = Obj("scoreBoard", result.transform, 0, 0);
		GameObject leaderBoard = Obj("leaderBoard", result.transform, 0, 0);
		ScoreRow[] rows = new ScoreRow[5];
		for (int i = 0; i < 5; i++) {
			// Rows run down from y 150 in steps of 50, so row5 sits at -50; their texts are named
			// row1.rank, row1.name, row1.score and so on.
			GameObject row = Obj("row" + (i + 1), leaderBoard.transform, 0, 150 - 50 * i);
			string n = row.name + ".";
			// The rank text goes into ScoreRow's ID field.
			rows[i] = Add<ScoreRow>(row, "ID", Text(n + "rank", row.transform, "", -200, 0), "scoreName", Text(n + "name", row.transform, "", 0, 0),
				"score", Text(n + "score", row.transform, "", 200, 0));
		}
		GameObject noLeaderBoard = Obj("noLeaderBoard", result.transform, 0, 0);
		Text("offline", noLeaderBoard.transform, "Leaderboard unavailable offline", 0, 100);
		ScoreBoard scoreBoard = Add<ScoreBoard>(board, "scoreRows", rows, "playerScore", Text("yourScore", board.transform, "", 0, 300),
			"playerRankText", Text("yourRank", board.transform, "", 0, 260), "prevHighScore", Text("best", board.transform, "", 0, 220),
			"isHighScore", Text("newHighScore", board.transform, "New high score!", 150, 300));
		GameObject namePopup = Obj("namePopup", result.transform, 0, 0);
		Text("namePrompt", namePopup.transform, "You made the top five! Enter your name", 0, 60);
		GameObject nameInput = Obj("name", namePopup.transform, 0, 0);
		// Host's type command finds this text input by the name "name"; the same object fills both
		// nameInput and nameInputButton.
		nameInput.AddComponent<tk2dUITextInput>();
		tk2dUIItem submit = Button("submit", namePopup.transform, -100, -60, false);
		tk2dUIItem refuse = Button("refuse", namePopup.transform, 100, -60, false);
		// menuScreenName is "game" because the menu is built into the game scene, not into a scene
		// of its own.
		Add<ResultScreen>(result, "menuButton", Button("menu", result.transform, -150, -300, true), "retryButton", Button("retry", result.transform, 150, -300, false),
			"menuScreenName", "game");
		ResultBoard resultBoard = Add<ResultBoard>(result, "leaderBoard", leaderBoard, "noLeaderBoard", noLeaderBoard,
			"facebookButton", Button("facebook", result.transform, -150, -400, true).gameObject, "rewardAdButton", Button("reward", result.transform, 150, -400, true).gameObject,
			"nameInput", nameInput, "nameInputButton", nameInput, "submitNamePopup", namePopup, "scoreBoard", scoreBoard);
		Add<Popout>(result, "removeAfterTime", false, "time", 0f);
		// ResultBoard receives the popup but not these two buttons, so their OnUp is wired to its
		// methods here.
		submit.OnUp += resultBoard.SubmitPlayerName;
		refuse.OnUp += resultBoard.RefuseSubmitPlayerName;
		// The ResultScreen added above wasn't kept, so it is fetched back for the social and game
		// controllers below.
		ResultScreen resultScreen = result.GetComponent<ResultScreen>();

		// The pause screen, opened by the pause button.
		GameObject pause = Obj("pauseScreen", null, 0, 0);
		Text("pauseTitle", pause.transform, "Paused", 0, 200);
		PauseScreen pauseScreen = Add<PauseScreen>(pause, "menuButton", Button("menu", pause.transform, -150, 0, true), "retryButton", Button("retry", pause.transform, 150, 0, false),
			"crossButton", Button("cross", pause.transform, 250, 200, false), "pauseButton", pauseButton.gameObject);
		pause.SetActive(false);
		pauseButton.OnUp += pauseScreen.PauseAndShow;

		Add<SocialController>(Obj("socialController", null, 0, 0), "iapStuff", tokenStuff, "resultScreen", resultScreen);
		// GameController is added last because it takes references to the objects built above,
		// including the lanes as tables and the TimerBar on timer.
		Add<GameController>(Obj("gameController", null, 0, 0), "logo", logo, "tapAnywhere", tapAnywhere, "credits", credits,
			"duckPrefab", duck, "pointsPrefab", points, "penaltyPrefab", penalty, "scoreText", scoreText, "resultScreen", resultScreen,
			"pauseButton", pauseButton, "tables", lanes, "timer", timer.GetComponent<TimerBar>(), "timerBack", timerBack,
			"flashPrefab", Sprite("flash", p, 0, 0), "flashMGPrefab", Sprite("flashMG", p, 0, 0), "grenadePrefab", Sprite("grenade", p, 0, 0),
			"explodePrefab", Sprite("explode", p, 0, 0), "explodeBigPrefab", Sprite("explodeBig", p, 0, 0), "weaponButtons", weapons,
			"iapStuff", tokenStuff, "startGameBtn", startGame, "freeGameBtn", freeGame);
	}

	static GameObject Label(string name, string textName, Transform parent) {
		GameObject g = Obj(name, parent, 0, 0);
		Add<PointsLabel>(g, "scoreLabel", Text(textName, g.transform, "", 0, 0), "multiplierLow", Text("multiplierLow", g.transform, "", 40, 0),
			"multiplierMed", Text("multiplierMed", g.transform, "", 40, 0), "multiplierHigh", Text("multiplierHigh", g.transform, "", 40, 0));
		return g;
	}

	/// <summary>
	/// The parent is set before localPosition, so x and y are offsets from the parent; with a null
	/// parent the object stays at the root and they are world coordinates.
	/// </summary>
	static GameObject Obj(string name, Transform parent, float x, float y) {
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static GameObject Sprite(string name, Transform parent, float x, float y) {
		GameObject g = Obj(name, parent, x, y);
		// Every Sprite, Body, Gore and Button shows the sprite that has the same name as its
		// object.
		g.AddComponent<tk2dSprite>().SetSprite(name);
		return g;
	}

	static GameObject Body(string name, Transform parent) {
		GameObject g = Sprite(name, parent, 0, 0);
		g.AddComponent<Rigidbody2D>();
		return g;
	}

	/// <summary>
	/// Gore builds on Body, so each gore piece gets a sprite, a Rigidbody2D and the Gore component.
	/// </summary>
	static GameObject Gore(string name, Transform parent) {
		GameObject g = Body(name, parent);
		g.AddComponent<Gore>();
		return g;
	}

	static tk2dTextMesh Text(string name, Transform parent, string text, float x, float y) {
		tk2dTextMesh t = Obj(name, parent, x, y).AddComponent<tk2dTextMesh>();
		t.text = text;
		return t;
	}

	/// <summary>A button; with pressEffect, the ReleaseEffect of a button that stays on screen when pressed.</summary>
	static tk2dUIItem Button(string name, Transform parent, float x, float y, bool pressEffect) {
		GameObject g = Sprite(name, parent, x, y);
		tk2dUIItem item = g.AddComponent<tk2dUIItem>();
		// The pressed look uses the button's name plus "Down", such as "storeDown"; a button made
		// without pressEffect gets no ReleaseEffect at all.
		if (pressEffect)
			Add<ReleaseEffect>(g, "uiItem", item, "holdScale", 0.9f, "bounceSpeed", 10f, "decaySpeed", 2f, "downSpriteName", name + "Down", "dontBounce", false);
		return item;
	}

	static WeaponButton Weapon(string name, GunType type, float x) {
		GameObject g = Sprite(name, null, x, -440);
		// Layer 5 and the 120 by 120 collider are what a press must hit for GameController to
		// switch guns.
		g.layer = 5;
		Add<Collider2D>(g, "size", new Vector2(120, 120));
		return Add<WeaponButton>(g, "type", type);
	}

	static AudioClip[] Clips(params string[] names) {
		return Array.ConvertAll(names, n => new AudioClip(n));
	}

	/// <summary>Adds a component and sets its fields, given as name, value pairs.</summary>
	static T Add<T>(GameObject g, params object[] fields) where T : Component, new() {
		T c = g.AddComponent<T>();
		// The list must hold whole pairs, with each field name at an even index and its value
		// right after it.
		for (int i = 0; i < fields.Length; i += 2) {
			FieldInfo f = null;
			// The search climbs the base types because GetField with NonPublic skips private
			// fields declared on a base class; a name found on no type leaves t null, and the next
			// GetField throws.
			for (Type t = typeof(T); f == null; t = t.BaseType)
				f = t.GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// SetValue throws ArgumentException when the value doesn't fit the field's type, for
			// example a GameObject given where a Transform is declared.
			f.SetValue(c, fields[i + 1]);
		}
		return c;
	}
}
