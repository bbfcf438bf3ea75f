/*
 * Checks the game's ads, sharing, rating prompt, splash fade and effects end to end. Each test
 * drives the game with host commands such as "wait 4" or "press free" through the base class's
 * Start, Run and Do. It then matches the returned log text or reads live components, the game's
 * static settings and private fields by name. Ad weights are set to 0 or 100 and the last ad time
 * is pushed back, so one branch of a random or timed choice is certain.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AdsTests : GameTest {
	/// <summary>
	/// Moves the private last-ad time back by the given seconds, so the cooldown sees that gap; 201
	/// puts it one second past the 200 seconds the game-over test names.
	/// </summary>
	static void AdsLastShown(double secondsAgo) { SetField(Ads.Instance, "lastAdShowTime", DateTime.Now.AddSeconds(-secondsAgo)); }

	[Fact]
	public void TheFreeGameButtonShowsMoreGamesBetweenPreloaderShowAndHide() {
		string shown = Start("splash", "wait 4", "press free", "wait 0.2");
		// The pattern fixes the order: the wait popup, then one ad line from either network, any
		// number of lines, and the preloader hidden last.
		Assert.Matches(@"\[popup\] Please Wait: Loading...\n\[ad\] (playhaven main_menu|chartboost more apps)\n(.*\n)*\[popup\] preloader hidden", shown);
	}

	[Fact]
	public void MoreGamesGoToPlayhavenOrChartboostByTheMenuWeight() {
		Start("splash", "wait 4");
		// A menu weight of 100, then 0, takes the random pick out of play, so each network is
		// checked in turn from the same menu.
		SocialGlobalVar.PH_Prob_MENU = 100;
		Assert.Contains("[ad] playhaven main_menu", Run("press free", "wait 0.2"));
		SocialGlobalVar.PH_Prob_MENU = 0;
		Assert.Contains("[ad] chartboost more apps", Run("press free", "wait 0.2"));
	}

	[Fact]
	public void ComingBackShowsALaunchAdOnTheMenuButNotDuringARound() {
		Start("splash", "wait 4");
		string launch = Run("resume", "wait 2");
		Assert.Matches(@"\[ad\] \w+", launch);
		Assert.Contains("AD DISPLAY COMPLETE!!!", Ads.Instance.logs);

		// Coming back the same way after a round has started must leave no ad line at all.
		Assert.DoesNotContain("[ad]", Run("press start", "wait 1", "resume", "wait 2"));
	}

	[Fact]
	public void InterstitialPlatformsFollowTheWeights() {
		Start("splash", "wait 4");
		foreach ((string platform, Action weights) in new (string, Action)[] {
			("CB", () => SocialGlobalVar.CB_Prob = 100), ("PH", () => SocialGlobalVar.PH_Prob = 100),
			("HZ", () => SocialGlobalVar.HZ_Prob = 100), ("UA", () => SocialGlobalVar.UA_Prob = 100) }) {
			// All four weights are cleared on each pass so only the one set to 100 can win; the
			// cached platform field is read by name and compared as text.
			SocialGlobalVar.CB_Prob = SocialGlobalVar.PH_Prob = SocialGlobalVar.HZ_Prob = SocialGlobalVar.UA_Prob = 0;
			weights();
			Ads.Instance.CacheRandomInterstitial(AdType.GAMEOVER);
			Assert.Equal(platform, Field(Ads.Instance, "cachedAdPlatform").ToString());
		}
	}

	[Fact]
	public void AGameOverAdShowsOnly200SecondsAfterTheLastAndTheResultsWaitForIt() {
		StartRound();
		// Straight after the round starts, the cooldown still blocks the game-over ad, so the call
		// returns false.
		Assert.False(Ads.Instance.ShowInterstitial(AdType.GAMEOVER));
		AdsLastShown(201);
		// Catching a bomb ends the round; while the ad shows, the results title must not be on
		// screen yet, and two more seconds must bring it.
		string over = Do(() => InFrame(() => GameController.Instance.OnCatchDuck(Vector3.zero, duckType.BOMB)), "show");
		Assert.Matches(@"\[ad\] \w+", over);
		Assert.DoesNotContain("resultTitle", over);
		Assert.Contains("text resultTitle: Results", Run("wait 2", "show"));
	}

	[Fact]
	public void TheRewardVideoGivesTwoTokensOnceForTheRoundAndHidesItsButton() {
		StartRound();
		EndRound();
		string watched = Run("press refuse", "press reward", "wait 2", "show");
		Assert.Matches(@"\[ad\] \w+ rewarded", watched);
		Assert.Equal(6, SocialGlobalVar.tokens);
		// Only the text after the last button list counts, so the reward button shown before the
		// video does not fail the check.
		Assert.DoesNotContain("reward", watched.Substring(watched.LastIndexOf("buttons:")));
		// A further wait must leave the count at six, so the reward is given once.
		Run("wait 2");
		Assert.Equal(6, SocialGlobalVar.tokens);
	}

	[Fact]
	public void TheRatingPromptShowsAfterTheThirdGame() {
		// With one play already saved, the first round here is the second game and shows no
		// prompt; the retry round is the third and must show it.
		File.WriteAllText(Prefs, "TimesPlayed=1\n");
		StartRound();
		Assert.DoesNotContain("Like the game?", EndRound());
		Run("press refuse", "press retry");
		Assert.Contains("[popup] Like the game?: Please give us a rating!", EndRound());
	}

	[Fact]
	public void TheFacebookButtonUploadsTheScreenAndPostsTheScore() {
		StartRound();
		EndRound(duckType.COIN);
		string shared = Run("press refuse", "press facebook", "wait 2");
		Assert.Contains("I got 30! Can you beat my score?", shared);
		Assert.Contains("[popup] Facebook Share: Completed!", shared);
		// The data file must hold a Photo entry, and parse-files exactly one file (Single throws
		// otherwise), whose first four bytes are the PNG signature.
		Assert.Contains("\"Photo\":[{", File.ReadAllText(Path.Combine(dir, "parse-data.json")));
		byte[] png = File.ReadAllBytes(Directory.GetFiles(Path.Combine(dir, "parse-files")).Single());
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
	}

	[Fact]
	public void TheSplashHoldsThenFadesToTheGameAndBootGoesAtOnce() {
		// Waits add up: at 2.4 s the splash still holds, at 2.7 s the fader is part way, by 3.2 s
		// the game level is loaded and by 3.7 s the fader sprite is switched off.
		Start("splash", "wait 2.4");
		Assert.Equal("splash", Engine.loadedLevel);
		Run("wait 0.3");
		Assert.InRange(((tk2dSprite)Field(Fader.Instance, "sprite")).color.a, 0.01f, 0.99f);
		Run("wait 0.5");
		Assert.Equal("game", Engine.loadedLevel);
		Run("wait 0.5");
		Assert.False(((tk2dSprite)Field(Fader.Instance, "sprite")).gameObject.activeSelf);

		NewProcess();
		// Started at boot instead, the game level must be loaded within 0.05 s.
		Start("boot", "wait 0.05");
		Assert.Equal("game", Engine.loadedLevel);
	}

	[Fact]
	public void EffectsPlayAndTidyUpAndTheBloodPoolIsReused() {
		string shown = StartRound();
		string hit = Do(() => TapTarget(shown), "show");
		Assert.Contains("text points:", hit);
		Assert.Matches(@"\[sound\] score(High)?\n\[sound\] blood[123]", hit);
		// Three more CreateBlood calls must still leave exactly 100 blood clones, all live, so
		// existing ones are reused rather than new ones added.
		for (int i = 0; i < 3; i++) BloodManager.Instance.CreateBlood(Vector2.zero, 40);
		Assert.Equal(100, ((System.Collections.Generic.List<GameObject>)Static(typeof(Engine), "objects")).Count(g => g.name == "blood(Clone)"));
		Assert.Equal(100, Engine.Live<Blood>().Count);
		// After 2.1 s the points text and every gore object must be gone.
		string later = Run("wait 2.1", "show");
		Assert.DoesNotContain("text points:", later);
		Assert.Empty(Engine.Live<Gore>());

		AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();
		SoundManager.Instance.FadeOut();
		// A quarter second into the fade the music volume must lie between 0.6 and 0.8, and a
		// second later it must be back at 1.
		Run("wait 0.25");
		Assert.InRange(music.volume, 0.6f, 0.8f);
		Run("wait 1");
		Assert.Equal(1f, music.volume);

		EndRound();
		Assert.Equal(0.9f, Live<ResultScreen>().transform.localScale.x, 3);
		ReleaseEffect effect = Engine.Live<ReleaseEffect>().First(e => e.name == "menu");
		// The menu button's release effect, found before the press, must end at full alpha.
		Run("press menu");
		Assert.Equal(1f, effect.GetComponent<tk2dSprite>().color.a);
	}
}
