/*
 * Each test drives the game through the host that GameTest sets up, with fresh statics, its own
 * prefs file and a fixed seed. Start or StartRound reaches a running round, Run types commands,
 * and the assertions read the printed "text", "target at" and "[sound]" lines. Some tests call
 * GameController, TimerBar or Engine directly, reading private fields by reflection. They wrap
 * such calls in InFrame when task continuations must come back inside a frame.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class RoundTests : GameTest {
	[Fact]
	public void ARoundStartsFromTheMenuAndATapOnATargetRaisesTheScore() {
		// Four seconds take the splash to the menu, and a new prefs file starts with all five
		// tokens.
		string menu = Start("splash", "wait 4", "show");
		Assert.Contains("text tokensLeft: 5 / 5", menu);
		Assert.Contains("buttons: free start store", menu);

		string round = Run("press start", "wait 2", "show");
		Assert.Contains("text score: 0", round);
		// Two seconds after start the first wave is on screen; 250 is the y of the top lane.
		Assert.Matches("target at .* 250 ", round);

		// TapTarget taps the first non-bomb target's printed position, and Do returns only what
		// was printed after that point.
		string hit = Do(() => TapTarget(round), "show");
		Assert.True(Number(hit, "score") > 0);
		Assert.Contains("[sound] revolver", hit);
		Assert.Contains("[sound] blood", hit);
		Assert.Contains("text points: ", hit);

		// Sixty seconds outlast the full timer, so the round ends by time with no bomb.
		string end = Run("wait 60", "show");
		Assert.Contains("GAMEOVER", end);
		Assert.Contains("text resultTitle: Results", end);
		Assert.True(Number(end, "yourScore") > 0);
	}

	[Fact]
	public void WavesFillTheThreeLanesWalkAcrossAndSpeedUp() {
		string shown = StartRound();
		// The three lanes sit at y 250, 50 and -150, and every middle-lane target prints a scale
		// that starts with a minus sign.
		foreach (string lane in new[] { "250", "50", "-150" }) Assert.Matches("target at -?\\d+ " + lane + " ", shown);
		Assert.All(Regex.Matches(shown, @"target at \S+ 50 scale (\S+)"), m => Assert.StartsWith("-", m.Groups[1].Value));
		// Within six seconds an untouched target walks off, which plays the wrong sound.
		Assert.Contains("[sound] wrong", Run("wait 6"));
		// play keeps the round alive by adding 30 s before each 3-second wait, so it runs seconds
		// / 3 steps: 33 gives 11 steps, 15 gives 5.
		Func<int, string> play = seconds => string.Concat(Enumerable.Range(0, seconds / 3).Select(i => Do(() => Live<TimerBar>().AddTime(30f), "wait 3")));
		string later = play(33);
		Assert.Contains("SPEED : 600", later);
		Assert.Contains("SPEED : 900", later);

		// A retry after the bomb must start again at 600, so the speed-up belongs to one round
		// only.
		EndRound();
		Run("press refuse", "press retry");
		Assert.Contains("SPEED : 600", play(15));
	}

	[Fact]
	public void OnlyTargetsThatAreNeitherCoinsNorBombsCostASecondWhenTheyWalkOff() {
		StartRound();
		TimerBar timer = Live<TimerBar>();
		// timeLeft is private, so it is read through reflection both before and after the crashes.
		float before = (float)Field(timer, "timeLeft");
		GameController.Instance.OnDuckCrash(Vector3.zero, duckType.COIN, false);
		GameController.Instance.OnDuckCrash(Vector3.zero, duckType.BOMB, true);
		Assert.Equal(before, (float)Field(timer, "timeLeft"));
		GameController.Instance.OnDuckCrash(Vector3.zero, duckType.SMALL, true);
		// A small target costs exactly one second, compared to three decimal places.
		Assert.Equal(before - 1f, (float)Field(timer, "timeLeft"), 3);
		Assert.Contains("text penaltyText: -1", Run("show"));
	}

	[Fact]
	public void HitsInARowMultiplyTheBasePointsAddTimeAndAMissResetsTheStreak() {
		StartRound();
		GameController game = GameController.Instance;
		TimerBar timer = Live<TimerBar>();
		// The timer is capped, so cutting 20 s first leaves room for the 8 s that the four catches
		// add.
		timer.AddTime(-20f);
		float before = (float)Field(timer, "timeLeft");
		foreach (duckType t in new[] { duckType.SMALL, duckType.MED, duckType.LARGE, duckType.COIN }) game.OnCatchDuck(Vector3.zero, t);
		Assert.Equal(before + 8f, (float)Field(timer, "timeLeft"), 3);
		string shown = Run("show");
		// Base points 10, 5, 3 and 30 for small, medium, large and coin are multiplied by streak
		// positions 1 to 4: 10 + 10 + 9 + 120 = 149.
		Assert.Equal(10 + 5 * 2 + 3 * 3 + 30 * 4, Number(shown, "score"));
		Assert.Contains("text multiplierLow: X4", shown);

		// A tap where no target stands is a miss, so the next small catch adds its bare 10 to 149.
		Run("tap 600 -350");
		game.OnCatchDuck(Vector3.zero, duckType.SMALL);
		Assert.Equal(149 + 10, Number(Run("show"), "score"));
	}

	[Fact]
	public void TheMachineGunFiresAtMostOnceEveryTwelveHundredthsWhileHeld() {
		StartRound();
		// Tapping this weapon button selects the gun whose shots play mc.
		Run("tap -380 -440");
		// One shot per 0.12 s over 1.2 s gives at most 11 shots, at 0, 0.12 and so on up to 1.2;
		// the lower bound of 8 leaves room for frame timing.
		Assert.InRange(Regex.Matches(Run("hold 600 -350 1.2"), @"\[sound\] mc").Count, 8, 11);
	}

	[Fact]
	public void AGrenadeFliesToTheTapThenCatchesEveryTargetWithin150() {
		StartRound();
		GameObject prefab = (GameObject)Field(GameController.Instance, "duckPrefab");
		GameObject near = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(100, -480, 0), Quaternion.identity);
		// The near target stands on the tap point and the far one 300 away, well beyond the 150
		// radius.
		GameObject far = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(400, -480, 0), Quaternion.identity);
		Run("tap -240 -440");
		// The launcher is selected first, so this tap fires a grenade that only explodes once it
		// arrives, within 0.3 s.
		string flying = Run("tap 100 -480");
		Assert.Contains("[sound] launcher", flying);
		Assert.DoesNotContain("[sound] explode", flying);
		Assert.Contains("[sound] explode", Run("wait 0.3"));
		// Unity's == reports destroyed objects as null, so this shows the near target was caught
		// and the far one was not.
		Assert.True(near == null);
		Assert.False(far == null);
	}

	[Fact]
	public void ATapOnAWeaponButtonSwitchesGunsWithoutFiring() {
		StartRound();
		string tapped = Run("tap -240 -440", "show");
		Assert.DoesNotContain("[sound]", tapped);
		Assert.Contains("weapon launcher at -240 -440 selected", tapped);
		// The trailing newline shows that the revolver line no longer ends in "selected".
		Assert.Contains("weapon revolver at -520 -440\n", tapped);
	}

	[Fact]
	public void TheTimerCountsDownAndRaisesTimeOverOnceWhateverEndsIt() {
		Transform bar = new GameObject("bar").transform;
		TimerBar timer = new GameObject("timer").AddComponent<TimerBar>();
		// The timer is built outside any scene, so its private bar transform is set by hand before
		// Initialise starts the count.
		SetField(timer, "bar", bar);
		int over = 0;
		timer.onTimeOver += () => over++;
		timer.Initialise();
		// 29 seconds of 60 steps each leave 1 of the 30 seconds, so the bar is at 1/30 and time
		// over has not fired.
		for (int i = 0; i < 29 * 60; i++) Engine.Step(1f / 60);
		Assert.Equal(0, over);
		Assert.Equal(1f / 30, bar.localScale.x, 2);

		// Adding 100 s only fills the bar to 1, so the time is capped at the full 30.
		timer.AddTime(100f);
		Assert.Equal(1f, bar.localScale.x);
		timer.AddTime(-29.9f);
		// After cutting 29.9 s only 0.1 s is left, and half a second of steps passes it, raising
		// time over exactly once.
		for (int i = 0; i < 30; i++) Engine.Step(1f / 60);
		Assert.Equal(1, over);

		timer.Initialise();
		timer.InstantGameOver();
		Assert.Equal(2, over);
		Engine.Step(1f / 60);
		// After an instant game over, a further step must not raise time over a third time.
		Assert.Equal(2, over);
	}

	[Fact]
	public void ABombEndsTheRoundAtOnceAndGameOverHappensOnceWithTheTimer() {
		StartRound();
		// The targets are collected first so the test can check afterwards that the bomb destroyed
		// every one.
		Duck[] targets = Engine.Live<Duck>().ToArray();
		// A bomb and an instant game over in the same frame must still print GAMEOVER only once.
		string end = Do(() => InFrame(() => {
			GameController.Instance.OnCatchDuck(Vector3.zero, duckType.BOMB);
			Live<TimerBar>().InstantGameOver();
		}), "wait 1", "show");
		Assert.Single(Regex.Matches(end, "GAMEOVER"));
		Assert.Contains("[sound] ExplosionBig", end);
		Assert.All(targets, t => Assert.True(t == null));
		Assert.DoesNotContain("weapon ", end);
		Assert.False(((GameObject)Field(GameController.Instance, "timerBack")).activeSelf);
		Assert.Contains("text yourScore: 0", end);
		Assert.DoesNotContain("text score:", end);
		Assert.DoesNotMatch("buttons: .*pause", end);
		// The round spent one of the five tokens.
		Assert.Contains("text tokensLeft: 4 / 5", end);
	}

	[Fact]
	public void TargetsRunAFaceAnimationAndBombsLoseTheirFaces() {
		string shown = StartRound();
		Assert.All(Regex.Matches(shown, "target at .*"), t => Assert.Equal(t.Value.Contains("sprite bomb"), t.Value.EndsWith("no face")));
		// Engine's private coroutine list, grouped by owner, gives how many coroutines each object
		// runs: two for a target with a face, one for a bomb.
		var running = ((IEnumerable)Static(typeof(Engine), "coroutines")).Cast<object>().GroupBy(c => Field(c, "owner")).ToDictionary(g => g.Key, g => g.Count());
		Assert.All(Engine.Live<Duck>(), d => Assert.Equal(d.GetComponent<tk2dSprite>().CurrentSprite.name == "bomb" ? 1 : 2, running[d]));
	}
}
