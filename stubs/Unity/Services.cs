// Stand-in for UnityEngine's static services: Time, Debug, Application, Input, Screen, PlayerPrefs
// (in memory, saved to a file that the next run reads) and Resources (placeholder prefabs, and
// sprites and clips from the placeholder files in src/Assets/Resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale { get; set; } = 1f;
		internal static int frameCount { get; private set; }
		static readonly DateTime start = DateTime.UtcNow;

		public static float realtimeSinceStartup {
			get { return (float)(DateTime.UtcNow - start).TotalSeconds; }
		}

		internal static void Advance (float realDelta)
		{
			deltaTime = realDelta * timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset ()
		{
			deltaTime = 0f;
			time = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Debug
	{
		public static void Log (object message)
		{
			Console.WriteLine (message);
		}

		public static void LogError (object message)
		{
			Console.WriteLine ("ERROR: " + message);
		}
	}

	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		// Android unless the host sets it
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static void OpenURL (string url)
		{
			Debug.Log ("OpenURL: " + url);
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		public static bool GetKeyDown (KeyCode key)
		{
			return Host.keys.Contains (key);
		}
	}

	public static class Screen
	{
		public static int height { get; private set; } = 1920;

		public static void SetResolution (int width, int height, bool fullscreen)
		{
			// Width and fullscreen are ignored; only the height is kept.
			Screen.height = height;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;

		// the file the saved prefs live in: SPACEDOG_PLAYERPREFS, else PlayerPrefs.json here
		public static string File { get; set; } = Environment.GetEnvironmentVariable ("SPACEDOG_PLAYERPREFS") ?? "PlayerPrefs.json";

		static Dictionary<string, JsonElement> Values {
			get {
				if (values == null) {
					values = System.IO.File.Exists (File)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>> (System.IO.File.ReadAllText (File))
						: new Dictionary<string, JsonElement> ();
				}
				return values;
			}
		}

		internal static void Reload ()
		{
			values = null;
		}

		public static bool HasKey (string key) { return Values.ContainsKey (key); }
		/// <summary>
		/// A value stored as the other type makes GetInt or GetString throw, where Unity returns
		/// the default.
		/// </summary>
		public static int GetInt (string key) { return HasKey (key) ? Values [key].GetInt32 () : 0; }
		public static string GetString (string key) { return HasKey (key) ? Values [key].GetString () : ""; }
		public static void SetInt (string key, int value) { Values [key] = JsonSerializer.SerializeToElement (value); }
		public static void SetString (string key, string value) { Values [key] = JsonSerializer.SerializeToElement (value); }

		public static void Save ()
		{
			System.IO.File.WriteAllText (File, JsonSerializer.Serialize (Values));
		}
	}

	public static class Resources
	{
		static readonly string root = Path.Combine (AppContext.BaseDirectory, "Assets", "Resources");
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject> ();

		public static T Load<T> (string path) where T : Object
		{
			if (typeof(T) == typeof(GameObject)) {
				// Any path gives a cached empty placeholder, never null, where Unity returns null
				// when no prefab exists there.
				if (!prefabs.ContainsKey (path)) {
					prefabs [path] = new GameObject (Path.GetFileName (path), true);
				}
				return prefabs [path] as T;
			}
			string extension = typeof(T) == typeof(AudioClip) ? ".wav" : ".png";
			return System.IO.File.Exists (Path.Combine (root, path + extension)) ? Asset (Path.Combine (root, path + extension)) as T : null;
		}

		public static Object[] LoadAll (string path)
		{
			string folder = Path.Combine (root, path);
			return Directory.Exists (folder) ? Directory.GetFiles (folder).OrderBy (file => file).Select (Asset).ToArray () : new Object[0];
		}

		static Object Asset (string file)
		{
			Object asset = Path.GetExtension (file) == ".wav" ? new AudioClip () : new Sprite ();
			asset.name = Path.GetFileNameWithoutExtension (file);
			return asset;
		}

		/// <summary>
		/// Frees nothing and returns nothing, where Unity returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets ()
		{
		}
	}
}
