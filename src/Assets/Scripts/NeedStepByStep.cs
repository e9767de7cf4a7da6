/*
 * Lets workers (or warriors of an enemy) pay a single-resource price in steps. The price total and
 * paid progress are kept in price and current_count. On each step getNextStep charges the level
 * for a number of units, adds them to the progress and returns the paid fraction. When the level
 * cannot pay, it takes what is left of the resource and fires to_do_when_stop. The mercenary
 * methods change the step interval stored on the CUniversalObject. Update colours one icon per
 * arriving worker.
 */
namespace game
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;

    public class NeedStepByStep : MonoBehaviour
    {

        [SerializeField] private Sprite resource;
        [SerializeField] public float price;
        /// <summary>
        /// Kept equal to price at start and by the Price setter, but it is not read anywhere.
        /// </summary>
        private float start_price;
        public float current_count;
        /// <summary>
        /// Snapshot of current_count taken by getCurrentNeed; needIsChanged compares against it.
        /// </summary>
        private float last_count;

        public List<SpriteRenderer> icons;
        private int last_workers_count = 0;

        private CUniversalObject uni_object;
        private CEnemy enemy;

        public UnityEvent to_do_when_stop;

        private Color enable_color = CommonIncludes.ConvertColor(255, 255, 255, 255);
        /// <summary>
        /// Inactive icons keep their colour but drop to alpha 140 out of 255.
        /// </summary>
        private Color disable_color = CommonIncludes.ConvertColor(255, 255, 255, 140);

        private bool mercenary_stage_enable = false;
        private int current_mercenaries = 0;

        [SerializeField]
        public float update_price_timer = 0.33f;

        public int static_factor = 1;

        public Sprite Resource
        {
            get
            {
                return resource;
            }
            // Adding the resource to the current stage's needs is deferred by 0.1 s through a
            // coroutine on this component.
            set
            {
                resource = value;
                if (uni_object)
                {
                    StartCoroutine(CommonIncludes.doAfterSeconds(0.1f, () => uni_object.config.getCurrentStage().Need.Resources.Add(resource, 1)));
                }
            }
        }
        public float Price
        {
            // Setting a new price also restarts the payment from zero.
            set
            {
                start_price = price = value;
                current_count = 0;
            }
            get
            {
                return price;
            }
        }
        /// <summary>
        /// The object's current stage gets a need entry for the resource with count 1, and the step
        /// interval is pushed to the object.
        /// </summary>
        void Start()
        {
            start_price = price;
            uni_object = gameObject.GetComponent<CUniversalObject>();
            if (uni_object)
            {
                uni_object.config.getCurrentStage().Need.Resources.Add(resource, 1);
                uni_object.StepByStepTimer = update_price_timer;
            }
            enemy = gameObject.GetComponent<CEnemy>();
        }
        /// <summary>
        /// The first mercenary only counts. From the second onward, the step interval drops to 0.2
        /// s if the mercenary stage is already on.
        /// </summary>
        public void updateMercenaryPrice()
        {
            current_mercenaries++;
            if (current_mercenaries == 1)
            {
                return;
            }
            if (mercenary_stage_enable)
            {
                uni_object.StepByStepTimer = 0.2f;
            }
        }
        public void setUpdateTimer(float t)
        {
            update_price_timer = t;
            uni_object.StepByStepTimer = update_price_timer;
        }
        /// <summary>
        /// The interval becomes 0.2 s when more than one mercenary has been counted and 0.4 s
        /// otherwise.
        /// </summary>
        public void enableMercenaryStage()
        {
            mercenary_stage_enable = true;
            if (current_mercenaries > 1)
            {
                uni_object.StepByStepTimer = 0.2f;
            }
            else
            {
                uni_object.StepByStepTimer = 0.4f;
            }
        }
        public float getNextStep(int worker_count, int factor = 1)
        {
            // The step is clamped to what is still owed. Example: with price 10 and current_count
            // 8, three workers pay only 2; a fractional remainder is truncated.
            if (worker_count + current_count > price)
            {
                worker_count = (int)(price - current_count);
            }
            // When the level cannot afford the step, the level is called again with the player's
            // whole stock r of the resource, r is counted as paid, the stop event fires and -1 is
            // returned instead of a ratio.
            if (!CLevelController.Instance.EnoughAndConsiderPrice(new ResourceList(resource, worker_count)))
            {
                int r = CLevelController.Instance.resource[resource];
                CLevelController.Instance.EnoughAndConsiderPrice(new ResourceList(resource, r));
                current_count += r;
                to_do_when_stop.Invoke();
                return -1;
            }
            // In the mercenary stage static_factor replaces the factor argument; only worker_count
            // units are charged but worker_count times factor are counted as paid.
            if (mercenary_stage_enable)
            {
                factor = static_factor;
            }
            current_count += worker_count * factor;

            // Example: price 10, current_count 4 and two workers with factor 1 give current_count
            // 6 and a result of 0.6.
            return current_count / price;
        }

        /// <summary>
        /// Returns the truncated remainder and records the current progress, so needIsChanged
        /// reports false until the next paid step.
        /// </summary>
        public ResourceList getCurrentNeed()
        {
            last_count = current_count;
            ResourceList res = new ResourceList();
            res.Add(resource, (int)(price - current_count));

            return res;
        }

        public bool needIsChanged()
        {
            return (last_count != current_count) ? true : false;
        }
        public float getRatio()
        {
            return current_count / price;
        }
		
        /// <summary>
        /// Workers come from the CUniversalObject if there is one, otherwise from the CEnemy's
        /// active warriors. The icons are repainted only when that number changes: the first N are
        /// fully opaque and the rest translucent.
        /// </summary>
        void Update()
        {
            int workers_count = 0;
            if (uni_object)
            {
                workers_count = uni_object.getArrivedWorkersCount();
            }
            else if (enemy)
            {
                workers_count = enemy.getActiveWarriorsCount();
            }
            if (last_workers_count != workers_count)
            {
                last_workers_count = workers_count;
                for (int i = 0; i < icons.Count; i++)
                {
                    if (i < last_workers_count)
                    {
                        icons[i].color = enable_color;
                    }
                    else
                    {
                        icons[i].color = disable_color;
                    }
                }
            }
        }
        /// <summary>
        /// The new list is not recoloured here; Update colours it at the next change in worker
        /// count.
        /// </summary>
        public void setIcons(List<SpriteRenderer> new_icons)
        {
            icons = new_icons;
        }

        /// <summary>
        /// Each icon is replaced by its sibling named new_name under the same parent, which is
        /// activated and immediately coloured for the last known worker count.
        /// </summary>
        public void setIcons(string new_name)
        {
            for (int i = 0; i < icons.Count; i++)
            {
                icons[i].gameObject.SetActive(false);
                icons[i] = CommonIncludes.getChildGameObject(icons[i].transform.parent.gameObject, new_name).GetComponent<SpriteRenderer>();
                icons[i].gameObject.SetActive(true);
                if (i < last_workers_count)
                {
                    icons[i].color = enable_color;
                }
                else
                {
                    icons[i].color = disable_color;
                }
            }
        }
        /// <summary>
        /// The parent is activated first, and inactive children are searched too; only
        /// SpriteRenderers whose name contains "mid" become icons.
        /// </summary>
        public void setIcons(GameObject _parent)
        {
            _parent.SetActive(true);
            SpriteRenderer[] _childs = _parent.GetComponentsInChildren<SpriteRenderer>(true);
            icons.Clear();
            System.Array.ForEach(_childs, (c) =>
            {
                if (c.name.Contains("mid"))
                {
                    icons.Add(c);
                }
            });
        }
    }
}
