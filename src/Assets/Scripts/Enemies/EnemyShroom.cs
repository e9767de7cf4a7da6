/*
 * Drives an enemy that appears at its first waypoint with a birth animation and slows nearby
 * workers with dust. enableCustomMove starts the working animation and an endless showDust loop:
 * every 5 seconds the loop slows the workers in DustZone for 10 seconds. startFight ends the loop
 * with StopAllCoroutines. On death it fades out over 3 seconds, then restores its colors and
 * shadows before calling CEnemyController.destroyEnemy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
    public class EnemyShroom : CEnemy
    {
        public Collider DustZone;
        public ParticleSystem Dust;
        List<SkinnedMeshRenderer> skin_rends;
        List<Material> all_materials;

        void Awake()
        {
            skin_rends = new List<SkinnedMeshRenderer>(gameObject.GetComponentsInChildren<SkinnedMeshRenderer>());
            all_materials = new List<Material>();
            skin_rends.ForEach(r => all_materials.AddRange(r.materials));
        }

        public override bool activateEnemy()
        {
            Vector3 pos = CWaypoins.Instance.getPoint(movePositions[0]).position;
            setCurrentPosition(pos);
            setVisible(true);
            StateMashine.Play("birth");
            // Base activation runs 1 second after the birth animation starts.
            StartCoroutine(CommonIncludes.doAfterSeconds(1f, () =>
            {
                StateMashine.SetTrigger("ResetWorkingLayer");
                base.activateEnemy();
            }));

            return true;
        }

        public override void addAwardsProgress(E_PEOPLE_TYPE war_type)
        {
            CInGameAwards.Instance.addProgress("shroom");
        }

        protected override bool enableCustomMove()
        {
            StartCoroutine(showDust());
            StateMashine.SetTrigger(CEnemy.trigerWork);
            return true;
        }

        IEnumerator showDust()
        {
            while (true)
            {
                yield return new WaitForSeconds(5);
                CSoundManager.StartSound(this, audioSource, work_enemy, 0.0f);
                Dust.Play();
                // The collider is switched on only while it is read, because Unity reports empty
                // bounds for a disabled collider.
                DustZone.enabled = true;
                List<CWorker> workers = CUnitController.Instance.getWorkersInZone(DustZone.bounds, true);
                DustZone.enabled = false;
                print("SHOW DUST " + workers.Count);
                float currentSpeed = CUnitController.Instance.default_speed;
                int deltaSpeed = 2;
                foreach (CWorker w in workers)
                {
                    w.setEffectByName("slow_particle");
                    // Workers drop to default_speed minus 2, so 5 becomes 3. The restore runs as
                    // the worker's own coroutine, so it still fires after the shroom stops its
                    // coroutines. It restores default_speed, not the worker's earlier speed.
                    w.setSpeed(currentSpeed - deltaSpeed);
                    w.StartCoroutine(CommonIncludes.doAfterSeconds(10, () =>
                    {
                        w.setSpeed(CUnitController.Instance.default_speed);
                        w.setEffectByName("slow_particle", false);
                    }));
                }
            }

        }

        public override void startFight(CWorker warrior)
        {
            // Also ends the showDust loop, which never stops on its own.
            StopAllCoroutines();
            base.startFight(warrior);
        }

        protected override IEnumerator destroyEnemy()
        {
            
            radar_zone.enabled = false;
            click_zone.enabled = false;
            CSoundManager.StartSound(this, audioSource, kill_enemy, 0.0f);

            yield return new WaitForEndOfFrame();


            // Fades every material's alpha from 1 to 0 over 3 seconds. Afterwards the colors are
            // reset to opaque white and shadows turned back on before the controller takes the
            // enemy.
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

    }
}
