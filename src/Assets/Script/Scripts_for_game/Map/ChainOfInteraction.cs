/*
 * Invokes a list of UnityEvents in order with a delay before each one, optionally looping. Start
 * pads missing delays with 1 and rescales them so they sum to FullTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ChainOfInteraction : MonoBehaviour
{
	public bool IsLoop;
	public UnityEvent[] Interactions;
	
	public float[] Times;
	public float FullTime = 1;

	private Coroutine chain;
	
	void Start()
	{
		if (Interactions.Length <= 0)
		{
			return;
		}

		if (Times.Length < Interactions.Length)
		{
			float[] newTimes = new float[Interactions.Length];
			Times.CopyTo(newTimes, 0);
			
			for(int i = Times.Length; i< Interactions.Length; i++)
			{
				newTimes[i] = 1;
			}
			Times = newTimes;
		}

		float fullDeltaTime = 0;
		for(int i=0; i<Interactions.Length; i++)
		{
			fullDeltaTime += Times[i];
		}

		if(fullDeltaTime < float.Epsilon)
		{
			return;
		}

		// For example, Times [1,3] with FullTime 2 become [0.5,1.5]; if all delays are near zero
		// they are left unscaled.
		float coef = FullTime/fullDeltaTime;
		for(int i=0; i<Interactions.Length; i++)
		{
			Times[i]	*= coef;
		}
	}

	public void StartInteraction()
	{
		StopInteraction();
		chain = StartCoroutine(startChain());
	}

	public void JustRunAll()
	{
		foreach(UnityEvent e in Interactions)
		{
			e.Invoke();
		}
	}

	public void StopInteraction()
	{
		if(chain == null)
		{
			return;
		}
		StopCoroutine(chain);
	}
	
	IEnumerator startChain()
	{
		do
		{
			bool waited = false;
			for(int i=0; i<Interactions.Length; i++)
			{
				if(Times[i] > float.Epsilon)
				{
					waited = true;
					yield return new WaitForSeconds(Times[i]);
				}
				Interactions[i].Invoke();
			}
			// A pass with no delays still yields one frame, so a looping chain can't run endlessly
			// inside a single frame.
			if(!waited)
			{
				yield return null;
			}
		} while(IsLoop);
	}
}
