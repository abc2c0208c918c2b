/*
 * Builds the category selection screen. Init clears the featured, unlocked and locked lists. It
 * then merges the local categories (when enabled) with the remote ones for party or solo mode, and
 * places one entry per category into one of those lists. The tab handlers switch modes by calling
 * Init again, and isMultiplayerTab makes a tap on the tab already shown do nothing. At the end
 * Init refreshes the claim-gems button, whose count is the sum of positive attachment quantities
 * in the SDK notifications, and shows the store button only when in-app subscriptions are
 * supported.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;
using Torrobex.Lantevia;
using UnityEngine.Purchasing;

public class UICategory : MonoBehaviour {
	#region Serialized Fields

	[SerializeField] private UICategoryEntry entryPrefab;

	// group of Category instances
	//
	[Header("Scroll Views")]
	[SerializeField] private ScrollRect parentVerticalScrollRect;
	[Space(10)]
	[SerializeField] private RectTransform featuredSVParent;
	[SerializeField] private RectTransform unlockedSVParent;
	[SerializeField] private RectTransform lockedSVParent;

	// tab buttons
	//
	[Header("Tabs")]
	[SerializeField] private RectTransform partyBtnActive;
	[SerializeField] private RectTransform partyBtnInactive;
	[Space(10)]
	[SerializeField] private RectTransform soloBtnActive;
	[SerializeField] private RectTransform soloBtnInactive;

	// claim gems button
	[Space(10)]
	[SerializeField] private Button claimGemsBtn;
	[SerializeField] private Text claimGemsBtnText;

	// store button
	[Space(10)]
	[SerializeField] private Button storeBtn;

	#endregion

	#region Non-serialized Fields

	/// <summary>
	/// Both lists are rebuilt on every Init, so changes to them never reach CategoriesConfig's own
	/// lists.
	/// </summary>
	private List<Category> categoriesCopy;
	private List<CategorySolo> categoriesCopySolo;

	/// <summary>
	/// The mode Init last finished building; the tab handlers compare against it. It keeps its old
	/// value when Init returns early.
	/// </summary>
	private bool isMultiplayerTab = true;

	#endregion

	#region Built-in Methods

	private void OnEnable () {
		if (!AudioHelper.IsTitleCategoryBGMPlaying) {
			AudioHelper.ToggleTitleCategoryBGM (true);
		}
	}

	#endregion

	#region Custom Methods

	public void Init (bool isMultiplayer = true) {
		// Without the prefab or the unlocked list nothing can be built, so the old entries stay on
		// screen untouched.
		if ((entryPrefab == null)
		    || (unlockedSVParent == null)
				) {
			return;
		}

		RectTransform svParent = null;
		// Clears the featured, unlocked and locked lists in turn, skipping any that is unassigned,
		// so a rebuild never stacks new entries on old ones.
		for (int j = 0; j < 3; j++) {
			if (j == 0) {
				svParent = featuredSVParent;
			}
			else if (j == 1) {
				svParent = unlockedSVParent;
			}
			else {
				svParent = lockedSVParent;
			}

			if (svParent == null) {
				continue;
			}

			// clear children
			//
			foreach (Transform child in svParent) {
				// Unity's Destroy takes effect at the end of the frame, so the old entries are
				// still children while the new ones are added.
				Destroy (child.gameObject);
			}
		}

		// setup categories
		categoriesCopy = new List<Category> ();
		// Local categories are added first, so they come before remote ones in every list.
		if (CategoriesConfig.Instance.enableLocalCategories) {
			categoriesCopy.AddRange (CategoriesConfig.Instance.categories);
		}

		// remote categories plus local categories
		categoriesCopy.AddRange (CategoriesConfig.remoteCategories);

		// setup solo categories
		categoriesCopySolo = new List<CategorySolo> ();
		if (CategoriesConfig.Instance.enableLocalCategoriesSolo) {
			categoriesCopySolo.AddRange (CategoriesConfig.Instance.categoriesSolo);
		}

		// remote categories plus local categories (solo)
		categoriesCopySolo.AddRange (CategoriesConfig.remoteCategoriesSolo);

		// With no categories for the requested mode, Init stops here with the lists already
		// cleared and the tabs, scroll position and buttons unchanged.
		if (isMultiplayer && (categoriesCopy == null || categoriesCopy.Count <= 0)) {
			return;
		}
		if (!isMultiplayer && (categoriesCopySolo == null || categoriesCopySolo.Count <= 0)) {
			return;
		}

		List<Category> cList = null;
		if (isMultiplayer) {
			cList = categoriesCopy;
		}
		else {
			// Copies the solo entries into a List<Category> so one loop serves both modes; this
			// compiles because CategorySolo converts to Category.
			cList = new List<Category>();
			for (int i = 0; i < categoriesCopySolo.Count; i++) {
				cList.Add (categoriesCopySolo [i]);
			}
		}
			
		UICategoryEntry newEntry = null;
		Category newEntryCategory = null;
		for (int i = 0; i < cList.Count; i++) {
			newEntry = Instantiate (entryPrefab);
			if (newEntry == null) {
				continue;
			}
			newEntryCategory = cList [i];

			// Featured wins: a category flagged both featured and unlocked goes only to the
			// featured list. Any other category is unlocked when its flag is set or the player
			// owns it, and locked otherwise.
			if (newEntryCategory.isFeatured) {
				newEntry.transform.SetParent (featuredSVParent.transform, false);
			}
			else if (newEntryCategory.isUnlocked || PlayerData.HasCategory (newEntryCategory)) {
				newEntry.transform.SetParent (unlockedSVParent.transform, false);
			}
			else {
				newEntry.transform.SetParent (lockedSVParent.transform, false);	// show in locked SV
			}
			newEntry.Fill (newEntryCategory);

			if (!newEntry.gameObject.activeSelf) {
				newEntry.gameObject.SetActive (true);
			}
		}

		isMultiplayerTab = isMultiplayer;

		// All four tab objects must be assigned; if any is missing, the scroll reset and button
		// refreshes below are skipped too.
		if (partyBtnActive == null 
			|| partyBtnInactive == null
			|| soloBtnActive == null
			|| soloBtnInactive == null
			) {
			return;
		}

		// One object of each pair is shown. In party mode that is the party active and solo
		// inactive objects.
		partyBtnActive.gameObject.SetActive (isMultiplayer);
		partyBtnInactive.gameObject.SetActive (!isMultiplayer);

		soloBtnActive.gameObject.SetActive (!isMultiplayer);
		soloBtnInactive.gameObject.SetActive (isMultiplayer);

		if (parentVerticalScrollRect != null) {
			// 1 is the top of a vertical ScrollRect, so a rebuilt list starts scrolled to the top.
			parentVerticalScrollRect.verticalNormalizedPosition = 1f;
		}

		UpdateGemBtn ();
		SetStoreBtn ();
	}

	#endregion

	#region Event Handlers

	public void OnHelpBtn () {
		GameMgr.Instance.PlayIntroMovie (true);
	}

	public void OnSettingsBtn () {
		UIMgr.Open ("UISettings");
	}
	public void OnStoreBtn () {
		UIMgr.Open("UIStore");
	}

	public void OnMultiplayerTab () {
		if (isMultiplayerTab) {
			return;
		}
		GameMgr.Instance.SetModeTab(false);
		AudioHelper.PlaySwitchModeSFX ();
		Init (true);
	}
	public void OnSinglePlayerTab () {
		if (!isMultiplayerTab) {
			return;
		}
		// Init below refreshes the gem button with the notifications held now; for subscribers,
		// SPCheckGemsCB refreshes it again once the query answers.
		if (LanteviaSDK.IsSubscribed ()) {
			LanteviaSDK.QuerySubscribed (SPCheckGemsCB);
		}
		GameMgr.Instance.SetModeTab(true);
		GameMgr.Instance.OpenRegGate ();
		AudioHelper.PlaySwitchModeSFX ();
		Init (false);
	}

	public void OnClaimGems () {
		UIMgr.Open ("UIClaimGems");
		// Runs right after the claim dialog opens and before anything is granted, so the unclaimed
		// total is still shown.
		UpdateGemBtn();
	}

	#endregion

	#region Callbacks

	/// <summary>
	/// The response type is ignored; the button is recounted whatever the result.
	/// </summary>
	private void SPCheckGemsCB (ResponseType rt) {
		UpdateGemBtn ();
	}

	#endregion


	#region Custom Methods

	public void UpdateGemBtn () {
		if (claimGemsBtn == null) {
			return;
		}

		// HasGems recounts the notifications on each call, once here for visibility and once for
		// the label.
		claimGemsBtn.gameObject.SetActive (HasGems () > 0);

		if (claimGemsBtnText == null) {
			return;
		}
		
		claimGemsBtnText.text = HasGems ().ToString ();
	}

	/// <summary>
	/// Sums attachment_quantity over the notifications, skipping null entries and quantities of
	/// zero or less; a null list gives 0. Example: quantities 5, 0, -2 and 3 give 8.
	/// </summary>
	private int HasGems () {
		int gems = 0;
		List<Notification> notifs = LanteviaSDK.GetNotifs ();
		if (notifs == null) {
			return gems;
		}

		for (int i = 0; i < notifs.Count; i++) {
			if (notifs [i] == null) {
				continue;
			}
			if (notifs [i].attachment_quantity > 0) {
				gems += notifs [i].attachment_quantity;
			}
		}
		return gems;
	}

	private void SetStoreBtn () {
		if (storeBtn == null) {
			return;
		}
		storeBtn.gameObject.SetActive (LanteviaSDK.SupportsInAppSub ());
	}

	private void PlayPartyVideo () {
		GameMgr.Instance.PlayIntroMovie (true);
	}
	private void PlaySoloVideo () {
		GameMgr.Instance.PlayIntroMovie (false);
	}

	#endregion
}
