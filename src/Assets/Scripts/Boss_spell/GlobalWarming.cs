/*
 * Freezes and thaws the YankeeBuildings under this object's parent. freeze shows the ice blocks,
 * clears each building and removes it as a target, hides its collider and canvas, and traps its
 * former workers in ice blocks. unFreeze reverses the building changes and sets stage 1's work
 * time. isFreeze turns repeated calls into no-ops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using game;
public class GlobalWarming : MonoBehaviour 
{
    public CUniversalObject IceblockPrefab;

	bool isFreeze;
	game.YankeeBuilding[] yankeeBuildings;
	void Start()
	{
		StartCoroutine(LateStart());
	}
	IEnumerator LateStart()
	{
		yield return new WaitForSeconds(.1f);
		// yankeeBuildings is null until this runs; unFreeze returns early before then because
		// isFreeze is still false.
		yankeeBuildings = transform.parent.gameObject.GetComponentsInChildren<game.YankeeBuilding>();
		freeze();
	}

	public void unFreeze()
	{
		if (!isFreeze) return;

		isFreeze = false;
		foreach (Animator anim in transform.Find("ice_blocks").GetComponentsInChildren<Animator>())
			anim.Play("hide");

		foreach (game.YankeeBuilding ybuilding in yankeeBuildings)
		{
			ybuilding.GetComponent<Collider2D>().enabled = true;
			ybuilding.transform.Find("canvas").gameObject.SetActive(true);
		}
		
		// Example: with 50 seconds left to the next night, stage 1 gets a work time of 60.
		GetComponent<game.CUniversalObject>().config.arr_stage[1].WorkTime = game.CLevelTiming.Instance.getSecondToNextNight() + 10;
	}
	public void freeze()
	{
		if (isFreeze) return;

		isFreeze = true;
		foreach (Animator anim in transform.Find("ice_blocks").GetComponentsInChildren<Animator>())
			anim.Play("show");

		List<game.CWorker> ws = new List<game.CWorker>();
		foreach (game.YankeeBuilding ybuilding in yankeeBuildings)
		{
			// Workers are read from the workplaces before resetAllWorkers runs; empty places give
			// null entries, which are skipped below.
			foreach (var place in ybuilding.workplaces)
				ws.Add(place.worker);
			ybuilding.resetAllWorkers();
			game.CUnitController.Instance.removeWorkerTarget(ybuilding.GetComponent<game.CUniversalObject>(), true);
			ybuilding.GetComponent<Collider2D>().enabled = false;
			ybuilding.transform.Find("canvas").gameObject.SetActive(false);
		}
		foreach (game.CWorker w in ws)
		{
			if (w == null) continue;
			
			w.takeCaptiveMe(null);
			if (!w.GetComponent<game.WorkerIceBlock>())
				w.gameObject.AddComponent<game.WorkerIceBlock>().createIceBlockObject( IceblockPrefab, 25f, true);
		}
	}
}
