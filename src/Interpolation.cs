/*
 * Moves a point along a smooth curve through given points at given speeds, spread over frames by a
 * coroutine. Callers start a run with StartInterpolating and read CurentPosition, CurentSpeed,
 * CurentAcceliration and isActiv while it lasts. FullSpline turns the points into cubic Bézier
 * segments by inserting two handle points between each pair. It then walks each segment, advancing
 * its parameter so the distance covered per second follows that segment's speed. The static
 * helpers expand four control points into polynomial coefficients and evaluate position and its
 * two derivatives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Interpolation : MonoBehaviour
{
    public Vector3 CurentPosition { get; private set; }
    public Vector3 CurentSpeed { get; private set; }
    public Vector3 CurentAcceliration { get; private set; }
    public bool isActiv { get; private set; }

    public bool StartInterpolating(Vector3[] dots,float[] speeds)
    {
        // Any running traversal is cancelled before validation, so a rejected call also leaves the
        // object idle.
        StopAllCoroutines();
        isActiv = false;

        if (dots == null || speeds == null)return false;
        if (dots.Length < 3)return false;
        // speeds needs one value per segment, one fewer than the points, and each must exceed 1e-6
        // because it is divided by later.
        if (speeds.Length < dots.Length - 1) return false;

        foreach (float i in speeds)if (i < 0.000001f) return false;
        
        StartCoroutine(FullSpline( dots,speeds));
        return true;
    }

    private IEnumerator FullSpline(Vector3[] dots, float[] speeds)
    {
        isActiv = true;

        ///  Создание массива точек для сплайна
        Vector3[] AllDots = new Vector3[dots.Length * 3 - 2];
        // Knots sit at indices 0, 3, 6 and so on, with two handles between each pair, and segment
        // j uses AllDots[j..j+3]; three points give 7 entries.
        for (int i = 0; i < dots.Length; i++)
            AllDots[i * 3] = dots[i];

        float oldLength = (dots[1] - dots[0]).magnitude;
        for (int i = 1; i < dots.Length-1; i++)
        {
            float newlength = (dots[i + 1] - dots[i]).magnitude;
            float deltaLength = (oldLength + newlength) * 2;
            Vector3 difv = dots[i + 1] - dots[i - 1];

            // An inner knot's handles lie along the line from its previous to its next point,
            // scaled by each side's segment length. Lengths 3 and 1 give deltaLength 8, so the
            // back handle sits 3/8 of difv before the knot and the forward handle 1/8 after it.
            AllDots[i * 3 - 1] = dots[i] - (oldLength/ deltaLength) * difv;
            AllDots[i * 3 + 1] = dots[i] + (newlength / deltaLength)* difv;

            oldLength = newlength;
        }

        // On an open path the end handles sit on the end points; when the first point equals the
        // last, they are built from the last and first segment lengths the way inner handles are.
        if (dots[0] != dots[dots.Length-1])
        {
            AllDots[1] = dots[0];
            AllDots[AllDots.Length - 2] = dots[dots.Length - 1];
        }
        else
        {
            float newlength = (dots[1]-dots[0]).magnitude;
            float deltaLength = (oldLength + newlength) * 2;
            Vector3 difv = dots[2]-dots[dots.Length-2];

            AllDots[AllDots.Length-2] = dots[0]-(oldLength / deltaLength)*difv;
            AllDots[1] = dots[0] + (newlength / deltaLength) * difv;
        }


        /// Проход сплайна до конца
        CurentPosition = AllDots [0];

        yield return null;

        // The first segment starts at t = speed/200 rather than at zero.
        float over = 1.0f/200;
        for (int i = 0, j = 0; i < dots.Length - 1; i++, j += 3)
        {
            float t = over*speeds[i];

            Vector3[] Coeff= CalculateCoefficientsForLerp(AllDots[j], AllDots[j + 1], AllDots[j + 2], AllDots[j + 3]);

			/// Проход сплайна между точками
            while (t < 1)
            {
                // At time scale zero deltaTime is zero, so the point holds still until time runs
                // again.
                if (Time.deltaTime > 0)
                {
                    CurentSpeed = CubeLerpFirstDerivative (Coeff, t);
                    CurentAcceliration = CubeLerpSecondDerivative (Coeff, t);
					float l = CurentSpeed.magnitude;

                    if (l != 0)
                    {
                        // Frame distance divided by the curve's parameter speed gives the step in
                        // t: speed 2, deltaTime 0.02 and a derivative length of 4 give 0.01.
                        t += (Time.deltaTime * speeds[i]) / l;
                    }
                    else
                    {
                        // With a zero derivative the step above would divide by zero, so one is
                        // built from the coefficients, taking the smallest of its three axis
                        // values.
                        Vector3 Q = (-5.0f * Coeff[1] / 3) + new Vector3(3,3,3) * (Mathf.Sqrt(Time.deltaTime * speeds[i]));
                        Q = new Vector3(Q.x / Coeff[0].x, Q.y / Coeff[0].y, Q.z / Coeff[0].z);
                        t += ((Q.x < Q.y) ? ((Q.z < Q.x) ? Q.z : Q.x) : ((Q.z < Q.y) ? Q.z : Q.y));
                    }

                    if (t > 1) t = 1;

                    CurentPosition = CubeLerp (Coeff, t);
                }
                yield return null;
            }

            // Snaps to the exact knot, so the next segment starts from it.
            CurentPosition = AllDots [j + 3];

            over = (1.0f - t) / speeds[i];

        }

        yield return null;
        // The final position stays visible for one more frame before isActiv turns false.
        isActiv = false;

    }

    static Vector3 CubeLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D, float t)
    {
		return CubeLerp(CalculateCoefficientsForLerp(A,B,C,D), t);
    }

	static Vector3[] CalculateCoefficientsForLerp(Vector3 A, Vector3 B, Vector3 C, Vector3 D)
	{
		Vector3[] Coeff=new Vector3[4];
		// Cubic Bézier in power form: B(t) = Coeff[0]t³ + Coeff[1]t² + Coeff[2]t + Coeff[3], so
		// t=0 gives A and t=1 gives D.
		Coeff[0] = (B - C) * 3 + D - A;
		Coeff[1] = (A + C - B - B) * 3;
		Coeff[2] = (B - A) * 3;
		Coeff[3] = A;
		return Coeff;
	}

	static Vector3 CubeLerpSecondDerivative(Vector3[] Coeff, float t)
	{
		// Second derivative: 6·Coeff[0]·t + 2·Coeff[1].
		Vector3 Q=Coeff[0] * (t * 6);
		Q = Q+Coeff[1]+Coeff[1];
		return Q;
	}

	static Vector3 CubeLerpFirstDerivative(Vector3[] Coeff, float t)
	{
		// First derivative: 3·Coeff[0]·t² + 2·Coeff[1]·t + Coeff[2], in Horner form.
		Vector3 Q=Coeff[0]*(t+t+t);
		Q = (Q +Coeff[1]+Coeff[1])*t+Coeff[2];
		return Q;
	}

	static Vector3 CubeLerp(Vector3[] Coeff, float t)
	{
		Vector3 Q;
		// Horner evaluation of the cubic, using three multiplies by t.
		Q= Coeff[0]*t;
		Q = (Q + Coeff [1])*t;
		Q = (Q + Coeff [2])*t + Coeff [3];
		return Q;
	}
}
