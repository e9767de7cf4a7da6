/*
 * Moves a tail object each frame so it trails a leading object at a fixed distance. Update takes
 * the tail-to-leader vector and the leader's per-frame step toward a target, doubles their y
 * parts, and lets tailCalc turn the tail offset along a curve. It then halves y again and places
 * the tail relative to the leader.
 */
using UnityEngine;
using game;

public class Test : MonoBehaviour {

    public Transform runDirection;
    public Transform target;
    public Transform Tail;

	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 A = runDirection.position - Tail.position;
        Vector3 dy = (target.position - runDirection.position)*Time.deltaTime;
        A.y *= 2;
        dy.y *= 2;
        // tailCalc takes Vector2, so z is dropped here and comes back as zero; the tail ends up at
        // the leader's z.
        Vector3 newTailPos = tailCalc(A, dy);
        newTailPos.y /= 2;
        Tail.position = runDirection.position + newTailPos;
    }

    Vector3 tailCalc(Vector2 aV, Vector2 dyV)
    {
        float A = aV.magnitude;
        float dy = dyV.magnitude;
        // With no step, returning -aV puts the tail back at its old x and y.
        if (dy == 0f)
        {
            return -aV;
        }
        Vector2 N = dyV / dy;
        float i_2 = aV.x * N.x + aV.y * N.y;
        float x_abs = Mathf.Abs(i_2);
        if (x_abs > A)
        {
            A = x_abs;
        }
        float N_rotate = aV.x * N.y - aV.y * N.x;
        float Noy_abs = Mathf.Abs(N_rotate);
        if (Noy_abs < 0.0001f)
        {
            return -aV;
        }
        float B = Mathf.Sign(i_2) * A *
            Mathf.Log((A + x_abs) / Noy_abs);
        float i_0 = B + dy;
        float e_power_it_divide_A_0 = Mathf.Exp(i_0 / A);
        float tanh_it_0 = 2 * e_power_it_divide_A_0 * A / (1 + e_power_it_divide_A_0 * e_power_it_divide_A_0);
        // The result has length A: sqrt(A² − t²) along the step and t across it.
        Vector2 Base_0 = Mathf.Sign(i_0) * N * Mathf.Sqrt(A * A - tanh_it_0 * tanh_it_0)
            + Mathf.Sign(N_rotate) * tanh_it_0 * new Vector2(N.y, -N.x);
        return -Base_0;
    }
}
