/*
 * Lets a worker fight an enemy. addTargetEnemy claims a free worker and sends it toward the enemy,
 * and tryToScare starts the fight once that same enemy is met. A coroutine then hits the enemy
 * every attack_speed seconds until it dies. stopFight clears the target and frees the worker, and
 * it is reached from the coroutine or from Update when the target dies some other way. Methods
 * that touch the worker rely on Start having cached it.
 */
using System.Collections;
using UnityEngine;

namespace game
{
    public class FightingWeapon : MonoBehaviour
    {
        public float damage = 1f;
        public float attack_speed = 1f;

        /// <summary>
        /// True while a fight is under way; tryToScare checks it so a second fight never starts on
        /// the same target.
        /// </summary>
        public bool enabled { get; private set; }

        public CEnemy target_enemy { get; private set; }

        public float max_HP = 100f;
        private float current_HP;

        private CWorker worker;

        void Start()
        {
            worker = gameObject.GetComponent<CWorker>();

            current_HP = max_HP;

            target_enemy = null;

            enabled = false;
        }

        /// <summary>
        /// Returns false and changes nothing when the worker is busy.
        /// </summary>
        public bool addTargetEnemy(CEnemy enemy)
        {
            if (worker.isFreeState())
            {
                target_enemy = enemy;

                worker.setStateTrigger(CWorker.trigerGoToWork);
                worker.FollowTo(enemy);
                return true;
            }
            return false;
        }

        void Update()
        {
            // Catches a target killed by other damage, so the worker is released even when no
            // fight coroutine is running.
            if (target_enemy && !target_enemy.isAlive())
            {
                stopFight();
            }
        }

        public void tryToScare(CEnemy enemy)
        {
            if (!enemy)
            {
                return;
            }

            // Only the enemy chosen in addTargetEnemy starts a fight, and only while no fight is
            // running.
            if (enemy == target_enemy && !enabled)
            {
                startFight(enemy);
            }
        }

        private void startFight(CEnemy enemy)
        {
            print("START FIGHT!");
            enabled = true;

            worker.pauseMove(true);
            worker.nextDirection(enemy.transform.position, false);

            worker.setStateTrigger(CWorker.trigerFight);

            enemy.startFight(worker);

            StartCoroutine(fight(enemy));
        }

        public void stopFight()
        {
            // This also stops the fight coroutine, so calling it mid-fight ends the hitting at
            // once.
            StopAllCoroutines();

            enabled = false;
            target_enemy = null;

            worker.FreeMe();
        }

        private IEnumerator fight(CEnemy enemy)
        {
            if (!enemy)
            {
                yield break;
            }

            while (enemy.isAlive())
            {
                enemy.HitEnemy(damage);
                // The wait is skipped after a killing blow, so stopFight runs on the same frame.
                if (enemy.isAlive())
                {
                    yield return new WaitForSeconds(attack_speed);
                }
            }

            stopFight();
        }
    }
}
