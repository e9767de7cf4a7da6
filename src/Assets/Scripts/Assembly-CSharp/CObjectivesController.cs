/*
 * Tracks the level's objectives and shows their progress. Start takes the list from the level
 * config, translates each text key and clones the first task text so each objective has its own
 * label. It also subscribes to resource count changes. Each update recounts objectives and marks
 * those that reach their needed count as ready. Once every objective is ready, it asks the level
 * controller to complete the level, then rewrites the task texts and hides the finished ones.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    [System.Serializable]
    public class CObective
    {
        public string object_name;
        public int object_stage;
        public Sprite inventory_name;
        public int need_count;
        public int current_count;
        /// <summary>
        /// Starts as a text key that Start replaces with the translated text; its #p is filled with
        /// the progress.
        /// </summary>
        public string dict_text;
        public bool ready;

        public CObective()
        {
            object_name = string.Empty;
            object_stage = -1;
            need_count = 0;
            inventory_name = null;
            dict_text = string.Empty;
            ready = false;
            current_count = 0;
        }
    }

    [System.Serializable]
    public class ObectiveFlag
    {
        public Text need_text;
        public Text remains_text;
        public Image icon_image;
    }

    public class CObjectivesController: MonoBehaviour
    {
        public System.Collections.Generic.List<CObective> objectives;
        public System.Collections.Generic.List<ObectiveFlag> flags;  // UI
        public bool isDecreaseCount;

        // bubble
        public GameObject bubble;
        private Text bubble_text;

        // UI
        public System.Collections.Generic.List<Text> task_texts;


        void Start()
        {
            if (!CLevelConfig.Instance)
                return;
            objectives = CLevelConfig.Instance.objectives;
            if (objectives == null)
                return;
            
            if (objectives.Count == 0)
                return;

            // Objective 0 uses the existing task text. Each further objective gets a clone under
            // the same parent, so task_texts[i] belongs to objectives[i].
            objectives[0].dict_text = TextReplaceController.getTextByKey(objectives[0].dict_text);

            for (int i = 1; i < objectives.Count; ++i) {
                Text t = Instantiate(task_texts[0], task_texts[0].transform.parent);
                objectives[i].dict_text = TextReplaceController.getTextByKey(objectives[i].dict_text);
                task_texts.Add(t);
            }

            CLevelController.Instance.OnResourceCountChange.AddListener(UpdateReadyInfo);

            // setting bubble
            bubble_text = CommonIncludes.getChildGameObject(bubble, "text").GetComponent<Text>();

            // проверяем квесты
            UpdateReadyInfo();
        }

        /// <summary>
        /// Recounts only the objectives whose object_name equals the given name, using the level
        /// controller's count for that object and stage.
        /// </summary>
        public void UpdateReadyInfo(string UpdateObjectName)
        {
            for (int i = 0; i < objectives.Count; ++i)
            {
                CObective obj = objectives[i];

                if (UpdateObjectName != obj.object_name)
                    continue;

                obj.current_count = CLevelController.Instance.getObjectCount(obj.object_name, obj.object_stage);
                if (obj.current_count < obj.need_count)
                    obj.ready = false;
                else
                    obj.ready = true;
            }

            checkObjectives();
            rewriteAllObjectives();
        }

        public void UpdateReadyInfo()
        {
            for (int i = 0; i < objectives.Count; ++i)
            {
                CObective obj = objectives[i];

                // Objectives without an inventory sprite keep their previous count and ready state
                // here.
                if (obj.inventory_name == null)
                    continue;

                obj.current_count = CLevelController.Instance.getInventoryObjectCount(obj.inventory_name);
                if (obj.current_count < obj.need_count)
                    obj.ready = false;
                else
                    obj.ready = true;
            }

            checkObjectives();
            rewriteAllObjectives();
        }

        private void rewriteAllObjectives()
        {
            for (int i = 0; i < objectives.Count; ++i)
                if (objectives[i].ready) {
                    task_texts[i].color = Color.green;
                    // A ready objective shows need/need, for example 5/5 even when 7 are held, and
                    // its label is hidden.
                    task_texts[i].text = objectives[i].dict_text.Replace("#p", objectives[i].need_count + "/" + objectives[i].need_count);
                    task_texts[i].gameObject.SetActive(false);
                }
                else {
                    task_texts[i].color = Color.white;
                    task_texts[i].text = objectives[i].dict_text.Replace("#p", objectives[i].current_count + "/" + objectives[i].need_count);
                    task_texts[i].gameObject.SetActive(true);
                }
        }

        public int getObjectivesCount()
        {
            return objectives.Count;
        }

        public int getCompleteCount()
        {
            int ready_count = 0;
            foreach (CObective obj in objectives)
            if (obj.ready)ready_count++;
            
            return ready_count;
        }

        private void checkObjectives()
        {
            if (isLevelComplete())
                CLevelController.Instance.setLevelComplete();
        }

        public bool isLevelComplete()
        {
            // Uses >=, so an empty list counts as complete.
            return getCompleteCount() >= getObjectivesCount();
        }

        public bool isObjectiveComplete(Sprite inv_sprite)
        {
            // The first objective with this sprite decides the result; false is returned when none
            // matches.
            foreach (CObective obj in objectives)
            {
                if (obj.inventory_name == inv_sprite)
                    return obj.ready;
            }
            return false;
        }

        public void showBubble(int index)
        {
            // Out-of-range indices leave the bubble unchanged.
            if (index < 0 || index >= objectives.Count)
                return;

            bubble_text.text = objectives[index].dict_text;
            bubble.SetActive(true);
        }

        public void hideBubble()
        {
            bubble.SetActive(false);
        }
    }
}
