/*
 * Moves a point along a smooth curve through given dots at per-segment speeds, exposing position,
 * velocity and acceleration for other components to read each frame. StartInterpolating validates
 * the input and restarts FoolSpline. FoolSpline builds a cubic Bezier for each pair of
 * neighbouring dots and advances its parameter by frame time so travel speed stays close to the
 * requested value. isActiv stays true until the last dot is reached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

// Подошли к Интерполяции - Сплайну .
// Говорят Интерполяция - как раз делает плавным линию вдоль заданных точек 
// значит, эта штобенция нам и нужна?)
public class Interpolation : MonoBehaviour 
{
	public Vector3 CurentPosition {get; private set;}
	public Vector3 CurentSpeed {get; private set;}
	public Vector3 CurentAcceliration {get; private set;}
	public bool isActiv {get; private set;}

	/// <summary>
	/// Rejects null arrays, fewer than three dots, fewer speeds than segments, or any speed below
	/// 1e-6, returning false with isActiv cleared.
	/// </summary>
	public bool StartInterpolating(Vector3[] dots, float[] speeds)
	{
		StopAllCoroutines();
		isActiv = false;
		
		if(dots == null || speeds == null)
		{
			return false;
		}
		
		if(dots.Length < 3)// 2 and 1 point not allow
		{
			return false;
		}
		
		if(speeds.Length < dots.Length-1)
		{
			return false;
		}
		
		foreach(var speed in speeds)
		{
			if(speed < 0.000001f)// zero speed blocked the game
			{
				return false;
			}
		}

		StartCoroutine(FoolSpline(dots, speeds));
		return true;
	}
	
	IEnumerator FoolSpline(Vector3[] dots, float[] speeds)
	{
		isActiv = true;
		Vector3[] AllDots = new Vector3[dots.Length*3-2];
		
		//create and calculate point for smooth line 
		for(int i=0; i<dots.Length; i++)
		{
			AllDots[i*3] = dots[i];
		}
		
		float oldLength = (dots[1]-dots[0]).magnitude;
		// Each inner dot gets handles along the line from its previous dot to its next dot. Dots
		// (0,0),(1,0),(3,0) give handles (0.5,0) and (2,0), each half of its neighbouring segment.
		for(int i=1; i<dots.Length-1; i++)
		{
			float length = (dots[i+1]-dots[i]).magnitude;
			float delta = (oldLength + length)*2;
			Vector3 dir = dots[i+1]-dots[i-1];
			AllDots[i*3 - 1] = dots[i] - oldLength/delta*dir;
			AllDots[i*3 + 1] = dots[i] + length/delta*dir;
            oldLength = length;
		}
		
		// An open path uses the end dots as their own outer handles; a closed one, where the first
		// dot equals the last, gets matching handles around the shared point.
		if(dots[0] != dots[dots.Length-1])//not the elliptic trajectory
		{
			AllDots[1] = dots[0];
			AllDots[AllDots.Length-2] = dots[dots.Length-1];
		}
		else//ellipse track
		{
			float length = (dots[1]-dots[0]).magnitude;
			float delta = oldLength + length;
			Vector3 dir = (dots[1]-dots[dots.Length-2]);
			AllDots[AllDots.Length-2] = dots[0] - oldLength/delta*dir;
			AllDots[1] = dots[0] + length/delta*dir;
		}

		CurentPosition = AllDots[0];
		yield return null;

		float over = 0.005f;
		for(int i=0,j=0; i<dots.Length-1; i++,j+=3)
		{
			float t = over * speeds[i];
			Vector3[] coef = CalculateCoefficientsForLerp(	AllDots[j],
															AllDots[j+1],
															AllDots[j+2],
															AllDots[j+3]
															);
			while(t < 1)
			{
				if(Time.deltaTime > 0)
				{
					CurentSpeed = CubeLerpFirstDerivative(coef, t);
					CurentAcceliration = CubeLerpSecondDerivative(coef, t);
					
					float len = CurentSpeed.magnitude;
					if(len != 0)
					{
						// Dividing by the derivative's length makes the step arc-length based, so
						// the point covers about speeds[i] units per second.
						t +=  Time.deltaTime  * speeds[i] / len;
					}
					else
					{
						// When the derivative is zero, the step above would divide by zero, so a
						// step derived from the coefficients is used instead, taking its smallest
						// component.
						Vector3 delta = -5 * coef[1] / 3 + new Vector3(3,3,3) * Mathf.Sqrt(Time.deltaTime*speeds[i]);
                        delta = new Vector3(delta.x/coef[0].x, delta.y / coef[0].y, delta.z / coef[0].z);
						t += Mathf.Min(delta.x, delta.y, delta.z);
					}

					if(t > 1)
					{
						t = 1;
					}
					CurentPosition = CubeLerp(coef, t);
				}
	            
				yield return null;
			}

			CurentPosition = AllDots[j+3];

			over = (1-t)/speeds[i];
		}

		yield return null;
		
		isActiv = false;
	}
	
	private static Vector3 CubeLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D, float t)
	{
		Vector3[] Coeff = CalculateCoefficientsForLerp(A, B, C, D);	
		return CubeLerp(Coeff, t);
	}

	private static Vector3[] CalculateCoefficientsForLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D)
	{
		Vector3[] Coeff = new Vector3[4];
		// Power-basis coefficients of the cubic Bezier A,B,C,D, so CubeLerp evaluates ((c0 t + c1)
		// t + c2) t + c3 and the derivatives follow directly.
		Coeff[0] = (B-C)*3 + D-A;
		Coeff[1] = (A+C-B-B)*3;
		Coeff[2] = (B-A)*3;
		Coeff[3] = A;
		return Coeff;
	}
	
	private static Vector3 CubeLerpSecondDerivative(Vector3[] Coeff, float t)
	{
		var res = Coeff[0] * (6*t);
		res = res + Coeff[1] + Coeff[1];
		return res;
	}

	private static Vector3 CubeLerpFirstDerivative(Vector3[] Coeff, float t)
	{
		var res = Coeff[0] * (t+t+t);
		res = (res + Coeff[1] + Coeff[1])*t + Coeff[2];
		return res;
	}

	private static Vector3 CubeLerp(Vector3[] Coeff, float t)
	{
		var res = Coeff[0]*t;
		res = (res + Coeff[1]) * t;
		res = (res + Coeff[2]) * t + Coeff[3];
		return res;
	}
}
