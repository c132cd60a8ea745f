using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Reflection;
using Example;
using game;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// Starts the program as a new process would: the engine and the game's statics afresh, the example's
	/// scenes registered, a scene loaded and its first frame stepped.
	public static class TestGame
	{
		/// <summary>
		/// Kept across Restart, so the next start reads the profiles and PlayerPrefs the last one
		/// wrote.
		/// </summary>
		public static string DataPath;
		static Dictionary<FieldInfo, object> initial;

		/// A first start, with an empty folder of its own for the profiles and PlayerPrefs.
		public static void Start(string scene)
		{
			// A new folder for every Start, so no test sees another test's players.
			DataPath = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
			UnityEngine.Random.InitState(1); // the same draws on every run
			Restart(scene);
		}

		/// The next start, with the files of the last.
		public static void Restart(string scene = Scenes.MainMenu)
		{
			Host.Shutdown();
			// The snapshot is taken only once, after every class constructor has run, so it holds
			// the values a fresh process begins with.
			if (initial == null)
			{
				initial = new Dictionary<FieldInfo, object>();
				foreach (Type t in typeof(CProfileManager).Assembly.GetTypes())
				{
					// An open generic type's static fields can't be read until it is closed.
					if (t.ContainsGenericParameters) continue;
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
					// Constants and readonly fields are skipped and keep their values.
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
				}
			}
			// the game's statics as a new process has them: collections new and empty, the rest as they began
			foreach (KeyValuePair<FieldInfo, object> f in initial)
				f.Key.SetValue(null, f.Value is Array a ? Array.CreateInstance(a.GetType().GetElementType(), a.Length)
					: f.Value is ICollection ? Activator.CreateInstance(f.Value.GetType()) : f.Value);
			// Set before Host.Start, so the scene loads its profiles from this run's folder.
			Host.PersistentDataPath = DataPath;
			Scenes.Register();
			Host.Start(scene);
			Host.Step();
		}

		/// A first start in which the player creates a profile.
		public static void FirstPlayer(string name = "Ann")
		{
			Start(Scenes.MainMenu);
			Do("type Canvas/CreatePanel/InputField " + name);
			Do("press Canvas/CreatePanel/OK_button");
		}

		/// A command of the example, as the player types it.
		public static string Do(string command) => Program.Run(command);

		public static T Get<T>(string path) where T : Component => Program.Find(path).GetComponent<T>();
	}
}
