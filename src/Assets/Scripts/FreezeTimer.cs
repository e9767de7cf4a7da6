/*
 * Using the inventory item with sprite res pauses level timing for timer seconds and adds
 * sandglass award progress; reusing it while paused restarts the countdown.
 */
using UnityEngine;

namespace game
{
	public class FreezeTimer : MonoBehaviour
	{
		public Sprite res;
		public AudioClip activate_sound;
		public float timer = 15f;

		private void Start()
		{
			InventoryEvents.addDelegate(res, freeze);	
		}

		public void freeze()
		{
			StopAllCoroutines();
			CLevelTiming.Instance.setFreezePause(true);
			StartCoroutine(CommonIncludes.doAfterSeconds(timer, () =>
			{
				CLevelTiming.Instance.setFreezePause(false);
			}));
			CInGameAwards.Instance.addProgress("sandglass", 1);
		}
	}
}
