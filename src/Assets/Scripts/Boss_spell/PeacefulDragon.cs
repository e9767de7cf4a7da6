/*
 * Flies the dragon in a straight line between two fixed points. Start sets the points and parks
 * the dragon at the first one. StartDragon resets it there, turns it toward the second point and
 * runs flyTo, which plays fire and the attack animation only while the dragon moves. Start must
 * have run before StartDragon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PeacefulDragon : MonoBehaviour
{
    public float speed;
    protected List<Vector3> places = new List<Vector3>();

    private Quaternion startRotation;
    private ParticleSystem fire;
    private Animator anim;

    protected void Start()
    {
        places.Add(new Vector3(-10f, -7.5f, -15f));
        places.Add(new Vector3(10, 7.5f, 5f));
        fire = this.gameObject.GetComponentInChildren<ParticleSystem>();
        fire.Stop();
        startRotation = transform.rotation;
        transform.position = places[0];
        anim = game.CommonIncludes.getChildGameObject(this.gameObject, "image").GetComponent<Animator>();
    }

    public void StartDragon()
    {
        transform.position = places[0];
        Vector2 deltaPlacePosition = (places[1] - transform.position);
        // The difference is stored in a Vector2, so only x and y steer the heading.
        transform.rotation = startRotation * game.CommonIncludes.DirectionByVector2(deltaPlacePosition);
        StartCoroutine(flyTo(places[1]));
    }

    private IEnumerator flyTo(Vector3 position)
    {
        if ((position - transform.position).sqrMagnitude < 0.01f)
        {
            yield break;
        }
        fire.Play();
        anim.Play("attack");
        Vector3 deltaProgress = position - transform.position;
        float length = deltaProgress.magnitude;
        float moveProgress = length / speed;
        // deltaProgress becomes a per-second velocity. Example: the stored points differ by (20,
        // 15, 20), a length of about 32.0; with speed 8 the flight takes about 4 seconds at about
        // (5, 3.75, 5) per second.
        deltaProgress /= moveProgress;
        while (moveProgress > Time.deltaTime)
        {
            transform.position += deltaProgress * Time.deltaTime;
            moveProgress -= Time.deltaTime;
            yield return null;
        }
        // Applies the time left after the last whole frame, so the dragon ends on the target.
        Vector3 d_move = deltaProgress * moveProgress;
        if (!float.IsNaN(d_move.x) && !float.IsNaN(d_move.y) && !float.IsNaN(d_move.z))
        {
            transform.position += deltaProgress * moveProgress;
        }
        anim.Play("default");
        fire.Stop();
    }
}
