/*
 * Mirrors the player's gem count into this object's Text, refreshing on enable and on each
 * PlayerData change, and fires the Animator's Changed trigger on every refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILabelGem : MonoBehaviour {

    Text text;
    Animator animator;
    string cachedStr = string.Empty;

    void Awake(){
        animator = GetComponent<Animator> ();
    }

    void OnEnable () {
        text = GetComponent<Text>();
        OnDataChanged();

        PlayerData.onChanged += OnDataChanged;
    }

    void OnDisable () {
        PlayerData.onChanged -= OnDataChanged;
    }

    void OnDataChanged()
    {
        string s = PlayerData.GetGems().ToString();

        if (s != cachedStr) {
            text.text = s;
            cachedStr = s;
        }

        // Fires even when the count didn't change, including the first refresh from OnEnable.
        if (animator != null) {
            animator.SetTrigger ("Changed");
        }
    }
}
