/*
 * Plays a skeleton's death as a sound, a swap from the live image to a death image and a
 * four-second fade of that image's materials, then returns the enemy to the enemy controller.
 * Fights started by dog units are turned aside. The skeleton restarts its route at the first move
 * position, and the dog is told to stop after one second. The target and stop-fight overrides
 * ignore dogs, so neither side stays locked in that fight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
	public class EnemySkeleton : CEnemy
	{
		protected override IEnumerator destroyEnemy() {
			CSoundManager.StartSound(this, audioSource, kill_enemy);
			GameObject image = CommonIncludes.getChildGameObject(gameObject, "image");
			GameObject image_death = CommonIncludes.getChildGameObject(gameObject, "image_death");
			radar_zone.enabled = false;
			click_zone.enabled = false;
			if (marker)
				marker.SetActive(false);
			image.SetActive(false);
			image_death.SetActive(true);
			List<Material> all_materials = new List<Material>();
			all_materials.AddRange(transform.Find("image_death").Find("body").GetComponent<SkinnedMeshRenderer>().materials);
			all_materials.AddRange(transform.Find("image_death").Find("Cloth").GetComponent<SkinnedMeshRenderer>().materials);
			// Materials are reset to opaque white before the fade, so the death image starts fully
			// visible.
			all_materials.ForEach(m => m.color = new Color(1,1,1,1));
			yield return new WaitForEndOfFrame();
			// Alpha goes from 1 to 0 over 4 seconds. The wait below has the same length, so the
			// live image is restored only after the fade has finished.
			StartCoroutine(CommonIncludes.universalTimeLerp(1, 0, 4, (float v) => {
				all_materials.ForEach(m => m.color = new Color(1,1,1,v));
			}));
			yield return new WaitForSeconds(4.0f);
			StateMashine.SetTrigger(trigerStop);
			image.SetActive(true);
			image_death.SetActive(false);
			setVisible(false);
			CEnemyController.Instance.destroyEnemy(this);
			yield break;
		}

		public override void addAwardsProgress(E_PEOPLE_TYPE war_type) {
			if (war_type == E_PEOPLE_TYPE.E_HERO) {
				CInGameAwards.Instance.addProgress("skeleton", 1);
			}
		}

		public override void startFight(CWorker warrior) {
			if (warrior.unit_type == E_PEOPLE_TYPE.E_DOG) {
				moveIndex = 0;
				step = -1;
				moveTo(movePositions[moveIndex]);
				setTarget(false);
				StartCoroutine(CommonIncludes.doAfterSeconds(1.0f, ()=>{
					warrior.GetComponent<FightingWeapon>().stopFight("StopFight");
				}));
			} else {
				base.startFight(warrior);
			}
		}

		public override void setTarget(bool b, CWorker warrior = null) {
			if (warrior != null && warrior.unit_type == E_PEOPLE_TYPE.E_DOG ) {
				return;
			}
			base.setTarget(b, warrior);
		}

		public override void stopFight(CWorker warrior = null) {
			if (warrior != null && warrior.unit_type == E_PEOPLE_TYPE.E_DOG) {
				return;
			}
			base.stopFight(warrior);
		}
	}
}
