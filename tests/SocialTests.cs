/*
 * Sign-in, leaderboard, result and pause screens are checked through three things: the printed
 * screen, the prefs file, and the JSON data file that GameTest names in PARSE_DATA_FILE.
 * NewProcess followed by Start acts as a relaunch that keeps both files, so one test can play two
 * sessions. Some tests edit the prefs or data file between sessions to set up a wrong password or
 * other players.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Soomla.Store.Example;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest {
	string ParseData { get { return File.ReadAllText(Path.Combine(dir, "parse-data.json")); } }

	[Fact]
	public void TheFirstLaunchRegistersAGuestAndTheNextSignsInWithTheStoredAccount() {
		// One second after the splash, a first launch registers a guest named Guest and three
		// digits, and marks it in the prefs.
		string first = Start("splash", "wait 1");
		Assert.Contains("REGISTRATION SUCCEED!", first);
		Assert.Contains("Registered=1", File.ReadAllText(Prefs));
		Assert.Matches("\"Name\":\"Guest\\d{3}\"", ParseData);

		// NewProcess resets the statics but keeps the files in dir, so the second start signs in
		// with the stored account.
		NewProcess();
		string next = Start("splash", "wait 1");
		Assert.Contains("SIGNING IN WITH", next);
		Assert.DoesNotContain("REGISTER", next);
		Assert.True(SocialGlobalVar.isLoggedIn);
		Assert.False(SocialGlobalVar.isOffline);
	}

	[Fact]
	public void AWrongStoredPasswordIsRetriedOnceThenTheGamePlaysOffline() {
		Start("splash", "wait 1");
		NewProcess();
		// An x after "Password=" spoils the stored password; sign-in is tried twice and then the
		// game goes offline.
		File.WriteAllText(Prefs, File.ReadAllText(Prefs).Replace("Password=", "Password=x"));
		string offline = Start("splash", "wait 1");
		Assert.Equal(2, Regex.Matches(offline, "SIGNING IN WITH").Count);
		Assert.Contains("OFFLINE LOG IN", offline);
		Assert.True(SocialGlobalVar.isLoggedIn);

		// Three more seconds complete the four the splash needs before start can be pressed.
		Run("wait 3", "press start");
		// One coin scores 30; offline the result screen shows no leaderboard rows.
		string result = EndRound(duckType.COIN);
		Assert.Contains("text offline: Leaderboard unavailable offline", result);
		Assert.Contains("text yourScore: 30", result);
		Assert.DoesNotContain("row1", result);
	}

	[Fact]
	public void TheResultScreenUploadsOnlyAHigherBestAndShowsTheBoardAndRank() {
		StartRound();
		string first = EndRound(duckType.COIN);
		Assert.Contains("text yourScore: 30", first);
		Assert.Contains("text best: 0", first);
		Assert.Contains("text newHighScore: New high score!", first);
		// A row colour starting RGBA(1, 0.92 marks the player's own row; it is absent when the
		// player is outside the top five.
		Assert.Matches(@"text row1\.name: Guest\d+ RGBA\(1, 0\.92", first);
		Assert.Contains("text yourRank: 1", first);
		Assert.Contains("\"Score\":30", ParseData);
		// Refusing closes the name prompt.
		Assert.DoesNotContain("namePrompt", Run("press refuse", "show"));

		Run("press retry", "wait 1");
		// 10 is below the best of 30, so nothing is uploaded and the stored score stays 30.
		string second = EndRound(duckType.SMALL);
		Assert.Contains("text yourScore: 10", second);
		Assert.Contains("text best: 30", second);
		Assert.DoesNotContain("newHighScore", second);
		Assert.Contains("\"Score\":30", ParseData);
	}

	[Fact]
	public void TwoPlayersSeeEachOtherAndATopFiveNameIsSavedAndShown() {
		StartRound();
		EndRound(duckType.COIN);
		// A top-five player can type a name; submit stores it in the shared data file.
		string named = Run("type name Ann", "press submit", "wait 1", "show");
		Assert.Contains("text row1.name: Ann", named);
		Assert.Contains("\"Name\":\"Ann\"", ParseData);

		NewProcess();
		// A new prefs file means a new guest account, while the data file, and with it Ann's
		// record, stays the same.
		UsePrefs("second-player.txt");
		seed = 8;
		StartRound();
		// Two coins in a row score 30 × 1 + 30 × 2 = 90.
		string board = EndRound(duckType.COIN, duckType.COIN);
		Assert.Matches(@"text row1\.name: Guest\d+ RGBA", board);
		Assert.Contains("text row1.score: 90", board);
		// The newline right after Ann shows that her row has no colour mark.
		Assert.Contains("text row2.name: Ann\n", board);
		Assert.Contains("text namePrompt", board);
	}

	[Fact]
	public void RetryAndMenuWorkOnTheResultScreen() {
		StartRound();
		EndRound();
		Run("press refuse");

		string retried = Run("press retry", "wait 0.5", "show");
		// Each round spends a token: 5 − 1 for the first round − 1 for the retry = 3.
		Assert.Equal(3, SocialGlobalVar.tokens);
		Assert.Contains("text score: 0", retried);
		Assert.DoesNotContain("resultTitle", retried);

		EndRound();
		string menu = Run("press refuse", "press menu", "wait 1", "show");
		Assert.Contains("buttons: free start store", menu);
	}

	[Fact]
	public void ThePauseScreenFreezesTheRoundAndResumesRetriesOrLeaves() {
		Assert.Contains("buttons: pause", StartRound());
		string paused = Run("press pause", "show");
		Assert.Contains("text pauseTitle: Paused", paused);
		// Pausing sets the time scale to 0, so two seconds later every target prints at the same
		// place.
		Assert.Equal(0f, Time.timeScale);
		string targets = string.Join("\n", Regex.Matches(paused, "target at .*").Select(m => m.Value));
		Assert.Contains(targets, Run("wait 2", "show"));

		Assert.DoesNotContain("pauseTitle", Run("press cross", "show"));
		Assert.Equal(1f, Time.timeScale);

		string retried = Run("press pause", "press retry", "wait 0.5", "show");
		Assert.Equal(3, SocialGlobalVar.tokens);
		Assert.DoesNotContain("pauseTitle", retried);
		Assert.Equal(1f, Time.timeScale);

		Assert.Contains("buttons: free start store", Run("press pause", "press menu", "wait 1", "show"));
	}

	[Fact]
	public void TheRankIsTheTopFivePlaceWhenThereIsOneElseOnePlusTheHigherScores() {
		StartRound();
		EndRound();
		Run("press refuse");
		string file = Path.Combine(dir, "parse-data.json");
		JsonObject data = (JsonObject)JsonNode.Parse(File.ReadAllText(file));
		JsonArray users = (JsonArray)data["_User"];
		foreach (int score in new[] { 100, 200, 300, 400, 500, 600, 700, 650 })
			users.Insert(0, new JsonObject { ["objectId"] = "p" + score, ["username"] = "p" + score, ["Name"] = "P" + score, ["Score"] = score });
		// Eight players go in before the guest: 100 to 700 and a second 650.
		File.WriteAllText(file, data.ToJsonString());
		ResultBoard board = Live<ResultBoard>();

		// 50 is below all eight, so the rank is 1 + 8 = 9, and the fifth row holds P400 after 700,
		// 650, 650 and 600... the top five being 700, 650, 600, 500 and 400.
		string outside = Do(() => InFrame(() => board.ShowScore(50)), "wait 1", "show");
		Assert.Contains("text yourRank: 9", outside);
		Assert.Contains("text row5.name: P400", outside);
		Assert.DoesNotContain("0.92", outside);

		// A score tied with P650 lists the guest after P650, so the rank is the top-five place 3.
		string tied = Do(() => InFrame(() => board.ShowScore(650)), "wait 1", "show");
		Assert.Contains("text row2.name: P650", tied);
		Assert.Matches(@"text row3\.name: Guest\d+ RGBA\(1, 0\.92", tied);
		Assert.Contains("text yourRank: 3", tied);
	}

	[Fact]
	public void TheScoreBoardIgnoresRanksOutsideOneToFive() {
		StartRound();
		EndRound();
		ScoreBoard board = Live<ScoreBoard>();
		// Rows 0 and 6 lie outside 1 to 5, so neither name may appear.
		board.SetScoreRow(0, "Zero", 1);
		board.SetScoreRow(6, "Six", 1);
		string shown = Run("wait 0.1", "show");
		Assert.DoesNotContain("Zero", shown);
		Assert.DoesNotContain("Six", shown);
	}
}
