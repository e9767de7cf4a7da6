/*
 * Animates a dragon that moves between child "Place_N" points, runs a cooldown slider, and calls
 * attack on one collider per cycle. While the linked universal object is in stage UniObjStage and
 * has arrived workers, the dragon counts as taking damage, and the cooldown pauses. takeDown stops
 * the cycle, flies to the place after the last cycled one, and advances the linked object.
 * Subclasses supply the actual attack by overriding attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game {
    
    public class Dragon : MonoBehaviour {
        public string UniObjName;
        /// <summary>
        /// Seconds per cooldown cycle; the last 3 of them show the danger zone.
        /// </summary>
        public float pauseTime = 30f;
        public float speed;
        /// <summary>
        /// Animator value for the damage animation; type 2 also holds the damage pose for 5 s after
        /// the takedown.
        /// </summary>
        public int animationType = 1;
        /// <summary>
        /// Stage of the linked object during which its workers damage the dragon.
        /// </summary>
        public int UniObjStage = 1;
        /// <summary>
        /// Attack zones in cycle order; a zone may have a "danger_zone" child that is shown before
        /// the attack.
        /// </summary>
        public List<Collider2D> Colliders = new List<Collider2D>();
        protected List<Vector3> places = new List<Vector3>();
        protected List<Vector3> directions = new List<Vector3>();

        protected static int trigerStop = Animator.StringToHash("Stop");
        protected static int trigerGo = Animator.StringToHash("Move");
        protected static int trigerGoWithBag = Animator.StringToHash("MoveWithBag");
        protected static int trigerFight = Animator.StringToHash("Attack");
        protected static int trigerTakeDamage = Animator.StringToHash("TakeDamage");
        protected static int intTakeDamage = Animator.StringToHash("TakeDamageDirection");
        protected static int stateRunProces = Animator.StringToHash("RunProces");

        private CUniversalObject UniObj;
        private Slider FireColldown;
        /// <summary>
        /// Last index used by the attack cycle; the next index is reserved for the takedown spot.
        /// </summary>
        private int maxIndex;
        private Animator StateMashine;
        private Coroutine lastRotationCoroutine;
        /// <summary>
        /// All facing rotations are applied relative to this rotation from Start.
        /// </summary>
        private Quaternion startRotation;
        private bool isTakingDamage;
        
        protected void Start() {
            // With no object name, the dragon stays idle and no coroutines start.
            if (UniObjName == string.Empty)
                return;
            
            UniObj = CLevelController.Instance.getUniObject(UniObjName);

            FireColldown = gameObject.GetComponentInChildren<Slider>();
            FireColldown.gameObject.SetActive(false);

            int index = 0;
            while (true) {
                // Collects Place_0/Direction_0, Place_1/Direction_1 and so on until a child is
                // missing, so the pairs must be numbered without gaps.
                Transform place = transform.Find("Place_" + index);
                if (place == null)
                    break;
                places.Add(place.position);
                
                place = transform.Find("Direction_" + index);
                if (place == null)
                    break;
                directions.Add(place.position);

                index++;
            }

            maxIndex = System.Math.Min(places.Count, directions.Count) - 1;
            // With 3 places, 3 directions and 3 colliders, maxIndex is min(2, 3) - 1 = 1, so the
            // cycle uses indices 0 and 1 and index 2 is the takedown spot.
            maxIndex = System.Math.Min(maxIndex, Colliders.Count) - 1;

            startRotation = transform.rotation;
            StateMashine = GetComponentInChildren<Animator>();
            nextDirection(directions[0], true);
            StartCoroutine(lifeCycle());
            StartCoroutine(coroutineUpdate());
        }

        IEnumerator coroutineUpdate() {
            // The object may not exist yet, so the lookup is retried each frame.
            while (!UniObj) {
                UniObj = CLevelController.Instance.getUniObject(UniObjName);
                yield return null;
            }

            while (true) {
                // The damage state is set again every frame from the object's stage and its
                // arrived workers.
                if (UniObj.config.current_stage == UniObjStage && UniObj.getArrivedWorkersCount() > 0)
                    startTakeDamage();
                else
                    endTakeDamage();

                yield return null;
            }
        }

        IEnumerator lifeCycle() {
            int curIndex = 0;
            while (true) {
                FireColldown.gameObject.SetActive(true);
                // The slider fills to (pauseTime - 3) / pauseTime, which is 0.9 for 30 s, and
                // pauses while the dragon takes damage.
                yield return WaitAndCheckDmg(pauseTime, (pauseTime - 3f) / pauseTime);

                Transform danger_zone = Colliders[curIndex].gameObject.transform.Find("danger_zone");
                if (danger_zone) {
                    danger_zone.gameObject.SetActive(true);
                    float timer = (pauseTime - 3f) / pauseTime;
                    // The danger zone shows while the slider goes from 0.9 to 1; that is 0.1 ×
                    // pauseTime, or 3 s.
                    while (timer < 1f) {
                        timer += Time.deltaTime / pauseTime;
                        FireColldown.value = timer;
                        yield return null;
                    }
                    danger_zone.gameObject.SetActive(false);
                }
                
                // Attacks are held until the damage stops.
                while (isTakingDamage)
                    yield return null;

                FireColldown.gameObject.SetActive(false);
                StateMashine.SetTrigger(trigerFight);
                // Wait for the attack animation before the attack takes effect.
                yield return new WaitForSeconds(1f);
                
                attack(Colliders[curIndex]);
                
                curIndex++;
                if (curIndex > maxIndex)
                    curIndex = 0;

                // With maxT of 1, this 4 s wait does not pause for damage.
                yield return WaitAndCheckDmg(4f);

                yield return flyTo(places[curIndex]);
                nextDirection(directions[curIndex]);
            }
        }

        IEnumerator flyTo(Vector3 position) {
            // Positions within 0.1 units (squared distance 0.01) count as already reached.
            if ((position - transform.position).sqrMagnitude < 0.01f)
                yield break;
            
            nextDirection(position);
            StateMashine.SetTrigger(trigerGo);

            // Movement waits until the animator enters the RunProces state.
            while (StateMashine.GetCurrentAnimatorStateInfo(0).shortNameHash != stateRunProces)
                yield return null;

            Vector3 deltaProgress = position - transform.position;
            float length = deltaProgress.magnitude;
            // moveProgress is the travel time; 10 units at speed 2 is 5 s, and dividing the offset
            // by that gives a velocity of 2 units per second.
            float moveProgress = length / speed;
            deltaProgress /= moveProgress;

            while (moveProgress > Time.deltaTime) {
                transform.position += deltaProgress * Time.deltaTime;
                moveProgress -= Time.deltaTime;
                yield return null;
            }

            // The last partial step is applied only when all its parts are numbers.
            Vector3 d_move = deltaProgress * moveProgress;
            if (!float.IsNaN(d_move.x) && !float.IsNaN(d_move.y) && !float.IsNaN(d_move.z))
                transform.position += deltaProgress * moveProgress;

            StateMashine.SetTrigger(trigerStop);
        }

        IEnumerator WaitAndCheckDmg(float second, float maxT = 1f) {
            float timer = 0f;
            while (timer < 1f) {
                // Only calls with maxT other than 1 pause for damage: the slider hides, and after
                // the damage ends there is a 2 s delay; the timer does not advance meanwhile.
                if (isTakingDamage && maxT != 1f) {
                    FireColldown.gameObject.SetActive(false);
                    while (isTakingDamage)
                        yield return null;
                    yield return new WaitForSeconds(2f);
                    FireColldown.gameObject.SetActive(true);
                }
                timer += Time.deltaTime / second;
                FireColldown.value = timer * maxT;
                yield return null;
            }
        }

        protected void nextDirection(Vector3 p_next_position, bool immediately = false) {
            Vector2 next_direction = (Vector2)(p_next_position - transform.position);
            // The previous turn is stopped, so two rotations do not compete.
            if (lastRotationCoroutine != null)
                StopCoroutine(lastRotationCoroutine);
            if (immediately)
                transform.rotation = startRotation * CommonIncludes.DirectionByVector2(next_direction);
            else
                lastRotationCoroutine = StartCoroutine(smoothlyRotation(transform.rotation, startRotation * CommonIncludes.DirectionByVector2(next_direction)));
        }

        IEnumerator smoothlyRotation(Quaternion from_rot, Quaternion to_rot) {
            float elapsed_time = 0f;
            float rot_time = 0.4f;
            while (elapsed_time < rot_time) {
                elapsed_time += Time.deltaTime;
                // Quaternion.Lerp clamps t, so an overshoot on the last frame ends exactly at
                // to_rot.
                transform.rotation = Quaternion.Lerp(from_rot, to_rot, elapsed_time / rot_time);
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Empty here; subclasses define what happens to the attacked collider.
        /// </summary>
        virtual protected void attack(Collider2D collider) {}

        public void startTakeDamage() {
            StateMashine.SetTrigger(trigerTakeDamage);
            StateMashine.SetInteger(intTakeDamage, animationType);
            isTakingDamage = true;
        }
        
        public void endTakeDamage() {
            // -1 tells the animator there is no damage animation.
            StateMashine.SetInteger(intTakeDamage, -1);
            isTakingDamage = false;
        }

        public void takeDown() {
            // Stops the life cycle, the damage polling and any turn in progress.
            StopAllCoroutines();
            StartCoroutine(takeDownCorutine());
        }
        
        IEnumerator takeDownCorutine() {
            FireColldown.gameObject.SetActive(false);
            StateMashine.SetInteger(intTakeDamage, -1);

            // Flies to the place after the last cycled one, the reserved takedown spot.
            yield return flyTo(places[maxIndex + 1]);
            // The linked object advances only after the dragon has landed.
            UniObj.GoToNextStage();
            nextDirection(directions[maxIndex + 1]);
            StateMashine.SetTrigger(trigerTakeDamage);

            if (animationType == 2) {
                StateMashine.SetInteger(intTakeDamage, animationType);
                yield return new WaitForSeconds(5f);
            }
            StateMashine.SetInteger(intTakeDamage, 0);
        }
    }
}
