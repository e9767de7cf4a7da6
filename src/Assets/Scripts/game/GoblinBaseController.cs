/*
 * Holds captured workers at a goblin base and sets the price to free them on the base's current
 * stage. addWorker records each captive as a hidden resource and updates the stage's needed
 * resources. freeWorkers runs liberateAll, which flies each captive to the castle point 0.3 s
 * apart and then empties the list. While liberate_in_process is set, captives added during a
 * release are recorded but leave the stage unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class GoblinBaseController : MonoBehaviour
    {
        public Sprite freedom_sprite;
        public SpriteRenderer worker_icon;
        public float freedom_price = 60;
        public Sprite captive_res;

        private CUniversalObject uni_object;
        private List<CWorker> workers;
        bool liberate_in_process;

        private void Start() {
            uni_object = gameObject.GetComponent<CUniversalObject>();
            if (!uni_object) {
                // Without a CUniversalObject there is no stage to price, so the component removes
                // itself.
                Destroy(this);
                return;
            }

            workers = new List<CWorker>();
        }

        public void addWorker(CWorker _worker) {
            CLevelController.Instance.AddHidenResources(captive_res, 1);
            workers.Add(_worker);
            _worker.resetRoad();
            CLevelController.Instance.EnoughAndConsiderPrice(new ResourceList(_worker.GetComponent<SpriteRenderer>().sprite, 1));
            if (liberate_in_process) {
                return;
            }
            uni_object.config.getCurrentStage().not_press = false;
            // When the base holds as many captives as there are workers of type E_WORKER, the
            // needed resources are cleared. Otherwise the freedom price is added only while the
            // list is empty, so it is not stacked per captive.
            if (workers.Count == CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER).Count) {
                uni_object.config.getCurrentStage().Need.Resources.Clear();
            } else if (uni_object.config.getCurrentStage().Need.Resources.isEmpy()) {
                uni_object.config.getCurrentStage().Need.Resources.AddResource(freedom_sprite, (int)freedom_price);
            }
            worker_icon.enabled = true;
        }

        public void freeWorkers() {
            StartCoroutine(liberateAll());
        }

        private IEnumerator liberateAll() {
            liberate_in_process = true;
            uni_object.config.getCurrentStage().Need.Resources.Remove(freedom_sprite);
            uni_object.config.getCurrentStage().not_press = true;
            worker_icon.enabled = false;
            for (int i = 0; i < workers.Count; i++) {
                // Releases overlap. Each flight takes 2 s and the next one starts 0.3 s later, so
                // with four captives the last one lands about 2.9 s after the first one leaves.
                StartCoroutine(liberateSingle(workers[i]));
                yield return new WaitForSeconds(0.3f);
            }

            workers.Clear();
            liberate_in_process = false;
            yield break;
        }

        private IEnumerator liberateSingle(CWorker _worker) {
            CLevelController.Instance.AddResources(_worker.GetComponent<SpriteRenderer>().sprite, 1);

            Vector3 castle_pos = CWaypoins.Instance.getPoint(CUnitController.Instance.place_pos).position;
            Vector3 from_pos = _worker.transform.position;
            Vector3 from_rotation = _worker.transform.rotation.eulerAngles;
            _worker.setVisible(true);

            float elapsed_time = 0.0f;
            float fly_timer = 2.0f;

            while (elapsed_time < fly_timer) {
                elapsed_time += Time.deltaTime;
                Vector3 new_pos = Vector3.Lerp(from_pos, castle_pos, elapsed_time/fly_timer);
                _worker.setCurrentPosition(new_pos, -1.5f);

                // The worker spins 1500 degrees over the flight, a little over four turns, wrapped
                // into the range 0 to 360.
                float y_rotation = Mathf.Lerp(from_rotation.y, from_rotation.y + 1500, elapsed_time/fly_timer) % 360;
                _worker.transform.rotation = Quaternion.Euler(from_rotation.x, y_rotation, from_rotation.z);
                yield return new WaitForEndOfFrame();
            }

            // The worker ends facing its starting rotation and is placed on the castle point
            // without the -1.5 used during the flight.
            _worker.transform.rotation = Quaternion.Euler(from_rotation);
            _worker.setCurrentPosition(castle_pos);
            _worker.liberateMe();
            yield break;
        }
    }
}
