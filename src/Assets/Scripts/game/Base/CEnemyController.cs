/*
 * Spawns enemies from bases, each holding a named path, a pool of enemies and a spawn timer, and
 * answers queries over every pooled enemy. Start enables each base that has no block_object.
 * Update enables or disables blocked bases every frame from the current stages of their blocking
 * objects. An enabled base builds its pool once and runs moveNextEnemy as a coroutine on the
 * controller, activating one pooled enemy per timer cycle. destroyEnemy returns a dead enemy to
 * its base by moving it behind the active part of the pool. Instance is set in Awake and used by
 * EnemyBase and CEnemy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// One spawn point: enemies[0..currentCount-1] are active and the rest wait in the pool.
    /// </summary>
    [Serializable]
    public class EnemyBase
    {
        public bool Enable;
        public string path_name;
        /// <summary>
        /// Nearest waypoint index for each point of the named path; each enemy copies the list when
        /// it is created.
        /// </summary>
        private List<int> PathPoints;
        [SerializeField]
        private bool day_or_night = true;
        [SerializeField]
        private int MaxCount = 1;
        [SerializeField]
        private int FullLevelLimit = -1;
        public float Timer = 30f;
        /// <summary>
        /// Delay before the first spawn; it is set to -1 once used, so later waits use Timer.
        /// </summary>
        [SerializeField]
        private float StartTimer = 10f;
        public CEnemy enemyPrefrab;
        public CUniversalObject block_object;
        public List<CUniversalObject> block_some_objects;

        public int currentCount;        
        private int fullLevelCount;

        private float wait_timer;

        public List<CEnemy> enemies;

        Coroutine next_enemy_coroutine;

        public EnemyBase()
        {
            Enable = false;
            enemies = new List<CEnemy>();
            PathPoints = new List<int>();
        }

        /// <summary>
        /// A null path is ignored. The pool is filled only on the first enable, so later enables
        /// rebuild PathPoints while pooled enemies keep the route they copied.
        /// </summary>
        public void enableBase(List<Vector3> path, bool immediately)
        {
            if (path == null)
            {
                return;
            }

            Enable = true;
            PathPoints.Clear();
            foreach (Vector3 point in path)
            {
                int index = CWaypoins.Instance.getNearPoint(point);
                PathPoints.Add(index);
            }

            if (enemies.Count == 0)
            {
                for (int i = 0; i < MaxCount; i++)
                {
                    createNewEnemy(false);
                }
            }

            next_enemy_coroutine = CEnemyController.Instance.StartCoroutine(moveNextEnemy(immediately));
        }
        /// <summary>
        /// Stops future spawns only; enemies already active keep going.
        /// </summary>
        public void disableBase()
        {
            Enable = false;
            if (next_enemy_coroutine != null)
            {
                CEnemyController.Instance.StopCoroutine(next_enemy_coroutine);
                next_enemy_coroutine = null;
            }
        }

        private void createNewEnemy(bool isActive)
        {
            CEnemy new_enemy = GameObject.Instantiate<CEnemy>(enemyPrefrab);
            new_enemy.setMovePositions(PathPoints);

            enemies.Add(new_enemy);
        }

        /// <summary>
        /// Each cycle waits wait_timer seconds, counted only while below MaxCount, unpaused and in
        /// the matching day or night phase. With StartTimer 10 and Timer 30, the first spawn comes
        /// after 10 counted seconds and later ones every 30; immediately shortens the first wait to
        /// 1 s. The base stops when its limit is reached or the objective for the enemy's sprite is
        /// complete. A failed activation just starts a new wait.
        /// </summary>
        public IEnumerator moveNextEnemy(bool immediately)
        {
            while (Enable)
            {
                if (FullLevelLimit > 0 && fullLevelCount >= FullLevelLimit)
                {
                    disableBase();
                    yield break;
                }

                wait_timer = StartTimer >= 0 ? StartTimer : Timer;
                StartTimer = -1f;

                if (immediately)
                {
                    wait_timer = 1f;
                }
                immediately = false;

                while (wait_timer >= 0)
                {
                    if (currentCount < MaxCount && !CLevelController.Instance.game_pause)
                    {
                        // The XOR is false when both flags match, so the timer runs only in the
                        // configured phase.
                        if (!(CLevelTiming.Instance.DayOrNight ^ day_or_night))
                        {
                            wait_timer -= Time.deltaTime;
                        }
                    }
                    yield return new WaitForEndOfFrame();
                }

                if (CLevelController.Instance.objectivesController.isObjectiveComplete(enemyPrefrab.GetComponent<SpriteRenderer>().sprite))
                {
                    disableBase();
                    yield break;
                }

                yield return new WaitWhile(() => CEnemyController.Instance.pause_all_bases == true);

                bool ready = enemies[currentCount].activateEnemy();
                if (ready)
                {
                    currentCount++;
                    fullLevelCount++;
                    CEnemyController.Instance.incCreatedEnemies();
                }
            }
        }

        /// <summary>
        /// Keeps active enemies at the front. With [A,B,C,D] and 3 active, removing B sets
        /// currentCount to 2 and swaps indices 1 and 2, giving [A,C,B,D]. It returns true for a
        /// pooled enemy even when nothing is swapped.
        /// </summary>
        public bool removeEnemy(CEnemy _enemy)
        {
            int index = enemies.FindIndex(e => e.Equals(_enemy));
            bool result = (index >= 0);
            if (result && currentCount > 0)
            {
                currentCount--;
                CEnemy temp_enemy = enemies[index];
                enemies[index] = enemies[currentCount];
                enemies[currentCount] = temp_enemy;
            }
            return result;
        }
        /// <summary>
        /// Affects only later waits; the countdown already running keeps its value.
        /// </summary>
        public void addTimer(float _time)
        {
            Timer += _time;
        }
        /// <summary>
        /// Restarts the running countdown, from Timer once StartTimer has been used.
        /// </summary>
        public void resetTimer()
        {
            wait_timer = StartTimer >= 0 ? StartTimer : Timer;
        }
    }

    public class CEnemyController : MonoBehaviour
    {
        public List<EnemyBase> enemies_base;
        public bool pause_all_bases;
        public Sprite first_enemy_sprite;
        private int created_enemies_count;
        public static CEnemyController Instance
        {
            get;
            private set;
        }

        private void Awake()
        {
            Instance = this;
        }
        private void Start()
        {            
            foreach (EnemyBase item in enemies_base)
            {
                if (!item.block_object)
                {
                    item.enableBase(getPathByName(item.path_name), false);
                }
            }
        }

        /// <summary>
        /// A block_object stage named "inactive" counts as no block. Only when block_object has a
        /// stage is the first block_some_objects entry with a non-"inactive" stage used as a block.
        /// The base is enabled when nothing blocks it, and disabled when something does.
        /// </summary>
        private void Update()
        {
            foreach (EnemyBase base_item in enemies_base)
            {
                if (base_item.block_object)
                {                    
                    Stage block = base_item.block_object.config.getCurrentStage();
                    if (block != null)
                    {
                        if (block.StageName == "inactive")
                        {
                            block = null;
                        }
                        foreach (var item in base_item.block_some_objects)
                        {
                            var temp_block = item.config.getCurrentStage();
                            if (temp_block != null && temp_block.StageName != "inactive")                                
                            {
                                block = temp_block;
                                break;
                            }
                        }
                    }
                    if (block == null && !base_item.Enable)
                    {
                        base_item.enableBase(getPathByName(base_item.path_name), false);
                    }
                    else if (block != null && base_item.Enable)
                    {
                        base_item.disableBase();
                    }
                }                
            }
        }

        /// <summary>
        /// Returns the points of the first Graf on this object with a matching graph_name, or null,
        /// which enableBase ignores.
        /// </summary>
        public List<Vector3> getPathByName(string name)
        {
            Graf[] grafs = GetComponents<Graf>();
            foreach (Graf graf in grafs)
            {
                if (graf.graph_name == name)
                {
                    return graf.points;
                }
            }
            return null;
        }

        /// <summary>
        /// Stops at the first base that owns the enemy.
        /// </summary>
        public void destroyEnemy(CEnemy _enemy)
        {
            foreach (EnemyBase base_item in enemies_base)
            {
                if (base_item.removeEnemy(_enemy))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Tests each pooled enemy's position against the 2D collider and keeps only visible,
        /// living ones.
        /// </summary>
        public List<CEnemy> getEnemiesInZone(Collider2D zone)
        {
            List<CEnemy> retList = new List<CEnemy>();
            foreach (EnemyBase base_item in enemies_base)
            {
                foreach (CEnemy enemy in base_item.enemies)
                {
                    Vector3 point = enemy.gameObject.transform.position;
                    if (zone.OverlapPoint(point))
                    {
                        if (enemy.isVisible() && enemy.isAlive())
                            retList.Add(enemy);
                    }
                }

            }
            return retList;
        }
        /// <summary>
        /// Starts from visible, living enemies and drops those already targeted or immune, and
        /// those that reject w_type. It then picks one uniformly, since the upper bound of the
        /// integer Random.Range is exclusive. Returns null if none remain.
        /// </summary>
        public CEnemy getRandomAliveEnemy(E_PEOPLE_TYPE w_type = E_PEOPLE_TYPE.E_HERO)
        {
            List<CEnemy> temp_list = getAllEnemies();
            temp_list.RemoveAll(delegate (CEnemy e) {
                return e.isTargetSetted();
            });
            temp_list.RemoveAll(delegate(CEnemy e) {
                return !e.checkWarriorType(w_type);
            });

            if (temp_list.Count > 0)
            {
               return temp_list[UnityEngine.Random.Range(0, temp_list.Count)];
            }
            return null;
        }

        /// <summary>
        /// With everyone set, idle and dead pooled enemies are included as well.
        /// </summary>
        public List<CEnemy> getAllEnemies(bool everyone = false)
        {
            List<CEnemy> retList = new List<CEnemy>();
            foreach (EnemyBase base_item in enemies_base)
            {
                if (everyone)
                {
                    retList.AddRange(base_item.enemies);
                    continue;
                }
                foreach (CEnemy enemy in base_item.enemies)
                {
                    if (enemy.isVisible() && enemy.isAlive())
                    { 
                        retList.Add(enemy);
                    }
                }
            }
            return retList;
        }

         /// <summary>
         /// Only enemies with immunity NONE or ONLY_ALTAR_SPELL are hit. HitEnemy ignores invisible
         /// ones, so idle pooled enemies are untouched. reset_respawn restarts each base's
         /// countdown.
         /// </summary>
         public void killAll(bool reset_respawn = false){
             foreach (EnemyBase base_item in enemies_base)
             {
                 foreach (CEnemy enemy in base_item.enemies)
                 {
                     if (enemy.immune_type == IMMUNE_TYPE.NONE || enemy.immune_type == IMMUNE_TYPE.ONLY_ALTAR_SPELL)
                     {
                         enemy.HitEnemy(-1f);
                     }
                 }
                 if (reset_respawn)
                 {
                     base_item.resetTimer();
                 }
             }
         }

         /// <summary>
         /// The first activation across all bases adds first_enemy_sprite as a hidden resource,
         /// once per controller.
         /// </summary>
         public void incCreatedEnemies()
         {
             created_enemies_count++;
             if (created_enemies_count==1&&first_enemy_sprite)
             {
                 CLevelController.Instance.AddHidenResources(first_enemy_sprite, 1);
             }
         }
     }
}
