/*
 * Manages the inventory panel through static methods. ChangeInventoryObject updates the slot
 * already showing a sprite, or fills the first slot without a sprite, cloning the prefab when none
 * is free. Start creates four hidden slots in advance. Sibling order groups the slots: a slot
 * whose count grows moves to the end, and a slot that never grew is placed after the other active
 * ones that never grew.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
public class CUIinventory : MonoBehaviour
				{
					public GameObject inventory_panel;
					public InventoryObject inv_prefab;
					/// <summary>
					/// Set in OnEnable; the static methods act on the last enabled panel.
					/// </summary>
					static CUIinventory Instance;

                    List<InventoryObject> inventory_list;

					void OnEnable()
					{
						Instance = this;
					}
					// Use this for initialization
					void Start ()
					{
						const int start_element_count = 4;
						inventory_list = new List<InventoryObject>(start_element_count);

						// added base
						for (int i = 0; i < start_element_count; ++i) {
							addNext().gameObject.SetActive(false);
						}
					}

					private InventoryObject addNext()
					{
						var new_inv = Instantiate(inv_prefab, inventory_panel.transform);
						inventory_list.Add(new_inv);
						return new_inv;	
					}

					public static void ChangeInventoryObject(Sprite _sprite, int _count)
					{   
						// Does nothing before a panel is enabled or for a null sprite.
						if (Instance == null || _sprite == null)
							return;

						// проверяем уже существующие объекты
						InventoryObject inv_obj = Instance.inventory_list.Find((InventoryObject obj) => obj.icon_image.sprite == _sprite);
						if (inv_obj) 
						{
							var res = inv_obj.updateCount(_count);
							if (res)
								inv_obj.gameObject.transform.SetSiblingIndex(Instance.inventory_list.Count - 1);
							return;
						}
						// ищем по null иконке
						InventoryObject empty_obj = Instance.inventory_list.Find((InventoryObject obj) => obj.icon_image.sprite == null);
						if (empty_obj == null) // не нашли добавляем еще
							empty_obj = Instance.addNext();

						empty_obj.show(_sprite, _count);
						if (empty_obj.hasDelegate() == false) {
							// move to normal positions
							int last_not_delegated_index = Instance.inventory_list.FindAll(( InventoryObject obj ) => obj.gameObject.activeSelf && !obj.hasDelegate()).Count;
							empty_obj.gameObject.transform.SetSiblingIndex(last_not_delegated_index - 1);
						}
					}

					public static bool isContains(Sprite _sprite)
					{   
						// A null sprite is never reported as present, even though empty slots hold
						// null icons.
						if (_sprite == null)
							return false;

						return Instance.inventory_list.Find((InventoryObject obj) => obj.icon_image.sprite == _sprite) != null;
					}
				}
}
