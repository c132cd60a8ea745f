/*
 * Each time the state this behaviour is attached to is entered, it logs the entry and sets the
 * animator's avatar to avatar_death.
 */
using UnityEngine;

namespace game
{
    public class ChangeAvatar : StateMachineBehaviour
    {
        public Avatar avatar_walk;
        public Avatar avatar_death;
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
			Debug.Log("-----OnStateEnter !");
			animator.avatar =avatar_death;
            
        }
    }
}
