/*
 * Runs the registration and subscription flow as a state machine. One loop coroutine runs the
 * coroutine for the current State; each shows one UI group, hooks that group's events and polls
 * every 0.1 s until a callback calls SetState. From WaitAccessToken, an empty player ID leads to
 * EnterMIN and then EnterVCode. A stored ID leads to SubscribeCheck, which branches to Subscribe,
 * SubscribeNoLoad, trial messages or SubscribeSuccess. Errors pass through HandleError into the
 * Message state, whose OK handler usually returns to statePrev. On Exit it raises OnExit, loads
 * nextScene and closes the panel.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Torrobex.Game;

namespace Torrobex.Lantevia
{
	public class UILantevia : MonoBehaviour
	{
		public event Action OnExit;

		[Header("UI Groups")]
		[SerializeField]
		UILanteviaEnterMIN enterMIN;

		[SerializeField]
		UILanteviaEnterVCode enterVCode;

		[SerializeField]
		UILanteviaSubscribe subscribe;

		[SerializeField]
		UILanteviaSubscribe subscribeInApp;

		[SerializeField]
		GameObject goPleaseWait;

		[SerializeField]
		GameObject goPleaseWaitOpaque;

		[SerializeField]
		UILanteviaMsgOK msgOK;

		[SerializeField]
		UILanteviaMsgOK subscribeNoLoad;

		[SerializeField]
		UILanteviaMsgOK subscribeSuccess;

		[SerializeField]
		UILanteviaFB facebook;

		[Header("Loc Keys")]
		public string locTrialStartedTitle = "Lantevia/RegTrialStartedTitle";
		public string locTrialStarted = "Lantevia/RegTrialStarted";
		public string locTrialOngoingTitle = "Lantevia/RegTrialOngoingTitle";
		public string locTrialOngoing = "Lantevia/RegTrialOngoing";
		public string locTrialExpired = "Lantevia/RegTrialExpired";

		public string locInvalidSession = "Lantevia/ErrInvalidSession";
		public string locInvalidVCode = "Lantevia/ErrInvalidVCode";
		public string locTelcoNotSupported = "Lantevia/ErrTelcoNotSupported";
		public string locGatewayTimeout = "Lantevia/ErrGatewayTimeout";
		public string locServerMaintenance = "Lantevia/ErrServerMaintenance";
		public string locIncompatibleVer = "Lantevia/ErrIncompatibleVer";
		public string locGenericFailure = "Lantevia/ErrGenericFailure";
		public string locRegMinVerifyFailed = "Lantevia/RegMinVerifyFailed";
		public string locSaveNeedRestart = "Lantevia/SaveNeedRestart";

		[SerializeField]
		string nextScene = "Map";

		[SerializeField]
		string storeURL = "https://play.google.com/store/apps/details?id=com.lantevia.zodiacpop";

		enum State
		{
			Null,
			WaitAccessToken,
			EnterMIN,
			EnterVCode,
			SubscribeCheck,
			Subscribe,
			SubscribeNoLoad,
			SubscribeSuccess,
			Message,
			Facebook,
			Exit,
		}

		/// <summary>
		/// Poll interval in seconds, used by every waiting loop in the state coroutines.
		/// </summary>
		const float YIELD_SECS = 0.1f;

		/// <summary>
		/// SubscribeCheckCR reads statePrev to tell a first check from a recheck after subscribing.
		/// OnDoneMessage reads it to go back to the state that raised the message.
		/// </summary>
		State stateCurr;
		State statePrev;

		// Message States
		string messageTitle;
		string messageText;
		/// <summary>
		/// Response behind the current message. OnDoneMessage switches on it and then resets it to
		/// Success.
		/// </summary>
		ResponseType messageError;


		/// <summary>
		/// Whichever of subscribe or subscribeInApp SubscribeCR picked. OnDoneSubscribe unhooks its
		/// events through this field.
		/// </summary>
		UILanteviaSubscribe activeSub;

		void Start()
		{
			DisableAllGroups();

			SetState(State.WaitAccessToken);

			StartCoroutine(UpdateStateCR());
		}

		IEnumerator UpdateStateCR()
		{
			while (stateCurr != State.Exit)
			{
				// Yields a frame on every pass. A state coroutine that returns without changing
				// state is therefore run again on the next frame.
				yield return null;

				if (LanteviaSDK.IsSessionValid())
				{
					switch (stateCurr)
					{
						case State.WaitAccessToken:
							yield return StartCoroutine(WaitAccessTokenCR());
							break;

						case State.EnterMIN:
							yield return StartCoroutine(EnterMinCR());
							break;

						case State.EnterVCode:
							yield return StartCoroutine(EnterVCodeCR());
							break;

						case State.SubscribeCheck:
							yield return StartCoroutine(SubscribeCheckCR());
							break;

						case State.Subscribe:
							yield return StartCoroutine(SubscribeCR());
							break;

						case State.SubscribeNoLoad:
							yield return StartCoroutine(SubscribeNoLoadCR());
							break;

						case State.SubscribeSuccess:
							yield return StartCoroutine(SubscribeSuccessCR());
							break;

						case State.Message:
							yield return StartCoroutine(MessageCR());
							break;

						case State.Facebook:
							yield return StartCoroutine(FacebookCR());
							break;
					}
				}
				else
				{
					// An invalid session is reset, marked valid and saved. The same state is then
					// retried on the next pass instead of being run now.
					LanteviaSDK.Reset();
					LanteviaSDK.SetSessionValid(true);
					LanteviaSDK.Save();
				}
			}

			// Reached only once the loop sees State.Exit. It notifies listeners, changes scene if
			// one is set, then closes this panel by name.
			if (OnExit != null)
				OnExit();

			if (!string.IsNullOrEmpty(nextScene))
				SceneManager.LoadScene(nextScene);

			UIMgr.Close("UILantevia");
		}

		/// <summary>
		/// Only records the change. UpdateStateCR acts on it after the running state coroutine's
		/// next poll ends. statePrev always holds the state current before the latest call,
		/// including Message.
		/// </summary>
		void SetState(State stateNew)
		{
			Debug.Log(stateCurr + " -> " + stateNew.ToString());

			statePrev = stateCurr;
			stateCurr = stateNew;
		}

		/// <summary>
		/// Each group is optional in the inspector, so unassigned references are skipped. The
		/// please-wait overlays are not touched here.
		/// </summary>
		void DisableAllGroups()
		{
			if (enterMIN != null) enterMIN.gameObject.SetActive(false);
			if (enterVCode != null) enterVCode.gameObject.SetActive(false);
			if (subscribe != null) subscribe.gameObject.SetActive(false);
			if (subscribeInApp != null) subscribeInApp.gameObject.SetActive(false);
			if (subscribeNoLoad != null) subscribeNoLoad.gameObject.SetActive(false);
			if (subscribeSuccess != null) subscribeSuccess.gameObject.SetActive(false);
			if (facebook != null) facebook.gameObject.SetActive(false);
			if (msgOK != null) msgOK.gameObject.SetActive(false);
		}

		/// <summary>
		/// Matches the groups' OnWait events, which pass only a bool, and always uses the
		/// non-opaque overlay.
		/// </summary>
		void OnWaitEventTransparent(bool isWaiting)
		{
			OnWaitEvent(isWaiting, false);
		}

		/// <summary>
		/// goPleaseWait follows isWaiting; the opaque overlay shows only when both flags are true.
		/// For example, (true, false) shows the plain overlay and hides the opaque one.
		/// </summary>
		void OnWaitEvent(bool isWaiting, bool isOpaque = false)
		{
			Debug.Log("UILantevia waiting " + isWaiting + ", " + isOpaque);

			if (goPleaseWait != null)
				goPleaseWait.SetActive(isWaiting);

			if (goPleaseWaitOpaque != null)
				goPleaseWaitOpaque.SetActive(isWaiting && isOpaque);
		}

		/// <summary>
		/// Gives the SDK up to 5 seconds to become ready, checking every 0.1 s behind the opaque
		/// overlay. If it is still not ready, the response is AccessTokenInvalid. HandleError has
		/// no text for that, so no message is set, the state stays WaitAccessToken and the loop
		/// retries it.
		/// </summary>
		IEnumerator WaitAccessTokenCR()
		{
			DisableAllGroups();

			// Wait if LanteviaSDK is not ready
			if (!LanteviaSDK.IsReady())
			{
				OnWaitEvent(true, true);
				float timeStart = Time.time;
				float timeout = 5.0f;
				while (!LanteviaSDK.IsReady() && Time.time - timeStart < timeout)
				{
					yield return new WaitForSeconds(YIELD_SECS);
				}
				OnWaitEvent(false, true);
			}

			if (LanteviaSDK.IsReady())
			{
				Debug.Log("My min " + LanteviaSDK.GetPlayerID());
				if (string.IsNullOrEmpty(LanteviaSDK.GetPlayerID()))
					SetState(State.EnterMIN);
				else
					SetState(State.SubscribeCheck);
			}
			else
			{
				HandleError(ResponseType.AccessTokenInvalid);
			}
		}

		/// <summary>
		/// Hooks the number-entry group's events only while this state is current. It unhooks them
		/// once any callback has moved the state on.
		/// </summary>
		IEnumerator EnterMinCR()
		{
			DisableAllGroups();

			if (enterMIN == null)
				yield break;

			enterMIN.gameObject.SetActive(true);
			enterMIN.OnDone += OnDoneEnterMIN;
			enterMIN.OnWait += OnWaitEventTransparent;

			while (stateCurr == State.EnterMIN)
			{
				yield return new WaitForSeconds(YIELD_SECS);
			}

			enterMIN.OnDone -= OnDoneEnterMIN;
			enterMIN.OnWait -= OnWaitEventTransparent;

			yield return null;
		}

		void OnDoneEnterMIN(ResponseType e)
		{
			Debug.Log("OnDoneEnterMin " + e);
			// AlreadyExists goes on to code entry, the same as a fresh registration.
			if (e == ResponseType.Success || e == ResponseType.AlreadyExists)
				SetState(State.EnterVCode);
			else
				HandleError(e);
		}

		IEnumerator EnterVCodeCR()
		{
			DisableAllGroups();

			if (enterVCode == null)
				yield break;

			enterVCode.gameObject.SetActive(true);
			// Removing the handlers before adding them means re-entering this state does not
			// subscribe them twice.
			enterVCode.OnDone -= OnDoneEnterVCode;
			enterVCode.OnWait -= OnWaitEventTransparent;
			enterVCode.OnBack -= OnVCodeBack;

			enterVCode.OnDone += OnDoneEnterVCode;
			enterVCode.OnWait += OnWaitEventTransparent;
			enterVCode.OnBack += OnVCodeBack;

			while (stateCurr == State.EnterVCode)
			{
				yield return new WaitForSeconds(YIELD_SECS);
			}

			yield return null;
		}

		void OnDoneEnterVCode(ResponseType e)
		{
			// Only Success ends the flow. Other responses go to HandleError; for example,
			// InvalidVCode shows its message and then returns to EnterVCode through statePrev.
			if (e == ResponseType.Success)
				SetState(State.Exit);
			else
				HandleError(e);
		}

		void OnVCodeBack()
		{
			// Unhooks before switching, so the code group's callbacks cannot fire while number
			// entry is active.
			enterVCode.OnDone -= OnDoneEnterVCode;
			enterVCode.OnWait -= OnWaitEventTransparent;
			enterVCode.OnBack -= OnVCodeBack;

			SetState(State.EnterMIN);
		}

		/// <summary>
		/// Turns a trial response into a message with its own title and text keys. messageError
		/// keeps the trial response, so OnDoneMessage exits instead of going back. Any other
		/// response goes to HandleError.
		/// </summary>
		void HandleTrial(ResponseType response)
		{
			string messageTitle = "Trial";
			string locKey = string.Empty;

			switch (response)
			{
				case ResponseType.TrialStart:
					messageTitle = locTrialStartedTitle;
					locKey = locTrialStarted;
					break;

				case ResponseType.TrialOngoing:
					messageTitle = locTrialOngoingTitle;
					locKey = locTrialOngoing;
					break;

				default:
					HandleError(response);
					return;
			}

			messageError = response;

			SetMessage(messageTitle, locKey);
		}

		IEnumerator SubscribeCheckCR()
		{
			DisableAllGroups();

			// Shows the non-opaque overlay and polls until the query callback sets isDone.
			OnWaitEvent(true, false);
			bool isDone = false;
			ResponseType error = ResponseType.Error;
			LanteviaSDK.QuerySubscribed((ResponseType e) =>
			{
				isDone = true;
				error = e;
			});

			while (!isDone)
			{
				yield return new WaitForSeconds(YIELD_SECS);
			}
			OnWaitEvent(false, false);

			// On anything but Success, the response picks the next state. Not subscribed goes to
			// Subscribe, insufficient load to SubscribeNoLoad, trials to a trial message, and the
			// rest to HandleError.
			if (error != ResponseType.Success)
			{
				if (error == ResponseType.SuccessNeedRestart)
				{
					HandleError(error);
				}
				else if (error == ResponseType.NotSubscribed)
				{
					SetState(State.Subscribe);
				}
				else if (error == ResponseType.InsufficientLoad)
				{
					SetState(State.SubscribeNoLoad);
				}
				else if (error == ResponseType.TrialStart || error == ResponseType.TrialOngoing)
				{
					HandleTrial(error);
				}
				else
				{
					HandleError(error);
				}
				yield break;
			}

			// Success after Subscribe or SubscribeNoLoad means the player has just subscribed, so
			// the success screen is shown. Success on the first check goes straight to Exit.
			if (statePrev == State.Subscribe || statePrev == State.SubscribeNoLoad)
				SetState(State.SubscribeSuccess);
			else
				SetState(State.Exit);
		}

		IEnumerator SubscribeCR()
		{
			DisableAllGroups();

			activeSub = null;
			// Uses the in-app variant when the SDK supports in-app subscription, otherwise the
			// standard one. If the chosen group is unassigned, the coroutine returns and the loop
			// retries it each frame.
			if (LanteviaSDK.SupportsInAppSub())
				activeSub = subscribeInApp;
			else
				activeSub = subscribe;

			if (activeSub == null)
				yield break;

			activeSub.gameObject.SetActive(true);
			activeSub.OnWait += OnWaitEventTransparent;
			activeSub.OnDone += OnDoneSubscribe;

			while (stateCurr == State.Subscribe)
			{
				yield return new WaitForSeconds(YIELD_SECS);
			}
			yield return null;
		}

		void OnDoneSubscribe(ResponseType e)
		{
			// Success and NotSubscribed both go back to SubscribeCheck to query the status again.
			if (e == ResponseType.Success || e == ResponseType.NotSubscribed)
				SetState(State.SubscribeCheck);
			else if (e == ResponseType.InsufficientLoad)
				SetState(State.SubscribeNoLoad);
			else
				HandleError(e);

			// Handlers are removed only once the state has left Subscribe. A HandleError call that
			// sets no message leaves the state as Subscribe, so they stay hooked.
			if (activeSub != null && stateCurr != State.Subscribe)
			{
				activeSub.OnWait -= OnWaitEventTransparent;
				activeSub.OnDone -= OnDoneSubscribe;
			}
		}

		/// <summary>
		/// Maps a response to a localization key and shows it in the Message state. Responses with
		/// no case here, such as Success or AccessTokenInvalid, set messageError but show nothing
		/// and leave the state unchanged. These locals shadow the fields of the same names; only
		/// SetMessage writes the fields.
		/// </summary>
		void HandleError(ResponseType e)
		{
			string messageTitle = "Error";
			string messageText = string.Empty;

			messageError = e;
			Debug.Log(e);
			switch (e)
			{
				// The only case that changes the title; every other error keeps the "Error" title.
				case ResponseType.SuccessNeedRestart:
					messageTitle = "Message";
					messageText = locSaveNeedRestart;
					break;

				case ResponseType.SessionInvalid:
					messageText = locInvalidSession;
					break;

				case ResponseType.Error:
					messageText = locGenericFailure;
					break;

				case ResponseType.GatewayTimeout:
					messageText = locGatewayTimeout;
					break;

				case ResponseType.ServerMaintenance:
					messageText = locServerMaintenance;
					break;

				case ResponseType.IncompatibleVersion:
					messageText = locIncompatibleVer;
					break;

				case ResponseType.InvalidVCode:
					messageText = locInvalidVCode;
					break;

				case ResponseType.TelcoNotSupported:
					messageText = locTelcoNotSupported;
					break;
			}

			if (!string.IsNullOrEmpty(messageText))
			{
				SetMessage(messageTitle, messageText);
			}
		}

		// Set the message data and transition to message state
		void SetMessage(string title, string text)
		{
			messageTitle = title;
			messageText = text;

			SetState(State.Message);
		}

		IEnumerator MessageCR()
		{
			// Fills msgOK from the fields SetMessage stored, then waits for OnDoneMessage to move
			// the state on.
			DisableAllGroups();

			if (msgOK == null)
				yield break;

			msgOK.gameObject.SetActive(true);
			msgOK.SetMessage(messageTitle, messageText);
			msgOK.OnOK += OnDoneMessage;

			while (stateCurr == State.Message)
			{
				yield return new WaitForSeconds(YIELD_SECS);
			}

			yield return null;
		}

		void OnDoneMessage()
		{
			// TelcoNotSupported goes back to number entry and trial messages exit the flow; both
			// cases unhook and return early. IncompatibleVersion opens the store page, and
			// restart-type responses restart the SDK. All of these, and every other response, then
			// fall through to the return below.
			switch (messageError)
			{
				case ResponseType.IncompatibleVersion:
					Application.OpenURL(storeURL);
					break;

				case ResponseType.TelcoNotSupported:
					msgOK.OnOK -= OnDoneMessage;
					SetState(State.EnterMIN);
					return;

				case ResponseType.TrialStart:
				case ResponseType.TrialOngoing:
					msgOK.OnOK -= OnDoneMessage;
					messageError = ResponseType.Success;
					SetState(State.Exit);
					return;

				case ResponseType.SessionInvalid:
					Debug.Log("Invalid session");
					LanteviaSDK.Reset();
					LanteviaSDK.Save();
					LanteviaSDK.Restart();
					break;

				case ResponseType.SuccessNeedRestart:
				case ResponseType.ServerMaintenance:
					Debug.Log("Restart");
					LanteviaSDK.Restart();
					break;
			}

			// statePrev is the state that was current when SetMessage ran, for example EnterVCode
			// after an invalid code.
			SetState(statePrev);

			msgOK.OnOK -= OnDoneMessage;
			messageError = ResponseType.Success;
		}

		IEnumerator SubscribeNoLoadCR()
		{
			DisableAllGroups();

			if (subscribeNoLoad == null)
				yield break;

			subscribeNoLoad.gameObject.SetActive(true);
			subscribeNoLoad.OnOK += OnDoneSubscribeNoLoad;

			while (stateCurr == State.SubscribeNoLoad)
			{
				yield return new WaitForSeconds(YIELD_SECS);
			}

			yield return null;
		}

		void OnDoneSubscribeNoLoad()
		{
			// Once the insufficient-load notice is acknowledged, the status is queried again
			// rather than assumed changed.
			subscribeNoLoad.OnOK -= OnDoneSubscribeNoLoad;
			SetState(State.SubscribeCheck);
		}

		IEnumerator SubscribeSuccessCR()
		{
			DisableAllGroups();

			if (subscribeSuccess == null)
				yield break;

			subscribeSuccess.gameObject.SetActive(true);
			subscribeSuccess.OnOK += OnDoneSubscribeSuccess;

			// Plays a congratulations voice clip once, when the success screen appears.
			AudioHelper.PlaySFX(AudioConfig.Instance.congratsVO.Get(Voice.Anyone), 1);

			while (stateCurr == State.SubscribeSuccess)
			{
				yield return new WaitForSeconds(YIELD_SECS);
			}

			yield return null;
		}

		void OnDoneSubscribeSuccess()
		{
			if (subscribeSuccess != null)
				subscribeSuccess.OnOK -= OnDoneSubscribeSuccess;

			SetState(State.Exit);
		}

		/// <summary>
		/// Exits at once when a Facebook ID is already stored. Otherwise it shows the link group
		/// until OnDoneFacebook gets Success; no other response moves the state.
		/// </summary>
		IEnumerator FacebookCR()
		{
			// Whether or not player is FB linked
			// skip FB cr
			if (!string.IsNullOrEmpty(LanteviaSDK.GetFBID()))
			{
				SetState(State.Exit);
				yield break;
			}

			DisableAllGroups();

			if (facebook == null)
				yield break;

			facebook.gameObject.SetActive(true);
			facebook.OnDone += OnDoneFacebook;
			facebook.OnWait += OnWaitEventTransparent;

			while (stateCurr == State.Facebook)
			{
				yield return new WaitForSeconds(YIELD_SECS);
			}

			yield return null;
		}

		void OnDoneFacebook(ResponseType e)
		{
			if (e == ResponseType.Success)
				SetState(State.Exit);
		}
	}
}
