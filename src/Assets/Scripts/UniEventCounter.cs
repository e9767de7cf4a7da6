/*
 * Fires MainEvent when MiniEventComplete calls reach MiniEventCount, and again on each later call,
 * as nothing resets the count.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
	public class UniEventCounter : MonoBehaviour
	{
		public UnityEvent MainEvent;
		
		public int MiniEventCount = 1;
		private int currentEventCount = 0;
		
		public void MiniEventComplete()
		{
			currentEventCount++;
			
			if(currentEventCount >= MiniEventCount)
				MainEvent.Invoke();
		}
	}
}
