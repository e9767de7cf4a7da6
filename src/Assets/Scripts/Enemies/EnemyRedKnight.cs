/*
 * Drives a two-stage boss that sets off fire-rain objects on its way and counts them. Start adds a
 * FightingWeapon to the wife worker, so in stage 2 a click with at least one unit of need_res_type
 * in stock targets the boss with her weapon. startFight then runs fightWithHero, which spends up
 * to 1000 of that resource, shows rain for 7 seconds, dims a sword icon and lowers need_res_count
 * until hasNextStage is false. Stage 1 is left to EnemyBoss. On death the award needs exactly ten
 * fires, and the end-level dialog opens 5 seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class EnemyRedKnight : EnemyBoss
    {
        int fires_count = 0;

        protected void Start()
        {
            base.Start();
            // Adds the weapon 0.1 seconds after Start rather than at once; the stage 2 branch of
            // OnMouseUp relies on the wife having this component.
            StartCoroutine(CommonIncludes.doAfterSeconds(0.1f, delegate {
                CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_WIFE).gameObject.AddComponent<FightingWeapon>();
            }));
        }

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
                bool enough = CLevelController.Instance.EnoughResource(need_res_type, 1);
                if (enough)
                {
                    FightingWeapon weapon = CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_WIFE).GetComponent<FightingWeapon>();
                    bool isNew = weapon.addTargetEnemy(this, true);
                    if (isNew)
                    {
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
            int inventory_count = CLevelController.Instance.getInventoryObjectCount(need_res_type);
            // Spends the whole stock capped at 1000, although the click required only one unit:
            // 1500 in inventory spends 1000, and 40 spends 40.
            CLevelController.Instance.EnoughAndConsiderPrice(new ResourceList(need_res_type, Mathf.Min(inventory_count, 1000)));
            CommonIncludes.getChildGameObject(multi_marker, "rain").SetActive(true);
            yield return new WaitForSeconds(7);
            CommonIncludes.getChildGameObject(multi_marker, "rain").SetActive(false);
            // With need_res_count 2 the icon "sword2" is recolored and the count becomes 1; at 0,
            // hasNextStage reports no further stage.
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
            List<CUniversalObject> objects = CLevelController.Instance.objects_list.FindAll(obj => obj.Name == "firerain");
            // Skips fire-rain objects already in the "active" stage and those whose road from
            // LastRoadPoint isRoadDanger flags; picks one at random, or null.
            objects.RemoveAll(obj => obj.config.getCurrentStage().StageName == "active");
            objects.RemoveAll(obj => CWaypoins.Instance.isRoadDanger(LastRoadPoint, obj.place_pos) >= 0);
            return objects.Count > 0 ? objects[Random.Range(0, objects.Count)] : null;
        }

        protected override IEnumerator breakStaticTarget()
        {
            static_pause_enable = true;
            yield return new WaitForSeconds(0.5f);
            CUnitController.Instance.removeWorkerTarget(static_target, false);
            static_target.resetObject();
            static_target.finishWorking();
            static_target = null;

            fires_count++;

            yield return new WaitForSeconds(1);
            // Walking resumes after the 1-second pause only when no warrior is engaged.
            if (getActiveWarriorsCount() > 0) yield break;
            StateMashine.SetTrigger(CEnemy.trigerGo);
            Arrived();
            static_pause_enable = false;
            yield break;
        }

        protected override IEnumerator destroyEnemy()
        {
            // The count must match exactly: nine or eleven fires give no award.
            if (fires_count == 10)
            {
                CInGameAwards.Instance.addProgress("red_boss");
            }

            StartCoroutine(CommonIncludes.doAfterSeconds(5, () => CLevelController.Instance.gameObject.GetComponent<CDialog>().showEndLevelDialog()));

            StartCoroutine(base.destroyEnemy());
            yield break;
        }
    }
}
