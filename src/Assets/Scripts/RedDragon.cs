/*
 * A dragon variant whose attack throws a fireball at a random "firerain" object in stage 1 inside
 * the attack collider. The fireball runs as a coroutine on the target object, moves from the
 * dragon's "Bone_007" bone to the target's "fire" child and then advances the target's stage.
 */
namespace game
{
	using System.Collections;
	using System.Collections.Generic;
    using UnityEngine;

    public class RedDragon : Dragon
	{
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
		/// <summary>
		/// This hides Dragon.Start and only forwards to it.
		/// </summary>
		protected void Start()
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
        {
			base.Start();
		}
		protected override void attack(Collider2D collider)
		{
			// Only "firerain" objects in stage 1 whose position lies inside the attack collider
			// qualify; with none, the attack does nothing.
			List<CUniversalObject> current_rain_list = CLevelController.Instance.objects_list.FindAll((o) => o.config.current_stage == 1 && 
                                                                                                            o.Name == "firerain" &&
                                                                                                            collider.OverlapPoint(o.transform.position));
			if (current_rain_list.Count <= 0)
			{
				return;
			}
			// The int overload of Random.Range excludes its maximum, so each list index is
			// possible.
			int rand = Random.Range(0, current_rain_list.Count);
			CUniversalObject current_rain = current_rain_list[rand];
			nextDirection(current_rain.transform.position, true);
			// Running the coroutine on the rain object ties the flight to that object's lifetime
			// rather than the dragon's.
			current_rain.StartCoroutine(fireballFly(current_rain));

		}
		private IEnumerator fireballFly(CUniversalObject firerain)
		{
			Transform fireBall = firerain.transform.Find("fireball");
			fireBall.GetComponent<ParticleSystem>().Play();

			Vector3 startPoint = gameObject.transform.Find("image").Find("Bone_007").position;
			Vector3 endPoint = firerain.transform.Find("fire").position;
			float speed = 10;
			// t falls from 1 to 0 at speed divided by distance per second, so the flight lasts
			// distance / 10 seconds. Example: a 5-unit distance gives t_cof 2 and a 0.5 s flight.
			float t_cof = speed / (endPoint - startPoint).magnitude;
			float t = 1.0f;
			while (t > 0.0f)
			{
				// Lerp arguments are end then start, so t = 1 is the bone and t = 0 is the target.
				fireBall.position = Vector3.Lerp(endPoint, startPoint, t);
				t -= Time.deltaTime * t_cof;
				yield return null;
			}
			// The position is set exactly to the end, because the last step can overshoot t = 0.
			fireBall.position = endPoint;
			fireBall.GetComponent<ParticleSystem>().Stop();
			firerain.GoToNextStage();
		}
	}
}
