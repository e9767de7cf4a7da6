/*
 * Per-level settings filled in the Inspector and reached through the static Instance, which the
 * most recently enabled config sets. Gold_time reads the gold time for the current level number
 * from CLevelsConfig, or returns 550 when there is no CLevelsConfig.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{	
public class CLevelConfig : MonoBehaviour {
	[Header("Level Timing")]
	float gold_time = 180;	
	/// <summary>
	/// The getter never reads the gold_time field.
	/// </summary>
	public float Gold_time {
		get {
			if (!CLevelsConfig.Instance) {
				return 550;
			}
			return CLevelsConfig.Instance.getGoldTime(GameController.Current_level_number);
		}
	}
	
	[Header("Day/Weather")]
	public float day_time;
	public E_WEATHER_TYPE weather = E_WEATHER_TYPE.NONE;
	public float weather_time;
	
	[Header("Upgrade")]
	public int food_upgrade_count;
	public int wood_upgrade_count;
	public int gold_upgrade_count;
	public int mana_upgrade_count;
	public int house_upgrade_count;
	public int barrack_upgrade_count;
	public int tower_upgrade_count;	
	
	[Header("Worker count")]
	public int start_worker_count = 2;
	
	[Header("Resource")]
	public ResourceList start_resorce;
	
	[Header("Objectives")]
	public List<CObective> objectives;
	
	[Header("MUSIC")]
	public LEVEL_MUSIC_TYPE music;
	
	[Header("CARTOON")]
	public string next_cartoon = string.Empty;
	
	[Header("Dialog")]
	public Sprite[] DialogSprites;
	public List<string> dialog_names;
	public string dialog_left_name;
	public string dialog_right_name;
	public bool dialog_left_first = true;
	public string dialog_key;
	public string end_dialog_key;
	
	[Header("Other")]
	public float firework_timer = 3f;
	
	/// <summary>
	/// Overwritten on each OnEnable, so it points to the config enabled last.
	/// </summary>
	public static CLevelConfig Instance { get; private set; }
	
	void OnEnable() {
		Instance = this;
	}
}
}
