/*
 * Shows the gems waiting in SDK notifications and grants them on confirm. OnEnable totals the
 * notification quantities into newGems and labels them. OnConfirm adds that total to the player,
 * marks the notifications read, saves, closes the dialog and asks GameMgr to refresh the category
 * screen's gem button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;
using Torrobex.Lantevia;

public class UIClaimGems : MonoBehaviour {
	#region Serialized Fields

	[SerializeField] private Text gemAmtLabel;

	#endregion

	#region Non-serialized Fields

	private int newGems;
	private Animator animator;

	#endregion

	#region Event Handlers

	public void OnConfirm () {
		GiveGems ();
		UIMgr.Close ("UIClaimGems");
		GameMgr.Instance.RefreshCategoryGemsButton ();
	}

	#endregion

	#region Built-in Methods

	private void OnEnable () {
		animator = GetComponent<Animator> ();
		CheckGems ();
	}

	#endregion

	#region Custom Methods

	private void CheckGems () {
		List<Notification> notifs = LanteviaSDK.GetNotifs ();
		// A null list leaves newGems and the label as they were.
		if (notifs == null) {
			return;
		}

		newGems = 0;
		for (int i = 0; i < notifs.Count; i++) {
			if (notifs [i] == null) {
				continue;
			}
			// Unlike the category screen's count, zero and negative quantities are added as they
			// are.
			newGems += notifs [i].attachment_quantity;
			Debug.LogFormat ("{0}:{1}", 
				notifs [i].attachment_code,
				notifs [i].attachment_quantity);
		}
		UpdateLabel ();
	}

	private void GiveGems () {
		PlayerData.IncGems (newGems);

		LanteviaSDK.MarkNotifsRead ();
		LanteviaSDK.Save ();
		newGems = 0;
	}

	private void UpdateLabel () {
		if (gemAmtLabel == null) {
			return;
		}

		GameConfig gameConfig = GameConfig.Instance;
		if (gameConfig == null) {
			return;
		}

		// Only amounts above 1 take the plural label, so 0 and 1 both use the single form.
		gemAmtLabel.text = newGems + " " 
			+ (newGems > 1 ? gameConfig.currencyLabelPlural : gameConfig.currencyLabelSingle);
	}


	#endregion
}
