// Stand-in for the Unity engine's services: Time, Input (one touch and key presses that the host
// feeds), Camera and Screen (screen and world units are the same), Physics2D point and circle
// tests over active Collider2D boxes, Rigidbody2D (stores values; no simulation), Debug, audio
// (PlayOneShot prints "[sound] name"), Texture2D (pixels; no renderer behind ReadPixels),
// Application (LoadLevel at the end of the frame) and PlayerPrefs (key=value lines in the file
// named by PLAYERPREFS_FILE, default playerprefs.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1f;
		public const float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode {
		None, Return, Escape, Space,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	public static class Input {
		static bool held, heldBefore, down;
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), keysThisFrame = new HashSet<KeyCode>();
		public static Vector3 mousePosition;

		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetKeyDown(KeyCode key) { return keysThisFrame.Contains(key); }

		/// <summary>The host's touch: held or let go at a screen point, read from the next frame.</summary>
		public static void SetTouch(bool isHeld, Vector3 position) {
			held = isHeld;
			mousePosition = position;
		}

		/// <summary>The host's key press, seen by GetKeyDown during the next frame.</summary>
		public static void PressKey(KeyCode key) { pressed.Add(key); }

		internal static void BeginFrame() {
			down = held && !heldBefore;
			heldBefore = held;
			keysThisFrame = pressed;
			pressed = new HashSet<KeyCode>();
		}
	}

	public sealed class Camera {
		public static readonly Camera main = new Camera();
		/// <summary>
		/// Returns the point unchanged, while Unity's camera maps screen pixels to world units
		/// through its projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public static class Screen {
		/// <summary>
		/// The size is fixed at 1280 by 1024 here, while Unity reports the current window's size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 1024; } }
	}

	/// <summary>An axis-aligned box of size (scaled by the transform) around its object's position.</summary>
	public class Collider2D : Component {
		public Vector2 size = new Vector2(100, 100);

		internal float DistanceTo(Vector2 p) {
			Vector3 c = transform.position, s = transform.localScale;
			float dx = Math.Max(Math.Abs(p.x - c.x) - size.x * Math.Abs(s.x) / 2, 0);
			float dy = Math.Max(Math.Abs(p.y - c.y) - size.y * Math.Abs(s.y) / 2, 0);
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics2D {
		static IEnumerable<Collider2D> Colliders(int layerMask) {
			return Engine.Live<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		/// <summary>Only the zero direction is used: a test of the point itself.</summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) {
			// Unity sweeps along the direction up to the distance; this stub keeps only colliders
			// that contain the origin, in list order rather than nearest first.
			return Colliders(layerMask).Where(c => c.DistanceTo(origin) == 0)
				.Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
			return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) {
			return Colliders(layerMask).Where(c => c.DistanceTo(point) <= radius).ToArray();
		}
	}

	public class Rigidbody2D : Component {
		public float mass = 1f;
		public Vector2 velocity;
		public float rotation;

		/// <summary>
		/// Only the velocity changes, and at once; Unity applies the force during its next physics
		/// step, which this stub does not simulate.
		/// </summary>
		public void AddForce(Vector2 force) { velocity += force * (Time.fixedDeltaTime / mass); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("[error] " + message); }
	}

	public class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Component {
		public float volume = 1f;

		public void PlayOneShot(AudioClip clip, float volumeScale) {
			if (clip == null) Debug.LogError("PlayOneShot was called with a null AudioClip.");
			else Console.WriteLine("[sound] " + clip.name);
		}

		public void Stop() { }
	}

	public enum TextureFormat { RGB24, ARGB32 }

	public class Texture2D : Object {
		Color[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

		public bool Resize(int width, int height) {
			this.width = width;
			this.height = height;
			pixels = Enumerable.Repeat(Color.black, width * height).ToArray();
			return true;
		}

		/// <summary>No renderer stands behind this stand-in: the pixels stay as they are.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }

		/// <summary>
		/// Always writes 8-bit RGB without alpha, ignoring the format given to the constructor;
		/// Unity keeps the alpha of an ARGB32 texture.
		/// </summary>
		public byte[] EncodeToPNG() {
			MemoryStream raw = new MemoryStream();
			byte[] row = new byte[1 + width * 3];
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = height - 1; y >= 0; y--) {
					for (int x = 0; x < width; x++) {
						Color c = pixels[y * width + x];
						row[1 + 3 * x] = Byte(c.r);
						row[2 + 3 * x] = Byte(c.g);
						row[3 + 3 * x] = Byte(c.b);
					}
					z.Write(row);
				}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte Byte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255); }

		static void BigEndian(byte[] b, int at, uint v) {
			for (int i = 0; i < 4; i++) b[at + i] = (byte)(v >> (24 - 8 * i));
		}

		static void Chunk(Stream s, string type, byte[] data) {
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data)) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			s.Write(head);
			s.Write(data);
			s.Write(tail);
		}
	}

	public static class Application {
		public static int targetFrameRate;

		/// <summary>Loads at the end of the frame: all but DontDestroyOnLoad objects are dropped.</summary>
		public static void LoadLevel(string name) { Engine.levelToLoad = name; }
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> values;

		static string FileName { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt"; } }

		static Dictionary<string, string> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, string>();
					if (File.Exists(FileName))
						foreach (string line in File.ReadAllLines(FileName)) {
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue) {
			string v;
			int i;
			return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
		}

		public static string GetString(string key, string defaultValue) {
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

		public static void SetString(string key, string value) {
			Values[key] = value;
			// Every set rewrites the whole file, whereas Unity writes PlayerPrefs to disk on
			// PlayerPrefs.Save or at quit.
			File.WriteAllLines(FileName, Values.Select(p => p.Key + "=" + p.Value));
		}
	}
}
