/*
 * Panel for entering the number. Submit is enabled only when the text is exactly 11 characters
 * long. Submitting starts player registration and raises OnWait(true) right away. When the
 * callback arrives it raises OnWait(false), then OnDone with the result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

namespace Torrobex.Lantevia
{
	public class UILanteviaEnterMIN : MonoBehaviour
	{
		const int MIN_LENGTH = 11;

		[SerializeField]
		InputField input;

		[SerializeField]
		Button btnSubmit;

		public event Action<ResponseType> OnDone;
		public event Action<bool> OnWait;

		void OnEnable()
		{
			AudioHelper.PlaySFX(AudioConfig.Instance.registerVO.Get(Voice.Anyone), 1);
		}

		void Start()
		{
			// Sets the button before any edit. For example, empty text has length 0 and leaves
			// submit disabled.
			OnValueChanged();
		}

		public void OnValueChanged()
		{
			if (input == null)
				return;

			bool isValid = (input.text.Length == MIN_LENGTH);
			if (btnSubmit != null)
				btnSubmit.interactable = isValid;

		}

		public void OnBtnSubmit()
		{
			if (input == null)
				return;

			Debug.Log("input " + input.text);

			LanteviaSDK.RegisterPlayer(input.text, false, RegisterPlayerCB);

			if (OnWait != null)
				OnWait(true);
		}

		public void RegisterPlayerCB(ResponseType e)
		{
			if (OnWait != null)
				OnWait(false);

			if (OnDone != null)
				OnDone(e);
		}
	}
}
