/*
 * Panel for an OK message. It looks up its title and text as localization keys through I2LocUtil
 * and passes each OK press on to OnOK listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torrobex.Lantevia
{
	public class UILanteviaMsgOK : MonoBehaviour
	{
		public event Action OnOK;

		[SerializeField]
		Text textTitle;

		[SerializeField]
		Text textMsg;

		public void SetMessage(string title, string message)
		{
			if (textTitle != null)
				textTitle.text = I2LocUtil.Get(title);

			if (textMsg != null)
				textMsg.text = I2LocUtil.Get(message);
		}

		public void OnBtnOK()
		{
			if (OnOK != null)
				OnOK();
		}
	}
}
