/*
 * Drives the game's screens from one MonoBehaviour published in Instance. Start sets up the UI,
 * starts loading the UI list, initialises LanteviaSDK with itself as restarter and opens the
 * category screen. From there OpenCard unlocks a category for gems or opens the mock ad, and
 * StartGame opens the party or solo game screen. FinishGame closes it and shows the mystery box or
 * the score, then returns to the categories. isSolo records the mode the categories screen was
 * last opened in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Torrobex.Game;
using Torrobex.Lantevia;

public class GameMgr : MonoBehaviour, IRestarter {
	public static GameMgr Instance;

	private UICategory uiCategory;
	private bool isSolo = false;
	private bool hasBox = false;

	#region Built-in Methods

	private void Awake () {
		Instance = this;
	}

	private void Start () {
		UIMgr.InitCurrentScene ();
		StartCoroutine (UIListConfig.Instance.LoadAsyncCR ());
		LanteviaSDK.Init (this);
		OpenCategories (true);
	}

	#endregion

	#region Custom Methods

	public void Restart () {
		// Reloading the active scene builds it again, so Awake and Start run anew; LanteviaSDK
		// calls this through IRestarter.
		SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
	}

	public void OpenCategories (bool isMultiplayer) {
		CloseGame ();
		isSolo = !isMultiplayer;
		if (uiCategory != null && !uiCategory.gameObject.activeSelf) {
			uiCategory.gameObject.SetActive (true);
		}
		uiCategory = UIMgr.Open ("UICategory").GetComponent<UICategory> ();
		uiCategory.Init (isMultiplayer);
	}

	public void ToggleUICategory (bool show) {
		// Hiding only deactivates the screen. Showing reopens it through OpenCategories, in the
		// current mode, when it was never opened or UIMgr no longer has it open.
		if (show && (uiCategory == null || !UIMgr.IsOpen ("UICategory"))) {
			OpenCategories (!isSolo);
			return;
		}
		if (uiCategory != null) {
			uiCategory.gameObject.SetActive (show);
		}
	}

	public void SetModeTab (bool isSolo) {
		this.isSolo = isSolo;
	}

	public void OpenRegGate () {
		if (PlayerData.HasPassedGate ("UILantevia") && LanteviaSDK.IsSubscribed ()) {
			return;
		}
		Canvas c = UIMgr.Open ("UILantevia");
		if (c != null) {
			c.GetComponent<UILantevia> ().OnExit += () => {
				PlayerData.PassGate ("UILantevia");
				RefreshCategoryGemsButton ();
			};
		}
	}

	public void OpenCard (Category c) {
		// Featured categories, categories unlocked in the asset and categories bought earlier
		// (matched by name) are free to play; any other category asks for its price in gems.
		bool locked = !c.isFeatured && !c.isUnlocked && !PlayerData.HasCategory (c);
		if (!locked) {
			UIMgr.Open ("UIMockAd").GetComponent<UIMockAd> ().Init (c);
			return;
		}
		UIMsgBoxYesNo.Param p = new UIMsgBoxYesNo.Param ();
		p.message = "Unlock " + c.name + " for " + c.price + " " + GameConfig.Instance.currencyLabelPlural + "?";
		p.onYes = () => {
			// The gem check runs when the player answers Yes, not before the prompt. After a
			// purchase the category screen is built again, so the card shows as unlocked.
			if (PlayerData.GetGems () < c.price) {
				UIMsgBoxOK.Open ("Not enough " + GameConfig.Instance.currencyLabelPlural + " to unlock " + c.name + ".");
				return;
			}
			PlayerData.IncGems (-c.price);
			PlayerData.OwnCategory (c);
			if (uiCategory != null) {
				uiCategory.Init (!isSolo);
			}
		};
		UIMgr.MsgBoxYesNo (p);
	}

	public void StartGame (Category c) {
		GuessMgr.Instance.SetCategory (c);
		if (UIMgr.IsOpen ("UIMockAd")) {
			UIMgr.CloseImmediate ("UIMockAd");
		}
		ToggleUICategory (false);
		if (isSolo) {
			UIMgr.Open ("UIGameSolo").GetComponent<UIGameSolo> ().StartGame ();
		}
		else {
			UIMgr.Open ("UIGame").GetComponent<UIGame> ().StartGame ();
		}
	}

	public void FinishGame (bool gotBox) {
		CloseGame ();
		if (gotBox) {
			// hasBox stays set until ResetBox is called.
			hasBox = true;
			UIMgr.Open ("UIMysteryBox");
			return;
		}
		AudioHelper.ToggleResultsBGM (true);
		// The results music plays while the score box is open and stops when the box is dismissed,
		// before the categories reopen in the same mode.
		UIMsgBoxOK.Open ("Score: " + GuessMgr.Instance.GetScore (), "Time's up!", UIMsgBoxOK.Type.Message, () => {
			AudioHelper.ToggleResultsBGM (false);
			OpenCategories (!isSolo);
		});
	}

	public bool HasBox () {
		return hasBox;
	}

	public void ResetBox () {
		hasBox = false;
	}

	public void RefreshCategoryGemsButton () {
		if (uiCategory != null) {
			uiCategory.UpdateGemBtn ();
		}
	}

	public void PlayIntroMovie (bool isParty) {
		Handheld.PlayFullScreenMovie (isParty ? GameConfig.Instance.partyIntroMovie : GameConfig.Instance.soloIntroMovie);
	}

	private void CloseGame () {
		AudioHelper.ToggleTimeLowLoop (false);
		if (UIMgr.IsOpen ("UIGame")) {
			UIMgr.CloseImmediate ("UIGame");
		}
		if (UIMgr.IsOpen ("UIGameSolo")) {
			UIMgr.CloseImmediate ("UIGameSolo");
		}
	}

	#endregion
}
