/*
 * Runs the first front-facing camera as a WebCamTexture. StartRecording does nothing while a
 * texture is running or when no such camera exists, and StopRecording stops the texture and drops
 * it, so a later start opens a new one.
 */
using UnityEngine;

public class VideoCaptureMgr {
	public static readonly VideoCaptureMgr Instance = new VideoCaptureMgr ();

	private WebCamTexture camTexture;

	public void CheckPermissions () {
		Debug.Log ("VideoCaptureMgr: camera " + (CanRecord () ? "found" : "not found"));
	}

	public void StartRecording () {
		if (camTexture != null || !CanRecord ()) {
			return;
		}
		foreach (WebCamDevice d in WebCamTexture.devices) {
			if (d.isFrontFacing) {
				camTexture = new WebCamTexture (d.name);
				break;
			}
		}
		camTexture.Play ();
	}

	public void StopRecording () {
		if (camTexture != null) {
			camTexture.Stop ();
			camTexture = null;
		}
	}

	public bool CanRecord () {
		foreach (WebCamDevice d in WebCamTexture.devices) {
			if (d.isFrontFacing) {
				return true;
			}
		}
		return false;
	}
}
