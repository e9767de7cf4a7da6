/*
 * Runs a boss that alternates two timed abilities. A cooldown bar fills in Update; when it is
 * full, an attack animation plays, and cast_anim_timer seconds later the boss either finishes a
 * random "firerain" object that is not in its "active" stage or freezes a worker in an ice block.
 * contuseMe stuns the boss for max_contusion_timer seconds and freezes the cooldown. attackMe
 * removes a life only during a stun; otherwise it shows a shield and tutorial for five seconds. A
 * hit also cuts the stun to 0.1 seconds, so each stun allows one life loss, and at zero lives
 * hit_object moves to its next stage and Update stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
public class Anubis : MonoBehaviour {

    public CUniversalObject iceblock_prefab;

    public Animator anim;
    public Slider slider;
    public Slider contus_slider;

    public GameObject lives_holder;
    public GameObject shield;
    public GameObject tutorial;
    public GameObject contusion;

    public Animator blast_effect;

    public GameObject[] body_effects;
    public AudioClip[] effect_sounds;
    public AudioClip shield_sound;
    public AudioClip damage_sound;

    public GameObject contuse_worker_effect;

    public CUniversalObject hit_object;

    /// <summary>
    /// Cooldown lengths in seconds; the fire ability runs first because current_ability starts
    /// true.
    /// </summary>
    public float fire_cd_timer = 30f;
    public float confuse_cd_timer = 45f;
    public float confuse_worker_duration = 15f;
    public float cast_anim_timer = 3f;
    public float max_contusion_timer = 10f;

    float current_timer = 0f;
    float max_timer;

    /// <summary>
    /// A value of -1 means not stunned. IsContusion is true for any value &gt;= 0, so a stun counts
    /// down from max_contusion_timer until it drops below zero.
    /// </summary>
    float current_contus_timer = -1f;
    bool pause_state = false;
    /// <summary>
    /// True selects the fire ability (index 0 in body_effects and effect_sounds) and false the
    /// confuse ability (index 1); the value flips after each cast.
    /// </summary>
    bool current_ability = true;

    Image[] lives_images;
    AudioSource audioSource;
    /// <summary>
    /// attackMe hides every lives image whose index is &gt;= this count.
    /// </summary>
    int lives_count = 3;

    public bool IsContusion
    {
        get
        {
            return current_contus_timer >= 0;
        }
    }

    void Start() {
        max_timer = current_ability ? fire_cd_timer : confuse_cd_timer;
        lives_images = lives_holder.GetComponentsInChildren<Image>();
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    void Update() {
        if (lives_count <= 0)
        {
            return;
        }

        if (IsContusion)
        {
            current_contus_timer -= Time.deltaTime;
            contus_slider.value = current_contus_timer / max_contusion_timer;
            // On the frame the stun drops below zero, continueAgressive shows the cooldown bar
            // again and zeroes current_timer, so the cooldown restarts from empty after every
            // stun.
            if(!IsContusion)
            {
                continueAgressive();
            }
            return;
        }

        // Set during the cast animation, so the cooldown does not advance until the delayed
        // delegate clears it.
        if (pause_state)
        {
            return;
        }
        
        current_timer += Time.deltaTime;
        slider.value = current_timer / max_timer;
       
        // With the defaults, the fire cast starts after just over 30 seconds of unstunned,
        // unpaused time.
        if(current_timer > max_timer)
        {
            anim.Play("attack");
            pause_state = true;
            slider.gameObject.SetActive(false);

            body_effects[current_ability ? 0 : 1].GetComponent<ParticleSystem>().Play();
            CSoundManager.StartSound(this, audioSource, effect_sounds[current_ability ? 0 : 1], 0);

            // Copy the ability before it is flipped below; the delegate runs later and must act on
            // the ability that was actually cast.
            bool ability = current_ability;
            StartCoroutine(CommonIncludes.doAfterSeconds(cast_anim_timer, delegate
            {   
                pause_state = false;

                // If a stun began during the cast, the ability is dropped and the bar stays hidden
                // until continueAgressive shows it.
                if (!IsContusion)
                {
                    slider.gameObject.SetActive(true);
                    if (ability)
                    {
                        burnRandomBonfire();
                    }
                    else
                    {
                        confuseRandomWorker();
                    }
                }
            }));

            // Reset and switch right away, so the next cooldown uses the other ability's length:
            // 30, then 45, then 30 again with the defaults.
            current_timer = 0f;
            current_ability = !current_ability;
            max_timer = current_ability ? fire_cd_timer : confuse_cd_timer;
        }
    }

    private void confuseRandomWorker()
    {
        List<CWorker> workers_list = CUnitController.Instance.getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER);
        foreach(CWorker w in workers_list)
        {
            // takeCaptiveMe runs only when the first two checks pass, and its result decides the
            // match. The first matching worker in list order is frozen, and the loop stops there.
            if (w.GetComponent<WorkerIceBlock>() == null && w.isVisible() == true && w.takeCaptiveMe(null) == true)
            {
                w.gameObject.AddComponent<WorkerIceBlock>().createIceBlockObject(iceblock_prefab, confuse_worker_duration, false);
                Vector3 vec = w.transform.position;
                vec.y += 0.5f;
                // Places the effect half a unit above the worker and five units lower on z.
                vec.z -= 5;

                contuse_worker_effect.transform.position = vec;
                contuse_worker_effect.GetComponent<ParticleSystem>().Play();
                break;
            }
        }
    }

    private void burnRandomBonfire()
    {
        List<CUniversalObject> firerain_list = CLevelController.Instance.objects_list.FindAll(obj => obj.Name == "firerain");
        for (int i = 0; i < firerain_list.Count; i++)
        {
            if (firerain_list[i].config.getCurrentStage().StageName == "active")
            {
                // Decrementing i after a removal keeps the index on the element that slid into the
                // removed slot. For example, removing item 1 of [a,b,c] leaves i on c at index 1.
                firerain_list.Remove(firerain_list[i]);
                i--;
            }
        }

        // When every "firerain" object is already active, the fire ability does nothing.
        if(firerain_list.Count == 0)
        {
            return;
        }

        int index = UnityEngine.Random.Range(0, firerain_list.Count);
        firerain_list[index].finishWorking(null);
    }

    public void attackMe()
    {
        // Damage counts only while stunned; otherwise the shield branch runs.
        if (IsContusion)
        {
            if(lives_count <= 0)
            {
                return;
            }

            CSoundManager.StartSound(this, audioSource, damage_sound, 0);

            lives_count--;
            for (int i = 0; i < lives_images.Length; i++)
            {
                lives_images[i].gameObject.SetActive(i < lives_count);
            }

            // Ends the stun about 0.1 seconds later through Update. If lives reached zero, Update
            // returns early instead, so continueAgressive never runs and the bars stay hidden.
            current_contus_timer = 0.1f;

            if (lives_count<= 0)
            {
                hit_object.GoToNextStage();
                contus_slider.gameObject.SetActive(false);
                slider.gameObject.SetActive(false);
            }
        }
        else
        {
            shield.SetActive(true);
            CSoundManager.StartSound(this, audioSource, shield_sound, 0);
            tutorial.SetActive(true);
            StartCoroutine(CommonIncludes.doAfterSeconds(5, delegate
            {
                shield.SetActive(false);
                tutorial.SetActive(false);
            }));
        }
    }

    public void contuseMe()
    {
        if(IsContusion)
        {
            return;
        }

        // A stun cannot be restarted while one is running, because of the guard above.
        current_contus_timer = max_contusion_timer;
        blast_effect.Play("blast");

        // The contusion object appears one second later, and only if the stun is still running at
        // that moment.
        StartCoroutine(CommonIncludes.doAfterSeconds(1f, delegate
        {
            contusion.SetActive(IsContusion);
        }));

        slider.gameObject.SetActive(false);
        contus_slider.gameObject.SetActive(true);
    }

    private void continueAgressive()
    {
        contusion.SetActive(false);
        contus_slider.gameObject.SetActive(false);
        slider.gameObject.SetActive(true);
        current_timer = 0;
    }
}
}
