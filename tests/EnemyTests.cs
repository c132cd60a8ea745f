/*
 * Plays a level and checks its enemies: the hero attacking a clicked wolf, workers fleeing a
 * wolf's radar, wolves patrolling and coming back from their base's pool, bases stopping, and
 * towers firing at skeletons or at workers without shields. Wolves is the first enemy base and
 * Hero the hero's component. The tests wait with Until, mostly with a frame limit, and count kills
 * through CProfileManager.
 */
using System.Linq;
using Example;
using game;
using UnityEngine;
using Xunit;
using static Tests.LevelTests;
using static Tests.TestGame;

namespace Tests
{
	public class EnemyTests
	{
		static EnemyBase Wolves => CEnemyController.Instance.enemies_base[0];
		static CHero Hero => Get<CHero>("hero");

		[Fact]
		public void TheHeroFightsTheWolfItIsSentTo()
		{
			Level();
			CEnemy first = Wolves.enemies[0], second = Wolves.enemies[1];
			Until(() => first.isVisible());
			// Only the first wolf of the base shows at first.
			Assert.False(second.isVisible()); // one by one
			Assert.Equal(new Vector2(-6, -2.5f), (Vector2)first.transform.position);

			// Clicking the wolf's object sets it as the hero weapon's target.
			Do("click wolf(Clone)");
			Assert.Same(first, Hero.GetComponent<FightingWeapon>().target_enemy);
			Until(() => !first.isAlive());
			Assert.True(CProfileManager.getProperty("enemy_kill") >= 1);
			Assert.Equal("kill", first.GetComponent<AudioSource>().clip.name);
			Until(() => !first.isVisible());
			Until(() => In(Hero, "InHome"));
			// Waits up to 1500 frames for the dead wolf to come back alive.
			Until(() => first.isVisible() && first.isAlive(), 1500); // back from its base's pool

			int kills = CProfileManager.getProperty("enemy_kill");
			first.HitEnemy(5);
			first.HitEnemy(5); // a second hit in the same frame, before it dies
			// The two hits in one frame add exactly one kill.
			Assert.Equal(kills + 1, CProfileManager.getProperty("enemy_kill"));
		}

		[Fact]
		public void AWorkerInAWolfsRadarDropsItsOrderAndRunsHome()
		{
			Level();
			CEnemy wolf = Wolves.enemies[0];
			Until(() => wolf.isVisible());
			CLevelController.Instance.AddResource(new ResourceList(new[] { 0, 0, 0, 0, 0 }));
			Do("click mushrooms");
			CWorker worker = Worker(0);
			// Within 300 frames the worker drops its target, its fear particles show and the
			// resource's marker hides.
			Until(() => worker.getTarget() == null, 300);
			Assert.True(worker.transform.Find("scary_particle").gameObject.activeSelf);
			Assert.False(Get<SpriteRenderer>("mushrooms/marker_V").enabled);
			Until(() => In(worker, "InHome"));
			// The particles go off once the worker is home and safe.
			Assert.False(worker.transform.Find("scary_particle").gameObject.activeSelf);
			Assert.True(worker.isWorkerSafe());
		}

		[Fact]
		public void WolvesTurnAtTheEndsOfTheirRoadAndComeBackFromThePool()
		{
			Level();
			CEnemy wolf = Wolves.enemies[0];
			Until(() => wolf.isVisible());
			// It reaches one end at (-4, -4.5), then turns back past x = -5.9.
			Until(() => (Vector2)wolf.transform.position == new Vector2(-4, -4.5f));
			Until(() => wolf.transform.position.x < -5.9f); // back to the other end

			Until(() => Wolves.enemies[1].isVisible());
			CEnemy second = Wolves.enemies[1];
			Assert.True(Wolves.removeEnemy(wolf)); // back to the pool: it is the next to come
			Assert.Same(second, Wolves.enemies[0]);
			Assert.Same(wolf, Wolves.enemies[1]);
			// A base that never held the wolf refuses to remove it.
			Assert.False(new EnemyBase().removeEnemy(wolf));
		}

		[Fact]
		public void ABaseStopsWhenItsRespawnObjectIsGoneOrDone()
		{
			Level();
			Thing("den").GoToNextStage();
			Program.Find("grave").SetActive(false);
			Until(() => !Wolves.Enable && !CEnemyController.Instance.enemies_base[1].Enable, 1400); // after the start delay and the first wait
			Host.Step(1000);
			// After 1000 more frames only that one wolf is visible.
			Assert.Equal(1, Wolves.enemies.Count(e => e.isVisible())); // the one that was on its way
		}

		[Fact]
		public void TowersShootEnemiesOrWorkersWithoutShields()
		{
			Level();
			Do("click mushrooms");
			Until(() => Worker(0).getTarget() == null, 420); // the worker tower, before any wolf
			Assert.True(Worker(0).transform.Find("scary_particle").gameObject.activeSelf);

			CEnemy skeleton = CEnemyController.Instance.enemies_base[1].enemies[0];
			Until(() => skeleton.isVisible());
			Tower tower = Get<Tower>("tower");
			tower.enable(false);
			tower.enable(true); // one firing loop still, so two shots for its two lives
			int shots = 0;
			// Counts each frame where the bullet turns from hidden to shown, one for every shot,
			// until the skeleton dies.
			for (bool shown = false; skeleton.isAlive(); Host.Step())
			{
				if (!shown && Get<SpriteRenderer>("tower/bullet").enabled) shots++;
				shown = Get<SpriteRenderer>("tower/bullet").enabled;
			}
			Assert.Equal(2, shots);
			Host.Step(2);
			// The death image shows two frames later and is hidden again once the skeleton is
			// gone.
			Assert.True(skeleton.transform.Find("image_death").gameObject.activeSelf);
			Until(() => !skeleton.isVisible());
			Assert.False(skeleton.transform.Find("image_death").gameObject.activeSelf);

			Until(() => skeleton.isVisible() && Get<SpriteRenderer>("tower/bullet").enabled, 1500); // back from the pool
			Object.Destroy(skeleton.gameObject); // gone while the bullet flies
			Host.Step(40);
			// Within 40 frames the bullet is hidden again.
			Assert.False(Get<SpriteRenderer>("tower/bullet").enabled);
		}

		[Fact]
		public void ShieldsKeepWorkersSafeFromATower()
		{
			Level();
			Do("press LevelCanvas/Shields_button");
			Do("click mushrooms");
			Until(() => Count("food") == 18, 700); // 10, the bush's 2 and the mushrooms' 6
			// With shields on, the worker keeps its shield and shows no fear particles.
			Assert.True(Worker(0).GetComponent<WorkerShield>().shield_enabled);
			Assert.False(Worker(0).transform.Find("scary_particle").gameObject.activeSelf);
		}
	}
}
