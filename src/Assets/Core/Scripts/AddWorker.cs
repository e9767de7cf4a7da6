using UnityEngine;

namespace game
{
/// <summary>
/// Для мобильной версии. При клике на объект - отводит определённое количество рабочих к объекту.
/// </summary>
public class AddWorker:MonoBehaviour {
	/// <summary>
	/// Задержка в анимации появления очередного рабочего
	/// </summary>
	public float dance_timer = 1;
	/// <summary>
	/// Количество добавляемых рабочих по клику на объетк
	/// </summary>
	public int worker_count = 1;
	
	[SerializeField]
	CWorker WorkerPrefrab;
	
	public string anim_name;
	
	/// <summary>
	/// The first worker appears at once and worker i after i * (dance_timer + 0.2) seconds. For
	/// example, dance_timer 1 and worker_count 3 give 0, 1.2 and 2.4 s.
	/// </summary>
	public void add() {
		addNext();
		for (int i = 1; i < worker_count; i++) {
			StartCoroutine(CommonIncludes.doAfterSeconds(i * (dance_timer + 0.2f), delegate {
				addNext();
			}));
		}
	}
	
	private void addNext() {
		// With no prefab set, every call uses the CWorker on this same object, so no new worker is
		// created.
		CWorker tmp_worker = WorkerPrefrab != null? GameObject.Instantiate(WorkerPrefrab): GetComponent<CWorker>();
		if (gameObject.GetComponent<CUniversalObject>()) {
			// For a CUniversalObject, the worker is placed on the waypoint nearest its child
			// "offset_point", which must exist.
			int point_index = CWaypoins.Instance.getNearPoint(CommonIncludes.getChildGameObject(gameObject, "offset_point").transform.position, false);			
			tmp_worker.setCurrentPosition(CWaypoins.Instance.getPoint(point_index).position);
		} else {
			tmp_worker.setCurrentPosition(transform.position);
		}
		
		tmp_worker.isInactive = true;
		
		// The work animation is set 0.1 s after spawning.
		StartCoroutine(CommonIncludes.doAfterSeconds(0.1f, delegate {
			tmp_worker.SetWorkAnimation(anim_name);
		}));
		
		tmp_worker.addWorkerAfterTimer(dance_timer);
	}
	
	public void setWorkerCount(int _new_count) {
		worker_count = _new_count;
	}
	
}


}
