using UnityEngine;
using System;
using Lantevia;
using UnityEngine.UI;

namespace Torrobex.Lantevia
{
	public class UILanteviaSubscribe : MonoBehaviour
	{
		public event Action<ResponseType> OnDone;
		public event Action<bool>	OnWait;

		[SerializeField] private InputField redeemCodeField;
		[SerializeField, Tooltip("Disable button if redeem field is empty")]
		private Button redeemCodeBtn;
		[SerializeField] private Text errorMsgText;

		[Space(10)]
		public string locRedeemCodeInvalidCode = "Invalid code.";
		public string locRedeemCodeInvalidTelco = "Telco not supported.";
		public string locRedeemCodeInvalidParam = "Invalid parameter.";
		public string locRedeemCodePromoExpired = "Code expired";
		public string locRedeemCodeUnsupported = "Unsupported response.";

		[Space(5)]
		public string locInAppSubError = "Subscription failed. Try again.";

		void OnEnable()
		{
			UpdateErrorText(string.Empty);

			// VO
			AudioHelper.PlaySFX(AudioConfig.Instance.subscribeVO.Get(Voice.Anyone), 1f);

			// disable redeem cod button... see comment at OnRedeemCodeFieldValueChanged()
			OnRedeemCodeFieldValueChanged();
		}

		public void OnBtnSubmit()
		{
			// this line is calling singleton named "LanteviaSDK", and calling its static method "QuerySubscribed()"
			LanteviaSDK.QuerySubscribed(QuerySubscribedCB); 
			if (OnWait != null) OnWait(true);
		}

		public void OnBtnInAppSub()
		{
			LanteviaSDK.InAppSub(InAppSubCB);
			if (OnWait != null) OnWait(true);
		}

		public void OnBtnRedeemCode()
		{
			if (redeemCodeField == null) return;

			if (errorMsgText != null) errorMsgText.gameObject.SetActive(false);

			LanteviaSDK.QueryPromoCode(redeemCodeField.text, QueryPromoCodeCB);
			if (OnWait != null) OnWait(true);
		}

		///
		/// This is a callback, when you call LanteviaSDK.*, whatever you provided as an argument will be called back after LanteviaSDK is done contacting Lantevia servers
		/// Usually, you should never edit a callback, BUT you can edit/add what you do at the callback class itself
		public void QuerySubscribedCB(ResponseType e)
		{
			if (OnWait != null) OnWait(false);
			if (OnDone != null) OnDone(e);
		}

		public void InAppSubCB(ResponseType e)
		{
			if (OnWait != null) OnWait(false);

			if (e == ResponseType.InAppSubSuccess)
			{
				OnBtnSubmit();
			}
			else
			{
				UpdateErrorText(locInAppSubError);
			}
		}

		public void QueryPromoCodeCB(ResponseType e)
		{
			if (OnWait != null) OnWait(false);
			Debug.Log("subscribe callback " + e);
			switch (e)
			{
			case ResponseType.RedeemSuccess:
				if (OnDone != null) OnDone(ResponseType.Success);
				break;
			case ResponseType.RedeemInvalidCode:
				UpdateErrorText(locRedeemCodeInvalidCode);
				break;
			case ResponseType.RedeemInvalidTelco:
				UpdateErrorText(locRedeemCodeInvalidTelco);
				break;
			case ResponseType.RedeemInvalidParam:
				UpdateErrorText(locRedeemCodeInvalidParam);
				break;
			case ResponseType.RedeemPromoExpired:
				UpdateErrorText(locRedeemCodePromoExpired);
				break;
			default:
				UpdateErrorText(locRedeemCodeUnsupported);
				break;
			}
		}

		public void OnRedeemCodeFieldValueChanged()
		{
			// because of a bug in some devices, redeem code button shouldn't be always displayed

			if (redeemCodeBtn == null) return;
			if (redeemCodeField == null) return;
			
			redeemCodeBtn.interactable = redeemCodeField.text.Length > 0;
		}

		void UpdateErrorText(string text)
		{
			if (errorMsgText == null) return;

			errorMsgText.text = text;
			errorMsgText.gameObject.SetActive(true);
			
			if (redeemCodeField != null) redeemCodeField.text = string.Empty;
		}
	}
}
