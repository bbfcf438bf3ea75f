// The example host: the engine's part of running the game. It builds the scenes (Scenes.cs), runs
// the frames at 60 a second and reads one command a line from standard input (see README.md).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class Host {
	public const float FrameTime = 1f / 60f;

	public static void Main(string[] args) {
		// With no argument the game starts at the splash scene.
		Host host = new Host(args.Length > 0 ? args[0] : "splash");
		string line;
		while ((line = Console.ReadLine()) != null && host.Run(line)) { }
	}

	public Host(string firstScene) {
		Scenes.Register();
		Application.LoadLevel(firstScene);
		// One frame is stepped after loading, so the scene has run once before the first command
		// is read.
		Engine.Step(FrameTime);
	}

	/// <summary>Runs one command; false after quit.</summary>
	public bool Run(string line) {
		// Empty entries are dropped, so "tap   10 20" gives three words and a blank line gives
		// none.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		try {
			switch (w[0]) {
				// A missing argument raises IndexOutOfRangeException and a bad number
				// FormatException, and the catch below reports both; tap holds the touch for one
				// frame.
				case "wait": Frames(Number(w[1])); break;
				case "tap": Touch(new Vector3(Number(w[1]), Number(w[2]), 0), FrameTime); break;
				case "hold": Touch(new Vector3(Number(w[1]), Number(w[2]), 0), Number(w[3])); break;
				case "press": Press(w[1]); break;
				// The words are joined again with single spaces, so a run of spaces in typed text
				// becomes one space.
				case "type": Find<tk2dUITextInput>(w[1]).Text = string.Join(" ", w.Skip(2)); break;
				case "key":
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					Engine.Step(FrameTime);
					break;
				case "pause":
				case "resume":
					// The pause is queued, and then one frame is stepped so the game receives it.
					Engine.Later(() => Engine.SendApplicationPause(w[0] == "pause"));
					Engine.Step(FrameTime);
					break;
				case "show": Show(); break;
				case "quit": return false;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
			Console.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")");
		}
		return true;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Frames(float seconds) {
		// Seconds round to whole frames: 0.5 gives 30 steps, while 0.005 or a negative time gives
		// none.
		for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Engine.Step(FrameTime);
	}

	static void Touch(Vector3 at, float seconds) {
		Input.SetTouch(true, at);
		// The touch lasts at least one frame, so "hold 10 20 0" still presses; the extra frame
		// after release lets the game see the lift.
		Frames(Math.Max(seconds, FrameTime));
		Input.SetTouch(false, at);
		Engine.Step(FrameTime);
	}

	static T Find<T>(string name) where T : Component {
		T found = Engine.Live<T>().FirstOrDefault(c => c.name == name);
		if (found == null) throw new ArgumentException("nothing visible is called " + name);
		return found;
	}

	static void Press(string name) {
		tk2dUIItem item = Find<tk2dUIItem>(name);
		Engine.Later(item.Press);
		Engine.Step(FrameTime);
	}

	static void Show() {
		Console.WriteLine("--- " + Engine.loadedLevel);
		foreach (tk2dTextMesh t in Engine.Live<tk2dTextMesh>())
			if (t.text != string.Empty) Console.WriteLine("text " + t.name + ": " + t.text + (t.color == Color.white ? "" : " " + t.color));
		foreach (tk2dUITextInput i in Engine.Live<tk2dUITextInput>()) Console.WriteLine("input " + i.name + ": " + i.Text);
		Console.WriteLine("buttons: " + string.Join(" ", Engine.Live<tk2dUIItem>().Select(b => b.name)));
		foreach (WeaponButton b in Engine.Live<WeaponButton>())
			Console.WriteLine("weapon " + b.name + " at " + Point(b.transform.position) + (b.GetComponent<tk2dSprite>().color == Color.white ? " selected" : ""));
		foreach (GameObject d in GameObject.FindGameObjectsWithTag("duck")) {
			tk2dSprite s = d.GetComponent<tk2dSprite>();
			Console.WriteLine("target at " + Point(d.transform.position) + " scale " + d.transform.localScale.x.ToString("0.##", CultureInfo.InvariantCulture)
				+ " sprite " + s.CurrentSprite.name + (s.color == Color.white ? "" : " tint " + s.color)
				+ (Enumerable.Range(0, d.transform.childCount).Any(i => d.transform.GetChild(i).name == "beak") ? "" : " no face"));
		}
		// TimerBar scales the bar to the share of 30 seconds left, so 15 seconds left prints 0.50.
		if (Scenes.timerBar != null && Scenes.timerBar.gameObject.activeInHierarchy)
			Console.WriteLine("timer " + Scenes.timerBar.localScale.x.ToString("0.00", CultureInfo.InvariantCulture));
	}

	static string Point(Vector3 p) {
		// Math.Round takes halves to the even neighbour: 2.5 prints 2 and 3.5 prints 4.
		return Math.Round(p.x).ToString(CultureInfo.InvariantCulture) + " " + Math.Round(p.y).ToString(CultureInfo.InvariantCulture);
	}
}
