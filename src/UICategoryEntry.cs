/*
 * Shows one category's name and icon as a list item; picking it plays a click and asks GameMgr to
 * open the category Fill last stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICategoryEntry : MonoBehaviour {
	[SerializeField] private Text title;
	[SerializeField] private Image icon;

	private Category thisCategory;

	public void Fill (Category category) {
		if (category == null) {
			return;
		}
		if (title == null 
			|| icon == null) {
			return;
		}

		thisCategory = category;

		title.text = category.name;
		icon.sprite = category.icon;
	}

	public void OnPick () {
		AudioHelper.PlayClickSFX ();
		GameMgr.Instance.OpenCard (thisCategory);
	}
}
