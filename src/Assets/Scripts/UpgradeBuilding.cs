/*
 * Drives a building's upgrade levels on top of its CUniversalObject stage: incUpgrade raises the
 * level, then a coroutine rewrites the current stage's price, indicator and main image for the
 * next upgrade, or marks the building maxed out. breakBuilding undoes this, restoring the price
 * captured at Start, the original image frames and level -1. The level limit is the smaller of the
 * upgrades list size and the per-building count from CLevelConfig.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace game
{
	/// <summary>
	/// Price, replacement main-image sprite and work time for one upgrade level.
	/// </summary>
	[System.Serializable]
	public class UpgradeConfig
	{
		public ResourceList price;
		public Sprite new_main_image;
		public float new_work_time;
	}

	public class UpgradeBuilding : MonoBehaviour
	{
		public List<UpgradeConfig> upgrades;
		public List<Sprite> objective_images;
		public ResourceList default_price { get; private set; }
		public Sprite buildplace_objective;
		public Sprite max_upgr_objective;

		/// <summary>
		/// -1 means unbuilt; 0 and up index upgrades. Serialized so a save can carry the level into
		/// Start.
		/// </summary>
		[SerializeField]
		private int current_upgrade = -1;
		public int Upgrade { get { return current_upgrade; } }

		private CUniversalObject uni_object;
		private int upgrade_count;

		/// <summary>
		/// Sprite count of main_image before any upgrade sprites were added; breakBuilding trims
		/// back to it.
		/// </summary>
		private int default_main_image_frames;

		private Coroutine upgrade_routine;

		public GameObject stars_holder;

		private void Start()
		{
			uni_object = gameObject.GetComponent<CUniversalObject>();
			
			if(!uni_object || upgrades.Count == 0)
			{
				Destroy(this);
				return;
			}
			
			upgrade_count = getUpgradeCount(uni_object.Name);
			default_price = uni_object.config.getCurrentStage().Need.Resources;

			// Запоминаем количество дефолтных кадров
			var main_image = System.Array.Find(gameObject.GetComponentsInChildren<CImageHolder>(true), h => h.name == "main_image");

			if(main_image)
				default_main_image_frames = main_image.Sprites.Count;

			//Если загрузили сейв
			if(current_upgrade != -1)
				upgradeImmediately();
		}

		/// <summary>
		/// Unknown names, or no CLevelConfig, give 0: the building can then be built once (-1 &lt;
		/// 0), but setUpgradeParameters at once treats level 0 as the maximum.
		/// </summary>
		private int getUpgradeCount(string building_name)
		{
			if(CLevelConfig.Instance)
			{
				if(building_name == "house")
					return CLevelConfig.Instance.house_upgrade_count;
				else if(building_name == "mill")
					return CLevelConfig.Instance.food_upgrade_count;
				else if(building_name == "lumbercamp")
					return CLevelConfig.Instance.wood_upgrade_count;
				else if(building_name == "factory")
					return CLevelConfig.Instance.gold_upgrade_count;
				else if(building_name == "druid_temple")
					return CLevelConfig.Instance.mana_upgrade_count;
				else if(building_name == "barrack")
					return CLevelConfig.Instance.barrack_upgrade_count;
				else if(building_name == "tower")
					return CLevelConfig.Instance.tower_upgrade_count;
			}

			return 0;
		}
		
		/// <summary>
		/// Objective images are indexed by the new level, so objective_images needs one entry per
		/// level from 0 up; the first call, from -1, also counts a constructed building.
		/// </summary>
		public void incUpgrade()
		{
			CLevelController.Instance.AddHidenResources(objective_images[current_upgrade + 1], 1);

			if(current_upgrade == -1)
			{
				CLevelController.Instance.addConstructedBuilding();
				CLevelController.Instance.AddHidenResources(buildplace_objective, 1);
			}
			
			current_upgrade++;

			upgrade_routine = StartCoroutine(setUpgradeParameters());
			
			if(stars_holder != null)
			{
				// With current_upgrade 1, star children 0 and 1 are active and the rest hidden.
				for(int i = 0; i < stars_holder.transform.childCount; i++)
					stars_holder.transform.GetChild(i).gameObject.SetActive(i <= current_upgrade);
			}
		}

		/// <summary>
		/// With upgrade_count 2 and three upgrades, levels -1, 0 and 1 return true and level 2
		/// returns false.
		/// </summary>
		public bool hasNextUpgrade()
		{
			return current_upgrade < upgrade_count && current_upgrade < upgrades.Count;
		}

		private IEnumerator setUpgradeParameters()
		{
			var indicator = CommonIncludes.getChildGameObject(gameObject, "indicator");

			if(current_upgrade >= upgrade_count || current_upgrade >= upgrades.Count)
			{
				CLevelController.Instance.AddHidenResources(max_upgr_objective, 1);

				uni_object.config.getCurrentStage().not_press = true;
				uni_object.config.getCurrentStage().Need.Resources = new ResourceList();

				if(indicator)
				{ 
					indicator.SetActive(false);
				}

				yield break;
			}

			// The null-stage check comes after a frame's wait, so if the object has no current
			// stage by then, nothing is written.
			yield return new WaitForEndOfFrame();

			if(uni_object.config.getCurrentStage() == null)
				yield break;

			uni_object.config.getCurrentStage().Need.Resources = upgrades[current_upgrade].price; 
			gameObject.GetComponent<Collider2D>().enabled = true;

			if(indicator)
			{
				indicator.SetActive(true);
				CommonIncludes.getChildGameObject(indicator, "up_image").GetComponent<SpriteRenderer>().enabled = true;
				CommonIncludes.getChildGameObject(indicator, "build_image").GetComponent<SpriteRenderer>().enabled = false;
			}

			gameObject.GetComponent<Exclamation>().resetEvents();

			if(upgrades[current_upgrade].new_main_image)
			{
				var image_holder = CommonIncludes.getChildGameObject(gameObject, "main_image").GetComponent<CImageHolder>();
				
				if(image_holder)
				{
					//Ожидаем анимацию перехода кадров
					yield return new WaitWhile(() => image_holder.anim_enabled);

					// The new work time is applied only together with the sprite, so an upgrade
					// without a new_main_image keeps the old work time.
					image_holder.addSprite(upgrades[current_upgrade].new_main_image);
					uni_object.config.getCurrentStage().WorkTime = upgrades[current_upgrade].new_work_time;
				}
			}
		}

		/// <summary>
		/// Does nothing on an unbuilt building. Stopping upgrade_routine first keeps a pending
		/// setUpgradeParameters from rewriting the price after it is reset to default_price.
		/// </summary>
		public void breakBuilding()
		{
			if(current_upgrade == -1)
				return;
			
			if(upgrade_routine != null)
				StopCoroutine(upgrade_routine);

			uni_object.config.getCurrentStage().Need.Resources = default_price; 
			uni_object.config.getCurrentStage().not_press = false;
			gameObject.GetComponent<Collider2D>().enabled = true;

			var indicator = CommonIncludes.getChildGameObject(gameObject, "indicator");
			if(indicator)
			{
				indicator.SetActive(true);
				CommonIncludes.getChildGameObject(indicator, "up_image").GetComponent<SpriteRenderer>().enabled = false;
				CommonIncludes.getChildGameObject(indicator, "build_image").GetComponent<SpriteRenderer>().enabled = true;
			}

			gameObject.GetComponent<Exclamation>().resetEvents();

			var tab = CommonIncludes.getChildGameObject(gameObject, "tab");
			if(tab)
				tab.GetComponent<SpriteRenderer>().enabled = true;

			//Делаем обнуление картинок
			var images = gameObject.GetComponentsInChildren<CImageHolder>(true);
			var main_image = System.Array.Find(images, h => h.name == "main_image");

			if(main_image)
			{
				// Removes as many trailing sprites as exceed the count saved at Start, e.g. 5 now
				// and 3 saved removes 2.
				main_image.removeLastSprites(main_image.Sprites.Count - default_main_image_frames);

				CommonIncludes.setAllChildVisible(main_image.gameObject, false);
				main_image.GetComponent<SpriteRenderer>().enabled = true;
			}

			var destruct_dust = CommonIncludes.getChildGameObject(gameObject, "destruct_dust");

			if(destruct_dust)
				destruct_dust.GetComponent<ParticleSystem>().Play();

			System.Array.ForEach(images, h => h.SetSpriteByIndex(0));

			current_upgrade = -1;

			// One unit of every objective image, reached or not, goes to EnoughAndConsiderPrice.
			objective_images.ForEach(i => CLevelController.Instance.EnoughAndConsiderPrice(new ResourceList(i, 1)));
		}

		/// <summary>
		/// Used for a loaded save: every CImageHolder, inactive ones included, jumps to its last
		/// sprite, and the level is stepped back one before the current stage's EndInteraction is
		/// invoked.
		/// </summary>
		private void upgradeImmediately()
		{
			var images = gameObject.GetComponentsInChildren<CImageHolder>(true);

			System.Array.ForEach(images, h => h.setLastSprite());

			current_upgrade--;

			uni_object.config.getCurrentStage().interaction.EndInteraction.Invoke();
		}
	}
}
