// The scenes' data, as a Unity scene file would hold it: objects, components and field values, and
// nothing of the game's logic. Tests build their scenes with these builders too.
using System;
using System.Collections.Generic;
using game;
using UnityEngine;

namespace Example
{
	public static class Scenes
	{
		public const string MainMenu = "MainMenuScene", Map = "MapScene", Level = "Level1";

		public static void Register()
		{
			Host.RegisterScene(MainMenu, MainMenuScene);
			Host.RegisterScene(Map, MapScene);
			Host.RegisterScene(Level, LevelScene);
		}

		// ---------- building blocks ----------

		public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, params Type[] components)
		{
			GameObject g = new GameObject(name, components);
			if (parent != null) g.transform.SetParent(parent, false);
			g.transform.localPosition = new Vector3(x, y, 0);
			return g;
		}

		/// A sprite on a texture of its own; a 1x1 texture marks a hidden resource.
		public static Sprite MakeSprite(string name, int width = 64, int height = 64)
		{
			Sprite s = Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), 100);
			s.name = name;
			return s;
		}

		static GameObject Picture(string name, Transform parent, float x, float y, Sprite sprite)
		{
			GameObject g = Obj(name, parent, x, y);
			g.AddComponent<SpriteRenderer>().sprite = sprite;
			return g;
		}

		static void Camera()
		{
			GameObject camera = Obj("Main Camera", null, 0, 0, typeof(Camera));
			camera.tag = "MainCamera";
			camera.transform.localPosition = new Vector3(0, 0, -10);
		}

		// ---------- scenes ----------

		public static void MainMenuScene()
		{
			Camera();
		}

		public static void MapScene()
		{
			Camera();
		}

		/// The level's roads: the castle's door (0) and the leaves of the tree (5) and the well (6),
		/// the junctions 1 and 4 joined by an upper (2) and a lower (3) road, and the stone's point 7
		/// on the only road to the well.
		public static readonly Vector3[] LevelPoints =
		{
			new Vector3(-4, 0), new Vector3(-2, 0), new Vector3(0, 1), new Vector3(0, -1),
			new Vector3(2, 0), new Vector3(4, 0), new Vector3(-2, 3), new Vector3(-2, 1.5f),
		};
		public static readonly Edge[] LevelEdges =
		{
			new Edge(0, 1), new Edge(1, 2), new Edge(2, 4), new Edge(1, 3), new Edge(3, 4), new Edge(4, 5), new Edge(1, 7), new Edge(7, 6),
		};

		public static void LevelScene()
		{
			Camera();
			GameObject waypoints = Obj("waypoints");
			Graf graf = waypoints.AddComponent<Graf>();
			graf.points = new List<Vector3>(LevelPoints);
			graf.edges = new List<Edge>(LevelEdges);
			waypoints.AddComponent<CWaypoins>();

			Picture("castle", null, -5, 0, MakeSprite("castle"));
			Picture("tree", null, 4.5f, 0.3f, MakeSprite("tree"));
			Picture("stone", null, -2, 1.5f, MakeSprite("stone"));
			Picture("well", null, -2, 3.3f, MakeSprite("well"));
		}
	}
}
