/*
 * Applies bonuses bought through the profile, where a bonus counts as owned when its "bonusN_"
 * property is above 0. The getBonusSpeed overloads return a speed change: plus 10% of the current
 * speed for a boosted unit type, minus 10% for a slowed enemy type, and 0 otherwise. enableBonuses
 * goes through bonus numbers 1 to 27 and, for each one owned, changes objects in the current level
 * (resource needs, work times, tower cooldowns, radar range) or sets the static timers. It relies
 * on CLevelController.Instance and CLevelTiming.Instance being ready when it is called.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
public class CInGameBonus : MonoBehaviour {
	public static float bonfire_radius = 1f;
	
	public static float succubus_pause = 0;
	public static float unfreeze_timer = 0;
	public static bool unfreeze_free = false;
	public static float bonus_day_timer = 0f;
	
	/// <summary>
	/// Awake clears this flag on any level other than level 0.
	/// </summary>
	static bool DEBUG_MODE = false;
	
	void Awake() {
		if (GameController.Current_level_number != 0) {
			DEBUG_MODE = false;
		}
	}
	
	/// <summary>
	/// The first matching check returns, so at most one bonus applies. With current_speed 2, the
	/// result is 0.2.
	/// </summary>
	public static float getBonusSpeed(E_PEOPLE_TYPE type, float current_speed) {
		if (DEBUG_MODE || CProfileManager.getProperty("bonus14_") > 0 && type == E_PEOPLE_TYPE.E_WORKER) {
			return current_speed * 0.1f;
		}
		if (DEBUG_MODE || CProfileManager.getProperty("bonus1_") > 0 && type == E_PEOPLE_TYPE.E_WIFE) {
			return current_speed * 0.1f;
		}
		if (DEBUG_MODE || CProfileManager.getProperty("bonus2_") > 0 && type == E_PEOPLE_TYPE.E_HERO) {
			return current_speed * 0.1f;
		}
		if (DEBUG_MODE || CProfileManager.getProperty("bonus3_") > 0 && type == E_PEOPLE_TYPE.E_DOG) {
			return current_speed * 0.1f;
		}
		if (DEBUG_MODE || CProfileManager.getProperty("bonus13_") > 0 && type == E_PEOPLE_TYPE.E_KNIGHT) {
			return current_speed * 0.1f;
		}
		return 0;
	}
	
	/// <summary>
	/// Returns a negative value for the enemy types. With current_speed 2, the result is -0.2.
	/// </summary>
	public static float getBonusSpeed(E_ENEMY_TYPES type, float current_speed) {
		if (DEBUG_MODE || CProfileManager.getProperty("bonus5_") > 0 && type == E_ENEMY_TYPES.ENEMY_SKELETON) {
			return - current_speed * 0.1f;
		}
		if (DEBUG_MODE || CProfileManager.getProperty("bonus10_") > 0 && type == E_ENEMY_TYPES.ENEMY_SHROOM) {
			return - current_speed * 0.1f;
		}
		if (DEBUG_MODE || CProfileManager.getProperty("bonus27_") > 0 && type == E_ENEMY_TYPES.ENEMY_WITCH) {
			return - current_speed * 0.1f;
		}
		if (DEBUG_MODE || CProfileManager.getProperty("bonus15_") > 0 && type == E_ENEMY_TYPES.ENEMY_SUCCUB) {
			return - current_speed * 0.1f;
		}
		if (DEBUG_MODE || CProfileManager.getProperty("bonus17_") > 0 && type == E_ENEMY_TYPES.ENEMY_SCORPION) {
			return - current_speed * 0.1f;
		}
		return 0;
	}
	
	public static void enableBonuses() {
		// Bonus numbers without a case in the switch have no effect here.
		for (int i = 1; i <= 27; i ++) {
			if (DEBUG_MODE || CProfileManager.getProperty("bonus" + i + "_") > 0) {
				switch(i) {
				case 4:
					CLevelController.Instance.getUniObjects("bridge", false).ForEach(x => {
						if (x.config.getStageByName("stage1") != null) {
							// Adds -10 to the fourth entry of the base resource need of stage1 on
							// each bridge.
							x.config.getStageByName("stage1").Need.Resources.AddBaseResource(new int[]{0,0,0,-10});
						}
					});
					break;
				case 21:
					CLevelController.Instance.getUniObjects("fire", false).ForEach(x => {
						if (x.config.getStageByName("stage1") != null) {
							x.config.getStageByName("stage1").Need.Resources.AddBaseResource(new int[]{0,0,0,-10});
						}
					});
					break;
				case 24:
					CLevelController.Instance.getUniObjects("food_field", false).ForEach(x => {
						x.reduceWorkTime(1f, "cooldown");						
					});
					break;				
				case 22:
					CLevelController.Instance.getUniObjects("_altar", true).ForEach(x => {
						if (x.config.getStageByName("press_stage") != null) {
							x.config.getStageByName("press_stage").Need.Resources.AddBaseResource(new int[]{0,0,0,-10});
						}
					});
					break;
				case 23:				
					CLevelController.Instance.getUniObjects("chest", true).ForEach(x => {
						if (x.config.getStageByName("default_stage") != null) {
							// Halves the default_stage work time on every chest, for example from
							// 20 to 10.
							x.config.getStageByName("default_stage").WorkTime /= 2f;
						}
					});
					break;
				case 26:
					CLevelTiming.Instance.addGoldTimer(10f);
					break;
				case 25:
					CLevelController.Instance.getUniObjects("_altar", true).ForEach(x => {
						if (x.config.getStageByName("active_stage") != null) {
							// Passes a negative amount equal to 10% of active_stage's WorkTime.
							// For example, a WorkTime of 30 gives -3.
							x.reduceWorkTime(-1f * (x.config.getStageByName("active_stage").WorkTime * 0.1f), "active_stage");
						}
					});
					break;	
				case 6:
					CLevelController.Instance.getUniObjects("tower", false).ForEach(x => {
						// Halves each tower's fire_cooldown, for example from 2 to 1.
						x.GetComponent<Tower>().fire_cooldown = x.GetComponent<Tower>().fire_cooldown * 0.5f;
					});
					break;
				case 18:				
					List<CUniversalObject> structures = CLevelController.Instance.getUniObjects("military_tent", false);
					foreach (CUniversalObject unit in structures) {					
						CircleCollider2D coll = unit.GetComponent<MilitaryTent>().radar as CircleCollider2D;		
						// The collider radius grows by 30%, and the radar image is scaled by the
						// same 1.3 factor so the picture matches the range.
						coll.radius += coll.radius * 0.3f;
						unit.GetComponent<MilitaryTent>().radar_image.transform.localScale  *= 1.3f;					
					}
					break;
				case 13:
					// These static values are only set here. Other code reads them.
					unfreeze_timer = 4f;
					break;
				case 16:
					succubus_pause = 3f;
					break;
                case 7:
                    updateBuildingTimer("mill", 0.9f);
					break;
                case 9:
                    updateBuildingTimer("lumbercamp", 0.9f);
					break;
                case 8:
                    updateBuildingTimer("druid_temple", 0.9f);
					break;
                case 11:
                    updateBuildingTimer("factory", 0.9f);
					break;
				case 12:
					CLevelController.Instance.getUniObjects("trap", true).ForEach(x => {
						if (x.config.getStageByName("active_stage") != null) {
							x.config.getStageByName("active_stage").Need.Resources.AddBaseResource(new int[]{-10,0,0,-10});
						}
					});
					break;
				case 19:
					CLevelController.Instance.getUniObjects("_altar", true).ForEach(x => {
						if (x.config.getStageByName("default_stage") != null) {
							x.reduceWorkTime(-1f * (x.config.getStageByName("default_stage").WorkTime * 0.1f), "default_stage");
						}
					});
					break;	
				}
			}
		}
	}
    
    /// <summary>
    /// Scales the work_timer of one named building. For example, 10 becomes 9 with ratio 0.9. The
    /// building is skipped if the level does not have it.
    /// </summary>
    static void updateBuildingTimer(string build_name, float ratio) {
        CUniversalObject building = CLevelController.Instance.getUniObject(build_name);
        if (building) {            
            building.GetComponent<YankeeBuilding>().work_timer = building.GetComponent<YankeeBuilding>().work_timer * ratio;
         }
    }
}
}
