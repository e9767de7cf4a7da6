/*
 * Runs a three-stage boss fight. In stage 1, clicks and bubbles go to the base boss behaviour. In
 * stage 2, each click spends one unit of a resource to send the hero at the knight, and each
 * finished fight takes one off need_res_count. When that count reaches zero, the knight moves to
 * stage 3, where only altar spells can hurt it. Between fights it picks a random reachable
 * upgraded building or active tree, and after a short delay it breaks the building or advances the
 * tree.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game {
    
    public class EnemyBlackKnight : EnemyBoss {

        override protected void showBubble() {
            // Stages 1 and 2 use the base bubble; stage 3 and later show a bubble with boss_name
            // at the bubble_pos anchor.
            if (current_stage < 3)
                base.showBubble();
            else
                CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo(boss_name, bubble_pos.transform.position), 0f);
        }

        protected void OnMouseUp() {
            if (!isAlive() || !isVisible())
                return;
            // Stops the click from also reaching objects under the knight.
            CLevelController.Instance.block_object_click = true;
            if (current_stage == 1)
                base.OnMouseUp();
            else if (current_stage == 2) {
                // Stage 2 clicks need one unit of need_res_type; without it the click does
                // nothing.
                bool enough = CLevelController.Instance.EnoughResource(need_res_type, 1);
                if (enough) {
                    // addTargetEnemy reports whether the knight is a new target for the hero's
                    // weapon, so a repeat click does not show the marker again.
                    bool isNew = CUnitController.Instance.getWorkerByType(E_PEOPLE_TYPE.E_HERO).GetComponent<FightingWeapon>().addTargetEnemy(this, true);
                    if (isNew)
                        showMarker();
                }
            }
        }

        public override void startFight(CWorker warrior) {
            base.startFight(warrior);

            // Only stage 2 fights consume resources and count down need_res_count.
            if (current_stage == 2)
                StartCoroutine(fightWithHero(warrior));
        }

        override protected void nextBossStage() {
            if (current_stage == 1) {
                CommonIncludes.getChildGameObject(multi_marker, "stage1_icons").SetActive(false);
                CommonIncludes.getChildGameObject(multi_marker, "stage2_icons").SetActive(true);
            }
            else if (current_stage == 2) {
                CommonIncludes.getChildGameObject(multi_marker, "stage2_icons").SetActive(false);
                CommonIncludes.getChildGameObject(multi_marker, "stage3_icons").SetActive(true);
                // From stage 3 on, only altar spells can damage the knight.
                immune_type = IMMUNE_TYPE.ONLY_ALTAR_SPELL;
            } else {
                multi_marker.SetActive(false);
                // Runs when leaving stage 3 or later: the stage marker is hidden and HitEnemy gets
                // -1.
                HitEnemy(-1f);
            }

            base.nextBossStage();
        }

        override protected bool hasNextStage() {
            // The stage 2 to 3 change happens here once every fight is done; the method still
            // returns true in every stage.
            if (current_stage == 2 && need_res_count == 0)
                nextBossStage();
            return true;
        }

        IEnumerator fightWithHero(CWorker warrior) {
            // The resource is charged when the fight starts, not when the click is made.
            CLevelController.Instance.EnoughAndConsiderPrice(new ResourceList(need_res_type, 1));
            yield return new WaitForSeconds(7f);
            // The icon is found by the current count, such as "sword3" when need_res_count is 3,
            // and is dimmed to alpha 100 before the count drops to 2.
            CommonIncludes.getChildGameObject(multi_marker, "sword" + need_res_count).GetComponent<SpriteRenderer>().color = CommonIncludes.ConvertColor(255, 255, 255, 100);
            need_res_count--;
            freeMercenaries();
        }

        override protected CUniversalObject searchStaticTarget() {
            // Candidate targets are buildings with a YankeeBuilding component, minus those whose
            // Upgrade is -1.
            List<CUniversalObject> objects_list = CLevelController.Instance.objects_list.FindAll(obj => obj.GetComponent<YankeeBuilding>());
            objects_list.RemoveAll(b => b.GetComponent<UpgradeBuilding>().Upgrade == -1);
            List<CUniversalObject> trees = CLevelController.Instance.objects_list.FindAll(obj => obj.Name == "tree");
            // Only trees whose stage is named "active" can be broken.
            trees.RemoveAll(t => t.config.getCurrentStage().StageName != "active");
            objects_list.AddRange(trees);
            // Targets the hero cannot walk to are dropped, so the hero can always answer an
            // attack; if none are left the result is null.
            objects_list.RemoveAll(b => !CUnitController.Instance.UnitCanCome(b.place_pos, E_PEOPLE_TYPE.E_HERO));

            return objects_list.Count > 0 ? objects_list[Random.Range(0, objects_list.Count)] : null;
        }

        override protected IEnumerator breakStaticTarget() {
            static_pause_enable = true;
            // The knight lingers 1.5 s at a tree and 4 s at a building before damaging it.
            float aggro_timer = static_target.Name == "tree" ? 1.5f : 4f;
            yield return new WaitForSeconds(aggro_timer);
            // If warriors are now fighting the knight, or the target is gone, nothing is damaged.
            if (getActiveWarriorsCount() > 0 || static_target == null)
                yield break;
            
            if (static_target.Name == "tree") {
                // The stage is checked again because the tree may have left the "active" stage
                // during the wait.
                if (static_target.config.getCurrentStage().StageName == "active")
                    static_target.GoToNextStage();
            } else {
                // Workers are removed before the building is broken.
                static_target.gameObject.GetComponent<YankeeBuilding>().resetAllWorkers();
                static_target.gameObject.GetComponent<UpgradeBuilding>().breakBuilding();
            }

            static_target = null;
            // Clearing the target and calling Arrived sends the knight back to its normal
            // movement.
            StateMashine.SetTrigger(trigerGo);
            Arrived();
            static_pause_enable = false;
        }
    }
}
