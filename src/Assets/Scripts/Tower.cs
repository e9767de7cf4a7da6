/*
 * Runs a tower that repeatedly shoots a bullet sprite at the first valid target in its circular
 * radar. Targets are either enemies, which take damage, or workers, who are confused or scared.
 * The fire coroutine loops while the tower is enabled. The target search is chosen once in Start
 * through a delegate. When an UpgradeBuilding is present, Start precomputes one radar radius and
 * radar image scale per upgrade level. Update applies them whenever the level changes, and the
 * same level selects the damage entry.
 */
namespace game
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.Events;

    public class Tower : MonoBehaviour
    {
        public GameObject bullet;
        public ParticleSystem dust_particle;
        /// <summary>
        /// Indexed by upgrade level, with index 0 used before any upgrade, so the list needs an
        /// entry for level 0 and for each upgrade.
        /// </summary>
        public List<float> damage;

        public Collider2D radar;
        public SpriteRenderer radar_image;
        private List<float> radar_size = new List<float>();
        private List<Vector3> radar_image_scale = new List<Vector3>();
        private Vector3 start_bullet_position;

        [SerializeField]
        private bool anti_enemy = true;

        public float confuse_time;

        [SerializeField]
        private bool tower_enabled = true;

        public float fire_cooldown = 1;
        private float wait_radar_cooldown = 0.1f;
        public AudioClip shot_sound;

        public UnityEvent start_fire_interaction;
        public UnityEvent end_fire_interaction;

        private UpgradeBuilding upgrade;
        private CUniversalObject uni_object;
        /// <summary>
        /// Non-null while a fire loop runs; the loop clears it on exit, so enable can start a fresh
        /// one.
        /// </summary>
        private Coroutine fire_coroutine;
        void Start()
        {
            // The bullet's resting position is kept 10 units lower in z than where it was placed.
            start_bullet_position = bullet.transform.position;
            start_bullet_position.z -= 10.0f;

            radar.transform.position = new Vector3(radar.transform.position.x, radar.transform.position.y, 200);
            radar_image.transform.position = new Vector3(radar_image.transform.position.x, radar_image.transform.position.y, radar_image.transform.position.z - 0.5f);

            upgrade = gameObject.GetComponent<UpgradeBuilding>();
            uni_object = gameObject.GetComponent<CUniversalObject>();
            if (anti_enemy)
            {
                searchTarget = searchEnemyTarget;
            }
            else
            {
                searchTarget = searchWorkerTarget;
            }
            if (tower_enabled)
            {
                fire_coroutine = StartCoroutine(fire());
            }
            radar_image.enabled = false;
            // Each level's radius and image x/y scale are 10% larger than the previous level.
            // Example: radius 2 with two upgrades gives 2, 2.2 and 2.42. The radar is assumed to
            // be a CircleCollider2D.
            if (upgrade)
            {
                radar_size.Add((radar as CircleCollider2D).radius);
                radar_image_scale.Add(radar_image.transform.localScale);
                for (int i = 0; i < upgrade.upgrades.Count; i++)
                {
                    radar_size.Add(radar_size[radar_size.Count - 1] * 1.1f);
                    radar_image_scale.Add(new Vector3(radar_image_scale[radar_image_scale.Count - 1].x * 1.1f, radar_image_scale[radar_image_scale.Count - 1].y * 1.1f, radar_image_scale[radar_image_scale.Count - 1].z));
                }
            }

        }
        private int last_upgrade = -1;
        void Update()
        {
            // Upgrade -1 means no upgrade yet, so the base radar stays in place.
            if ((upgrade) && (upgrade.Upgrade != -1) && (upgrade.Upgrade != last_upgrade))
            {
                last_upgrade = upgrade.Upgrade;
                radar_image.transform.localScale = radar_image_scale[last_upgrade];
                (radar as CircleCollider2D).radius = radar_size[last_upgrade];
            }
        }

        private void OnMouseEnter()
        {
            if (tower_enabled)
            {
                radar_image.enabled = true;
            }
        }
        private void OnMouseExit()
        {
            radar_image.enabled = false;
        }

        /// <summary>
        /// The change is deferred through doAfterSeconds(0) and is ignored if the state does not
        /// change. On disable, the running loop ends at its next check of tower_enabled, which is
        /// at most one cooldown later.
        /// </summary>
        public void enable(bool b)
        {
            StartCoroutine(CommonIncludes.doAfterSeconds(0, () =>
            {
                if (tower_enabled == b)
                {
                    return;
                }
                tower_enabled = b;
                if (tower_enabled)
                {
                    if (fire_coroutine == null)
                    {
                        fire_coroutine = StartCoroutine(fire());
                    }
                }
                else
                {
                    StopCoroutine(fire());
                }
            }));
        }
        public bool isEnabled()
        {
            return tower_enabled;
        }
        private IEnumerator fire()
        {
            while (tower_enabled)
            {
                // searchTarget is the delegate chosen in Start, either the enemy or the worker
                // search.
                CPeople target = searchTarget();
                if (target != null)
                {
                    start_fire_interaction.Invoke();
                    bullet.transform.position = start_bullet_position;
                    if (dust_particle)
                    {
                        dust_particle.Play();
                    }
                    bullet.GetComponent<SpriteRenderer>().enabled = true;

                    uni_object.StartSound(shot_sound);

                    // The bullet flies for 0.25 s. The target's position is reread each frame, so
                    // the bullet follows a moving target while keeping the bullet's own z.
                    float elapsed_time = 0.0f;
                    float fly_timer = 0.25f;
                    while (elapsed_time < fly_timer)
                    {
                        elapsed_time += Time.deltaTime;
                        Vector3 target_position = target.transform.position;
                        target_position.z = start_bullet_position.z;
                        bullet.transform.position = Vector3.Lerp(start_bullet_position, target_position, elapsed_time / fly_timer);
                        yield return new WaitForEndOfFrame();
                    }

                    if (target.GetComponent<CWorker>())
                    {
                        StartCoroutine(confuseWorker(target.GetComponent<CWorker>()));
                    }
                    else if (target.GetComponent<CEnemy>())
                    {
                        // Before any upgrade last_upgrade is -1, so Mathf.Max selects damage[0].
                        target.GetComponent<CEnemy>().HitEnemy(damage[Mathf.Max(last_upgrade, 0)]);
                    }
                    bullet.GetComponent<SpriteRenderer>().enabled = false;
                    bullet.transform.position = start_bullet_position;
                    end_fire_interaction.Invoke();
                    yield return new WaitForSeconds(fire_cooldown);
                }
                else
                {
                    // Without a target the tower polls again every 0.1 s.
                    yield return new WaitForSeconds(wait_radar_cooldown);
                }
            }
            fire_coroutine = null;
        }

        private delegate CPeople search_delegate();
        search_delegate searchTarget;
        /// <summary>
        /// Workers in the radar zone are filtered: those with an active shield, those already
        /// scared and those that are untouchable are removed; the first remaining worker is the
        /// target.
        /// </summary>
        private CPeople searchWorkerTarget()
        {
            List<CWorker> new_workers = CUnitController.Instance.getWorkersInZone(radar, true);
            new_workers.RemoveAll((item) => (item.GetComponent<WorkerShield>()) ? (item.GetComponent<WorkerShield>().shield_enabled) : (false));
            new_workers.RemoveAll((item) => (item.isWorkerScary()));
            new_workers.RemoveAll((item) => (item.GetComponent<WorkerUntouch>()) ? (item.GetComponent<WorkerUntouch>().untouch_enabled) : (false));
            return (new_workers.Count > 0) ? new_workers[0] : null;
        }
        /// <summary>
        /// Untouchable enemies and witches are never targeted.
        /// </summary>
        private CPeople searchEnemyTarget()
        {
            List<CEnemy> new_enemies = CEnemyController.Instance.getEnemiesInZone(radar);
            new_enemies.RemoveAll((item) => (item.isUntouchable()));
            new_enemies.RemoveAll((item) => (item.enemy_type == E_ENEMY_TYPES.ENEMY_WITCH));
            return (new_enemies.Count > 0) ? new_enemies[0] : null;
        }
        /// <summary>
        /// Already scared or invisible workers are left alone. A confuse_time of 0 scares the
        /// worker outright. Otherwise the worker is confused and marked with soft_contusion for
        /// confuse_time seconds, then the mark is cleared and the worker is released.
        /// </summary>
        private IEnumerator confuseWorker(CWorker _worker)
        {
            if (_worker.isWorkerScary())
            {
                yield break;
            }

            if (!_worker.isVisible())
            {
                yield break;
            }

            if (confuse_time == 0)
            {
                _worker.ScareMe();
                yield break;
            }

            _worker.confuseMe(true);
            _worker.soft_contusion = true;

            yield return new WaitForSeconds(confuse_time);

            _worker.soft_contusion = false;
            _worker.liberateMe(1);
        }
    }
}
