/*
 * A CWorker for hero-type units. Each unit registers with CUnitController on its first Update
 * while active. Types other than hero and wife run at walk speed, take their spawn position as
 * home, and on arriving home sit idle facing down with endless relax timers. Heroes and wives play
 * one of two random voice lines when given a target. After stopping work, the unit teleports if
 * its last road point is reported as dangerous.
 */
using UnityEngine;

namespace game
{
public class CHero : CWorker
{
	public AudioClip attack_enemy_sound;	
	
	AudioSource audio_source;
	
	bool isFirstUpdate = true;
	
	// Use this for initialization
	void Start () {
		base.Start();
		
		audio_source = gameObject.AddComponent<AudioSource>();
		audio_source.clip = attack_enemy_sound;
		
		current_relax_timer = 100;
	}
	
	// Update is called once per frame
	void Update () {
		// Registration waits until the unit is active, so units spawned with isInactive set
		// register later.
		if (isFirstUpdate && !isInactive) {
			isFirstUpdate = false;
			
			CUnitController.Instance.AddHero(this);
			if (unit_type != E_PEOPLE_TYPE.E_HERO && unit_type != E_PEOPLE_TYPE.E_WIFE) {
				run_speed = walk_speed; //wifes and heroes run attack
				setHomePoint(transform.position); //new unit - new home
			}
		}
			
		base.Update();
	}
	
	public static bool isHeroType(E_PEOPLE_TYPE _type) {
		return (_type == E_PEOPLE_TYPE.E_HERO || _type == E_PEOPLE_TYPE.E_WIFE || _type == E_PEOPLE_TYPE.E_KNIGHT);
	}
	
	public override void addTarget(CUniversalObject _target, Vector3 _offset) {		
		base.addTarget(_target, _offset);
		
		// The integer Random.Range(0, 2) returns 0 or 1, which gives each of the two lines an even
		// chance.
		int rnd = Random.Range(0,2);
		if (unit_type == E_PEOPLE_TYPE.E_HERO) {
			playSound(rnd == 0?LevelSounds.Instance.hero_target1: LevelSounds.Instance.hero_target2);
		} else if (unit_type == E_PEOPLE_TYPE.E_WIFE) {
			playSound(rnd == 0?LevelSounds.Instance.wife_target1: LevelSounds.Instance.wife_target2);
		}
	}
	
	protected override void Arrived() {
		if (unit_type != E_PEOPLE_TYPE.E_HERO && unit_type != E_PEOPLE_TYPE.E_WIFE && isInHome()) {
			pauseMove(true);
			StateMashine.Play("idle", 1);
				
			// Faces the unit one unit downward from where it stands.
			nextDirection(transform.position - new Vector3(0,1), true);				
			
			// Setting the timers to Infinity keeps them from ever running out while the unit sits
			// at home.
			current_relax_timer = Mathf.Infinity;
			relax_sit_timer = Mathf.Infinity;
			return;
		}
		
		base.Arrived();
	}
	
	public override void StopWorking(CUniversalObject obj) {		
		base.StopWorking(obj);
		
		// Any result of 0 or more from isRoadDanger triggers the teleport.
		if (CWaypoins.Instance.isRoadDanger(LastRoadPoint, CUnitController.Instance.place_pos) >= 0) {
			teleportMe(1, true);
		}
	}
}

}
