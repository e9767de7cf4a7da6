/*
 * Dragon that scares the workers inside its own collider's bounds on every frame, with a duration
 * of -1. Its attack takes every worker in the attack collider captive and encases each one that
 * has no ice block yet for 25 seconds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
public class BlueDragon : Dragon
{
    public CUniversalObject IceblockPrefab;
    Collider2D radarZone;

    protected new void Start ()
    {
        // The dragon's own collider is used as the radar zone that Update scans every frame.
        radarZone = GetComponent<Collider2D>();
        base.Start();
    }

    void Update()
    {
        CUnitController.Instance.getWorkersInZone(radarZone.bounds, true).ForEach(delegate (CWorker w)
        {
            w.ScareMe(null, 0, -1f, false);
        });
    }

    protected override void attack(Collider2D collider)
    {
        List<CUniversalObject> uni_list = CLevelController.Instance.objects_list.FindAll(delegate (CUniversalObject o) {
            return o.gameObject.activeSelf == true && o.Name == "icerain" && collider.OverlapPoint(o.transform.position);
        });

        List<CWorker> workers_list = CUnitController.Instance.getWorkersInZone(collider, true);

        foreach (CWorker w in workers_list)
        {
            w.takeCaptiveMe(null);

            // Adding the ice block only when none exists keeps repeated attacks from stacking
            // blocks on one worker.
            if (w.GetComponent<WorkerIceBlock>() == null)
            {
                w.gameObject.AddComponent<WorkerIceBlock>().createIceBlockObject(IceblockPrefab, 25, true);
            }
        }
    }
}
}
