/*
 * Drives an enemy that walks to a randomly chosen building, moves inside it and works there until
 * killed. The static occupied_buildings list is shared by all mummies: a building is added when a
 * mummy activates and removed when it dies, so two mummies never pick the same one. activateEnemy
 * finds the target, enableCustomMove walks there, and Arrived calls startWorking, which clears the
 * building's workers and disables the radar and click zones. Only mercenaries can attack it, and
 * on death it fades out before handing itself to CEnemyController.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class EnemyMummy : CEnemy
    {
        /// <summary>
        /// Set the first time any mummy starts working in a building; shared across all instances.
        /// </summary>
        public static bool OccupiedFirstBuilding { get; private set; }

        static List<CUniversalObject> occupied_buildings = new List<CUniversalObject>();
        private CUniversalObject target;
        public Sprite first_mummy;
        private bool walk_state = true;
        List<SkinnedMeshRenderer> skin_rends;
        /// <summary>
        /// Renderer.materials returns per-renderer instances, so fading these colors affects only
        /// this mummy.
        /// </summary>
        List<Material> all_materials;

        void Awake()
        {
            skin_rends = new List<SkinnedMeshRenderer>(gameObject.GetComponentsInChildren<SkinnedMeshRenderer>());
            all_materials = new List<Material>();
            skin_rends.ForEach(r => all_materials.AddRange(r.materials));
        }

        public override bool activateEnemy()
        {
            target = searchTarget();
            // When no building qualifies, the search is retried through CommonIncludes.whenDo, and
            // true is returned at once even though activation happens later.
            if (target)
            {
                occupied_buildings.Add(target);
                CLevelController.Instance.AddHidenResources(first_mummy, 1);
                return base.activateEnemy();
            }
            StartCoroutine(CommonIncludes.whenDo(() =>
            {
                target = searchTarget();
                return target != null;
            }, () =>
            {
                base.activateEnemy();
                occupied_buildings.Add(target);
                CLevelController.Instance.AddHidenResources(first_mummy, 1);

            }, 2));

            return true;
        }

        private CUniversalObject searchTarget()
        {
            List<CUniversalObject> objects = CLevelController.Instance.objects_list.FindAll(obj => obj.GetComponent<YankeeBuilding>());
            objects.RemoveAll(b => b.GetComponent<UpgradeBuilding>().Upgrade < 0);
            objects.RemoveAll(b => occupied_buildings.Contains(b));
            // Keeps buildings whose Upgrade is 0 or more, that no other mummy holds, and whose
            // road from the first waypoint isRoadDanger does not flag; picks one at random.
            objects.RemoveAll(b => CWaypoins.Instance.isRoadDanger(movePositions[0], b.place_pos) >= 0);
            return objects.Count > 0 ? objects[Random.Range(0, objects.Count)] : null;
        }


        protected override bool enableCustomMove()
        {
            moveTo(target.getPlacePos());
            return true;
        }

        protected override void Arrived()
        {
            // custom_enemy_move means the walk was toward the building, so arriving starts work
            // instead of the normal arrival logic.
            if (!custom_enemy_move) base.Arrived();
            else startWorking();
        }

        private void startWorking()
        {
            OccupiedFirstBuilding = true;
            YankeeBuilding y_b = target.gameObject.GetComponent<YankeeBuilding>();
            y_b.resetAllWorkers();
            y_b.occupyBuilding(this);
            radar_zone.enabled = false;
            click_zone.enabled = false;
            nextDirection(transform.position - new Vector3(0, 1f), false);
            // Sets z to 1000 while the mummy is inside; destroyEnemy restores the normal depth
            // from getZpos.
            transform.position = new Vector3(transform.position.x, transform.position.y, 1000);
            StateMashine.SetTrigger(CEnemy.trigerFight);
            setTarget(false, null);
            walk_state = false;
            CSoundManager.StartSound(this, audioSource, work_enemy, 0.0f);
        }

        public override bool isFreedom()
        {
            // A working mummy is never reported free, whatever the base state says.
            return walk_state && base.isFreedom();
        }

        protected override IEnumerator destroyEnemy()
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, getZpos());
            // Releases the building in the shared list so another mummy can take it.
            occupied_buildings.Remove(target);
            target = null;
            walk_state = true;
            yield return new WaitForEndOfFrame();

            StartCoroutine(CommonIncludes.universalTimeLerp(1f, 0f, 3f, (v) =>
            {
                all_materials.ForEach(m =>
                {
                    m.color = new UnityEngine.Color(1f, 1f, 1f, v);
                });

            }));

            skin_rends.ForEach(s => s.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off);
            yield return new WaitForSeconds(3);
        StateMashine.SetTrigger(CEnemy.trigerStop);
            setVisible(false);
            all_materials.ForEach(m =>
            {
                m.color = new UnityEngine.Color(1f, 1f, 1f, 1f);
            });
            
            skin_rends.ForEach(s => s.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On);
            CEnemyController.Instance.destroyEnemy(this);
        }


        protected void OnMouseUp()
        {
            if (!isAlive() || !isVisible()) return;
            CLevelController.Instance.block_object_click = true;
            List<CWorker> mercenaries = CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_MERCENARY);
            // Once a mercenary is assigned, further clicks are ignored. The first mercenary whose
            // weapon accepts the mummy shows the marker; if none accepts it, the marker is hidden.
            if (mercenaries.Count == 0 || target_setted) return;
            foreach (CWorker m in mercenaries)
            {
                FightingWeapon weapon = m.GetComponent<FightingWeapon>();
                target_setted = weapon.addTargetEnemy(this, true);

                if (target_setted)
                {
                    if (marker) marker.SetActive(true);
                    return;
                }
            }
            if (marker) marker.SetActive(false);
        }

        public override bool checkWarriorType(E_PEOPLE_TYPE w_type)
        {
            return (w_type == E_PEOPLE_TYPE.E_MERCENARY);
        }

        public override bool isTargetSetted(E_PEOPLE_TYPE w_type = E_PEOPLE_TYPE.E_HERO)
        {
            return target_setted;
        }
    }
}
