/*
 * Switches this altar's press_stage price between a one-unit weather_sprite price and its
 * configured price; the configured price applies only while CLevelTiming's DayOrNight is false.
 */
using UnityEngine;

namespace game
{
	public class DragonAltar : MonoBehaviour 
	{
		public Sprite weather_sprite;

		CUniversalObject uni_object;

		ResourceList default_price;
		ResourceList pause_price;

		Stage stage;

		bool init_pause = true;
		bool altar_active;

		void Start()
		{
			uni_object = gameObject.GetComponent<CUniversalObject>();
			if(!uni_object)
			{
				GameObject.Destroy(this);
				return;
			}
			
			pause_price = new ResourceList(weather_sprite, 1);
			stage = uni_object.config.getStageByName("press_stage");
			// The configured price is captured in a deferred callback, and init_pause keeps Update
			// idle until default_price has been stored.
			StartCoroutine(CommonIncludes.doAfterSeconds(0f, ()=> 
			{
				default_price = stage.Need.Resources.Copy();
				stage.Need.Resources = pause_price;
				init_pause = false;
			}));
		}	
		
		void Update() 
		{
			if(init_pause) return;

			if(altar_active && CLevelTiming.Instance.DayOrNight)
			{
				altar_active = false;
				stage.Need.Resources = pause_price;
			}
			else if(!altar_active && !CLevelTiming.Instance.DayOrNight)
			{
				altar_active = true;
				// A fresh copy is handed over each time, so default_price itself is never given to
				// the stage.
				stage.Need.Resources = default_price.Copy();
			}
		}

		public void resetWeather()
		{
			CLevelTiming.Instance.resetWeather();
		}
	}
}
