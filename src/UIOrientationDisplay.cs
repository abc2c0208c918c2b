/*
 * Each frame, shows the raw accelerometer reading and OrientationMgr's orientation as text, and
 * rotates an optional mirror transform by treating the acceleration as Euler angles.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOrientationDisplay : MonoBehaviour
{
	[SerializeField] private Text textDisplay;

	[SerializeField] private Transform uiOrientationMirror;

	private void Update()
	{
		if (textDisplay == null) {
			return;
		}

		textDisplay.text = Input.acceleration.ToString() + "\n" + OrientationMgr.Instance.GetOrientation().ToString();

		if (uiOrientationMirror != null) {
			uiOrientationMirror.transform.rotation = Quaternion.EulerAngles(Input.acceleration);
		}
	}
}
