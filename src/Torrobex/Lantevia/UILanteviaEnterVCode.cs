/*
 * Panel for entering the code. Submit is allowed when the text is non-empty and the terms toggle,
 * if assigned, is on. Submit verifies the code and reports the result through OnDone. Resend
 * re-registers the stored player ID, passing true, and only clears the wait overlay. Back just
 * raises OnBack.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

namespace Torrobex.Lantevia
{
	public class UILanteviaEnterVCode : MonoBehaviour
	{
		const int MIN_LENGTH = 1;

		[SerializeField]
		InputField input;

		[SerializeField]
		Button btnSubmit;

		[SerializeField]
		Toggle tglAgree;

		[SerializeField]
		string urlTermsAndConditions = "http://games.example/";

		public event Action<ResponseType> OnDone;
		public event Action<bool> OnWait;
		public event Action OnBack;

		void OnEnable()
		{
			AudioHelper.PlaySFX(AudioConfig.Instance.vcodeVO.Get(Voice.Anyone), 1);
			// Recomputes the button from the current text and toggle each time the panel is shown.
			OnValueChanged();
		}

		public void OnValueChanged()
		{
			if (input == null)
				return;

			// MIN_LENGTH is 1, so one character is enough. For example, "5" with the toggle on
			// enables submit.
			bool isValid = (input.text.Length >= MIN_LENGTH);
			if (isValid && tglAgree != null && !tglAgree.isOn)
				isValid = false;
			if (btnSubmit != null)
				btnSubmit.interactable = isValid;
		}

		public void OnBtnTerms()
		{
			Application.OpenURL(urlTermsAndConditions);
		}

		public void OnBtnResend()
		{
			LanteviaSDK.RegisterPlayer(LanteviaSDK.GetPlayerID(), true, RegisterPlayerCB);

			if (OnWait != null)
				OnWait(true);
		}

		public void OnBtnSubmit()
		{
			if (input == null)
				return;

			LanteviaSDK.VerifyVCode(input.text, VerifyVCodeCB);

			if (OnWait != null)
				OnWait(true);
		}

		public void OnBtnBack()
		{
			if (OnBack != null)
				OnBack();
		}

		public void VerifyVCodeCB(ResponseType e)
		{
			if (OnWait != null)
				OnWait(false);

			if (OnDone != null)
				OnDone(e);
		}


		public void RegisterPlayerCB(ResponseType e)
		{
			if (OnWait != null)
				OnWait(false);
		}
	}
}
