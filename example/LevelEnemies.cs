// The level scene's data, continued: the enemies, their bases and roads, the hero, the towers and the
// workers' shields.
using System.Collections.Generic;
using game;
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		/// An enemy: its picture and states, its radar, its tip and its sound; kept far away until it comes.
		static GameObject EnemyPrefab<T>(string name, float hp) where T : CEnemy => Host.Prefab(name, root =>
		{
			root.transform.position = new Vector3(-20, -20);
			root.AddComponent<AudioSource>();
			root.AddComponent<BoxCollider2D>();
			T enemy = root.AddComponent<T>();
			enemy.max_HP = hp;
			enemy.speed = 1;
			enemy.kill_enemy = Clip("kill", 1);
			GameObject image = Picture("image", root.transform, 0, 0, LevelSprite(name));
			// Only the first three states come from States. Die is added separately because it
			// carries ChangeAvatar, with avatars named after the enemy: for the wolf, wolf_walk
			// and wolf_death.
			RuntimeAnimatorController states = States("InHome", "Move", "Attack");
			states.AddState("Die", 1, 0, new ChangeAvatar { avatar_walk = new Avatar { name = name + "_walk" }, avatar_death = new Avatar { name = name + "_death" } });
			// Each trigger has null as its source, unlike WorkerAnimator's Arived, which names
			// GoTo. For two states the trigger name differs from the state: LosingFight leads to
			// Die and Stop leads to InHome.
			states.AddTrigger(null, "Move", "Move");
			states.AddTrigger(null, "Attack", "Attack");
			states.AddTrigger(null, "Die", "LosingFight");
			states.AddTrigger(null, "InHome", "Stop");
			image.AddComponent<Animator>().runtimeAnimatorController = states;
			// The radar is a 3D BoxCollider, 1.5 by 1.5 and 100 deep along z, unlike the
			// BoxCollider2D on the root.
			Obj("radar_zone", root.transform).AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 100);
			Picture("tip", root.transform, 0, 0.8f, LevelSprite("tip")).SetActive(false);
			// The type check is exact, so only EnemySkeleton goes on to get the inactive death
			// image. The wolf's CEnemy, and any subclass, returns here.
			if (typeof(T) != typeof(EnemySkeleton)) return;
			GameObject death = Obj("image_death", root.transform);
			Obj("body", death.transform).AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "bones" };
			death.SetActive(false);
		});

		static EnemyBase Base(GameObject prefab, string path, GameObject respawn, int maxCount, float timer)
		{
			// GetComponent<CEnemy> finds the T that EnemyPrefab added, since T must derive from
			// CEnemy. path has to equal the graph_name of one of the Roads built in LevelEnemies.
			EnemyBase b = new EnemyBase { path_name = path, enemyPrefrab = prefab.GetComponent<CEnemy>() };
			Host.Set(b, "RespawnObject", respawn);
			Host.Set(b, "MaxCount", maxCount);
			Host.Set(b, "Timer", timer);
			return b;
		}

		static Graf Road(GameObject on, string name, params int[] points)
		{
			Graf graf = on.AddComponent<Graf>();
			graf.graph_name = name;
			// Points are copied from LevelPoints in the order given. wolf_path's 16, 14, 15 gives
			// (-6, -2.5), (-4, -2.5), (-4, -4.5), and an index above 17 throws.
			foreach (int p in points) graf.points.Add(LevelPoints[p]);
			return graf;
		}

		static Tower Tower(string name, float x, float y, bool antiEnemy, Vector2 radar)
		{
			GameObject g = Picture(name, null, x, y, LevelSprite("tower"));
			Tower tower = g.AddComponent<Tower>();
			Host.Set(tower, "anti_enemy", antiEnemy);
			tower.bullet = Picture("bullet", g.transform, 0, 0.5f, LevelSprite("bullet"));
			tower.radar = Obj("radar", g.transform);
			tower.radar.AddComponent<BoxCollider2D>().size = radar;
			return tower;
		}

		static void LevelEnemies(Transform canvas)
		{
			// The den stands by point 17, where the skeletons' road ends, and the mushrooms by
			// point 16, where the wolves' road starts.
			CUniversalObject den = LevelObject("den", 17, -0.3f, -0.3f, 1, Stage("den", 3, null, Res(("stone", 5)), Dig));
			LevelObject("mushrooms", 16, -0.3f, 0.3f, 1, Stage("mushrooms", 2, null, Res(("food", 6)), Pick));
			GameObject grave = Picture("grave", null, -6.5f, -5, LevelSprite("grave"));

			GameObject enemies = Obj("Enemies");
			// Both roads are Graf components on the one Enemies object, told apart only by
			// graph_name, which the bases below pass as their path.
			Road(enemies, "wolf_path", 16, 14, 15);
			Road(enemies, "skeleton_path", 15, 17);
			// The wolves have 3 HP and respawn at the den, at most 2 at a time on a timer of 8.
			// The skeleton has 2 HP and respawns at the grave, 1 at a time on a timer of 12.
			enemies.AddComponent<CEnemyController>().enemies_base = new List<EnemyBase>
			{
				Base(EnemyPrefab<CEnemy>("wolf", 3), "wolf_path", den.gameObject, 2, 8),
				Base(EnemyPrefab<EnemySkeleton>("skeleton", 2), "skeleton_path", grave, 1, 12),
			};

			// the hero lives in the castle and fights the enemy that it is sent to
			GameObject hero = Obj("hero", null, -4.7f, 0.1f);
			CHero chero = hero.AddComponent<CHero>();
			chero.hero_type = E_PEOPLE_TYPE.E_HERO;
			chero.isInactiv = false;
			chero.invisible_wait_state = false;
			chero.speed = 2;
			FightingWeapon weapon = hero.AddComponent<FightingWeapon>();
			weapon.attack_speed = 0.5f;
			GameObject image = Picture("image", hero.transform, 0, 0, LevelSprite("hero"));
			// The hero reuses the worker's controller, so it gets the same Fight and Die triggers.
			image.AddComponent<Animator>().runtimeAnimatorController = WorkerAnimator();
			image.AddComponent<ToolsActivator>();
			Obj("scary_particle", hero.transform).AddComponent<ParticleSystem>().gameObject.SetActive(false);

			// Only the first tower is anti-enemy; both radars are 1.6 by 1.6.
			Tower("tower", -6.5f, -5.2f, true, new Vector2(1.6f, 1.6f));
			Tower("worker_tower", -6.8f, -2, false, new Vector2(1.6f, 1.6f));
			WorkerShieldController shields = Obj("Shields").AddComponent<WorkerShieldController>();
			Button("Shields_button", canvas, 5, 3, "%Shields%", () => shields.enableShields(true));
		}
	}
}
