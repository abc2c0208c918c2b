/*
 * The game's side of the Lantevia server: posts forms to LanteviaConfig's URLs, one coroutine a
 * request, and calls back with the answer's ResponseType. Player state lives in SDKData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Lantevia
{
	public static class LanteviaSDK
	{
		/// <summary>
		/// The shape of the token answer, filled by JsonUtility from the response text.
		/// </summary>
		[Serializable]
		class ResToken
		{
			public int code;
			public string token;
		}

		/// <summary>
		/// Player state (player id, FBID, notifications and the session flag), loaded in Init and
		/// saved after the changes the server accepts.
		/// </summary>
		static ISDKData data = new SDKData();
		static IRestarter restarter;
		/// <summary>
		/// Set only when the token request succeeds. Each form carries it, as an empty field before
		/// then, so a request sent before IsReady is true goes out without a token.
		/// </summary>
		static string token;
		/// <summary>
		/// Kept in memory only: QuerySubscribed sets it and Reset clears it, so it is false after
		/// each launch until the server answers Success.
		/// </summary>
		static bool isSubscribed;

		/// <summary>
		/// Call this before any other member. Restart depends on the restarter stored here, and the
		/// token request starts here without waiting for its answer.
		/// </summary>
		public static void Init(IRestarter restarter)
		{
			LanteviaSDK.restarter = restarter;
			data.Load();
			I2.CoroutineManager.Start(TokenCR());
		}

		public static bool IsReady()
		{
			return !string.IsNullOrEmpty(token);
		}

		public static bool IsSessionValid()
		{
			return !data.SessionInvalidated;
		}

		public static void SetSessionValid(bool isValid)
		{
			data.SessionInvalidated = !isValid;
		}

		public static void Reset()
		{
			// This clears the state in memory only; the cleared values reach storage only when
			// Save or another saving call runs.
			data.PlayerID = null;
			data.FBID = null;
			data.Notifs = null;
			isSubscribed = false;
		}

		public static void Save()
		{
			data.Save();
		}

		public static void Restart()
		{
			restarter.Restart();
		}

		public static string GetPlayerID()
		{
			return data.PlayerID;
		}

		public static string GetFBID()
		{
			return data.FBID;
		}

		public static void RegisterPlayer(string min, bool isResend, Action<ResponseType> cb)
		{
			I2.CoroutineManager.Start(RegisterPlayerCR(min, isResend, cb));
		}

		public static void VerifyVCode(string vcode, Action<ResponseType> cb)
		{
			WWWForm form = NewForm(data.PlayerID);
			form.AddField("vcode", vcode);
			// Only the response code reaches cb; the response body is dropped.
			Post(LanteviaConfig.Instance.URL + "verify", form, (e, res) => cb(e));
		}

		public static void QuerySubscribed(Action<ResponseType> cb)
		{
			Post(LanteviaConfig.Instance.URL + "subscribed", NewForm(data.PlayerID), (e, res) =>
			{
				// Any answer other than Success, a failed request included, marks the player as
				// not subscribed. Notifications that come with a Success are added to the stored
				// ones and saved at once.
				isSubscribed = (e == ResponseType.Success);
				if (isSubscribed && res.notifications != null && res.notifications.Count > 0)
				{
					if (data.Notifs == null)
						data.Notifs = new List<Notification>();
					data.Notifs.AddRange(res.notifications);
					data.Save();
				}
				cb(e);
			});
		}

		public static bool IsSubscribed()
		{
			return isSubscribed;
		}

		public static void InAppSub(Action<ResponseType> cb)
		{
			Post(LanteviaConfig.Instance.inAppSubUrl, NewForm(data.PlayerID), (e, res) => cb(e));
		}

		public static bool SupportsInAppSub()
		{
			return !string.IsNullOrEmpty(LanteviaConfig.Instance.inAppSubUrl);
		}

		public static void QueryPromoCode(string code, Action<ResponseType> cb)
		{
			WWWForm form = NewForm(data.PlayerID);
			form.AddField("code", code);
			form.AddField("gameid", LanteviaConfig.Instance.redeemCodeGameID);
			Post(LanteviaConfig.Instance.redeemCodeUrl, form, (e, res) => cb(e));
		}

		public static void SetFBID(string fbid, Action<ResponseType> cb)
		{
			WWWForm form = NewForm(data.PlayerID);
			form.AddField("fbid", fbid);
			Post(LanteviaConfig.Instance.URL + "fbid", form, (e, res) =>
			{
				if (e == ResponseType.Success)
				{
					data.FBID = fbid;
					data.Save();
				}
				cb(e);
			});
		}

		public static List<Notification> GetNotifs()
		{
			return data.Notifs;
		}

		public static void MarkNotifsRead()
		{
			// The list is replaced with an empty one without saving, so the read notifications
			// stay in storage until the next save.
			data.Notifs = new List<Notification>();
		}

		public static void QueryMysteryBox(Action<ResponseType, RealRewardData> cb)
		{
			Post(LanteviaConfig.Instance.URL + "mysterybox", NewForm(data.PlayerID), (e, res) =>
				cb(e, res != null ? res.realWorldReward : null));
		}

		static IEnumerator TokenCR()
		{
			WWWForm form = new WWWForm();
			form.AddField("username", LanteviaConfig.Instance.Username);
			form.AddField("password", LanteviaConfig.Instance.Password);
			using WWW w = new WWW(LanteviaConfig.Instance.URL + "token", form);
			yield return w;

			ResponseType e = ResponseType.Error;
			if (w.error == null)
			{
				ResToken res = new ResToken();
				JsonUtility.FromJsonOverwrite(w.text, res);
				// The server's code is cast straight to ResponseType, so both sides must use the
				// same numbers.
				e = (ResponseType)res.code;
				if (e == ResponseType.Success)
					token = res.token;
			}
			// A failure is only logged and nothing retries it, so IsReady stays false.
			Debug.Log("Lantevia token: " + e);
		}

		static IEnumerator RegisterPlayerCR(string min, bool isResend, Action<ResponseType> cb)
		{
			ResponseType e = ResponseType.Error;
			// Yielding on the Coroutine that Post returns waits for that request to finish, so e
			// holds its code before the check below.
			yield return Post(LanteviaConfig.Instance.telcoCheckUrl, NewForm(min), (r, res) => e = r);
			// When the telco check rejects a number, the method stops here and passes on that
			// code; register is not posted.
			if (e != ResponseType.Success)
			{
				cb(e);
				yield break;
			}

			WWWForm form = NewForm(min);
			form.AddField("resend", isResend ? "1" : "0");
			yield return Post(LanteviaConfig.Instance.URL + "register", form, (r, res) => e = r);
			// AlreadyExists counts as success here: in both cases the min is stored and saved as
			// the player id.
			if (e == ResponseType.Success || e == ResponseType.AlreadyExists)
			{
				data.PlayerID = min;
				data.Save();
			}
			cb(e);
		}

		static WWWForm NewForm(string min)
		{
			WWWForm form = new WWWForm();
			// A null token or min is sent as an empty field rather than left out of the form.
			form.AddField("token", token ?? string.Empty);
			form.AddField("min", min ?? string.Empty);
			return form;
		}

		static Coroutine Post(string url, WWWForm form, Action<ResponseType, ResData> cb)
		{
			// Returns the Coroutine so that a caller's coroutine can yield on it and wait for the
			// answer.
			return I2.CoroutineManager.Start(PostCR(url, form, cb));
		}

		// res is null when the request failed (Error)
		static IEnumerator PostCR(string url, WWWForm form, Action<ResponseType, ResData> cb)
		{
			using WWW w = new WWW(url, form);
			yield return w;

			ResponseType e = ResponseType.Error;
			ResData res = null;
			// A transport error leaves e as Error and res as null; otherwise the code comes from
			// the parsed body.
			if (w.error == null)
			{
				res = new ResData();
				JsonUtility.FromJsonOverwrite(w.text, res);
				e = (ResponseType)res.code;
			}
			Debug.Log("Lantevia " + url + ": " + e + (w.error != null ? " (" + w.error + ")" : ""));

			// A SessionInvalid answer to any request marks the session invalid before the callback
			// runs, so IsSessionValid is already false inside cb.
			if (e == ResponseType.SessionInvalid)
				SetSessionValid(false);

			cb(e, res);
		}
	}
}
