using System;
using System.IO;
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
		public static string DataPath;

		/// A first start, with an empty folder of its own for the profiles and PlayerPrefs.
		public static void Start(string scene)
		{
			DataPath = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
			Restart(scene);
		}

		/// The next start, with the files of the last.
		public static void Restart(string scene = Scenes.MainMenu)
		{
			Host.Shutdown();
			foreach (Type t in typeof(CProfileManager).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				t.TypeInitializer?.Invoke(null, null);
			}
			Host.PersistentDataPath = DataPath;
			Scenes.Register();
			Host.Start(scene);
			Host.Step();
		}

		/// A command of the example, as the player types it.
		public static string Do(string command) => Program.Run(command);

		public static T Get<T>(string path) where T : Component => Program.Find(path).GetComponent<T>();
	}
}
