/*
 * Moves a character along waypoint paths from CWaypoins, one segment at a time, and turns it to
 * face along its motion using a dragged tail point. The move, follow and random-walk methods fill
 * `road` and reset its index, then call goToNextPoint; each frame Update runs move, which advances
 * along the current segment and asks goToNextPoint for the next target when the segment's time
 * runs out. goToNextPoint draws its target from NextTargetFollow, NextTargetRandom or
 * NextTargetRoad, depending on which mode is active. While it moves, searchColliders pauses it
 * inside a dangerous point's collider zone, and Update resumes it once that point is no longer
 * dangerous.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace game
{
	public class CPeople : MonoBehaviour
	{
		private float max_update_timer = 0.02f;	
		private float update_timer;

		/// <summary>
		/// Seconds left to reach the current segment's target; move counts it down to 0, and 0
		/// makes it fetch the next target.
		/// </summary>
		private float moveProgress;

		/// <summary>
		/// Velocity in units per second toward the current target, so its length equals speed.
		/// </summary>
		private Vector3 deltaProgress;

        protected int lastRoadPoint;
        public int LastRoadPoint
        {
            get
            {
                return this.lastRoadPoint;
            }
            // Values at or above the waypoint count become 0; negative values are stored
            // unchanged.
            set
            {
                this.lastRoadPoint = (value < CWaypoins.Instance.points.Count) ? value : 0;
            }
        }

        protected int nextRoadPoint;

        /// <summary>
        /// Waypoint numbers to visit in order; an entry of -1 stands for finish_point_offset
        /// instead of a waypoint.
        /// </summary>
        protected List<int> road = new List<int>();

        /// <summary>
        /// Index in `road` of the point being headed for; -1 means no target has been taken yet,
        /// and random walks leave it at -1.
        /// </summary>
        private int currentRoadIndex = -1;
        /// <summary>
        /// Falls back to lastRoadPoint when no road entry is being headed for.
        /// </summary>
        public int NextRoadPoint
        {
            get { return (currentRoadIndex >= 0 && currentRoadIndex < road.Count) ? road[currentRoadIndex] : this.lastRoadPoint; }
        }

        public bool isMoving { get; private set; }

		[SerializeField]
		public float speed = 1.0f;

        public float rotation_time = 0.2f;

        public float TailLength;
        public float tailCoeff = 1f;
        /// <summary>
        /// Child transform set TailLength behind the body; rotating the body swings it around, and
        /// move uses it to compute the heading.
        /// </summary>
        private Transform Tail;

        /// <summary>
        /// Rotation at start; every heading from nextDirection is applied on top of it.
        /// </summary>
        private Quaternion startRotation;

        protected Vector3 home;
        public int home_point { get; protected set; }

        public bool isArrived { get; private set; }
        /// <summary>
        /// Final position used for the -1 road entry; set by moveTo with an offset and by
        /// moveMaxTo.
        /// </summary>
        public Vector3 finish_point_offset { get; private set; }
        protected CPeople peopleTarget;

        /// <summary>
        /// Depth factor: every position set by this class gets z = y * angle.
        /// </summary>
        public static readonly float angle = 1.0f / Mathf.Tan(35.7f * Mathf.Deg2Rad);
        /// <summary>
        /// Length of the vector (1, angle): when z follows y this way, moving dy in y covers dy *
        /// foolY in the y–z plane, so move scales y by it before the tail calculation.
        /// </summary>
        public static readonly float foolY = Mathf.Sqrt(1f + angle * angle);

        /// <summary>
        /// Starts in the arrived, not moving state; renderers are gathered here, inactive ones
        /// included, for setVisible and isVisible.
        /// </summary>
        protected void Start()
        {   
			if (TailLength <= 0)
                TailLength = 0.2f;
			startRotation = transform.rotation;
            Tail = new GameObject("Tail").transform;
            Tail.parent = transform;
            Tail.rotation = new Quaternion();
            Tail.localPosition = new Vector3(0, 0, -1) * TailLength;

            isMoving = false;
            isArrived = true;

            AllRenderer.AddRange(gameObject.GetComponentsInChildren<Renderer>(true));
        }

        /// <summary>
        /// Snaps the home position to its nearest waypoint for routing and gives it the same
        /// y-derived depth; lastRoadPoint is set directly, so it skips the setter's range wrap.
        /// </summary>
        public void setHomePoint(Vector3 _new_point_offset)
        {
            this.home = _new_point_offset;
            this.home_point = CWaypoins.Instance.getNearPoint(home, false);
            this.home.z = this.home.y * angle;
            lastRoadPoint = home_point;
        }

		/// <summary>
		/// While paused with a recorded problem, polls that problem's place point and resumes as
		/// soon as it is no longer dangerous.
		/// </summary>
		virtual protected void Update ()
        {
			if (this.isMoving)
            {
				move();
				searchColliders();
			}
            else if (current_problem_object && !CWaypoins.Instance.getPoint(current_problem_object.place_pos).isDanger())
            {
                problemIsSolved();
            }
            
		}

        /// <summary>
        /// extra_z shifts depth on top of the y-derived value, e.g. y = 2 with extra_z = 0.5 gives
        /// z = 2 * angle + 0.5.
        /// </summary>
        public void setCurrentPosition(Vector3 _position, float extra_z = 0f)
        {
            _position.z = _position.y * angle + extra_z;
            transform.position = _position;
        }

        public float getZpos()
        {
            return transform.position.y * angle;
        }

        /// <summary>
        /// Advances one frame along the current segment; the last partial step uses the remaining
        /// time, so it lands on the target.
        /// </summary>
        private void move()
        {
            Vector3 prevPosition = this.transform.position;
            if (moveProgress > Time.deltaTime)
            {
                this.transform.position += deltaProgress * Time.deltaTime;
                moveProgress -= Time.deltaTime;
            }
            else
            {
                Vector3 addition = deltaProgress * moveProgress;
                // Skips the final step when the velocity holds NaN, which happens when a segment's
                // time was computed as zero.
                if (!float.IsNaN(addition.x) && !float.IsNaN(addition.y) && !float.IsNaN(addition.z)) 
                {
                    this.transform.position += deltaProgress * moveProgress;
                }
                moveProgress = 0;
            }

            // Tail-to-body vector and the frame's displacement divided by speed, both with y
            // stretched by foolY so the tail maths works in the plane distances.
            Vector3 aV = transform.position - Tail.position;
            aV.y *= foolY;
            Vector3 dyV = (transform.position - prevPosition) / speed;
            dyV.y *= foolY;

            // Turns only after a real move of more than about 0.003 units (squared 1e-5), so a
            // stationary body keeps its heading.
            if ((transform.position - prevPosition).sqrMagnitude > 1e-5)
            {
                var result = tailCalc(aV, dyV);
                // Undoes the foolY stretch and scales y by tailCoeff; the body then faces the
                // point this vector ahead of it, at once and without a coroutine.
                result.y *= tailCoeff / foolY;
                nextDirection(result + transform.position, true);
            }
                
            
            // Fetching the next target right after arrival lets the next frame continue without a
            // pause.
            if (moveProgress == 0)
            {
                goToNextPoint();
            }

        }

        private void startMoving()
        {
            currentRoadIndex = -1;
            isMoving = true;
            isArrived = false;
            isRandomMove = false;
            this.peopleTarget = null;
        }

        public void resetRoad()
        {
            this.pauseMove(true);
            this.road = new List<int>();
            currentRoadIndex = -1;
            this.lastRoadPoint = home_point;
        }

        /// <summary>
        /// Picks the next target by mode (follow, then random, then road), gives it the derived
        /// depth and converts the distance into seconds and a per-second velocity.
        /// </summary>
        private void goToNextPoint()
        {
            Vector3 nextPointPosition = new Vector3();
            if (this.peopleTarget != null)
                nextPointPosition = NextTargetFollow();
            else if (isRandomMove)
                nextPointPosition = NextTargetRandom();
            else 
                nextPointPosition = NextTargetRoad();

            nextPointPosition.z = nextPointPosition.y * angle;

            // A target equal to the current position, which is what NextTargetRoad returns at the
            // end of the road, leaves moveProgress at 0 and the velocity unchanged.
            if (nextPointPosition == this.transform.position)
                return;

            this.deltaProgress = nextPointPosition - this.transform.position;
            float distance = this.deltaProgress.magnitude;
            if (distance <= float.Epsilon)
                goToNextPoint();

            // E.g. a delta of (3, 4, 0) at speed 2: distance 5, moveProgress 2.5 seconds, velocity
            // (1.2, 1.6, 0).
            this.moveProgress = distance / speed;
            this.deltaProgress /= this.moveProgress;
        }

        /// <summary>
        /// Mid-road, recomputes time and velocity from the current position to the current target
        /// so the rest of the segment runs at the new speed.
        /// </summary>
        public void resetSpeed(float new_speed)
        {
            speed = new_speed;
            if (isMoving && currentRoadIndex >= 0 && currentRoadIndex < road.Count)
            {
                Point p = CWaypoins.Instance.getPoint(road[currentRoadIndex]);
                Vector3 nextPointPosition = p != null ? p.position : finish_point_offset;
                nextPointPosition.z = nextPointPosition.y * angle;

                this.deltaProgress = nextPointPosition - this.transform.position;
                float distance = this.deltaProgress.magnitude;

                this.moveProgress = distance / speed;
                this.deltaProgress /= this.moveProgress;
            }
        }

        /// <summary>
        /// Advances the road index and returns where to head next; at the end it stops, marks
        /// arrival, clears the problem and follow target and calls Arrived.
        /// </summary>
        private Vector3 NextTargetRoad()
        {
            // Records the point just reached; the -1 finish marker is not a waypoint and is not
            // recorded.
            if (currentRoadIndex >= 0 && road[currentRoadIndex] >= 0)
                this.lastRoadPoint = road[currentRoadIndex];

            ++currentRoadIndex;

            

            if (currentRoadIndex >= road.Count)
            {
                this.isMoving = false;
                this.isArrived = true;
                current_problem_object = null;
                this.peopleTarget = null;
                Arrived();
                return this.transform.position;
            }

            Point p = CWaypoins.Instance.getPoint(road[currentRoadIndex]);
            Vector3 nextPointPosition = p != null ? p.position : finish_point_offset;
            // When both the previous and the next waypoint have z of at least 0.1, the body jumps
            // straight to the next one and the lookup recurses, so no walking happens between such
            // points.
            if (currentRoadIndex > 0)
            {
                if(CWaypoins.Instance.getPoint(road[currentRoadIndex - 1]).position.z >= 0.1f)
                {
                    if(p != null && p.position.z >= 0.1f)
                    {
                        this.transform.position = nextPointPosition;
                        return NextTargetRoad();
                    }
                }
            }
            return nextPointPosition;
        }

        /// <summary>
        /// Random walk: road[0] holds the current point, and each call moves to a random child of
        /// it that is not dangerous.
        /// </summary>
        private Vector3 NextTargetRandom()
        {
            Point curPoint = CWaypoins.Instance.getPoint(road[0]);
            if (road[0] >= 0)
                this.lastRoadPoint = road[0];

            List<int> posCoosePoints = new List<int>();
            for(int i = 0; i < curPoint.childs.Count; ++i) 
            {
                if (!curPoint.childs[i].isDanger())
                    posCoosePoints.Add(i);
            }
            // With no such child it returns the current point's own position.
            if (posCoosePoints.Count == 0)
                return curPoint.position;
            int nextIndex = posCoosePoints[UnityEngine.Random.Range(0, posCoosePoints.Count)];
            // Rewriting road[0] makes the chosen child the starting point for the next call.
            road[0] = curPoint.childs[nextIndex].point_number;
            return curPoint.childs[nextIndex].position;
        }

        public void moveFromTo(int from, int to)
        {
            road.Clear();
            road = CWaypoins.Instance.getPath(from, to);
            if (road.Count == 0) return;
            startMoving();
            this.goToNextPoint();
        }

        /// <summary>
        /// Plans to `to` from lastRoadPoint and, when mid-segment, also from the point being headed
        /// for, then starts on the chosen path; an empty path returns without starting.
        /// </summary>
        public void moveTo(int to)
        {
            List<int> tmp_road = CWaypoins.Instance.getPath(this.lastRoadPoint, to);
            if (currentRoadIndex >= 0 && currentRoadIndex < road.Count)
            {
                List<int> tmp_road_2 = CWaypoins.Instance.getPath(road[currentRoadIndex], to);
                // If the path from the current target goes back through lastRoadPoint, the current
                // target is treated as the last point passed.
                if (tmp_road_2.Contains(this.lastRoadPoint))
                    this.lastRoadPoint = road[currentRoadIndex];
                // The path from the current target wins ties but is never chosen when that target
                // is the -1 finish marker.
                if (tmp_road_2.Count <= tmp_road.Count && road[currentRoadIndex] >= 0)
                    road = tmp_road_2;
                else
                    road = tmp_road;
            }
            else
            {
                // Not on a road: plans from the body's own position unless its nearest waypoint is
                // dangerous, then from lastRoadPoint.
                int currentPoint = CWaypoins.Instance.getNearPoint(transform.position, false);
                if (CWaypoins.Instance.getPoint(currentPoint).isDanger())
                {
                    road = tmp_road;
                }
                else
                {
                    road = CWaypoins.Instance.getPath(transform.position, to);
                }
            }
            if (road.Count == 0) return;
            startMoving();
            this.goToNextPoint();
        }

        /// <summary>
        /// Like moveTo(int), but ends at a position rather than at the final waypoint, by replacing
        /// the last road entry with -1 and storing the position in finish_point_offset.
        /// </summary>
        public void moveTo(int to, Vector3 _offset)
        {
            this.moveTo(to);
            if (road.Count == 0) return;

            // An offset equal to the final waypoint is replaced by a linecast hit: from the
            // second-to-last waypoint toward the last one, or from the body's position toward the
            // offset on a one-point road; with no hit it keeps the waypoint position.
            if (CWaypoins.Instance.getPoint(road[road.Count-1]).position == _offset)
            {
                if (road.Count >= 2)
                    _offset = getOffset(road[road.Count - 1], road[road.Count - 2]);
                else
                    _offset = getOffset(_offset, transform.position);
            }

            // A NaN offset (from a NaN input to getOffset) makes the run end at the second-to-last
            // waypoint instead, or at the only one.
            if (float.IsNaN(_offset.x))
            {
                int penult = road.Count >= 2 ? road.Count - 2 : road.Count - 1;
                this.finish_point_offset = CWaypoins.Instance.getPoint(road[penult]).position;
            }
            else
            {
                this.finish_point_offset = _offset;
            }
            road[road.Count - 1] = -1;

            // moveTo has already headed for road[0] as a real waypoint; on a one-entry road that
            // entry is now the finish marker, so movement restarts to pick up finish_point_offset.
            if (road.Count == 1)
            {
                this.startMoving();
                this.goToNextPoint();
            }
		}

        /// <summary>
        /// Walks toward `to` but stops short of the first dangerous point on the path, as found by
        /// isRoadDangerIndex.
        /// </summary>
        public void moveMaxTo(int to)
        {
            road = CWaypoins.Instance.getPath(this.lastRoadPoint, to);
            int danger_ind = CWaypoins.Instance.isRoadDangerIndex(road);
            if (danger_ind >= 0)
            {
                // The stop is where a linecast from the dangerous point back toward the one before
                // it hits a collider; the path is cut just after that point and the point becomes
                // the finish marker.
                finish_point_offset = getOffset(road[danger_ind - 1], road[danger_ind]);
                road.RemoveRange(danger_ind + 1, road.Count - danger_ind - 1);
                road[danger_ind] = -1;
            }

            startMoving();
            goToNextPoint();
        }

        /// <summary>
        /// Casts a line from outPoint to inPoint and returns the point of the last hit in the
        /// result array whose object is not named "radar", or inPoint if there is none; NaN in
        /// either x propagates as an all-NaN result.
        /// </summary>
        private Vector3 getOffset(Vector3 inPoint, Vector3 outPoint)
        {
            if (float.IsNaN(inPoint.x) || float.IsNaN(outPoint.x))
                return new Vector3(float.NaN, float.NaN, float.NaN);

            RaycastHit2D[] allHits = Physics2D.LinecastAll(outPoint, inPoint);

            RaycastHit2D hit = System.Array.FindLast(allHits, r => r.transform.name != "radar");
            if (!hit)
                return inPoint;

            return hit.point;
        }

        /// <summary>
        /// Casts from the waypoint `last` toward the waypoint `penult` and falls back to the
        /// position of `penult`; the same waypoint twice returns its position.
        /// </summary>
        private Vector3 getOffset(int penult, int last)
        {
            Vector3 outPoint = CWaypoins.Instance.getPoint(penult).position;
            Vector3 inPoint = CWaypoins.Instance.getPoint(last).position;
            if (penult == last)
                return CWaypoins.Instance.getPoint(penult).position;

            return getOffset(outPoint, inPoint);
        }


        /// <summary>
        /// Faces toward a point using only its x and y, either at once or through a new smooth
        /// rotation; any running rotation coroutine is stopped first so two never fight.
        /// </summary>
        public void nextDirection(Vector3 p_next_position, bool immediately = false)
        {
            Vector2 sub = p_next_position - transform.position;
            if (float.IsNaN(sub.x) || float.IsNaN(sub.y))
                return;
            if (last_rotation_coroutine != null)
                StopCoroutine(last_rotation_coroutine);

            if (immediately)
            {
                transform.rotation = startRotation * CommonIncludes.DirectionByVector2(sub);
            }
            else
            {
                last_rotation_coroutine = StartCoroutine(this.smoothlyRotation(transform.rotation, startRotation * CommonIncludes.DirectionByVector2(sub)));
            }
            
        }

        public static Quaternion getDirection(Vector3 from, Vector3 to, Quaternion start_rot)
        {
            Vector2 sub = to - from;
            if (float.IsNaN(sub.x) || float.IsNaN(sub.y))
                return start_rot;

            return start_rot * CommonIncludes.DirectionByVector2(sub);
        }

        private Coroutine last_rotation_coroutine = null;
        /// <summary>
        /// Blends from from_rot to to_rot over rotation_time seconds, once per frame;
        /// Quaternion.Lerp clamps the last overshooting step to the target, and with rotation_time
        /// at or below 0 the loop never runs.
        /// </summary>
        IEnumerator smoothlyRotation(Quaternion from_rot, Quaternion to_rot)
        {
            float elapsed_time = 0;
            
            while (elapsed_time < rotation_time)
            {
                elapsed_time += Time.deltaTime;
                transform.rotation = Quaternion.Lerp(from_rot, to_rot, elapsed_time / rotation_time);
                yield return new WaitForEndOfFrame();
            }
            yield break;
        }

        /// <summary>
        /// Plans a path to the waypoint the other character is heading for, or to its nearest
        /// waypoint when it is off-road, then switches to follow mode.
        /// </summary>
        public void FollowTo(CPeople _target)
        {
            int ct_road_index = _target.currentRoadIndex;
            int target_point = 0;
            if (ct_road_index >= 0 && ct_road_index < _target.road.Count)
                target_point = _target.road[ct_road_index];
            else
                target_point = CWaypoins.Instance.getNearPoint(_target.transform.position, false);

            List<int> tmp_road = CWaypoins.Instance.getPath(this.lastRoadPoint, target_point);
            if (currentRoadIndex >= 0 && currentRoadIndex < road.Count)
            {
                List<int> tmp_road_2 = CWaypoins.Instance.getPath(road[currentRoadIndex], target_point);
                // Unlike moveTo, a tie here keeps the path from lastRoadPoint.
                if (tmp_road_2.Count < tmp_road.Count)
                    road = tmp_road_2;
                else
                    road = tmp_road;
            }
            else
            {
                road = tmp_road;
            }

            this.startMoving();
            this.goToNextPoint();
            // Set after goToNextPoint because startMoving clears it, so the first step is taken on
            // the road path.
            this.peopleTarget = _target;
        }

        /// <summary>
        /// Reuses the current road until its last entry, then plans again from the body's position
        /// toward the followed character.
        /// </summary>
        private Vector3 NextTargetFollow()
        {
            if (currentRoadIndex + 1 >= road.Count) 
            {
                int ct_road_index = peopleTarget.currentRoadIndex;
                int target_point = 0;
                if (ct_road_index >= 0 && ct_road_index < peopleTarget.road.Count)
                {
                    // Already heading for the same point as the target, it aims for the point the
                    // target came from, so the two don't converge on one waypoint.
                    if (road[currentRoadIndex] == peopleTarget.road[ct_road_index])
                    {
                        if (ct_road_index != 0)
                            target_point = peopleTarget.road[ct_road_index - 1];
                        else
                            target_point = peopleTarget.LastRoadPoint;
                    }
                    else
                        target_point = peopleTarget.road[ct_road_index];
                }
                else
                    target_point = CWaypoins.Instance.getNearPoint(peopleTarget.transform.position, false);
                road.Clear();
                road = CWaypoins.Instance.getPath(this.transform.position, target_point);
                this.currentRoadIndex = -1;
            }
            return this.NextTargetRoad();
        }

        /// <summary>
        /// The first step goes through NextTargetRoad to lastRoadPoint; the random flag is set only
        /// afterwards because startMoving clears it.
        /// </summary>
        protected void RandomMove()
        {
            int start_point = lastRoadPoint;
            this.road.Clear();
            this.road.Add(start_point);
            this.startMoving();
            this.goToNextPoint();
            this.isRandomMove = true;
        }

        bool isRandomMove = false;
        private List<Renderer> AllRenderer = new List<Renderer>();
        /// <summary>
        /// Switches all gathered renderers and, if there is a child named "fast_particle", plays or
        /// stops its particle system.
        /// </summary>
        virtual public void setVisible (bool b)
		{
            foreach (Renderer r in AllRenderer)
                r.enabled = b;

			GameObject fast_particle = CommonIncludes.getChildGameObject (gameObject, "fast_particle");
			if (fast_particle)
			{
				var fast_particle_system = fast_particle.GetComponent<ParticleSystem> ();
				if (b)
				{
					fast_particle_system.Play ();
				}
				else
				{
					fast_particle_system.Stop ();
				}
			}
		}

        /// <summary>
        /// Reads only the first gathered renderer, so it needs Start to have run and found at least
        /// one.
        /// </summary>
        public bool isVisible()
        {
            return AllRenderer[0].enabled;
        }

        public void setEffectByName(string _name, bool b = true)
        {
            GameObject setchild = CommonIncludes.getChildGameObject(gameObject, _name);
            if (setchild)
            {
                setchild.SetActive(b);
            }
        }

        /// <summary>
        /// Does nothing after arrival; the remaining segment time is kept, and resuming turns
        /// smoothly toward the current target.
        /// </summary>
        public void pauseMove(bool b = true) // MANUAL PAUSE MOVE
		{
			if (isArrived)
				return;

            isMoving = !b;
            if (isMoving && currentRoadIndex >= 0 && currentRoadIndex < road.Count)
            {
                Point p = CWaypoins.Instance.getPoint(road[currentRoadIndex]);
                Vector3 nextPointPosition = p != null ? p.position : finish_point_offset;
                nextDirection(nextPointPosition, false);
            }
		}

        public void goHome()
        {
            moveTo(this.home_point, this.home);
        }

        /// <summary>
        /// Within about 0.32 units of home (squared distance 0.1), depth included.
        /// </summary>
        public bool isInHome()
        {
            return (transform.position - home).sqrMagnitude < 0.1f;
        }

        virtual protected void Arrived()
        {
        }

        #region ProblemsWork

        private CUniversalObject current_problem_object = null;

        /// <summary>
        /// Looks ahead on the road for the first dangerous waypoint, not counting the last entry,
        /// and reports its object once when the body enters its collider zone.
        /// </summary>
        public void searchColliders()
        {
            if (road.Count == 0 || currentRoadIndex < 0 || currentRoadIndex >= road.Count)
                return;
            for (int i = currentRoadIndex; i < road.Count - 1; ++i)
            {
                if (CWaypoins.Instance.getPoint(road[i]).isDanger())
                {
                    var uni = CLevelController.Instance.getUniObject(road[i]);
                    if (uni.pointInObjectColliderZone(transform.position) && uni != current_problem_object)
                    {
                        current_problem_object = uni;
                        problemOnRoad(current_problem_object);
                    }
                    // Only the first dangerous point ahead is checked, whether or not the body is
                    // inside its zone.
                    return;
                }
            }
            // No dangerous point remains ahead, so any recorded problem is dropped.
            current_problem_object = null;
        }

        /// <summary>
        /// Default reaction pauses; Update then resumes it once the problem's point is no longer
        /// dangerous.
        /// </summary>
        virtual protected void problemOnRoad(CUniversalObject problem)
        {
            print("PEOPLE IN PROBLEM ZONE!!!!!!");
            this.pauseMove(true);
        }
        virtual protected void problemIsSolved()
        {
            current_problem_object = null;
            this.pauseMove(false);
        }
        
        public bool hasProblemOnRoad()
        {
            return current_problem_object != null;
        }

        #endregion


        /// <summary>
        /// Drags a tail of fixed length along a tractrix when the body moves dx along dir, and
        /// returns the new tail-to-body vector; e.g. aV (0, 1), dir (1, 0): dx 0 returns (0, 1), dx
        /// 1 returns about (0.762, 0.648), still of length 1.
        /// </summary>
        private Vector3 tailCalc(Vector2 aV, Vector2 dyV)
        {
            float v = aV.magnitude;
            float dx = dyV.magnitude;
            Vector2 dir = dyV / dx;
            float dirV = aV.x * dir.x + aV.y * dir.y;
            float temp = Mathf.Abs(dirV);
            // Keeps v at least as long as the along-motion component, so the square root below
            // stays real.
            if (temp > v) v = temp;
            float er = aV.x * dir.y - aV.y * dir.x;
            float treug = Mathf.Abs(er);
            // Motion almost along the tail line leaves the vector unchanged, which also avoids
            // dividing by zero in the log.
            if (treug < 1e-4f)
                return aV;
            // Signed tractrix parameter of the current tail state; dx is then added to move along
            // the curve.
            float log = Mathf.Sign(dirV) * v * Mathf.Log((v + temp) / treug);
            float dST = log + dx;
            float temp2 = Mathf.Exp(dST / v);
            // h is v / cosh(dST / v), the tail's sideways offset from the line of motion; the
            // along-motion part is sqrt(v² - h²).
            float h = 2 * temp2 * v / (1 + temp2 * temp2);
            Vector2 newResult = Mathf.Sign(dST) * dir * Mathf.Sqrt(v * v - h * h) +
                Mathf.Sign(er) * h * new Vector2(dir.y, -dir.x);
            return newResult;
        }
    }
}
