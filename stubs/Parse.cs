// Stand-in for the Parse SDK (game server and sign-in). Objects persist in the JSON file named by
// PARSE_DATA_FILE (default parse-data.json); saved files go to a parse-files folder beside it. Each
// call does its work at once and hands back a finished task, whose continuations the engine runs on
// the next frame; a server file that can't be read or written shows as a faulted task.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Parse {
	static class Server {
		static string DataFile { get { return Environment.GetEnvironmentVariable("PARSE_DATA_FILE") ?? "parse-data.json"; } }

		internal static string FilesFolder { get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataFile)), "parse-files"); } }

		internal static JsonObject Load() {
			return File.Exists(DataFile) ? (JsonObject)JsonNode.Parse(File.ReadAllText(DataFile)) : new JsonObject();
		}

		internal static void Save(JsonObject root) { File.WriteAllText(DataFile, root.ToJsonString()); }

		internal static JsonArray Table(JsonObject root, string className) {
			JsonArray table = root[className] as JsonArray;
			if (table == null) root[className] = table = new JsonArray();
			return table;
		}

		internal static Task<T> Run<T>(Func<T> work) {
			try {
				return Task.FromResult(work());
			} catch (Exception e) {
				return Task.FromException<T>(e);
			}
		}

		internal static Task Run(Action work) { return Run(() => { work(); return true; }); }

		internal static string Hash(string password) {
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
		}
	}

	public class ParseObject {
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public ParseObject(string className) { ClassName = className; }

		public string ClassName { get; private set; }
		public string ObjectId { get; private set; }

		public object this[string key] { get { return data[key]; } set { data[key] = value; } }

		internal bool ContainsKey(string key) { return data.ContainsKey(key); }

		public T Get<T>(string key) {
			object value = data[key];
			return value is T ? (T)value : (T)Convert.ChangeType(value, typeof(T));
		}

		public bool HasSameId(ParseObject other) { return other != null && ObjectId != null && ObjectId == other.ObjectId; }

		public Task SaveAsync() {
			return Server.Run(() => {
				JsonObject root = Server.Load();
				Write(root);
				Server.Save(root);
			});
		}

		internal JsonObject Write(JsonObject root) {
			JsonArray table = Server.Table(root, ClassName);
			JsonObject row = table.OfType<JsonObject>().FirstOrDefault(r => ObjectId != null && (string)r["objectId"] == ObjectId);
			if (row == null) {
				ObjectId = Guid.NewGuid().ToString("N").Substring(0, 10);
				row = new JsonObject { ["objectId"] = ObjectId };
				table.Add(row);
			}
			// Values other than int and ParseFile are stored as text, so a float or bool read back
			// is a string, where Parse keeps each value's type.
			foreach (KeyValuePair<string, object> pair in data) {
				ParseFile file = pair.Value as ParseFile;
				if (file != null) row[pair.Key] = new JsonObject { ["__type"] = "File", ["name"] = file.Name, ["url"] = file.Url.AbsoluteUri };
				else if (pair.Value is int) row[pair.Key] = (int)pair.Value;
				else row[pair.Key] = pair.Value == null ? null : pair.Value.ToString();
			}
			return row;
		}

		internal void Read(JsonObject row) {
			ObjectId = (string)row["objectId"];
			foreach (KeyValuePair<string, JsonNode> pair in row) {
				if (pair.Key == "objectId" || pair.Key == "password") continue;
				JsonValue v = pair.Value as JsonValue;
				// A saved file comes back here as its JSON text rather than as the ParseFile that
				// Parse returns.
				if (v == null) data[pair.Key] = pair.Value == null ? null : pair.Value.ToJsonString();
				else if (v.GetValueKind() == JsonValueKind.Number) data[pair.Key] = v.GetValue<int>();
				else data[pair.Key] = v.GetValue<string>();
			}
		}
	}

	public class ParseUser : ParseObject {
		public ParseUser() : base("_User") { }

		public string Username { get; set; }
		public string Password { get; set; }

		/// <summary>
		/// Held only in memory, so every run starts signed out, whereas Parse keeps the signed-in
		/// user on the device between runs.
		/// </summary>
		public static ParseUser CurrentUser { get; private set; }

		public static ParseQuery<ParseUser> Query { get { return new ParseQuery<ParseUser>(); } }

		public static void LogOut() { CurrentUser = null; }

		/// <summary>Refuses a name that is already taken.</summary>
		public Task SignUpAsync() {
			return Server.Run(() => {
				JsonObject root = Server.Load();
				if (Server.Table(root, ClassName).OfType<JsonObject>().Any(r => (string)r["username"] == Username))
					throw new InvalidOperationException("Username " + Username + " is already taken.");
				this["username"] = Username;
				Write(root)["password"] = Server.Hash(Password);
				Server.Save(root);
				CurrentUser = this;
			});
		}

		/// <summary>Fails on an unknown name or a wrong password.</summary>
		public static Task<ParseUser> LogInAsync(string username, string password) {
			return Server.Run(() => {
				JsonObject row = Server.Table(Server.Load(), "_User").OfType<JsonObject>()
					.FirstOrDefault(r => (string)r["username"] == username && (string)r["password"] == Server.Hash(password));
				if (row == null) throw new UnauthorizedAccessException("Invalid login parameters.");
				ParseUser user = new ParseUser { Username = username };
				user.Read(row);
				CurrentUser = user;
				return user;
			});
		}
	}

	public class ParseQuery<T> where T : ParseObject, new() {
		readonly List<Func<T, bool>> filters = new List<Func<T, bool>>();
		string orderKey;
		/// <summary>
		/// A limit of -1 means no cap here, whereas a Parse query without Limit returns at most 100
		/// results.
		/// </summary>
		int limit = -1;

		public ParseQuery<T> OrderByDescending(string key) {
			orderKey = key;
			return this;
		}

		public ParseQuery<T> Limit(int count) {
			limit = count;
			return this;
		}

		public ParseQuery<T> WhereGreaterThan(string key, object value) {
			filters.Add(o => o.ContainsKey(key) && Comparer.Default.Compare(o[key], value) > 0);
			return this;
		}

		public Task<IEnumerable<T>> FindAsync() { return Server.Run(() => Find()); }

		public Task<int> CountAsync() { return Server.Run(() => Find().Count()); }

		IEnumerable<T> Find() {
			IEnumerable<T> found = Server.Table(Server.Load(), new T().ClassName).OfType<JsonObject>().Select(row => {
				T o = new T();
				o.Read(row);
				return o;
			}).Where(o => filters.All(f => f(o)));
			if (orderKey != null) found = found.OrderByDescending(o => o.ContainsKey(orderKey) ? o[orderKey] : null, Comparer<object>.Default);
			if (limit >= 0) found = found.Take(limit);
			return found.ToList();
		}
	}

	public class ParseFile {
		readonly byte[] data;

		public ParseFile(string name, byte[] data) {
			Name = name;
			this.data = data;
		}

		public string Name { get; private set; }
		public Uri Url { get; private set; }

		/// <summary>Writes the bytes beside the server's data file; Url then points at them.</summary>
		public Task SaveAsync() {
			return Server.Run(() => {
				Server.Load();
				Directory.CreateDirectory(Server.FilesFolder);
				string path = Path.Combine(Server.FilesFolder, Guid.NewGuid().ToString("N") + "-" + Name);
				File.WriteAllBytes(path, data);
				Name = Path.GetFileName(path);
				// A file: URI on the local disk, where Parse gives a web address on its file host.
				Url = new Uri(path);
			});
		}
	}
}
