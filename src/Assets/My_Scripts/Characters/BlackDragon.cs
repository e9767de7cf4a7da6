/*
 * Dragon whose attack breaks each YankeeBuilding whose position lies inside the attack collider,
 * after clearing that building's workers and worker targets. It then scares each visible,
 * not-yet-scared worker inside the collider's bounds for 15 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
public class BlackDragon : Dragon
{
	protected new void Start ()
    {
        base.Start();
    }

    protected override void attack(Collider2D collider)
    {
        List<CUniversalObject> uni_list = CLevelController.Instance.objects_list.FindAll(
            obj => obj.GetComponent<YankeeBuilding>());

        foreach (CUniversalObject _obj in uni_list)
        {
            if (collider.OverlapPoint(_obj.transform.position))
            {
                _obj.gameObject.GetComponent<YankeeBuilding>().resetAllWorkers();
                CUnitController.Instance.removeWorkerTarget(_obj, true);
                _obj.gameObject.GetComponent<UpgradeBuilding>().breakBuilding();
            }
        }

        List<CWorker> workers_list = CUnitController.Instance.getWorkersInZone(collider.bounds, true);
        // Skipping workers that are already scared keeps their current scare from being restarted.
        workers_list.RemoveAll(w => w.isWorkerScary() || !w.isVisible());

        workers_list.ForEach(delegate (CWorker w) {
            w.GetComponent<CWorker>().ScareMe(null, 0, 15f, false);
        });
    }
}
}
