/*
 * Holds one level's state for the rest of the game through Instance: the resource store, the total
 * gained over the level, the list of level objects, and the pause and click flags. Awake creates
 * the stores and sets the static base resource list. Start, which runs later, fills them from the
 * level config and the objects in the scene, then gives each its LevelStart. Changes to the store
 * made here raise OnResourceCountChange so listeners can refresh. It also ends the level once,
 * opens the in-game menu on Escape, and shows and hides the tutorial panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game
{
    /// <summary>
    /// Уровень: склад ресурсов, объекты уровня, старт и завершение уровня
    /// </summary>
    public class CLevelController : MonoBehaviour
    {
        public static CLevelController Instance { get; private set; }

        public CBubble Bubble;
        public HitCircle hit_circle;
        public CObjectivesController objectivesController;
        public CLevelResult level_result;
        public CIncomeText income_text;
        public GameObject in_game_menu;
        public GameObject tutorial_panel;
        // food, wood, gold, mana
        public Sprite[] base_resources = new Sprite[4];
        // панели, при которых клики по объектам не проходят
        public List<GameObject> ui_panels = new List<GameObject>();

        public UnityEvent OnResourceCountChange = new UnityEvent();
        public UnityEvent OnRoadDangerChange = new UnityEvent();

        public List<CUniversalObject> objects_list { get; private set; }
        public ResourceList resource { get; private set; }
        public ResourceList all_level_resource { get; private set; }
        public bool block_object_click { get; set; }
        public bool game_pause { get; set; }
        public int buildings_built { get; private set; }

        private bool level_complete;
        private SimpleDelegate on_tutorial_hide;

        void Awake()
        {
            // Set in Awake, before any Start runs, so other objects in the scene can reach the
            // controller from their Start.
            Instance = this;
            ResourceList.BaseResources = base_resources;
            resource = new ResourceList();
            all_level_resource = new ResourceList();
            objects_list = new List<CUniversalObject>();
        }

        void Start()
        {
            resource.AddResourceList(CLevelConfig.Instance.start_resorce);
            objects_list.AddRange(FindObjectsOfType<CUniversalObject>());
            // The unit controller starts before the level objects, and the final Invoke lets the
            // resource display show the starting stock.
            CUnitController.Instance.LevelStart();
            objects_list.ForEach(o => o.LevelStart());
            CInGameBonus.enableBonuses();
            OnResourceCountChange.Invoke();
        }

        void LateUpdate()
        {
            // Cleared after every Update of the frame, so a click block set by one object lasts
            // only until the end of that frame.
            block_object_click = false;
            // Escape opens the menu only when the game is not paused and a menu exists and is
            // hidden; this path never closes it.
            if (Input.GetKeyUp(KeyCode.Escape) && !game_pause && in_game_menu && !in_game_menu.activeSelf)
                showInGameMenu(true);
        }

        // ---- ресурсы ----

        public bool EnoughResource(Sprite res, int count)
        {
            return resource[res] >= count;
        }

        public bool EnoughResources(ResourceList need)
        {
            // A null need counts as affordable.
            return need == null || resource >= need;
        }

        public bool EnoughAndConsiderPrice(ResourceList price)
        {
            // Nothing is taken unless the whole price is there; on success the price is removed
            // and listeners are told.
            if (!EnoughResources(price))
                return false;
            resource.RemResourceList(price);
            OnResourceCountChange.Invoke();
            return true;
        }

        public void AddResource(ResourceList res)
        {
            AddResource(res, CUnitController.Instance.income_position);
        }

        public void AddResource(ResourceList res, Vector3 pos, string prefix_text = "+")
        {
            if (res == null)
                return;
            // Each non-zero item that is shown gets its own floating text at pos.
            foreach (var item in res)
                if (item.Value != 0 && ResourceList.isNeedShow(item.Key))
                    showIncomeText(item.Key, item.Value, pos, true, prefix_text);
            // Only what getPositiveValues returns is added to the level total, while the full
            // list, negative entries included, reaches the store through AddHidenResources.
            all_level_resource.AddResourceList(res.getPositiveValues());
            AddHidenResources(res);
        }

        public void AddResources(Sprite res, int count)
        {
            resource.AddResource(res, count);
            OnResourceCountChange.Invoke();
        }

        public void AddHidenResources(ResourceList res)
        {
            if (res == null)
                return;
            resource.AddResourceList(res);
            // взятые предметы (не базовые ресурсы, с картинкой) - в инвентарь
            foreach (var item in res)
                if (item.Value > 0 && !ResourceList.isBase(item.Key) && ResourceList.isNeedShow(item.Key))
                    CUIinventory.ChangeInventoryObject(item.Key, item.Value);
            OnResourceCountChange.Invoke();
        }

        public void AddHidenResources(Sprite res, int count = 1)
        {
            AddHidenResources(new ResourceList(res, count));
        }

        public ResourceList UseAllIncomeResourcesBonus(ResourceList income)
        {
            return income == null ? null : income.Copy();
        }

        public void showIncomeText(Sprite res, int count, Vector3 pos, bool isQueue, string prefix_text)
        {
            if (!income_text)
                return;
            // Each text is a clone of the template under the same parent, and its Show coroutine
            // runs on this controller, so it stops if the controller is destroyed or its object
            // deactivated.
            CIncomeText text = Instantiate(income_text, income_text.transform.parent);
            StartCoroutine(text.Show(count, res, pos, isQueue, prefix_text));
        }

        // ---- объекты ----

        public CUniversalObject getUniObject(string name)
        {
            // Find gives the first match or null.
            return objects_list.Find(o => o.Name == name);
        }

        public CUniversalObject getUniObject(int place_pos)
        {
            return objects_list.Find(o => o.place_pos == place_pos);
        }

        public List<CUniversalObject> getUniObjects(string name, bool part_of_name = false)
        {
            // With part_of_name, any object whose name contains the text matches.
            return objects_list.FindAll(o => part_of_name ? o.Name.Contains(name) : o.Name == name);
        }

        public int getObjectCount(string object_name, int object_stage)
        {
            return objects_list.FindAll(o => o.Name == object_name && o.config.current_stage == object_stage).Count;
        }

        public int getInventoryObjectCount(Sprite inventory_sprite)
        {
            return resource[inventory_sprite];
        }

        public void changeStage(CUniversalObject obj)
        {
            if (objectivesController && objectivesController.objectives != null)
                objectivesController.UpdateReadyInfo(obj.Name);
        }

        /// <summary>
        /// place_pos is not used; each call only raises OnRoadDangerChange.
        /// </summary>
        public void ChangeDanger(int place_pos)
        {
            OnRoadDangerChange.Invoke();
        }

        public void addConstructedBuilding()
        {
            buildings_built++;
        }

        // ---- уровень ----

        public void setLevelComplete()
        {
            // Runs once per level: later calls do nothing.
            if (level_complete)
                return;
            level_complete = true;
            game_pause = true;
            level_result.show();
        }

        public bool isUIPanelVisible()
        {
            // Panels already destroyed fail the Unity null check and are skipped.
            return ui_panels.Exists(p => p && p.activeInHierarchy);
        }

        public void showInGameMenu(bool b)
        {
            in_game_menu.SetActive(b);
            CSoundManager.SetAllSoundPause(b);
            // A time scale of 0 stops scaled time while the menu is open, and 1 restores it.
            Time.timeScale = b ? 0 : 1;
        }

        public void showTutorial(string text, Vector3 pos, SimpleDelegate on_hide)
        {
            on_tutorial_hide = on_hide;
            // An empty text hides the panel, but the callback is still stored and the text still
            // set.
            tutorial_panel.SetActive(text != string.Empty);
            tutorial_panel.transform.position = pos;
            tutorial_panel.GetComponentInChildren<Text>(true).text = TextReplaceController.getTextByKey(text);
        }

        public void hideTutorial()
        {
            tutorial_panel.SetActive(false);
            // The callback runs once and is then dropped.
            if (on_tutorial_hide != null)
                on_tutorial_hide();
            on_tutorial_hide = null;
        }
    }
}
