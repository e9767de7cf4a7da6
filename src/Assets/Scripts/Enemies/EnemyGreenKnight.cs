/*
 * Runs a boss that breaks upgradable buildings on its way and counts them. nextBossStage advances
 * through EnemyBoss and then calls HitEnemy(-1f). On death the award is granted if it broke at
 * most one building.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game {
	public class EnemyGreenKnight : EnemyBoss
	{
		int broken_count = 0;
		
		protected override void nextBossStage()
		{
			base.nextBossStage();
			HitEnemy(-1f);
		}
		
		protected override CUniversalObject searchStaticTarget()
		{
			List<CUniversalObject> objects = CLevelController.Instance.objects_list.FindAll(obj => obj.GetComponent<YankeeBuilding>());
			
			// Takes the first match in list order, not a random one, skipping factories and
			// buildings with a negative Upgrade.
			foreach (CUniversalObject o in objects) {
				if (o.GetComponent<UpgradeBuilding>().Upgrade >= 0 && o.GetComponent<CUniversalObject>().Name != "factory")
				{
					return o;
				}
			}
			return null;
		}
		
		protected override IEnumerator breakStaticTarget()
		{
			static_pause_enable = true;
			yield return new WaitForSeconds(3);

			// If a warrior engaged it or the target was cleared during the 3-second pause, nothing
			// is broken and walking is not resumed here.
			if (getActiveWarriorsCount() > 0 || static_target == null) yield break;
			broken_count++;
			static_target.gameObject.GetComponent<YankeeBuilding>().resetAllWorkers();
			static_target.gameObject.GetComponent<UpgradeBuilding>().breakBuilding();
			static_target = null;

			yield return new WaitWhile(() => !StateMashine.enabled);
			StateMashine.SetTrigger(CEnemy.trigerGo);
			Arrived();
			static_pause_enable = false;
		}
		
		protected override IEnumerator destroyEnemy()
		{
			if (broken_count <= 1)
			{
				CInGameAwards.Instance.addProgress("green_boss");
			}
			
			StartCoroutine(base.destroyEnemy());
			yield break;
		}
	}
}
