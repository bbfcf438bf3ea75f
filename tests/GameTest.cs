using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs the game as a new process would: the game's statics reset, its own save files,
/// the printed output captured.
/// </summary>
public abstract class GameTest : IDisposable {
	protected readonly string dir = Directory.CreateTempSubdirectory("duck").FullName;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	protected Host host;
	protected int seed = 7;

	protected GameTest() {
		UsePrefs("playerprefs.txt");
		Environment.SetEnvironmentVariable("PARSE_DATA_FILE", Path.Combine(dir, "parse-data.json"));
		Console.SetOut(output);
		NewProcess();
	}

	static readonly (FieldInfo, object)[] initial = Statics();

	static (FieldInfo, object)[] Statics() {
		Type[] types = typeof(GameController).Assembly.GetTypes().Concat(typeof(Host).Assembly.GetTypes())
			.Where(t => !t.ContainsGenericParameters).Append(typeof(SA_Singleton<SPFacebook>)).ToArray();
		foreach (Type t in types) RuntimeHelpers.RunClassConstructor(t.TypeHandle);
		return types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();
	}

	/// <summary>Sets every static of the game, its stand-ins and the host back as a restart would.</summary>
	protected static void NewProcess() {
		foreach ((FieldInfo f, object v) in initial) {
			bool fresh = v != null && !(v is string) && !(v is Delegate) && !v.GetType().IsValueType
				&& v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
			f.SetValue(null, fresh ? Activator.CreateInstance(v.GetType(), true) : v);
		}
	}

	protected void UsePrefs(string file) { Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(dir, file)); }

	/// <summary>Starts the host on a scene, with a fixed seed so the waves repeat.</summary>
	protected string Start(string scene = "splash", params string[] commands) {
		UnityEngine.Random.InitState(seed);
		return Do(() => host = new Host(scene), commands);
	}

	/// <summary>Runs typed commands and returns what they printed.</summary>
	protected string Run(params string[] commands) { return Do(null, commands); }

	/// <summary>Runs an action, then typed commands; returns what they printed.</summary>
	protected string Do(Action first, params string[] commands) {
		int from = output.GetStringBuilder().Length;
		if (first != null) first();
		foreach (string c in commands) host.Run(c);
		return output.ToString().Substring(from);
	}

	/// <summary>The screen a second after the round ends on a bomb, once these targets are caught.</summary>
	protected string EndRound(params duckType[] catches) {
		return Do(() => InFrame(() => {
			foreach (duckType c in catches) GameController.Instance.OnCatchDuck(Vector3.zero, c);
			GameController.Instance.OnCatchDuck(Vector3.zero, duckType.BOMB);
		}), "wait 1", "show");
	}

	/// <summary>Runs game code inside a frame, where task continuations come back to the frames.</summary>
	protected static void InFrame(Action action) {
		Engine.Later(action);
		Engine.Step(Host.FrameTime);
	}

	protected string Prefs { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); } }

	/// <summary>A round started from the menu after the splash, as show prints it two seconds in.</summary>
	protected string StartRound() { return Start("splash", "wait 4", "press start", "wait 2", "show"); }

	/// <summary>Taps the first non-bomb target that show printed; returns its line.</summary>
	protected string TapTarget(string shown) {
		Match m = Regex.Matches(shown, @"target at (-?\d+) (-?\d+) .*").Cast<Match>().First(t => !t.Value.Contains("bomb"));
		Run("tap " + m.Groups[1].Value + " " + m.Groups[2].Value);
		return m.Value;
	}

	protected static int Number(string shown, string label) {
		return int.Parse(Regex.Matches(shown, "text " + Regex.Escape(label) + @": (-?\d+)").Cast<Match>().Last().Groups[1].Value);
	}

	protected static T Live<T>() where T : class { return Engine.Live<T>().FirstOrDefault(); }

	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	protected static object Field(object target, string name) { return target.GetType().GetField(name, Any).GetValue(target); }
	protected static void SetField(object target, string name, object value) { target.GetType().GetField(name, Any).SetValue(target, value); }
	protected static object Static(Type type, string name) { return type.GetField(name, Any).GetValue(null); }

	public void Dispose() {
		Console.SetOut(console);
		Directory.Delete(dir, true);
	}
}
