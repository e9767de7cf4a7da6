/*
 * Flies a bird along random curved passes between points just outside the camera view, using an
 * Interpolation component added in Awake. Each pass runs from one border point through an offset
 * midpoint to another. Update copies the interpolated position each frame and faces the bird along
 * the current velocity. When the interpolation finishes, or the bird strays beyond 20 units on x
 * or y, a new pass starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBird_3D : MonoBehaviour
{
	public float speed=10;
	public float saveDistanse=1;

	private Vector2 screenBorderLeftDown;
	private Vector2 screenBorderRightUp;
	private Interpolation interpolation;
	private Transform _transform;
	private float stableZ;
	private float sqrt2 = Mathf.Sqrt(2);

	void Awake ()
	{
		interpolation = gameObject.AddComponent<Interpolation>();
	}

	void Start ()
	{
		stableZ = -20;
		_transform = gameObject.transform;
		screenBorderLeftDown = Camera.main.ScreenToWorldPoint (new Vector3(0,0));
		screenBorderLeftDown -= new Vector2(saveDistanse, saveDistanse);
		screenBorderRightUp = Camera.main.ScreenToWorldPoint (new Vector3(Screen.width, Screen.height));
		screenBorderRightUp += new Vector2(saveDistanse, saveDistanse);
		
		generateRandomPass();
	}
	
	void Update ()
	{
		if(!interpolation.isActiv || isFarFarAway())
		{
            generateRandomPass();
			return;
		}
		
		Vector3 pos = interpolation.CurentPosition;
		_transform.position = pos;

        Vector3 speed = interpolation.CurentSpeed;
        Quaternion q = Quaternion.FromToRotation(Vector3.left, new Vector3(speed.x, 0, speed.y * sqrt2));
		_transform.localRotation = q;
	}
	
	private bool isFarFarAway()
	{
		if(Mathf.Abs(_transform.position.x) > 20)
		{
			return true;
		}
		if(Mathf.Abs(_transform.position.y) > 20)
		{
			return true;
		}
		return false;
	}
	
	public static List<int> ints;
	private void generateRandomPass()
	{
		Vector3 start = randomOutCamPosition();//~startPos + dir
		Vector3 end = randomOutCamPosition();
		Vector3 CenterMove = (end - start)/2;//dir
		// The midpoint is pushed sideways along the half-chord's perpendicular by a random
		// fraction; of the two mirrored choices, the one closer to the world origin is kept.
		Vector3 delta = new Vector3(CenterMove.y, -CenterMove.x) * Random.Range(0.0f, 1.0f);//perp
		Vector3 middlePoint1 = start + CenterMove + delta;
		Vector3 middlePoint2 = start + CenterMove - delta;
		if(middlePoint2.sqrMagnitude < middlePoint1.sqrMagnitude)
		{
			middlePoint1 = middlePoint2;
		}

		start.z = stableZ;
		end.z = stableZ;
		middlePoint1.z = stableZ;

		_transform.position = start;

		interpolation.StartInterpolating(
									new Vector3[]{start, middlePoint1, end},
									new float[]{speed, speed});
	}

	private Vector3 randomOutCamPosition()
	{
		Vector2 sizeCam = screenBorderRightUp-screenBorderLeftDown;
		float perimeter = (sizeCam.x+sizeCam.y) *2;
		float randomValue = Random.Range(0, perimeter);
		// A random distance along the enlarged border is consumed edge by edge. With size (10,6)
		// and a value of 20, deltaX 10, deltaY 6 and deltaX2 4 give a point on the top edge, 4
		// units left of the right corner.
		float deltaX = Mathf.Min(randomValue, sizeCam.x);
		randomValue -= deltaX;
		float deltaY = Mathf.Min(randomValue, sizeCam.y);
		randomValue -= deltaY;
		float deltaX2 = Mathf.Min(randomValue, sizeCam.x);
		randomValue -= deltaX2;
		float deltaY2 = Mathf.Min(randomValue, sizeCam.y);



		return new Vector2(screenBorderLeftDown.x + deltaX - deltaX2, screenBorderLeftDown.y + deltaY - deltaY2);
	}
}
