/*
 * Holds a category and, when dismissed, starts a game for it if one was set, then hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMockAd : MonoBehaviour
{
	private Category forCategory;

	public void Init(Category c){
		forCategory = c;
	}

	#region button callbacks
	public void OnDismiss()
	{
		if (forCategory != null) {
			GameMgr.Instance.StartGame(forCategory);
		}
		gameObject.SetActive(false);
	}
	#endregion

}
