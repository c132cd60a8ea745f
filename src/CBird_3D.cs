/*
 * Flies a bird object along curved paths between random points just outside the camera view. Start
 * turns the screen corners into world-space bounds widened by saveDistanse on every side.
 * generateRandomPath then builds a three-point path and hands it to the Interpolation component
 * added in Awake. Update copies the interpolated position each frame and turns the bird toward its
 * current speed. It starts a new path once the interpolation stops or the bird passes 20 units
 * from the origin on x or y.
 */
using System.Collections.Generic;
using UnityEngine;

public class CBird_3D : MonoBehaviour
{
    public static List<int> ints;
    public float speed = 10f;

    public float saveDistanse = 1;

    private Vector2 screenBorderLeftDown;
    private Vector2 screenBorderRightUp;
    private Interpolation interpolation;
    private Transform _transform;

    private float stableZ;
    private Vector2 baseScale;
    private int directionCount = 4;


    private float speedBalance = 0.6f;
    private float sqrt2 = Mathf.Sqrt(2);
    void Awake()
    {
        interpolation = gameObject.AddComponent<Interpolation>();
    }

    void Start()
    {
        stableZ = -20;
        _transform = gameObject.transform;
        baseScale = _transform.localScale;
        screenBorderLeftDown = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
        screenBorderLeftDown -= new Vector2(saveDistanse, saveDistanse);
        screenBorderRightUp = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        screenBorderRightUp += new Vector2(saveDistanse, saveDistanse);
        generateRandomPath();
    }

    void Update()
    {
        if (!interpolation.isActiv||isFarFarAway())
        {
            generateRandomPath();
            return;
        }

        _transform.position = interpolation.CurentPosition;

        var v3 = interpolation.CurentSpeed;
        // Turns the model's left axis toward the velocity, laid into the x–z plane with its y part
        // scaled by √2.
        var xRot = Quaternion.FromToRotation(Vector3.left, new Vector3(v3.x,0, v3.y*sqrt2));

        _transform.localRotation = xRot;
    }

	private bool isFarFarAway()
    {
        if (Mathf.Abs(_transform.position.x)>20)
        {
            return true;
        }
		if (Mathf.Abs(_transform.position.y) > 20)
        {
            return true;
        }
        return false;
    }

    private void generateRandomPath()
    {
        Vector3 start = randomOutCamPosition();
        Vector3 end = randomOutCamPosition();
        // halfway is half of start→end; (y, −x) is that vector turned a quarter turn and scaled by
        // a random factor in [0, 1], giving two mirrored candidates for the bend point.
        Vector3 halfway = (end - start)/2;
        Vector3 v3 = new Vector3(halfway.y, -halfway.x) * Random.Range(0, 1f);
        Vector3 first = start + halfway + v3;
        Vector3 second = start + halfway - v3;
        // Keeps whichever bend point lies nearer the world origin.
        if (second.sqrMagnitude < first.sqrMagnitude)
        {
            first = second;
        }

        Debug.Log(start);
        Debug.Log(first);
        Debug.Log(end);

        start.z = stableZ;
        end.z = stableZ;
        first.z = stableZ;

        _transform.position = start;
        interpolation.StartInterpolating(new Vector3[] { start, first, end }, new[] { speed, speed });
    }

    private Vector3 randomOutCamPosition()
    {
        Vector2 scrBorder = screenBorderRightUp - screenBorderLeftDown;

        // Maps one random number to a point on the widened rectangle's perimeter, walking right
        // along the bottom, up the right side, left along the top, then down the left side.
        // Example: width 10, height 6 and value 20 give resX 10, resY 6 and resXneg 4, a point 6
        // units from the left on the top edge.
        float maxVal = (scrBorder.x + scrBorder.y) * 2;
        float randomXYVal = Random.Range(0, maxVal);

        float resX = Mathf.Min(randomXYVal, scrBorder.x);
        randomXYVal -= resX;
        float resY = Mathf.Min(randomXYVal, scrBorder.y);
        randomXYVal -= resY;
        float resXneg = Mathf.Min(randomXYVal, scrBorder.x);
        randomXYVal -= resXneg;
        float resYneg = Mathf.Min(randomXYVal, scrBorder.y);

        Vector2 v2 = new Vector2(screenBorderLeftDown.x + resX - resXneg, screenBorderLeftDown.y + resY - resYneg);
        var worldPosition = new Vector3(v2.x, v2.y);
        return worldPosition;
    }
}
