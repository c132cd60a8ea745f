/*
 * Hero unit that adds itself to the unit controller on its first frame and gets an audio source
 * loaded with the attack clip; fightWithEnemy halts movement, faces the enemy and fires the fight
 * animation trigger.
 */
using UnityEngine;

namespace game
{
public class CHero : CWorker
{
	[SerializeField]
	private float fightTime = 2f;
	private bool isFirstUpdate = true;

	private AudioSource audio_source;
	public AudioClip attack_enemy_sound;

	public CHero():base(){}

	// Use this for initialization
	private void Start () 
	{
		base.Start();
		audio_source = gameObject.AddComponent<AudioSource>();
		audio_source.clip = attack_enemy_sound;
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if(isFirstUpdate)
		{
			isFirstUpdate = false;
			// Registration happens here rather than in Start, so it runs once, on the first frame.
			CUnitController.Instance.AddHero(this);
		}
		base.Update();
	}

	private void fightWithEnemy(CEnemy _enemy)
	{
		// Heroes of type E_TIME never enter a fight.
		if (hero_type == E_PEOPLE_TYPE.E_TIME)
		{
			return;
		}
		pauseMove(true);
		nextDirection(_enemy.transform.position, false);
		setStateTrigger(trigerFight);
	}

	protected static int trigerFight = Animator.StringToHash("Fight");

}
}
