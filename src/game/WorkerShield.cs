/*
 * Holds a per-worker shield flag that starts off and is set through enableShield.
 */
using UnityEngine;

namespace game
{
    public class WorkerShield : MonoBehaviour
    {
        public bool shield_enabled;

        // Use this for initialization
        void Start ()
        {
            shield_enabled = false;
        }

        public void enableShield(bool b)
        {
            shield_enabled = b;
        }
    }
}
