/*
 * Turns a tower into a periodic shooter. In Start it captures the radar collider's bounds as a
 * fixed search zone, disables that collider, and starts the fire coroutine. Each loop picks the
 * first target in the zone, which is an enemy or an unshielded worker depending on anti_enemy. It
 * flies the bullet sprite to that target over half a second, then scares a worker or damages an
 * enemy and waits fire_cooldown. enable starts or stops that loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class Tower : MonoBehaviour
    {
        /// <summary>
        /// searchTarget is bound once in Start to one of the two searches.
        /// </summary>
        delegate CPeople search_delegate();
        [SerializeField]
        private bool anti_enemy = true;

        [SerializeField]
        private bool tower_enabled = true;

        /// <summary>
        /// Polling interval used while the zone holds no target.
        /// </summary>
        private float wait_radar_cooldown = 0.5f;

        public GameObject bullet;
        public GameObject radar;
        private Vector3 start_bullet_position;
        public float fire_cooldown = 1f;
        public float damage = 1f;

        private Bounds radar_zone;

        private search_delegate searchTarget;
        private Coroutine firing;

        void Start ()
        {
            bullet.GetComponent<SpriteRenderer>().enabled = false;
            start_bullet_position = bullet.transform.position;
            // The bounds are taken once, so the zone does not follow any later movement of the
            // radar.
            radar_zone = radar.GetComponent<Collider2D>().bounds;
            radar.GetComponent<Collider2D>().enabled = false;
            
            if (anti_enemy)
            {
                searchTarget = searchEnemyTarget;
            }
            else
            {
                searchTarget = searchWorkerTarget;
            }
            
            if(tower_enabled)
            {
                firing = StartCoroutine(fire());
            }
        }

        public void enable(bool b)
        {
            // Returning on an unchanged value keeps a second firing coroutine from starting.
            if(tower_enabled == b)
            {
                return;
            }

            tower_enabled = b;
            if (tower_enabled)
            {
                firing = StartCoroutine(fire());
            }
            else
            {
                StopCoroutine(firing);
                // Hides the bullet in case the loop was stopped mid-flight.
                bullet.GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        IEnumerator fire()
        {
            while (tower_enabled)
            {
                CPeople target = searchTarget();
                if(target != null)
                {
                    bullet.transform.position = start_bullet_position;
                    bullet.GetComponent<SpriteRenderer>().enabled = true;

                    float fly_timer = 0.5f;
                    float elapsed_time = 0f;
                    // Flight ends early if the target is destroyed. Lerp clamps its fraction, so
                    // elapsed 0.25 puts the bullet halfway and the final frame lands on the
                    // target.
                    while (elapsed_time < fly_timer && target)
                    {
                        elapsed_time += Time.deltaTime;
                        // The target's position is read every frame, so the bullet follows a
                        // moving target.
                        Vector3 target_position = target.transform.position;
                        bullet.transform.position = Vector3.Lerp(start_bullet_position, target_position, elapsed_time / fly_timer);

                        yield return new WaitForEndOfFrame();
                    }

                    // A worker is scared rather than damaged; an enemy takes damage.
                    if (target && target.GetComponent<CWorker>())
                    {
                        target.GetComponent<CWorker>().ScareMe();
                    }
                    else if (target && target.GetComponent<CEnemy>())
                    {
                        target.GetComponent<CEnemy>().HitEnemy(damage);
                    }

                    bullet.GetComponent<SpriteRenderer>().enabled = false;

                    yield return new WaitForSeconds(fire_cooldown);

                }
                else
                {
                    yield return new WaitForSeconds(wait_radar_cooldown);
                }
            }
            
        }

        private CPeople searchWorkerTarget()
        {
            List<CWorker> workers = CUnitController.Instance.getWorkersInZone(radar_zone, true);
            // Workers whose WorkerShield is enabled are dropped, and the first remaining worker
            // becomes the target.
            workers.RemoveAll(delegate (CWorker item)
            {
                if (item.GetComponent<WorkerShield>() && item.GetComponent<WorkerShield>().shield_enabled)
                {
                    return true;
                }
                return false;
            });
            return workers.Count > 0 ? workers[0] : null;
        }

        private CPeople searchEnemyTarget()
        {
            List<CEnemy> enemies = CEnemyController.Instance.getEnemiesInZone(radar_zone);
            return enemies.Count > 0 ? enemies[0] : null;
        }
    }
}
