/*
 * Panel for linking Facebook. The button starts an FBHelper login and listens for a single login
 * result. On success, the current user's ID is sent to the SDK. An already-linked response logs
 * out and shows a plain message box instead of raising OnDone; any other response goes to OnDone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

namespace Torrobex.Lantevia
{
	public class UILanteviaFB : MonoBehaviour
	{
		const int MIN_LENGTH = 11;
		public event Action<ResponseType> OnDone;
		public event Action<bool> OnWait;

		public string locFacebookIDInvalid = "Mobile number already linked to a facebook profile.";

		public void OnBtnFB()
		{
			if (OnWait != null)
				OnWait(true);

			FBHelper.OnUserLogin += LoginCB;
			FBHelper.Login();
		}

		public void LoginCB(bool success)
		{
			// Unsubscribes first, so each press handles exactly one login result.
			FBHelper.OnUserLogin -= LoginCB;
			if (OnWait != null)
				OnWait(false);

			if (success)
				LanteviaSDK.SetFBID(FBHelper.CurrentUser.userId, SetFBIDCB);
		}

		public void SetFBIDCB(ResponseType response)
		{
			if (response == ResponseType.FacebookIDInvalid)
			{
				FBHelper.Logout();
				UIMgr.MsgBoxOK(new UIMsgBoxOK.Param()
				{
					title = "Error",
					message = locFacebookIDInvalid,
				});
			}
			else if (OnDone != null)
			{
				OnDone(response);
			}
		}
	}
}
