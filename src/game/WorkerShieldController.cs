/*
 * Makes sure each worker carries a WorkerShield component and switches all shields together.
 * Update compares the current worker count with the count from the last pass and runs the attach
 * pass again when they differ. enableShields sets the flag only on workers that already have the
 * component.
 */
using UnityEngine;

namespace game
{
    public class WorkerShieldController : MonoBehaviour
    {
        private int workers_with_shield_script;

        void Update()
        {
            if(workers_with_shield_script != CUnitController.Instance.getWorkers().Count)
            {
                addShieldScript();
            }
        }

        private void addShieldScript()
        {
            int count = 0;
            foreach (CWorker el in CUnitController.Instance.getWorkers())
            {
                // Workers that already have the component are skipped, so repeated passes add no
                // duplicates.
                if (el.gameObject.GetComponent<WorkerShield>() == null)
                {
                    el.gameObject.AddComponent<WorkerShield>();
                }
                count++;
            }
            workers_with_shield_script = count;
        }

        public void enableShields(bool b)
        {
            foreach (CWorker worker in CUnitController.Instance.getWorkers())
            {
                if (worker.gameObject.GetComponent<WorkerShield>())
                {
                    worker.gameObject.GetComponent<WorkerShield>().enableShield(b);
                }
            }
        }
    }
}
