using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// Starts a scene of the example as the program does, with its files in a folder of its own.
	public static class TestGame
	{
		public static void Start(string scene)
		{
			Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
			Scenes.Register();
			Host.Start(scene);
		}
	}
}
