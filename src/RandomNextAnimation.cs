/*
 * Picks a weighted random transition each time the animator state is entered. Awake turns the
 * weights into running totals once, and each entry draws a value against those totals and writes
 * the chosen one-based index to the animator.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomNextAnimation : StateMachineBehaviour
{
    public List<float> probabilities = new List<float>();

    private float[] probabilitiesSum;

    private int count;

    void Awake()
    {
        count = probabilities.Count;
        if (count <= 0)
            return;

        // With no weights, count is zero and OnState returns before it reads this array.
        probabilitiesSum = new float[count];
        probabilitiesSum[0] = probabilities[0];
        for (int i = 1; i < count; i++)
        {
            probabilitiesSum[i] = probabilitiesSum[i - 1] + probabilities[i];
        }
    }

    //OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnState(animator);
    }

	private void OnState(Animator animator)
	{
		if (count <= 0)
			return;
		
		// For example, weights 1 and 3 give totals 1 and 4; a draw of 2.5 first falls below 4, so
		// index 1 is chosen and transitionIndex becomes 2.
		float random_value = Random.Range(0f, probabilitiesSum[count - 1]);
		int select_anim = 0;
		for (int i = 0; i < count; i++)
		{
			if (random_value < probabilitiesSum[i])
			{
				select_anim = i;
				break;
			}
		}
		
		animator.SetInteger("transitionIndex", select_anim + 1);
	}
}
