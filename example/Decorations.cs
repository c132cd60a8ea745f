// The scenes' data, continued: the map's bird, water and fisherman.
using System.Linq;
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		static void MapDecorations()
		{
			// Obj is given CBird_3D as a type to add, and the component is then read back with
			// GetComponent to set its speed to 4.
			GameObject bird = Obj("bird", null, 0, 0, typeof(CBird_3D));
			bird.AddComponent<SpriteRenderer>().sprite = MakeSprite("bird");
			bird.GetComponent<CBird_3D>().speed = 4;

			GameObject water = Obj("water", null, 0, -3);
			// The water is given no sprite, only a new material on the Unlit/Texture shader. Its
			// animator gets four blank 64 by 64 textures named water_0 to water_3.
			water.AddComponent<SpriteRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = "water" };
			water.AddComponent<BGWaterAnimator>().AnimationTextures =
				Enumerable.Range(0, 4).Select(i => (Texture)new Texture2D(64, 64) { name = "water_" + i }).ToArray();

			// the fisherman starts at a speed of his own, then fishes or yawns at random
			RuntimeAnimatorController fisherman = new RuntimeAnimatorController();
			fisherman.AddState("Start", 1, 0, new StartRandomSetting());
			// Idle has two outgoing conditions, transitionIndex 1 to Fish and transitionIndex 2 to
			// Yawn, and it is given two probabilities, 0.7 and 0.3.
			fisherman.AddState("Idle", 1, 0, new RandomNextAnimation { probabilities = { 0.7f, 0.3f } });
			fisherman.AddState("Fish", 2);
			fisherman.AddState("Yawn", 1);
			fisherman.AddCondition("Start", "Idle", "transitionIndex", 1);
			fisherman.AddCondition("Idle", "Fish", "transitionIndex", 1);
			fisherman.AddCondition("Idle", "Yawn", "transitionIndex", 2);
			// Fish and Yawn both exit back to Idle, where RandomNextAnimation runs again.
			fisherman.AddExit("Fish", "Idle");
			fisherman.AddExit("Yawn", "Idle");
			GameObject man = Obj("fisherman", null, 3, -3);
			man.AddComponent<SpriteRenderer>().sprite = MakeSprite("fisherman");
			man.AddComponent<Animator>().runtimeAnimatorController = fisherman;
		}
	}
}
