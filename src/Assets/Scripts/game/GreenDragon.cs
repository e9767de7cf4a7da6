/*
 * The dragon's attack freezes visible workers in the attack zone into ice blocks, then switches
 * places[2] between places[0] and places[1]. The confuse coroutine confuses a list of workers and
 * frees them again after 15 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game {
    public class GreenDragon : Dragon {
        public CUniversalObject iceblock_prefab;

        protected new void Start() {
            base.Start();
        }

        protected override void attack(Collider2D collider) {
            List<CWorker> workers = CUnitController.Instance.getWorkersInZone(collider);
            foreach (var worker in workers) {
                // Workers that are already frozen, hidden or refuse capture are skipped.
                if (!worker.GetComponent<WorkerIceBlock>() && worker.isVisible() && worker.takeCaptiveMe()) {
                    worker.gameObject.AddComponent<WorkerIceBlock>().createIceBlockObject(iceblock_prefab, 15);
                }
            }

            // Dragon change place when he attack
            if (places[2] == places[1]) {
                places[2] = places[0];
            } else {
                places[2] = places[1];
            }
        }

        IEnumerator confuseBy15Second(List<CWorker> workers) {
            foreach (var unit in workers) {
                unit.confuseMe();
            }

            yield return new WaitForSeconds(15);

            foreach (var unit in workers) {
                unit.liberateMe();
            }
        }
    }
}
