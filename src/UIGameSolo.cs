/*
 * Runs one timed solo round. Init, called from OnEnable, resets the panels, stops any running
 * coroutines and reloads the mystery-box settings; a caller's StartGame then launches
 * StartGameCountdown, which starts recording, shows the ready countdown and hands off to
 * GameProper. GameProper shows the first card, opens input and ticks the timer once per second
 * until it reaches zero, then shows game over, stops recording and reports gotBox to GameMgr.
 * Answers come from arrow keys polled in Update and from swipes on touchTrigger; swipes go through
 * EvaluateAnswer, which scores the answer, may settle the box question and then calls
 * ChangeQuestion. doCheckInput gates all input: it is cleared while an answer is being shown and
 * set again by the new card's onCardIn event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UIGameSolo : MonoBehaviour
{
	#region Unity Inspector variables

	[Header("UI Sets")]
	[SerializeField] private GameObject setReady;
	[SerializeField] private GameObject setCorrect;
	[SerializeField] private GameObject setWrong;
	[SerializeField] private GameObject setGameOver;

	[Space(10)]
	[SerializeField] private UICardGuess cardGuessPrefab;
	[SerializeField] private RectTransform cardGuessParent;

	[Space(10)]
	[SerializeField] private GameObject setConfirmQuit;


	[Header("Labels")]
	[SerializeField] private Text textReadyLabel;
	[SerializeField] private Text textReadyCountdown;

	[Space(10)]
	[SerializeField] private Text textGameTimer;
	[SerializeField] private Text textCategoryTitle;

	[Header("Icons")]
	[SerializeField] private GameObject boxIconOff;
	[SerializeField] private GameObject boxIconOn;

	[Header("Settings")]
	[SerializeField] private float startTime = 60;
	[SerializeField] private int countdownDuration = 3;

	[SerializeField] private float timeUpDelay = 3.5f;

	[Space(10)]
	[SerializeField] private float dragDistanceThreshhold = 50f;
	[SerializeField] private float nextQuestionDelay = 0.7f;

	[Header("Camera")]
	[SerializeField] private RawImage camRenderer;
	[Space(5)]
	[SerializeField] private int camSquareSizePx = 350;

	[Header("Touch Event Trigger")]
	[SerializeField] private EventTrigger touchTrigger;
	#endregion

	#region internal variables

	/// <summary>
	/// Seconds left in the round; GameProper counts it down by one each second.
	/// </summary>
	private float timer = 60f;

	/// <summary>
	/// Gates both keyboard and swipe input; it is off during the countdown, while an answer is
	/// being displayed, and after time-up.
	/// </summary>
	private bool doCheckInput = false;

	private int correctAnswerCounter = 0;
	/// <summary>
	/// Stays at int.MaxValue until SetupBox reads BoxConfig, so no box card can spawn before then.
	/// </summary>
	private int correctAnswerThreshhold = int.MaxValue;
	/// <summary>
	/// willSpawnBoxThisRound says whether this round offers a box at all, hasSpawnedBoxThisRound
	/// lets only one box card be created, and boxQuestionAnswered lets only one answer decide
	/// gotBox.
	/// </summary>
	private bool willSpawnBoxThisRound = false;
	private bool hasSpawnedBoxThisRound = false;
	private bool boxQuestionAnswered = false;
	private bool gotBox = false;

	private UICardGuess currentUICard;
	private GuessSoloItem currentItem;

	private Texture defaultMainTexture;
	private WebCamTexture wcTexture;

	private Coroutine startGameCountdownCR;
	private Coroutine gameProperCR;

	private readonly string CARDUP_ANIM = "CardUp";
	private readonly string CARDDOWN_ANIM = "CardDown";

	private Animator currentCardAnim;

	private bool doSpawnBox = false;

	private bool gameProperActive = false;

	#endregion

	#region swipe-related stuff

	private Vector2 startDrag = Vector2.zero;
	private Vector2 currentDrag = Vector2.zero;
	private Vector2 endDrag = Vector2.zero;

	private float scaledDistanceThreshhold;
	private float distanceDragged = 0f;
	private float distanceDraggedAbs = 0f;

	private bool wasAnswered = false;

	#endregion

	#region Unity LifeCycle
	/// <summary>
	/// Registers pointer down, drag and up handlers on touchTrigger in code; without a trigger only
	/// the arrow keys can answer.
	/// </summary>
	private void Awake()
	{
		if (touchTrigger == null) {
			return;
		}

		EventTrigger.Entry entryPointerDown = new EventTrigger.Entry();
		entryPointerDown.eventID = EventTriggerType.PointerDown;
		// EventTrigger passes BaseEventData, so each listener casts it to PointerEventData.
		entryPointerDown.callback.AddListener((data) => {
			OnPointerDown((PointerEventData)data);
		});
		touchTrigger.triggers.Add(entryPointerDown);

		EventTrigger.Entry entryDrag = new EventTrigger.Entry();
		entryDrag.eventID = EventTriggerType.Drag;
		entryDrag.callback.AddListener((data) => {
			OnDrag((PointerEventData)data);
		});
		touchTrigger.triggers.Add(entryDrag);

		EventTrigger.Entry entryPointerUp = new EventTrigger.Entry();
		entryPointerUp.eventID = EventTriggerType.PointerUp;
		entryPointerUp.callback.AddListener((data) => {
			OnPointerUp((PointerEventData)data);
		});
		touchTrigger.triggers.Add(entryPointerUp);
	}

	private void OnEnable()
	{
		Init();
	}

	private void Update()
	{
		CheckInput();
	}

	#endregion

	#region Class Methods
	/// <summary>
	/// A setTime of zero or less, including the default -1, falls back to startTime; for example,
	/// StartGame(30) runs a 30-second round.
	/// </summary>
	public void StartGame(float setTime = -1)
	{
		if (setTime <= 0) {
			timer = startTime;
		}
		else {
			timer = setTime;
		}
		startGameCountdownCR = StartCoroutine(StartGameCountdown());
	}

	private void Init()
	{
		if (setReady != null) {
			setReady.SetActive(false);
		}

		if (setCorrect != null) {
			setCorrect.SetActive(false);
		}

		if (setWrong != null) {
			setWrong.SetActive(false);
		}

		if (setGameOver != null) {
			setGameOver.SetActive(false);
		}

		if (setConfirmQuit != null) {
			setConfirmQuit.SetActive(false);
		}

		SetSwipeZoneActive(false);


		// Remembers the renderer's original texture only on the first enable, so later enables
		// don't overwrite it.
		if (camRenderer != null && defaultMainTexture == null) {
			defaultMainTexture = camRenderer.material.mainTexture;
		}

		// Stopping both coroutines keeps a round from an earlier enable from running on into a
		// fresh one.
		if (startGameCountdownCR != null) {
			StopCoroutine(startGameCountdownCR);
		}

		if (gameProperCR != null) {
			StopCoroutine(gameProperCR);
		}

		if (boxIconOff != null) {
			boxIconOff.SetActive(true);
		}

		if (boxIconOn != null) {
			boxIconOn.SetActive(false);
		}

		doCheckInput = false;

		gameProperActive = false;

		AudioHelper.ToggleTimeLowLoop(false);
		AudioHelper.ToggleTitleCategoryBGM(false);
		AudioHelper.ToggleResultsBGM(false);


		// Keeps the screen awake during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		SetupBox();
	}

	private void SetupCamera()
	{
		Debug.Log("Start Recording");
		VideoCaptureMgr.Instance.StartRecording();
	}

	private void CleanupCamera()
	{
		Debug.Log("Stop Recording");
		VideoCaptureMgr.Instance.StopRecording();
	}

	/// <summary>
	/// Returns early when BoxConfig has no instance, which leaves the box fields as they were.
	/// </summary>
	private void SetupBox()
	{
		BoxConfig boxConfig = BoxConfig.Instance;

		if (boxConfig == null) {
			return;
		}

		correctAnswerThreshhold = boxConfig.minCorrectBeforeSpawn;
		correctAnswerCounter = 0;
		willSpawnBoxThisRound = boxConfig.HasBox();
		hasSpawnedBoxThisRound = false;
		boxQuestionAnswered = false;
		gotBox = false;
	}

	private void CheckInput()
	{
		// check for inputs only when question has been shown already
		if (doCheckInput == false) {
			return;
		}

		if (setCorrect == null || setWrong == null) {
			return;
		}

		// Escape toggles the quit panel only while input is open.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			ToggleConfirmQuit();
		}

		// Holding an arrow previews whether that answer would be right; Up means the item belongs
		// in the category, Down means it doesn't.
		if (Input.GetKey(KeyCode.UpArrow)) {
			setCorrect.SetActive(currentItem.belongsInCategory);
			setWrong.SetActive(!currentItem.belongsInCategory);
		}
		else if (Input.GetKey(KeyCode.DownArrow)) {
			setCorrect.SetActive(!currentItem.belongsInCategory);
			setWrong.SetActive(currentItem.belongsInCategory);
		}

		// Releasing the key records the guess and moves on directly, without EvaluateAnswer, so
		// keyboard answers don't change correctAnswerCounter or the box outcome.
		if (Input.GetKeyUp(KeyCode.UpArrow)) {
			if (currentCardAnim != null) {
				currentCardAnim.Play(CARDUP_ANIM);
			}
			GuessMgr.Instance.RecordGuessSolo(currentItem.guess, currentItem.belongsInCategory, true);
			currentItem = ChangeQuestion();
			setCorrect.SetActive(false);
			setWrong.SetActive(false);
		}
		else if (Input.GetKeyUp(KeyCode.DownArrow)) {
			if (currentCardAnim != null) {
				currentCardAnim.Play(CARDDOWN_ANIM);
			}
			GuessMgr.Instance.RecordGuessSolo(currentItem.guess, currentItem.belongsInCategory, false);
			currentItem = ChangeQuestion();
			setCorrect.SetActive(false);
			setWrong.SetActive(false);
		}
	}

	/// <summary>
	/// Fetches the next item from GuessMgr, replaces the card and decides whether this card carries
	/// the box; it also stores the item in currentItem, so a caller assigning the return value gets
	/// the same object.
	/// </summary>
	private GuessSoloItem ChangeQuestion()
	{
		AudioHelper.PlaySFX(AudioConfig.Instance.newQuestionSFX);
		currentItem = GuessMgr.Instance.NextQuestionSolo();

		if (currentUICard != null) {
			if (currentUICard.onCardIn != null) {
				// Unsubscribing before the destroy means the old card's event no longer calls back
				// here.
				currentUICard.onCardIn -= OnFinishCardEnter;
			}
			Destroy(currentUICard.gameObject);
		}
		currentUICard = Instantiate(cardGuessPrefab);
		// The new card stays inactive until Init, the onCardIn subscription and parenting are
		// done.
		currentUICard.gameObject.SetActive(false);
		doSpawnBox = false;

		Debug.LogFormat("{0},{1},{2},{3}", willSpawnBoxThisRound, hasSpawnedBoxThisRound, correctAnswerCounter, correctAnswerThreshhold);

		// A box card appears once, on the first question after correctAnswerCounter reaches the
		// threshold; with threshold 3, the card shown after the third correct swipe carries the
		// box.
		if (willSpawnBoxThisRound && !hasSpawnedBoxThisRound) {
			doSpawnBox = (correctAnswerCounter >= correctAnswerThreshhold);
			if (doSpawnBox) {
				hasSpawnedBoxThisRound = true;
			}
		}

		currentUICard.Init(currentItem, doSpawnBox);
		currentCardAnim = currentUICard.GetAnimator();
		currentUICard.onCardIn += OnFinishCardEnter;

		if (cardGuessParent != null) {
			// Passing false keeps the prefab's local position and scale under the new parent
			// instead of preserving its world placement.
			currentUICard.transform.SetParent(cardGuessParent, false);
		}

		currentUICard.gameObject.SetActive(true);

		return currentItem;
	}
	#endregion

	#region Coroutines
	private IEnumerator StartGameCountdown()
	{
		// The permission check runs before a short pause and the start of recording.
		VideoCaptureMgr.Instance.CheckPermissions();

		yield return new WaitForSeconds(0.5f);

		SetupCamera();

		yield return new WaitForSeconds(0.1f);

		// Without both ready labels the countdown stops here and GameProper never starts.
		if (textReadyLabel == null || textReadyCountdown == null) {
			yield break;
		}

		if (setReady != null) {
			setReady.SetActive(true);
		}

		if (textCategoryTitle != null) {
			textCategoryTitle.text = GuessMgr.Instance.GetCategoryName();
		}

		if (textGameTimer != null) {
			textGameTimer.text = FormatTime(timer);
		}

		textReadyLabel.gameObject.SetActive(true);
		textReadyCountdown.gameObject.SetActive(false);

		AudioHelper.PlaySFX(AudioConfig.Instance.readySFX);

		yield return new WaitForSeconds(1);

		AudioHelper.PlaySFX(AudioConfig.Instance.readyCountSFX);
		// Starts one above countdownDuration and skips that first pass without waiting, so with 3
		// the player sees 3, 2, 1, one second each.
		for (int i = countdownDuration + 1; i > 0; i--) {
			if (i > countdownDuration) {
				continue;
			}

			textReadyLabel.gameObject.SetActive(false);
			textReadyCountdown.gameObject.SetActive(true);
			textReadyCountdown.text = i.ToString();

			yield return new WaitForSeconds(1);
		}

		if (setReady != null) {
			setReady.SetActive(false);
		}

		gameProperCR = StartCoroutine(GameProper());

		yield return null;
	}

	/// <summary>
	/// Everything after the while loop runs once time is up.
	/// </summary>
	private IEnumerator GameProper()
	{
		ChangeQuestion();
		doCheckInput = true;
		gameProperActive = true;

		SetSwipeZoneActive(true);


		// The timer is shown and then decremented: from 60 the display runs from 60 down to 1,
		// about a second each, then shows 0 after the loop.
		while (timer > 0) {
			if (textGameTimer != null) {
				textGameTimer.text = FormatTime(timer);
			}
			timer--;

			// The low-time loop starts once timer has dropped to 10, which is just after 11 is
			// shown.
			if (timer <= 10f && !AudioHelper.IsTimeLowLoopActive()) {
				AudioHelper.ToggleTimeLowLoop(true);
			}
			yield return new WaitForSeconds(1);
		}

		if (textGameTimer != null) {
			textGameTimer.text = FormatTime(timer);
		}

		if (setGameOver != null) {
			setGameOver.SetActive(true);
		}

		if (setCorrect != null) {
			setCorrect.SetActive(false);
		}

		if (setWrong != null) {
			setWrong.SetActive(false);
		}

		doCheckInput = false;
		gameProperActive = false;

		AudioHelper.ToggleTimeLowLoop(false);

		AudioHelper.PlaySFX(AudioConfig.Instance.roundEndSFX);

		CleanupCamera();

		SetSwipeZoneActive(false);

		// The game-over panel stays up for timeUpDelay seconds before the card is removed and
		// GameMgr is told whether the box was won.
		yield return new WaitForSeconds(timeUpDelay);

		if (currentUICard != null) {
			Destroy(currentUICard.gameObject);
		}

		GameMgr.Instance.FinishGame(gotBox);

		yield break;
	}
	#endregion

	#region Swiping-related methods
	public void OnPointerDown(PointerEventData data)
	{
		startDrag = data.position;
		// For example, a threshold of 50 on an 800-pixel-high screen gives 25 pixels. It is
		// computed before the doCheckInput check, so it is set even when input is closed.
		scaledDistanceThreshhold = (dragDistanceThreshhold / 1600f) * Screen.height;
		if (doCheckInput == false) {
			return;
		}
	}

	public void OnDrag(PointerEventData data)
	{
		if (doCheckInput == false) {
			return;
		}
		currentDrag = data.position;
		// Positive when the finger moved up, because screen y increases upward.
		distanceDragged = (currentDrag.y - startDrag.y);
		distanceDraggedAbs = Mathf.Abs(distanceDragged);

		// Below the threshold the card animation is scrubbed: its normalized time is the fraction
		// of the threshold dragged, so 12.5 of 25 pixels plays from 0.5.
		currentCardAnim.SetFloat("direction", 0f);
		if (distanceDragged > 0) {
			currentCardAnim.Play(CARDUP_ANIM, -1, distanceDraggedAbs / scaledDistanceThreshhold);
		}
		else {
			currentCardAnim.Play(CARDDOWN_ANIM, -1, distanceDraggedAbs / scaledDistanceThreshhold);
		}

		// Past the threshold the direction parameter becomes 1 and the animation plays from its
		// start.
		if (distanceDraggedAbs >= scaledDistanceThreshhold) {
			currentCardAnim.SetFloat("direction", 1f);
			if (distanceDragged > 0) {
				currentCardAnim.Play(CARDUP_ANIM);
			}
			else {
				currentCardAnim.Play(CARDDOWN_ANIM);
			}
		}
	}

	public void OnPointerUp(PointerEventData data)
	{
		if (doCheckInput == false) {
			return;
		}

		endDrag = data.position;
		// The sign is the reverse of OnDrag: positive here means the finger moved down, which
		// answers No; moving up, or not moving at all, takes the Up branch.
		distanceDragged = (startDrag.y - endDrag.y);
		distanceDraggedAbs = Mathf.Abs(distanceDragged);

		// Short drags set direction to -1 and answer nothing; the card stays and input remains
		// open.
		if (distanceDraggedAbs < scaledDistanceThreshhold) {
			wasAnswered = false;
			currentCardAnim.SetFloat("direction", -1f);
		}
		else {
			wasAnswered = true;
			currentCardAnim.SetFloat("direction", 1f);
		}

		if (distanceDragged > 0) {
			currentCardAnim.Play(CARDDOWN_ANIM, -1, distanceDraggedAbs / scaledDistanceThreshhold);
			if (wasAnswered) {
				StartCoroutine(EvaluateAnswer(false));
			}
		}
		else {
			currentCardAnim.Play(CARDUP_ANIM, -1, distanceDraggedAbs / scaledDistanceThreshhold);
			if (wasAnswered) {
				StartCoroutine(EvaluateAnswer(true));
			}
		}
	}

	/// <summary>
	/// Clears doCheckInput first, so further swipes or keys are ignored until the next card's
	/// onCardIn fires.
	/// </summary>
	private IEnumerator EvaluateAnswer(bool answeredYes)
	{
		doCheckInput = false;
		yield return new WaitForSeconds(0.1f);

		currentUICard.OnFinish();
		bool wasCorrect = (currentItem.belongsInCategory == answeredYes);

		// The box card is the one answered while correctAnswerCounter still equals the threshold,
		// since the counter only rises after this check. With threshold 3, the fourth card is
		// judged here with the counter at 3, and its result sets gotBox and the box icons.
		if (!boxQuestionAnswered && (hasSpawnedBoxThisRound && (correctAnswerCounter == correctAnswerThreshhold))) {

			boxQuestionAnswered = true;

			Debug.Log("Box answer: " + wasCorrect);

			gotBox = wasCorrect;

			if (boxIconOff != null) {
				boxIconOff.SetActive(!wasCorrect);
			}
			if (boxIconOn != null) {
				boxIconOn.SetActive(wasCorrect);
			}
		}

		if (wasCorrect) {
			correctAnswerCounter++;
		}
		AudioHelper.PlayCorrectOrPass(wasCorrect, !wasCorrect);
		AudioHelper.PlayCorrectOrPassVO(wasCorrect, !wasCorrect);

		setCorrect.SetActive(wasCorrect);
		setWrong.SetActive(!wasCorrect);

		yield return new WaitForSeconds(nextQuestionDelay);
		setCorrect.SetActive(false);
		setWrong.SetActive(false);

		// The guess is recorded after the feedback delay, just before the next card replaces
		// currentItem.
		GuessMgr.Instance.RecordGuessSolo(currentItem.guess, currentItem.belongsInCategory, answeredYes);

		currentItem = ChangeQuestion();
	}

	#endregion

	/// <summary>
	/// The default short form shows whole seconds only, so 75 becomes "75"; with useShort false, 75
	/// gives minutes 1 and seconds 15, shown as "1:15".
	/// </summary>
	string FormatTime(float secTime, bool useShort = true)
	{
		string returnString = "{0:0}:{1:00}";

		int minutes = Mathf.FloorToInt(secTime / 60);

		if (useShort) {
			minutes = 0;
			returnString = "{1:00}";
		}

		int seconds = Mathf.FloorToInt(secTime - minutes * 60);

		return string.Format(returnString, minutes, seconds);
	}

	private void SetSwipeZoneActive(bool value)
	{
		if (touchTrigger == null) {
			return;
		}

		touchTrigger.gameObject.SetActive(value);
	}

	private void ToggleConfirmQuit()
	{
		if (setConfirmQuit == null) {
			return;
		}

		setConfirmQuit.SetActive(!setConfirmQuit.activeInHierarchy);
		// The swipe zone is hidden while the quit panel is up and shown again when the panel
		// closes.
		SetSwipeZoneActive(!setConfirmQuit.activeInHierarchy);
	}

	#region Button Events
	/// <summary>
	/// Deactivating this object also stops its running coroutines, so GameProper never reaches
	/// FinishGame after quitting.
	/// </summary>
	public void OnYes()
	{
		CleanupCamera();
		GameMgr.Instance.OpenCategories(false);
		gameObject.SetActive(false);
	}

	public void OnNo()
	{
		ToggleConfirmQuit();
	}

	#endregion

	/// <summary>
	/// Reopens input only while GameProper's main loop is running, so a card finishing its entrance
	/// after time-up cannot reopen it.
	/// </summary>
	public void OnFinishCardEnter()
	{
		if (gameProperActive) {
			doCheckInput = true;
		}
	}
}
