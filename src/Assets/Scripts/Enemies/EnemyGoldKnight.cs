/*
 * Drives a two-stage boss that ruins food fields on its way and records each distinct field it
 * ruins. Stage 1 clicks and fights go to EnemyBoss. In stage 2, a click with at least one unit of
 * need_res_type in stock targets the boss with the hero's FightingWeapon. startFight then runs
 * fightWithHero, which spends one unit, waits, dims a sword icon and lowers need_res_count until
 * hasNextStage turns false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class EnemyGoldKnight : EnemyBoss
    {
        /// <summary>
        /// Distinct food fields this boss has broken; a field ruined twice counts once toward the
        /// award limit.
        /// </summary>
        List<CUniversalObject> broken_objects = new List<CUniversalObject>();

        protected void OnMouseUp()
        {
            if (!isAlive() || !isVisible()) return;
            CLevelController.Instance.block_object_click = true;
            if (current_stage == 1)
            {
                base.OnMouseUp();
            }
            else
            {
                // Only checks the stock here; the unit is actually spent in fightWithHero once the
                // fight starts.
                bool enough = CLevelController.Instance.EnoughResource(need_res_type, 1);
                if (enough)
                {
                    FightingWeapon weapon = CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO).GetComponent<FightingWeapon>();
                	// addTargetEnemy reports whether the target was newly added, so repeated
                	// clicks do not show the marker again.
                	bool isNew = weapon.addTargetEnemy(this, true);
                    if (isNew) {
                    	showMarker();
                    }
                }
            }
        }

        public override void startFight(CWorker warrior)
        {
            base.startFight(warrior);
            if (current_stage == 2)
            {
                StartCoroutine(fightWithHero(warrior));
            }
        }

        protected override void nextBossStage()
        {
            if (current_stage == 1)
            {
                base.nextBossStage();
                CommonIncludes.getChildGameObject(multi_marker, "stage1_icons").SetActive(false);
                CommonIncludes.getChildGameObject(multi_marker, "stage2_icons").SetActive(true);
            }
            else
            {
                multi_marker.SetActive(false);
                HitEnemy(-1f);
            }
        }

        IEnumerator fightWithHero(CWorker warrior)
        {
        	CLevelController.Instance.EnoughAndConsiderPrice(new ResourceList(need_res_type, 1));
            yield return new WaitForSeconds(7);
            // Child names follow the remaining count: with need_res_count 3 the icon "sword3" is
            // recolored, then the count drops to 2.
            CommonIncludes.getChildGameObject(multi_marker, "sword" + need_res_count).GetComponent<SpriteRenderer>().color = CommonIncludes.ConvertColor(255, 255, 255, 100);
            need_res_count--;

            freeMercenaries();
            yield break;
        }

        protected override bool hasNextStage()
        {
        	return need_res_count > 0;
        }

        protected override CUniversalObject searchStaticTarget()
        {
        	// Candidates are food fields not already in the "dust" stage whose road from
        	// LastRoadPoint isRoadDanger does not flag (any result of 0 or more excludes it); one
        	// is picked at random, or null when none remain.
        	List<CUniversalObject> objects = CLevelController.Instance.objects_list.FindAll(obj => obj.Name == "food_field");
        	objects.RemoveAll(obj => obj.config.getCurrentStage().StageName == "dust");
        	objects.RemoveAll(obj => CWaypoins.Instance.isRoadDanger(LastRoadPoint, obj.place_pos) >= 0);
        	return objects.Count > 0 ? objects[Random.Range(0, objects.Count)] : null;
        }

        protected override IEnumerator breakStaticTarget()
        {
            static_pause_enable = true;
            yield return new WaitForSeconds(0.5f);

            CUnitController.Instance.removeWorkerTarget(static_target, false);
            static_target.resetObject();
            static_target.config.setStageByName("reset");
            static_target.finishWorking();

            if (!broken_objects.Contains(static_target))
            {
                broken_objects.Add(static_target);
            }
            static_target = null;
            yield return new WaitForSeconds(8f);
            // Walking resumes after the 8-second pause only when no warrior is engaged; otherwise
            // the coroutine ends with static_pause_enable still set.
            if (getActiveWarriorsCount() > 0) yield break;
            StateMashine.SetTrigger(CEnemy.trigerGo);
            Arrived();
            static_pause_enable = false;
            yield break;
        }

        protected override IEnumerator destroyEnemy()
        {
            print("broken_objects: " + broken_objects.Count);

            // The award needs at most four distinct broken fields, e.g. 4 qualifies and 5 does
            // not.
            if(broken_objects.Count <= 4)
            	CInGameAwards.Instance.addProgress("gold_boss");

            StartCoroutine(base.destroyEnemy());
            yield break;
        }
    }
}
