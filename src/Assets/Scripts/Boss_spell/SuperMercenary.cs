/*
 * Boosts warriors while enabled. After 0.1 seconds, every worker of warrior_prefab's type that has
 * a FightingWeapon gets damage 1000, the hero's weapon follows, and four named buildings have
 * their occupy work time cut by 4. Disabling restores the prefab's damage and the hero's 1 and
 * adds the 4 back. upgradeWarriorPower applies the current rule to a single warrior.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
	public class SuperMercenary : MonoBehaviour 
	{
		public CWorker warrior_prefab; 
		
		private bool altar_enabled = false;
		
		public SuperMercenary() {}
		public void enableAltar(bool b)
		{
			altar_enabled = b;
			
			float new_damage = 1000f;
			if(!altar_enabled)
				new_damage = warrior_prefab.GetComponent<FightingWeapon>()? warrior_prefab.GetComponent<FightingWeapon>().damage : 0.5f;
			
			StartCoroutine(CommonIncludes.doAfterSeconds(0.1f, ()=>
			{
				List<CWorker> workers = CUnitController.Instance.getAllWarkersByType(warrior_prefab.unit_type);
				workers.RemoveAll(w => w.GetComponent<FightingWeapon>() == null);
				workers.ForEach((w) => w.GetComponent<FightingWeapon>().damage = new_damage);

				CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO).GetComponent<FightingWeapon>().damage = altar_enabled?new_damage : 1f;

				CUniversalObject uni = CLevelController.Instance.getUniObject("mill");
				// Missing buildings are skipped; a building's occupy time returns to its start
				// value only after matching +4 and -4 calls.
				if(uni) uni.reduceWorkTime(altar_enabled? 4 : -4, "occupy");
				uni = CLevelController.Instance.getUniObject("druid_temple");
				if(uni) uni.reduceWorkTime(altar_enabled? 4 : -4, "occupy");
				uni = CLevelController.Instance.getUniObject("factory");
				if(uni) uni.reduceWorkTime(altar_enabled? 4 : -4, "occupy");				
				uni = CLevelController.Instance.getUniObject("lumbercamp");
				if(uni) uni.reduceWorkTime(altar_enabled? 4 : -4, "occupy");

			}));
		}

		public void upgradeWarriorPower(CWorker war)
		{
			float new_damage = 1000f;
			if(!altar_enabled)
				new_damage = warrior_prefab.GetComponent<FightingWeapon>()? warrior_prefab.GetComponent<FightingWeapon>().damage : 0.5f;
			
			if(war.unit_type == warrior_prefab.unit_type && war.GetComponent<FightingWeapon>())
				war.GetComponent<FightingWeapon>().damage = new_damage;
		}
	}
}
