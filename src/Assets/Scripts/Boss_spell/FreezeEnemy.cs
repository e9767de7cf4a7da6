/*
 * Freezes and releases all enemies. Enabling pauses enemy bases, puts an ice block copy over each
 * enemy and freezes it, and grants one hidden freeze_sprite resource if any enemy is inside
 * freeze_zone. Disabling unfreezes the enemies and destroys the blocks, but stops early while
 * freeze_zone still holds an enemy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game
{
	public class FreezeEnemy : MonoBehaviour 
	{
		public CUniversalObject iceblock_prefab;
		public Sprite freeze_sprite;
		public CUniversalObject freeze_zone;

        List<CUniversalObject> blocks = new List<CUniversalObject>();

		public FreezeEnemy() {}

		public void enableAltar(bool b)
		{
		    CEnemyController.Instance.pause_all_bases = b;

			List<CEnemy> enemies = CEnemyController.Instance.getAllEnemies();
			if(b)
			{
				foreach(var e in enemies)
				{
                    CUniversalObject block = GameObject.Instantiate(iceblock_prefab);
                    // blocks grows by one per enemy on each enable and is emptied only by a
                    // disable that gets past the zone check.
                    block.transform.position = new Vector3(e.transform.position.x, e.transform.position.y, e.transform.position.z - 0.15f);
                    block.GetComponent<Collider2D>().enabled = false;

                    blocks.Add(block);
					e.freezeEnemy(true);
				}

				if(freeze_zone && CEnemyController.Instance.getEnemiesInZone(freeze_zone.GetComponent<Collider2D>()).Count > 0)
					CLevelController.Instance.AddHidenResources(freeze_sprite, 1);
			}
			else
			{
				if(freeze_zone && CEnemyController.Instance.getEnemiesInZone(freeze_zone.GetComponent<Collider2D>()).Count > 0) 
					return;
				
				foreach(var e in enemies)
				{
					e.freezeEnemy(false);
				}


                blocks.ForEach((bk) => GameObject.Destroy(bk.gameObject));
                blocks.Clear();
			}

            // Each enemy's 3D Collider is turned off while frozen and back on when released.
            enemies.ForEach((e) => { if(e.GetComponent<Collider>()) e.GetComponent<Collider>().enabled = !b; });
			
		}
	}
}
