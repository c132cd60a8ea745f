/*
 * Checks the scenery on the map and in a level: the bird's flight along an Interpolation spline,
 * the water's texture animation, the fisherman's random animator states, the hit tint shared by a
 * tree's renderers, a dead wolf's avatar, and sprites loaded from image files. Each test starts a
 * scene through LevelTests or TestGame, steps the Host frame by frame and asserts on components
 * found by their path.
 */
using System.IO;
using System.Linq;
using Example;
using game;
using UnityEngine;
using Xunit;
using static Tests.LevelTests;
using static Tests.TestGame;

namespace Tests
{
	public class DecorationTests
	{
		/// <summary>
		/// Reads _TintColor from the renderer's material, the value that HitImage's hover and
		/// temporary colors change.
		/// </summary>
		static Color Tint(string path) => Get<SpriteRenderer>(path).material.GetColor(Shader.PropertyToID("_TintColor"));

		[Fact]
		public void TheBirdFliesPassesFromOutsideTheView()
		{
			Start(Scenes.Map);
			Interpolation flight = Get<Interpolation>("bird");
			Transform bird = flight.transform;
			Assert.True(flight.isActiv);
			Vector3 start = bird.position;
			// The numbers match the stub's 1024×768 screen with an orthographicSize of 5: half the
			// view is 5 high and 5·1024/768 ≈ 6.67 wide, so one more gives 6 and 23/3.
			Assert.True(Mathf.Abs(Mathf.Abs(start.x) - 23f / 3) < 0.01f || Mathf.Abs(Mathf.Abs(start.y) - 6) < 0.01f); // the view and 1 more
			Host.Step(30);
			Assert.NotEqual(start, bird.position);
			Until(() => !flight.isActiv);
			Host.Step();
			Assert.True(flight.isActiv); // the next pass
		}

		[Fact]
		public void InterpolationRefusesBadSplinesAndEndsAtTheLastPoint()
		{
			Start(Scenes.Map);
			Interpolation spline = new GameObject("spline").AddComponent<Interpolation>();
			Vector3 a = new Vector3(0, 0), b = new Vector3(1, 1), c = new Vector3(2, 0);
			// Two points, three points with one value, and a value of 0 are all refused; three
			// points with two values of 2 are accepted.
			Assert.False(spline.StartInterpolating(new[] { a, b }, new[] { 1f }));
			Assert.False(spline.StartInterpolating(new[] { a, b, c }, new[] { 1f }));
			Assert.False(spline.StartInterpolating(new[] { a, b, c }, new[] { 1f, 0f }));
			Assert.False(spline.isActiv);
			Assert.True(spline.StartInterpolating(new[] { a, b, c }, new[] { 2f, 2f }));
			Assert.True(spline.isActiv);
			Host.Step(20);
			// Twenty frames in, the point lies strictly between the two ends.
			Assert.InRange(spline.CurentPosition.x, 0.1f, 1.9f);
			Until(() => !spline.isActiv, 600);
			Assert.Equal(c, spline.CurentPosition);
		}

		[Fact]
		public void WaterAnimatesAndTheFishermanChoosesAtRandom()
		{
			Start(Scenes.Map);
			Material water = Get<SpriteRenderer>("water").material;
			// The first read of material copies the shared material named water, which adds the
			// suffix.
			Assert.Equal("water (Instance)", water.name);
			int mainTex = Shader.PropertyToID("_MainTex");
			Host.Step();
			string before = water.GetTexture(mainTex).name;
			// The texture's name changes within two more frames.
			Host.Step(2);
			Assert.NotEqual(before, water.GetTexture(mainTex).name);

			GameObject puddle = new GameObject("puddle");
			puddle.AddComponent<SpriteRenderer>();
			// A renderer without any textures to cycle.
			puddle.AddComponent<BGWaterAnimator>();
			Host.Step(2);
			Assert.Null(puddle.GetComponent<BGWaterAnimator>()); // no textures: it removes itself

			Animator fisherman = Get<Animator>("fisherman");
			Host.Step();
			Assert.InRange(fisherman.GetFloat("speed"), 0.9f, 1.2f);
			bool fished = false, yawned = false;
			// Waits up to 3000 frames for both the Fish and the Yawn state to appear at least
			// once.
			for (int i = 0; i < 3000 && !(fished && yawned); i++)
			{
				Host.Step();
				fished |= fisherman.GetCurrentAnimatorStateInfo(0).IsName("Fish");
				yawned |= fisherman.GetCurrentAnimatorStateInfo(0).IsName("Yawn");
			}
			Assert.True(fished && yawned);
		}

		[Fact]
		public void HitImageTintsOneSharedMaterialAndADeadWolfChangesAvatar()
		{
			Level();
			Material tree = Get<SpriteRenderer>("tree/main_image").material;
			// Both renderers give the same material, without the (Instance) suffix, so it was
			// assigned through the material setter, which the stub's getter then returns uncopied.
			Assert.Same(tree, Get<SpriteRenderer>("tree/main_image/crown").material);
			Assert.Equal("hit_material for tree", tree.name);
			Do("hover tree");
			Assert.Equal(CommonIncludes.ConvertColor(150, 150, 150, 128), Tint("tree/main_image"));
			// A temporary color overrides the hover tint on every renderer; ResetTempColor brings
			// back the hover tint, and leaving gives 128.
			Get<HitImage>("tree/main_image").SetTempColor(Color.red);
			Assert.Equal(Color.red, Tint("tree/main_image/crown"));
			Get<HitImage>("tree/main_image").ResetTempColor();
			Assert.Equal(CommonIncludes.ConvertColor(150, 150, 150, 128), Tint("tree/main_image"));
			Do("leave tree");
			Assert.Equal(CommonIncludes.ConvertColor(128, 128, 128, 128), Tint("tree/main_image"));

			CEnemy wolf = CEnemyController.Instance.enemies_base[0].enemies[0];
			Until(() => wolf.isVisible());
			// With 100 damage the wolf dies; one step later its image's Animator uses the
			// wolf_death avatar.
			wolf.HitEnemy(100);
			Host.Step();
			Assert.Equal("wolf_death", wolf.transform.Find("image").GetComponent<Animator>().avatar.name);
		}

		[Fact]
		public void SpritesLoadFromPngAndJpegFiles()
		{
			// A 5×4 PNG and a 3×2 JPEG: the texture and the rect take the file's size.
			Sprite png = CommonIncludes.LoadNewSprite("data/blue.png");
			Assert.Equal(5, png.texture.width);
			Assert.Equal(4, png.rect.height);
			Sprite jpeg = CommonIncludes.LoadNewSprite("data/red.jpg", 50);
			Assert.Equal(3, jpeg.texture.width);
			Assert.Equal(2, jpeg.texture.height);
			Assert.Equal(50, jpeg.pixelsPerUnit);
			// A missing file and a file that is not an image both give null.
			Assert.Null(CommonIncludes.LoadNewSprite("data/missing.png"));
			Assert.Null(CommonIncludes.LoadNewSprite("assets/strings/Config.xml"));
		}
	}
}
