/*
 * Spawns one copy of obj at the hero's position and shows it while the hero's CWorker is in its
 * free state, hiding it once the hero is neither free nor inactive. Without obj, the component
 * disables and removes itself.
 */
using UnityEngine;

namespace game
{
    public class KnightHeroHint : MonoBehaviour
    {
        public GameObject obj;

        CWorker hero;

        // Use this for initialization
        void Start()
        {
            if (obj == null)
            {
                enabled = false;
                Destroy(this);
                return;
            }
            hero = GetComponent<CWorker>();
            obj = Instantiate(obj);
            obj.transform.position = gameObject.transform.position;
        }

        // Update is called once per frame
        void Update()
        {
            if (obj.activeSelf)
            {
                if (!(hero.isFreeState() || hero.isInactive))
                {
                    obj.SetActive(false);
                }
            }
            else
            {
                if (hero.isFreeState())
                {
                    obj.SetActive(true);
                }
            }
        }
    }
}
