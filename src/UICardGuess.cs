/*
 * Shows a solo guess and a box icon on a card. Enabling the card plays CardIn, whose end raises
 * onCardIn, and OnFinish sets the Finish trigger on its Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

public class UICardGuess : MonoBehaviour {
	public VoidDelegate onCardIn;

	[SerializeField] private Text textGuess;
	[SerializeField] private GameObject boxIcon;

	private void OnEnable () {
		GetAnimator ().Play ("CardIn");
	}

	public void Init (GuessSoloItem item, bool hasBox) {
		textGuess.text = item.guess;
		boxIcon.SetActive (hasBox);
	}

	public Animator GetAnimator () {
		return GetComponent<Animator> ();
	}

	// animation event at the end of CardIn
	public void OnCardIn () {
		if (onCardIn != null) {
			onCardIn ();
		}
	}

	public void OnFinish () {
		GetAnimator ().SetTrigger ("Finish");
	}
}
