/*
 * Kills all enemies through CEnemyController when enableAltar is called, passing
 * reset_enemies_respawn on. If weather_sprite is set, the press_stage price also switches between
 * a one-unit weather_sprite price and the configured price, which applies only while DayOrNight is
 * true.
 */
using UnityEngine;

namespace game
{
	public class KillAllEnemies : MonoBehaviour 
	{
		private ResourceList default_price;
		private ResourceList pause_price;
		private Stage stage;
		
		private bool altar_active = false;
		private bool init_pause = true;

		public bool reset_enemies_respawn;
		public Sprite weather_sprite;

		public KillAllEnemies() {}
		void Start()
		{
		    CUniversalObject uni_object = gameObject.GetComponent<CUniversalObject>();
			if(!uni_object)
			{
				GameObject.Destroy(this);
				return;
			}
			
			// With no weather_sprite, stage and both prices stay null and Update does nothing, so
			// the configured price never changes.
			if(weather_sprite != null)
			{
				pause_price = new ResourceList(weather_sprite, 1);
				stage = uni_object.config.getStageByName("press_stage");
				StartCoroutine(CommonIncludes.doAfterSeconds(0f, ()=> 
				{
					default_price = stage.Need.Resources.Copy();
					stage.Need.Resources = pause_price;
					init_pause = false;
				}));
			}
		}
	
		public void enableAltar()
		{
			if(CEnemyController.Instance) 
                CEnemyController.Instance.killAll(reset_enemies_respawn);		
		}	
		
		void Update() 
		{
			if(weather_sprite != null)
			{
				if(init_pause) return;

				if(altar_active && !CLevelTiming.Instance.DayOrNight)
				{
					altar_active = false;
					stage.Need.Resources = pause_price;
				}
				else if(!altar_active && CLevelTiming.Instance.DayOrNight)
				{
					altar_active = true;
					stage.Need.Resources = default_price.Copy();
				}
			}
		}
	}
}
