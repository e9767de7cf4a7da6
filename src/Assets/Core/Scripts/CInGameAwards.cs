/*
 * Collects award progress during a level and writes it to the player profile when the level ends.
 * OnEnable registers the singleton, builds the award list, which pairs each internal name with a
 * profile key, and reads the medal the current level had before this run. addProgress adds counts
 * in memory by name. saveResults then sets one-time level flags, adds progress based on medals and
 * resource totals, and writes every award to the profile. It also keeps the streak counter
 * award25_ and records the last completed level.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
/// <summary>
/// The counter for one award during the current level. single_level decides whether the profile
/// keeps the best single-level value or a running sum.
/// </summary>
class SingleAward {
	public string name;
	public string profile_name;
	public int count;
	public bool single_level;
	
	public SingleAward(string _name, string _prof_name, bool _is_single) {
		name = _name;
		profile_name = _prof_name;
		count = 0;
		
		single_level = _is_single;
	}
}
/// <summary>
/// Занимается наградами - учет результатов уровня, изменение профиля
/// </summary>
public class CInGameAwards : MonoBehaviour {
	Dictionary<string, int> level_awards;
	
	List<SingleAward> awards;
	
	/// <summary>
	/// The medal stored before this run, so medal progress is counted only the first time a level
	/// reaches a tier.
	/// </summary>
	int last_medal;
	
	public static CInGameAwards Instance { get; private set; }
	
	void OnEnable() {
		Instance = this;
		level_awards = new Dictionary<string, int>();
		
		awards = new List<SingleAward>();
		awards.Add(new SingleAward("all_gold_levels", "award1_", false));
		awards.Add(new SingleAward("all_levels", "award2_", false));
		awards.Add(new SingleAward("skeleton", "award3_", false));
		awards.Add(new SingleAward("succubus", "award4_", false));
		awards.Add(new SingleAward("witch", "award5_", false));
		awards.Add(new SingleAward("boar", "award6_", false));
		awards.Add(new SingleAward("shroom", "award7_", false));
		awards.Add(new SingleAward("chest", "award9_", false));
		awards.Add(new SingleAward("level_gold", "award13_", true));
		awards.Add(new SingleAward("level_food", "award14_", true));
		awards.Add(new SingleAward("level_mana", "award15_", true));
		awards.Add(new SingleAward("level_wood", "award16_", true));
		awards.Add(new SingleAward("fire", "award17_", false));
		awards.Add(new SingleAward("sandglass", "award23_", false));
		awards.Add(new SingleAward("all_silver_levels", "award24_", false));
		
		awards.Add(new SingleAward("level41_food", "award11_", true));
		awards.Add(new SingleAward("level9_wood", "award19_", true));
		awards.Add(new SingleAward("level32_gold", "award29_", true));		
		
		
		last_medal = CProfileManager.getProperty("level" + GameController.Current_level_number + "_medal");
	}
	
	public void saveResults(CLevelResult level_results) {
		// Without a profile, nothing is counted or written.
		if (!CProfileManager.isExist()) {
			return;
		}
		
		addLevelAward();
		
		int lvl_number = GameController.Current_level_number;
		// Only levels up to 50 count toward the medal awards. For example, if last_medal is 1 and
		// the new medal is 3, both the gold and silver counts grow, but all_levels does not,
		// because the level was already finished.
		if (lvl_number <= 50) {
			if (CLevelTiming.Instance.medal == 3 && last_medal < 3) {
				addProgress("all_gold_levels", 1);
			}
			
			if (CLevelTiming.Instance.medal >= 2 && last_medal < 2) {
				addProgress("all_silver_levels", 1);
			}			
			
			if (CLevelTiming.Instance.medal > 0 && last_medal <= 0) {
				addProgress("all_levels", 1);
			}
		} else if (last_medal <= 0) {
			addProgress("all_extra_levels", 1);
		}
		
		addProgress("level_food", CLevelController.Instance.all_level_resource.getValue("food"));
		addProgress("level_wood", CLevelController.Instance.all_level_resource.getValue("wood"));
		addProgress("level_gold", CLevelController.Instance.all_level_resource.getValue("gold"));
		addProgress("level_mana", CLevelController.Instance.all_level_resource.getValue("mana"));
		addProgress("fire", CLevelController.Instance.all_level_resource.getValue("fire"));
		
		if (lvl_number == 41) {
			addProgress("level41_food", CLevelController.Instance.all_level_resource.getValue("food"));
		}
		if (lvl_number == 32) {
			addProgress("level32_gold", CLevelController.Instance.all_level_resource.getValue("gold"));
		}
		if (lvl_number == 9) {
			addProgress("level9_wood", CLevelController.Instance.getObjectCount("tree", 2));
		}
		
		foreach (SingleAward award in awards) {
			int old_count = CProfileManager.getProperty(award.profile_name);
			
			// A single-level award keeps the maximum: stored 120 with count 90 stays 120. Other
			// awards add: stored 5 plus count 2 becomes 7.
			if (award.single_level) {
				if (old_count < award.count) {					
					CProfileManager.setProperty(award.profile_name, award.count);		
				}
			}
			else {
				CProfileManager.setProperty(award.profile_name, old_count + award.count);
			}
		}
		
		// award25_ counts consecutive completions of the same level that beat the previous points
		// or time, and it stops updating once it reaches 3. A replay with no improvement resets it
		// to 0. An improving run on a different level restarts it at 1. A last_best_time of 0
		// counts as having no earlier time.
		if (CProfileManager.getProperty("award25_") < 3) {
			if (level_results.last_total_points < level_results.total_points || level_results.last_best_time > CLevelTiming.Instance.game_main_timer || level_results.last_best_time == 0) {
				if (CProfileManager.getProperty("last_competed_level") == GameController.Current_level_number) {
					CProfileManager.setProperty("award25_", CProfileManager.getProperty("award25_") + 1);
				} else {
					CProfileManager.setProperty("award25_", 1);
				}
			} else {
				CProfileManager.setProperty("award25_", 0);
			}
		}		
		// Saved so the next call can tell whether the same level was just replayed.
		CProfileManager.setProperty("last_competed_level", GameController.Current_level_number);
	}
	
	void addLevelAward() {
		// Sets one-time profile flags when specific level numbers are completed.
		switch (GameController.Current_level_number) {
			case 1:
				CProfileManager.setProperty("award30_", 1);
				break; 
			case 3:
				CProfileManager.setProperty("award8_", 1);
				break;
			case 15:
				CProfileManager.setProperty("award20_", 1);
				break;
			case 50:
				CProfileManager.setProperty("award12_", 1);
				break;
			case 30:
				CProfileManager.setProperty("award22_", 1);
				break;
			case 25:
				CProfileManager.setProperty("award18_", 1);
				break;
			case 10:
				CProfileManager.setProperty("award10_", 1);
				break;			
		}
	}
	
	void considerSingleLevelAward() {
		
	}
	
	public void addProgress(string _name, int _count = 1) {
		// Unknown names are ignored. Find returns the first award with a matching name.
		SingleAward award = awards.Find(a => a.name == _name);
		if (award != null) {
			award.count += _count;
		}
	}
	
	void considerAwardMedals() {
	
	}
}
}
