/*
 * Classifies the device's tilt from the z value of Input.acceleration. With the defaults, a |z| up
 * to 0.3 is Ready, 0.7 or more is Correct, -0.7 or less is Pass, and anything in between is
 * Default.
 */
using UnityEngine;

public class OrientationMgr {
	public static readonly OrientationMgr Instance = new OrientationMgr ();

	public float readyThreshold = 0.3f;
	public float correctThreshold = 0.7f;
	public float passThreshold = -0.7f;

	public Orientation GetOrientation () {
		float z = Input.acceleration.z;
		if (Mathf.Abs (z) <= readyThreshold) {
			return Orientation.Ready;
		}
		if (z >= correctThreshold) {
			return Orientation.Correct;
		}
		if (z <= passThreshold) {
			return Orientation.Pass;
		}
		return Orientation.Default;
	}
}
