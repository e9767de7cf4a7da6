/*
 * Every frame, finds workers inside the radar collider, drops those with an enabled WorkerUntouch,
 * and scares any that are running to or working on a tree. Each scare also starts a two-second
 * aggro animation with a sound. Hovering the mouse over the object shows the radar image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class EntAgressive : MonoBehaviour
    {
        public Collider2D radar;
        public SpriteRenderer radar_image;
        public AudioClip ent_sound;

        private Animator anim;
        private CUniversalObject uni_object;

        bool aggro_anim_anabled = false;

        // Use this for initialization
        void Start()
        {
            anim = CommonIncludes.getChildGameObject(gameObject, "main_image").GetComponent<Animator>();
            // Only the radar's z changes, to 200; x and y stay as they were.
            radar.transform.position = new Vector3(radar.transform.position.x, radar.transform.position.y, 200);
            radar_image.enabled = false;
            uni_object = gameObject.GetComponent<CUniversalObject>();
        }

        // Update is called once per frame
        void Update()
        {
            scaryWoodcutters();
        }

        void OnMouseEnter()
        {
            radar_image.enabled = true;
        }

        void OnMouseExit()
        {
            radar_image.enabled = false;
        }

        void scaryWoodcutters()
        {
            List<CWorker> workers = CUnitController.Instance.getWorkersInZone(radar, true);
            // Workers without a WorkerUntouch component are kept; only those with untouch_enabled
            // are removed.
            workers.RemoveAll(item => item.GetComponent<WorkerUntouch>() ? item.GetComponent<WorkerUntouch>().untouch_enabled : false);
            foreach (CWorker w in workers)
            {
                // Only workers in the RunTo or Work animator state are considered.
                if (!w.getCurrentStateInfo().IsName("RunTo") && !w.getCurrentStateInfo().IsName("Work"))
                    continue;

                if (w.getTarget() && w.getTarget().Name == "tree")
                {
                    // This runs once per scared worker, but aggroAnim exits at once while a
                    // previous run is active, so at most one sound and animation play per two
                    // seconds.
                    StartCoroutine(aggroAnim());
                    w.GetComponent<CWorker>().ScareMe(null, 0, -1, true);
                }
            }
        }


        IEnumerator aggroAnim()
        {
            if (aggro_anim_anabled)
                yield break;

            uni_object.StartSound(ent_sound);

            aggro_anim_anabled = true;
            anim.Play("active");
            
            yield return new WaitForSeconds(2);
            anim.Play("stop");
            
            aggro_anim_anabled = false;
        }
    }
}
