/*
 * Runs one timed guessing round driven by phone tilt. OnEnable resets the UI sets, stops leftover
 * coroutines and silences music. StartGame then chains three coroutines: WaitForehead starts
 * recording and waits for the Ready orientation, StartGameCountdown shows the ready label and
 * numbers, and GameProper shows questions and ticks the timer each second. Meanwhile CheckInput,
 * run from Update, turns tilts into correct or pass feedback and records each answer when the
 * phone returns to Ready. At time up the last question is recorded as TimeUp, the camera is
 * cleaned up, and GameMgr finishes the game after timeUpDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;
using Torrobex.Lantevia;

public class UIGame : MonoBehaviour {
	#region Serialized Fields

	// raw image
	//
	[Header("Camera")]
	[SerializeField] private RawImage camRenderer;

	// picture-in-picture
	//
	[SerializeField] private RectTransform smolCamPreviewTransform;

	// root set holders
	//
	[Header("UI Sets")]
	[SerializeField] private GameObject setForehead;
	[SerializeField] private GameObject setReady;
	[SerializeField] private GameObject setGameProper;
	[SerializeField] private GameObject setTimeUp;

	[Space(10)]
	[SerializeField] private GameObject setCorrect;
	[SerializeField] private GameObject setPass;

	[Space(10)]
	[SerializeField] private GameObject setConfirmQuit;

	// label holders
	//
	[Header("Labels")]
	[SerializeField] private Text textReadyLabel;
	[SerializeField] private Text textReadyCountdown;

	[Space(10)]
	[SerializeField] private Text textGuess;
	[SerializeField] private Text textGameTimer;

	// various icons
	//
	[Header("Icons")]
	[SerializeField] private GameObject recordingIcon;

	[Header("Settings")]
	[SerializeField] private float startTime = 60f;

	[SerializeField] private int countdownDuration = 3;
	/// <summary>
	/// Seconds the time-up screen stays before GameMgr.FinishGame is called.
	/// </summary>
	[SerializeField] private float timeUpDelay = 3.5f;

	#endregion

	#region Non-serialized Fields
	/// <summary>
	/// True only while GameProper's timer runs; outside that window CheckInput still handles Escape
	/// but ignores orientation.
	/// </summary>
	private bool doCheckInput = false;
	/// <summary>
	/// CheckInput compares these two each frame and acts only when they differ.
	/// </summary>
	private Orientation prevOrientation;
	private Orientation currOrientation;

	private string currentGuess;

	private Coroutine waitForeheadCR;
	private Coroutine startGameCountdownCR;
	private Coroutine gameProperCR;

	private Texture defaultMainTexture;
	private WebCamTexture wcTexture;

	private bool isCorrect	= false;
	private bool isPass = false;
	/// <summary>
	/// These latch a Correct or Pass tilt until the phone returns to Ready; there the latched
	/// result is recorded and both are cleared.
	/// </summary>
	private bool wasCorrect = false;
	private bool wasPass = false;

	// prevent spamming the sounds on long default orientation
	private bool hasPlayedSFX = false;

	/// <summary>
	/// Seconds left in the round; StartGame sets it before GameProper reads it.
	/// </summary>
	private float timer = 60f;


	private bool isSameOrientation = false;
	private bool doChangeQuestion = false;

	#endregion

	#region Built-in Methods

	private void OnEnable () {
		Init ();
	}

	private void Update () {
		CheckInput ();
	}

	#endregion

	#region Custom Methods

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init () {
		// clear sets
		//
		if (setForehead != null) {
			// Only the forehead prompt shows at first; the other sets appear as the coroutines
			// reach their steps.
			setForehead.SetActive (true);
		}
		if (setReady != null) {
			setReady.SetActive (false);
		}
		if (setGameProper != null) {
			setGameProper.SetActive (false);
		}
		if (setTimeUp != null) {
			setTimeUp.SetActive (false);
		}
		if (setCorrect != null) {
			setCorrect.SetActive (false);
		}
		if (setPass != null) {
			setPass.SetActive (false);
		}
		if (setConfirmQuit != null) {
			setConfirmQuit.SetActive (false);
		}

		// stop running coroutines
		//
		if (waitForeheadCR != null) {
			// Stops a round begun under an earlier enable from running alongside the new one.
			StopCoroutine (waitForeheadCR);
		}
		if (startGameCountdownCR != null) {
			StopCoroutine (startGameCountdownCR);
		}
		if (gameProperCR != null) {
			StopCoroutine (gameProperCR);
		}

		// setup camera
		//
		if (camRenderer != null
			&& defaultMainTexture == null) {
			// Cached only once, so a later Init never captures a texture assigned during play;
			// CleanupCamera restores this one.
			defaultMainTexture = camRenderer.material.mainTexture;
		}

		doCheckInput = false;
		currentGuess = null;

		hasPlayedSFX = false;
		wasCorrect = false;
		wasPass = false;
		doChangeQuestion = false;

		// make sure all audio is off
		//
		AudioHelper.ToggleTimeLowLoop (false);
		AudioHelper.ToggleTitleCategoryBGM (false);
		AudioHelper.ToggleResultsBGM (false);

		// Keeps the screen awake, since play is driven by tilting rather than touches.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public void StartGame (float setTime = -1f) {
		// Zero or negative falls back to startTime: StartGame() gives 60 with the defaults, and
		// StartGame(90) gives 90.
		if (setTime <= 0f) {
			timer = startTime;
		}
		else {
			timer = setTime;
		}

		VideoCaptureMgr.Instance.CheckPermissions ();
		waitForeheadCR = StartCoroutine (WaitForehead ());
	}
		
	private void SetupCamera () {
		VideoCaptureMgr.Instance.StartRecording ();
		ToggleRecordingIcon(true);

		Debug.Log ("Camera setup finished");
	}

	private void CleanupCamera () {
		if (wcTexture != null) {
			wcTexture.Stop ();
		}

		if (camRenderer != null) {
			camRenderer.material.mainTexture = defaultMainTexture;
			camRenderer.gameObject.SetActive (false);
		}

		ToggleRecordingIcon (false);
		VideoCaptureMgr.Instance.StopRecording ();
	}

	private void VideoRecordingCancelledEvent () {
		ToggleRecordingIcon(false);
	}

	private void VideoRecordingSucceededEvent (string path) {
		ToggleRecordingIcon(false);
	}

	private void ToggleRecordingIcon (bool state) {
		if (recordingIcon == null) {
			return;
		}
		// The icon shows only when it is turned on and VideoCaptureMgr can record.
		recordingIcon.SetActive (VideoCaptureMgr.Instance.CanRecord () && state);
	}

	/// <summary>
	/// Check if the orientation changed, and make the correct UI elements visible or inactive.
	/// </summary>
	private void CheckInput () {
		if (Input.GetKeyDown(KeyCode.Escape)) {	// Backbutton for Android.
			ToggleConfirmQuit ();
		}

		// Escape is checked before this guard, so the quit dialog can be toggled in any phase.
		if (!doCheckInput) {
			return;
		}
		if (setCorrect == null
			|| setPass == null) {
			return;
		}

		prevOrientation = currOrientation;
		currOrientation = OrientationMgr.Instance.GetOrientation ();

		isSameOrientation = (prevOrientation == currOrientation);

		// Holding the phone still does nothing, so each tilt is handled once, on the frame it
		// changes.
		if (isSameOrientation) {
			return;
		}

		// From Correct or Pass, only a move back to Ready counts. Tilting straight from Correct to
		// Pass shows no Pass overlay and latches nothing new.
		if (prevOrientation == Orientation.Correct
			|| prevOrientation == Orientation.Pass) {
			if (currOrientation != Orientation.Ready) {
				return;
			}
		}

		isCorrect = (currOrientation == Orientation.Correct);
		isPass = (currOrientation == Orientation.Pass);

		setCorrect.SetActive (isCorrect);
		setPass.SetActive (isPass);

		if (isCorrect) {
			wasCorrect = true;
		}
		if (isPass) {
			wasPass = true;
		}

		if (wasCorrect || wasPass) {
			doChangeQuestion = true;
		}

		// Limits the correct or pass sound and voice to one play per question; the flag clears
		// when the question changes.
		if (!hasPlayedSFX) {
			if (isCorrect || isPass) {
				Debug.Log ("Play correct/pass " + isCorrect + "/" + isPass);
				AudioHelper.PlayCorrectOrPass (isCorrect, isPass, true);
				AudioHelper.PlayCorrectOrPassVO (isCorrect, isPass, true);
				hasPlayedSFX = true;
			}
		}

		// Example: Ready, then Correct, then Ready records the shown question as Correct and shows
		// the next one.
		if (currOrientation == Orientation.Ready && doChangeQuestion) {
			Orientation newOrient = Orientation.Default;
			// Correct takes precedence when both were latched.
			if (wasCorrect) {
				newOrient = Orientation.Correct;
			}
			else if (wasPass) {
				newOrient = Orientation.Pass;
			}
			else {
				newOrient = Orientation.Default;
			}

			GuessMgr.Instance.RecordGuess (currentGuess, newOrient);	// record previous answer before changing
			currentGuess = ChangeQuestion ();

			wasCorrect = false;
			wasPass = false;
			doChangeQuestion = false;
			hasPlayedSFX = false;
		}
	}

	/// <summary>
	/// Returns the new question text. If textGuess is unassigned, it returns null without asking
	/// GuessMgr for a question.
	/// </summary>
	private string ChangeQuestion () {
		if (textGuess == null) {
			return null;
		}

		AudioHelper.PlaySFX (AudioConfig.Instance.newQuestionSFX, 1f);
		textGuess.text = GuessMgr.Instance.NextQuestion ();
		return textGuess.text;
	}

	#endregion

	#region Coroutines

	/// <summary>
	/// Waits for ready.
	/// </summary>
	/// <returns>IEnumerator instance.</returns>
	private IEnumerator WaitForehead () {
		yield return new WaitForSeconds (0.5f);

		SetupCamera ();

		OrientationMgr om = OrientationMgr.Instance;
		if (om == null) {
			yield break;
		}

		// Polls every 0.1 seconds; the countdown cannot begin until the phone is held at Ready.
		while (om.GetOrientation () != Orientation.Ready) {
			// rotate to a ready position ...
			yield return new WaitForSeconds (0.1f);
		}

		startGameCountdownCR = StartCoroutine (StartGameCountdown ());
	}

	/// <summary>
	/// Starts the game countdown.
	/// </summary>
	/// <returns>IEnumerator instance.</returns>
	private IEnumerator StartGameCountdown () {
		if (textReadyLabel == null 
			|| textReadyCountdown == null) {
			yield break;
		}

		if (setForehead != null) {
			setForehead.SetActive (false);
		}
		if (setReady != null) {
			setReady.SetActive (true);
		}
			
		textReadyLabel.gameObject.SetActive (true);
		textReadyCountdown.gameObject.SetActive (false);
		AudioHelper.PlaySFX (AudioConfig.Instance.readySFX, 1f);
		yield return new WaitForSeconds (1f);

		AudioHelper.PlaySFX (AudioConfig.Instance.readyCountSFX, 1f);
		for (int i = countdownDuration + 1; i > 0; i--) {	// extra 1 is for "READY!" label
			// The first pass, i = countdownDuration + 1, only stands for the one-second READY hold
			// above. With 3, the numbers 3, 2 and 1 show for one second each.
			if (i > countdownDuration) {
				continue;
			}

			textReadyLabel.gameObject.SetActive (false);
			textReadyCountdown.gameObject.SetActive (true);
			textReadyCountdown.text = i.ToString ();

			yield return new WaitForSeconds (1f);
		}

		if (setReady != null) {
			setReady.SetActive (false);
		}
		if (setGameProper != null) {
			setGameProper.SetActive (true);
		}

		gameProperCR = StartCoroutine (GameProper ());
	}

	/// <summary>
	/// During the game, check phone orientations. Show UI elements based on current state.
	/// </summary>
	/// <returns>IEnumerator instance.</returns>
	private IEnumerator GameProper () {
		// The first question appears and input is enabled only after the countdown.
		currentGuess = ChangeQuestion ();
		doCheckInput = true;
		while (timer > 0f) {
			if (textGameTimer != null) {
				textGameTimer.text = FormatTime (timer);
			}

			// The value is shown before it is decremented. From 60 the display runs 60 down to 1
			// and never shows 0. The low-time loop starts right after 11 is shown.
			timer--;

			// 10 sec ticking till time is up
			if (timer <= 10f && !AudioHelper.IsTimeLowLoopActive()) {
				AudioHelper.ToggleTimeLowLoop (true);
			}
			yield return new WaitForSeconds (1f);
		}
			
		if (setTimeUp != null) {
			setTimeUp.SetActive (true);
		}
		doCheckInput = false;
		AudioHelper.ToggleTimeLowLoop (false);
		AudioHelper.PlaySFX (AudioConfig.Instance.roundEndSFX, 1f);

		// The question still on screen at time up was never closed by a Ready return, so it is
		// recorded as TimeUp.
		GuessMgr.Instance.RecordGuess (currentGuess, Orientation.TimeUp);

		CleanupCamera ();
		yield return new WaitForSeconds (timeUpDelay);

		GameMgr.Instance.FinishGame (false);
	}
	#endregion


	#region Utility Methods

	private string FormatTime (float secTime, bool useShort = true) {
		string fmt = "{0:0}:{1:00}";
		// With the default useShort, minutes are forced to 0 and only two-digit seconds print: 75
		// gives 75 and 5 gives 05. With useShort false, 75 gives 1:15.
		int min = Mathf.FloorToInt (secTime / 60);
		if (useShort) {
			min = 0;
			fmt = "{1:00}";
		}
		int sec = Mathf.FloorToInt (secTime - (min * 60));
		return string.Format(fmt, min, sec);
	}
	#endregion

	#region Event Handlers

	private void ToggleConfirmQuit () {
		if (setConfirmQuit != null) {
			// Flips visibility, so both Escape and No open and close the dialog.
			setConfirmQuit.SetActive (!setConfirmQuit.activeInHierarchy);
		}
	}
	public void OnYes () {
		// Stops recording and restores the camera texture before returning to the category screen.
		CleanupCamera ();
		GameMgr.Instance.OpenCategories (true);
		gameObject.SetActive (false);
	}
	public void OnNo () {
		ToggleConfirmQuit ();
	}


	#endregion
}
