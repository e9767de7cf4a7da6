/*
 * Walks an animated creature along the points of a parent Graf whose graph_name equals this
 * object's name, alternating between run and idle phases. lifeCycle picks the next point according
 * to move_type and awaits moveTo for each leg. pauseCycle flips isPauseMove on timers and plays
 * the matching animation, and moveTo holds still while that flag is set. Each leg turns the
 * creature toward its target through nextDirection, rotating relative to the rotation it had at
 * Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using game;

public class Animals : MonoBehaviour
{
    public float Speed;
    public ANIMAL_MOVE_TYPE move_type;

    public float run_timer = 6, pause_timer = 3;
    float angle = 1f / Mathf.Tan(35.7f * Mathf.Deg2Rad); // атан(height / width) ; если высота = 1 , то ширина = ctg(alpha)
    private bool isPauseMove;
    private Animator anim;
    /// <summary>
    /// Kept so a new turn can cancel the previous one; two running smoothlyRotation coroutines
    /// would fight over the rotation.
    /// </summary>
    private Coroutine lastRotationCoroutine;
    private Quaternion startRotation;

    private void Start()
    {
        startRotation = transform.rotation;
        anim = GetComponent<Animator>();
        StartCoroutine(lifeCycle());
        StartCoroutine(pauseCycle());
    }

    /// <summary>
    /// Sets isPauseMove from an int, where nonzero means paused; pauseCycle's current interval is
    /// not recomputed.
    /// </summary>
    public void SetPause(int isSet)
    {
        isPauseMove = isSet != 0;
    }

    IEnumerator lifeCycle()
    {
        var graph = Array.Find(gameObject.GetComponentsInParent<Graf>(), g => g.graph_name == gameObject.name);
        if (!graph)
            yield break;

        List<Vector3> places = graph.points;
        int nextPlace = 0;

        nextDirection(places[nextPlace], true);
        yield return moveTo(places[nextPlace]);
        int step = 1;
        while (true)
        {
            if (move_type == ANIMAL_MOVE_TYPE.SINGLE && nextPlace == places.Count - 1)
            { //Được cấu hình cho một hành trình một chiều
                gameObject.SetActive(false);
                yield break;
            }
            if (move_type == ANIMAL_MOVE_TYPE.PING_PONG)
            {
                // Ping-pong reverses at either end, so with four points the order is
                // 0,1,2,3,2,1,0,1 and so on. Any move type other than SINGLE and PING_PONG keeps
                // step at 1, and the modulo wraps from the last point back to 0.
                if ((nextPlace == 0 && step == -1) || (nextPlace == places.Count - 1 && step == 1))
                { // Hỗ trợ cho chế độ Ping-pong
                    step = -step;
                }
            }
            nextPlace = (nextPlace + step) % places.Count;
            yield return moveTo(places[nextPlace]);
        }
    }

    IEnumerator pauseCycle()
    {
        var _timer = 0f;
        var max_timer = isPauseMove ? pause_timer : run_timer;
        while (true)
        {
            _timer += Time.deltaTime;
            if (_timer > max_timer)
            {
                _timer = 0f;
                isPauseMove = !isPauseMove;
                max_timer = isPauseMove ? pause_timer : run_timer;
                anim.Play(isPauseMove ? "idle" : "run");
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator moveTo(Vector3 position)
    {
        angle = 1f / Mathf.Tan(35.7f * Mathf.Deg2Rad);
        // The target's z is its y times cot(35.7°), so z grows in proportion to y.
        position.z = position.y * angle;
        nextDirection(position);
        Vector3 deltaProgress = position - transform.position;
        float length = deltaProgress.magnitude;
        float moveProgress = length / Speed;
        // deltaProgress becomes a per-second velocity: a 6 unit leg at Speed 2 takes 3 seconds and
        // covers a third of the offset each second.
        deltaProgress /= moveProgress;
        // Whole frames are stepped while more than one frame's time remains; the leftover is
        // applied once after the loop.
        while (moveProgress > Time.deltaTime)
        {
            while (isPauseMove) yield return null;// пауза
            transform.position += deltaProgress * Time.deltaTime;
            moveProgress -= Time.deltaTime;
            yield return null;
        }
        Vector3 d_move = deltaProgress * (moveProgress);

        // A zero-length leg gives 0/0 above, so this check skips the last step instead of writing
        // NaN into the position.
        if (float.IsNaN(d_move.x) || float.IsNaN(d_move.y) || float.IsNaN(d_move.z))
        {
            yield break;
        }

        transform.position += deltaProgress * moveProgress;
    }

    protected void nextDirection(Vector3 p_next_position, bool immediately = false)
    {
        Vector2 move_vector = p_next_position - transform.position;
        if (lastRotationCoroutine != null)
        {
            StopCoroutine(lastRotationCoroutine);
        }

        if (immediately)
        {
            transform.rotation = startRotation * CommonIncludes.DirectionByVector2(move_vector);
        }
        else
        {
            lastRotationCoroutine = StartCoroutine(smoothlyRotation(transform.rotation, startRotation * CommonIncludes.DirectionByVector2(move_vector)));
        }
    }

    private IEnumerator smoothlyRotation(Quaternion from_rot, Quaternion to_rot)
    {
        float elapsed_time = 0;
        float rot_time = 0.8f;

        while (elapsed_time < rot_time)
        {
            elapsed_time += Time.deltaTime;
            transform.rotation = Quaternion.Lerp(from_rot, to_rot, elapsed_time / rot_time);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Returns the rotation that turns Vector2.left onto the given vector in the xy plane.
    /// </summary>
    private Quaternion DirectionByVector2(Vector2 vector)
    {
        Vector3 newVector = new Vector3(vector.x, vector.y, 0);
        return Quaternion.FromToRotation(Vector2.left, newVector);
    }
}
