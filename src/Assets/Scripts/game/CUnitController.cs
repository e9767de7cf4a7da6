/*
 * Keeps the level's roster of worker units and hands queued jobs to them. LevelStart takes the
 * door and income positions from child objects, spawns the starting workers on waypoints and
 * creates two teleport objects, while AddWorker and AddHero grow the roster later. Callers queue
 * jobs with addWorkerTarget, and each Update hands at most one queued job to the free unit of the
 * wanted type with the shortest path, when its road counts as passable. Speed changes go through
 * default_speed, which is pushed to the units, and removeWorkerTarget undoes jobs whether still
 * queued or already taken by a unit. LevelStart needs the CWaypoins and CLevelConfig instances to
 * exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace game
{
	public class CUnitController :MonoBehaviour
	{
		/// <summary>
		/// Waypoint index nearest the door, set in LevelStart; heroic unit types are judged for
		/// road danger from here rather than from their own position.
		/// </summary>
		public int place_pos;
        /// <summary>
        /// Assigned in OnEnable, so the most recently enabled controller is the one reachable here.
        /// </summary>
        public static CUnitController Instance{get;private set;}

		[SerializeField]private CWorker WorkerPrefrab;
		[SerializeField]private int workersCount = 1;
        /// <summary>
        /// Every unit in play, heroes included; the capacity of 10 is only the starting size.
        /// </summary>
        private List<CWorker> workers = new List<CWorker>(10);
        /// <summary>
        /// Queue of jobs waiting for a unit, created in Awake and consumed one entry at a time by
        /// Update.
        /// </summary>
        private List<WorkerTarget> worker_targets;
		public float default_speed = 4f, slow_speed = 0.02f;
        public bool inc_work_speed = false;
        public Vector3 door_position { get; private set; }
        public Vector3 income_position {get;private set;}
        public GameObject teleport_prefab;
        public GameObject from_teleport { get; private set; }
        public GameObject to_teleport { get; private set; }

        /// <summary>
        /// Sign of the last speedUp(float) call, so workers added later get the same fast_particle
        /// state as those already present.
        /// </summary>
        private bool speed_particle_enabled = false;
        private AudioSource audio;


        void OnEnable()
        {
            Instance = this;
        }

        void Awake()
        {
            worker_targets = new List<WorkerTarget>();

            // Added at Awake with looping off, so any clip played on it plays once.
            audio = gameObject.AddComponent<AudioSource>();
            audio.loop = false;
        }

        public void LevelStart()
        {
            // Falls back to the controller's own position when there is no "waypoint" child.
            Vector3 tmp_pos = transform.position;
            GameObject waypoint = CommonIncludes.getChildGameObject(gameObject, "waypoint");
            if (waypoint)
            {
                tmp_pos = waypoint.transform.position;
            }

            door_position = tmp_pos;
            // Unlike waypoint, the income_pos child is read without a presence check.
            income_position = CommonIncludes.getChildGameObject(gameObject, "income_pos").transform.position;
			place_pos = CWaypoins.Instance.getNearPoint(tmp_pos, false);
			// The serialized workersCount is overwritten by the level config here, so the
			// inspector value matters only before LevelStart.
			workersCount = CLevelConfig.Instance.start_worker_count;
			instantiateWorkers ();
            from_teleport = Instantiate(teleport_prefab);
            to_teleport = Instantiate(teleport_prefab);
		}

        void instantiateWorkers()
        {
            // Worker i is placed on waypoint i + 1 with a matching LastRoadPoint; with 3 workers
            // they stand on points 1, 2 and 3.
            for (int i = 0; i < workersCount; i++)
            {
                CWorker tmp_worker = Instantiate(WorkerPrefrab);
                tmp_worker.setHomePoint(door_position);

                tmp_worker.LastRoadPoint = i + 1;
                tmp_worker.setCurrentPosition(CWaypoins.Instance.getPoint(i + 1).position, 0f);
                tmp_worker.isInactive = false;
                tmp_worker.speed = default_speed;

                workers.Add(tmp_worker);
                // tmp_worker is declared inside the loop, so each delayed callback reports the
                // sprite of its own worker 0.1 s later.
                StartCoroutine(CommonIncludes.doAfterSeconds(0.1f, delegate {
                    CLevelController.Instance.AddResources(tmp_worker.GetComponent<SpriteRenderer>().sprite, 1);
                }));
            }
        }

        /// <summary>
        /// Heroes join the roster without being instantiated here and are reported with a count of
        /// 1000, only when they carry a SpriteRenderer.
        /// </summary>
        public void AddHero(CWorker hero)
        {
            workers.Add(hero);
            hero.setHomePoint(door_position);
            hero.isInactive = false;
            hero.setSpeed(default_speed);
            if (hero.GetComponent<SpriteRenderer>())
            {
                CLevelController.Instance.AddResources(hero.GetComponent<SpriteRenderer>().sprite, 1000);
            }
        }

        public IList<CWorker> getWorkers()
        {
            // Read-only wrapper over the live list, so later roster changes show through it.
            return workers.AsReadOnly();
        }

        /// <summary>
        /// Spawns a new worker on waypoint from_point and sends it walking; it is reported as a
        /// visible resource and, when it has a road_worker child icon, also as a hidden one.
        /// </summary>
        public void AddWorker(int from_point)
        {
           CInGameAwards.Instance.addProgress("workers_ready", 1);

            CWorker tmp_worker = Instantiate(WorkerPrefrab);
            tmp_worker.setHomePoint(door_position);

            tmp_worker.LastRoadPoint = from_point;
            tmp_worker.setCurrentPosition(CWaypoins.Instance.getPoint(from_point).position, 0f);
            tmp_worker.isInactive = false;
            tmp_worker.setSpeed(default_speed);
            tmp_worker.goToWalk();
            workers.Add(tmp_worker);
            CLevelController.Instance.AddResources(tmp_worker.GetComponent<SpriteRenderer>().sprite, 1);
            GameObject road_ico = CommonIncludes.getChildGameObject(tmp_worker.gameObject, "road_worker");
            if (road_ico)
            {
                CLevelController.Instance.AddHidenResources(road_ico.GetComponent<SpriteRenderer>().sprite, 1);
            }
            tmp_worker.setEffectByName("fast_particle", speed_particle_enabled);
        }


        /// <summary>
        /// Adopts an existing unit where it stands; the Contains check keeps a unit from being
        /// counted or added twice.
        /// </summary>
        public void AddWorker(CWorker _road_worker)
        {
            if (workers.Contains(_road_worker))
                return;

            CInGameAwards.Instance.addProgress("workers_ready", 1);

            _road_worker.setHomePoint(door_position);

            _road_worker.LastRoadPoint = CWaypoins.Instance.getNearPoint(_road_worker.transform.position, false);
            _road_worker.setCurrentPosition(_road_worker.transform.position, 0f);
            _road_worker.isInactive = false;
            _road_worker.setSpeed(default_speed);
            _road_worker.goToWalk();

            workers.Add(_road_worker);

            CLevelController.Instance.AddResources(_road_worker.GetComponent<SpriteRenderer>().sprite, 1);
            GameObject road_ico = CommonIncludes.getChildGameObject(_road_worker.gameObject, "road_worker");
            if (road_ico)
            {
                CLevelController.Instance.AddHidenResources(road_ico.GetComponent<SpriteRenderer>().sprite, 1);
            }

            _road_worker.setEffectByName("fast_particle", speed_particle_enabled);
        }


        /// <summary>
        /// Adds delta_speed to default_speed and applies it to all units; a positive delta turns
        /// fast_particle on and zero or a negative delta turns it off, so 4 + 2 gives 6 with
        /// particles shown.
        /// </summary>
        public void speedUp(float delta_speed)
        {
            default_speed += delta_speed;
            foreach (CWorker w in workers)
            {
                w.setEffectByName("fast_particle", delta_speed > 0);
                w.setSpeed(default_speed);
            }

            speed_particle_enabled = delta_speed > 0;
        }

        /// <summary>
        /// Leaves speed_particle_enabled unchanged; with only_workers only E_WORKER units get the
        /// new speed now, but default_speed changes for every later setSpeed caller too.
        /// </summary>
        public void speedUp(float delta_speed, bool show_particle, string particle_name, bool only_workers = false)
        {
            default_speed += delta_speed;

            IList<CWorker> speed_up_objects = only_workers ? getAllWarkersByType(E_PEOPLE_TYPE.E_WORKER) : getWorkers();

            foreach (CWorker w in speed_up_objects)
            {
                w.setEffectByName(particle_name, show_particle);
                w.setSpeed(default_speed);
            }
     
        }
        /// <summary>
        /// Grows the current speed, so repeated calls compound: 4 at 50 percent becomes 6, then 9;
        /// a negative percent slows units down.
        /// </summary>
        public void speedUpByPercent(int percent)
        {
            float summ = default_speed * (percent / 100f);
            default_speed += summ;

            foreach (CWorker w in workers)
            {
                w.setSpeed(default_speed);
            }          
        }

        

        /// <summary>
        /// A negative isRoadDanger result is what counts as a passable road throughout this class.
        /// </summary>
        void Update()
        {

            if (worker_targets == null)
                return;

            for (int i = 0; i < worker_targets.Count; i++)
            {
                int targetPlace =  worker_targets[i].target.place_pos;
                CWorker freeWorker = getFreeUnit(worker_targets[i].firstWorkerType,targetPlace);
               
                if (freeWorker != null)
                {

                    int target_road_danger = CWaypoins.Instance.isRoadDanger(freeWorker.NextRoadPoint,targetPlace);
                    int worker_road_danger = CWaypoins.Instance.isRoadDanger(freeWorker.LastRoadPoint, targetPlace);

                    // Heroic units pass when the road from the door is passable; other units need
                    // both their next and last road points to reach the target passably.
                    if ((isHeroicType(freeWorker.unit_type) && CWaypoins.Instance.isRoadDanger(place_pos, targetPlace) < 0)
                        || (target_road_danger < 0 && worker_road_danger < 0)
                        )
                    {
                        freeWorker.addTarget(worker_targets[i].target, worker_targets[i].offset);
                        // Returning right after RemoveAt assigns at most one job per frame and
                        // avoids walking the shifted list.
                        worker_targets.RemoveAt(i);
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Among free units of exactly this type, not fighting an enemy and with a passable road,
        /// picks the one with the fewest path points; ties keep the first in roster order, and null
        /// means none qualifies.
        /// </summary>
        public CWorker getFreeUnit(E_PEOPLE_TYPE type, int obj_place_pos)
        {
 
            CWorker go_worker = null;
            int shortest_road = int.MaxValue;

            foreach (CWorker w in workers)
            {
                if (w.isFreeState() && type == w.unit_type)
                {
                    FightingWeapon fw = w.GetComponent<FightingWeapon>();
                    if (fw && fw.target_enemy != null)
                        continue;

                    // Heroic types are judged from the door, yet the path length below is still
                    // measured from LastRoadPoint.
                    int begin_road_point = isHeroicType(type) ? place_pos : w.LastRoadPoint;

                    if (CWaypoins.Instance.isRoadDanger(begin_road_point, obj_place_pos) < 0)
                    {
                        List<int> road = CWaypoins.Instance.getPath(w.LastRoadPoint, obj_place_pos);
                    
                        if (road.Count < shortest_road)
                        {
                            shortest_road = road.Count;
                            go_worker = w;
                        }
                    }
                }
            }

            return go_worker;
        }

        /// <summary>
        /// secondType defaults to E_TIME when the caller gives none.
        /// </summary>
        public void addWorkerTarget(CUniversalObject _target, E_PEOPLE_TYPE type, Vector3 offset, E_PEOPLE_TYPE secondType = E_PEOPLE_TYPE.E_TIME)
        {
            worker_targets.Add(new WorkerTarget(_target, type, offset, secondType));
        }

        /// <summary>
        /// Scans the queue from the end so RemoveAt does not shift entries still to be visited;
        /// single mode stops after the first queued match without touching any unit.
        /// </summary>
        public void removeWorkerTarget(CUniversalObject _target, bool all_targets = false)
        {
            if (_target == null)
                return;


            for (int i = worker_targets.Count - 1; i >= 0; i--)
            {
                if (worker_targets[i].target == _target)
                {
                    worker_targets.RemoveAt(i);
                    _target.resetObject(all_targets);
                    if (!all_targets)
                        return;
                }
            }

            if (all_targets)
            {
                // In all mode the target is reset once more and dropped from every unit holding
                // it, even after queued copies were removed.
                List<CWorker> targeted_workers = workers.FindAll(w => w.getTarget() == _target);
                if (targeted_workers.Count > 0)
                {
                    _target.resetObject(true);
                    targeted_workers.ForEach(delegate(CWorker w)
                    {
                        w.removeTarget(_target);
                    });
                }
            }
            else
            {
                // In single mode a unit running to the target is released first, otherwise one
                // already working on it.
                CWorker w = workers.Find((wr) => wr.getTarget() == _target && wr.getCurrentStateInfo().IsName("RunTo"));
                if (w)
                {
                    _target.resetObject(all_targets, w);
                    w.removeTarget(_target);
                }
                else
                {
                    w = workers.Find((wr) => wr.getTarget() == _target && wr.getCurrentStateInfo().IsName("Work"));
                    if (w)
                    {
                        _target.resetObject(all_targets, w);
                        w.removeTarget(_target);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless this worker currently holds this non-null target.
        /// </summary>
        public void removeWorkerTarget(CUniversalObject _target, CWorker _worker)
        {              
            if (_worker.getTarget() == _target && _target != null)
            {
                _target.resetObject(false, _worker);
                _worker.removeTarget(_target);
            }
        }

        /// <summary>
        /// Resets each queued target before the queue is emptied.
        /// </summary>
        public void removeAllWorkerTargets()
        {
            worker_targets.ForEach(delegate(WorkerTarget t)
            {
                t.target.resetObject(true);
            });
            worker_targets.Clear();
        }

        /// <summary>
        /// Writes the field directly; restoring gives the current default_speed, not the speed the
        /// unit had before.
        /// </summary>
        public void slowUnit(CPeople unit, bool b)
        {
            unit.speed = b ? slow_speed : default_speed;
        }

        public void endLevelDance()
        {
            foreach (CWorker w in workers)
            {
                w.setDanceState();
            }
        }

        /// <summary>
        /// First match in roster order, or null.
        /// </summary>
        public CWorker getWorkerByType(E_PEOPLE_TYPE type)
        {
            for (int i = 0; i < workers.Count; i++)
            {
                if (workers[i].unit_type == type)
                    return workers[i];
            }
            return null;
        }

        public List<CWorker> getAllWarkersByType(E_PEOPLE_TYPE type)
        {
                return workers.FindAll((w) => w.unit_type == type);
        }

        /// <summary>
        /// E_TIME always counts as present; otherwise only the first unit of the type is checked
        /// for being active.
        /// </summary>
        public bool HeroExist(E_PEOPLE_TYPE type)
        {
            if (type == E_PEOPLE_TYPE.E_TIME)
                return true;

            CWorker w = getWorkerByType(type);
            if (w != null) return !w.isInactive;

            return false;
        }

        /// <summary>
        /// The local workers list shadows the field. Units in PauseWait without soft_contusion are
        /// skipped; any unit with both roads passable gives true, and for heroic types the first
        /// remaining unit without that decides by the door's road alone.
        /// </summary>
        public bool UnitCanCome(int to, E_PEOPLE_TYPE type = E_PEOPLE_TYPE.E_HERO)
        {
            if (type == E_PEOPLE_TYPE.E_TIME)
                return true;
            
            List<CWorker> workers = getAllWarkersByType(type);
            foreach (CWorker w in workers)
            {
                if (w.getCurrentStateInfo().IsName("PauseWait") && !w.soft_contusion) continue;

                int next_road_danger = CWaypoins.Instance.isRoadDanger(w.NextRoadPoint, to);
                int last_road_danger = CWaypoins.Instance.isRoadDanger(w.LastRoadPoint, to);
                if (next_road_danger < 0 && last_road_danger < 0)
                    return true;

                if (isHeroicType(type))
                {
                    return CWaypoins.Instance.isRoadDanger(place_pos, to) < 0;
                }
            }

             return false;
        }

        public bool isHeroicType(E_PEOPLE_TYPE t)
        {
            // Heroic types are dog, hero and wife.
            return t == E_PEOPLE_TYPE.E_DOG || t == E_PEOPLE_TYPE.E_HERO || t == E_PEOPLE_TYPE.E_WIFE;
        }

        public List<CWorker> getWorkersInZone(Bounds zone, bool only_workers = false)
        {
            List<CWorker> result = new List<CWorker>();
            foreach (CWorker w in workers)
            {   
                Vector3 pos = w.gameObject.transform.position;
                // z is set to the zone's center so only x and y decide containment; only visible
                // units are returned.
                pos.z = zone.center.z;
                if (zone.Contains(pos)&&w.isVisible())
                {
                    result.Add(w);
                }
            }

            if(only_workers)
                result.RemoveAll(item => item.unit_type != E_PEOPLE_TYPE.E_WORKER);

            return result;
        }

        /// <summary>
        /// Defaults to only_workers true, unlike the Bounds overload.
        /// </summary>
        public List<CWorker> getWorkersInZone(Collider2D zone, bool only_workers = true)
        {
            List<CWorker> result = new List<CWorker>();
            foreach (CWorker w in workers)
            {
                Vector3 pos = w.gameObject.transform.position;
                if (zone.OverlapPoint(pos) && w.isVisible())
                {
                    result.Add(w);
                }
            }

            if (only_workers)
                result.RemoveAll(item => item.unit_type != E_PEOPLE_TYPE.E_WORKER);

            return result;          
        }

        public void setAllWorkersVisible(bool b)
        {
            workers.ForEach(delegate(CWorker w) { w.setVisible(b); });
        }

    }

    /// <summary>
    /// Queued job pairing a target with the wanted unit type and a position offset.
    /// </summary>
    [System.Serializable]
    public struct WorkerTarget
    {
        public CUniversalObject target;
        public E_PEOPLE_TYPE firstWorkerType;
        public E_PEOPLE_TYPE secondWorkerType;
        public Vector3 offset;

        public WorkerTarget(CUniversalObject _t, E_PEOPLE_TYPE _w, Vector3 _o, E_PEOPLE_TYPE _sw)
        {
            target = _t;
            firstWorkerType = _w;
            offset = _o;
            secondWorkerType = _sw;
        }
        /// <summary>
        /// As a struct it is copied when read from a List, so this changes only that copy unless it
        /// is stored back.
        /// </summary>
        public void setSecondWorkerType(E_PEOPLE_TYPE _sw)
        {
            secondWorkerType = _sw;
        }
    }
}
