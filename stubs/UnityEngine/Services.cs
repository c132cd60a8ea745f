// Stand-in for the Unity engine (not Unity's code): Time, coroutines and their waits, Debug, Input,
// Application, Resources, PlayerPrefs, SceneManager and TextAsset, written from Unity's public
// documentation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public const float FrameTime = 1f / 60f;
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }

		/// <summary>
		/// Every frame lasts exactly FrameTime here, while Unity measures the real time between
		/// frames.
		/// </summary>
		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = FrameTime;
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
			unscaledTime += FrameTime;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal int frame;
		internal float until = -1;
		internal bool waitsForEndOfFrame;
		Coroutine waitsFor;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

		internal bool Runs(IEnumerator routine) => stack.Contains(routine);

		internal bool ReadyInFrame()
		{
			if (waitsForEndOfFrame || frame >= Time.frameCount) return false;
			if (waitsFor != null) return waitsFor.done;
			return until < 0 || Time.time >= until;
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
			Host.Forget(this);
		}

		// runs to the next yield; false when it has ended
		internal bool MoveNext()
		{
			if (done) return false;
			while (stack.Count > 0)
			{
				bool more;
				try { more = stack.Peek().MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return false; }
				if (done) return false;
				if (!more) { stack.Pop(); continue; }
				object current = stack.Peek().Current;
				frame = Time.frameCount;
				until = -1;
				waitsFor = null;
				waitsForEndOfFrame = current is WaitForEndOfFrame;
				if (current is WaitForSeconds w) until = Time.time + w.seconds;
				else if (current is Coroutine c) waitsFor = c;
				else if (current is IEnumerator nested) { stack.Push(nested); continue; }
				return true;
			}
			Stop();
			return false;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
	}

	/// <summary>
	/// Only two of Unity's key codes exist here.
	/// </summary>
	public enum KeyCode { None, Escape }

	public static class Input
	{
		public static Vector3 mousePosition => Host.mousePosition;
		public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
		public static bool GetMouseButtonUp(int button) => Host.mouseUp.Contains(button);
	}

	public static class Application
	{
		public static string productName = "Program";
		internal static string persistentDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Program");
		public static string persistentDataPath { get { Directory.CreateDirectory(persistentDataFolder); return persistentDataFolder; } }
		/// <summary>
		/// Here it saves the preferences and raises Host's flag; Unity closes the player.
		/// </summary>
		public static void Quit() { PlayerPrefs.Save(); Host.QuitRequested = true; }
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object => Host.Resource(path) as T;
		/// <summary>
		/// Does nothing here; Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
	}

	// kept in a file under Application.persistentDataPath, written by Save (and on quit)
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}

		internal static void Reload() => values = null;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetString(string key, string value) => Values[key] = value;
		public static void Save() =>
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; }
		public int buildIndex { get; }
		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => Host.activeScene;
		public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName);
	}
}
