/*
 * Finishes the current work of each level object named evil_flower whose config is at stage index
 * 2.
 */
using System.Collections.Generic;
using UnityEngine;
using game;

public class EvilFlowersReanimator : MonoBehaviour
{
    public void Reanimate()
    {
        List<CUniversalObject> filtered = CLevelController.Instance.objects_list.FindAll(obj => obj.Name == "evil_flower" && obj.config.current_stage == 2);

        foreach(CUniversalObject o in filtered)
        {
            o.finishWorking(null);
        }
    }
}
