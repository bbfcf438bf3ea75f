using UnityEngine;
using Xunit;

public class RoundTests : GameTest {
	[Fact]
	public void ARoundStartsFromTheMenuAndATapOnATargetRaisesTheScore() {
		string menu = Start("splash", "wait 4", "show");
		Assert.Contains("text tokensLeft: 5 / 5", menu);
		Assert.Contains("buttons: pause free start store", menu);

		string round = Run("press start", "wait 2", "show");
		Assert.Contains("text score: 0", round);
		Assert.Matches("target at .* 250 ", round);

		TapTarget(round);
		Assert.True(Number(Run("show"), "score") > 0);

		string end = Run("wait 60", "show");
		Assert.Contains("GAMEOVER", end);
		Assert.Contains("text resultTitle: Results", end);
		Assert.True(Number(end, "yourScore") > 0);
	}
}
