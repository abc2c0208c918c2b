/*
 * Builds a debug panel that, on each enable, replaces its screen buttons with one button for every
 * usable path in UIListConfig, labels it with the path's last segment and opens that screen
 * through UIMgr on click. The other public handlers pass gem and gate changes straight to
 * PlayerData, or open the mystery box screen with or without a debug flag and then hide the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Torrobex.Game;

public class UICheat : MonoBehaviour
{
    [SerializeField] private Button buttonPrefab;
    [SerializeField] private Transform buttonsParent;

    private void OnEnable()
    {
        PopulateUI();
    }

    private void Update()
    {
    }

    private void PopulateUI()
    {
        // A missing prefab, parent or config leaves the panel without screen buttons and raises no
        // error.
        if (buttonPrefab == null)
            return;

        if (buttonsParent == null)
            return;

        var listConfig = UIListConfig.Instance;
        if (listConfig == null)
            return;

        foreach (Transform child in buttonsParent)
            Destroy(child.gameObject);

        foreach (var path in listConfig.paths)
        {
            if (string.IsNullOrEmpty(path))
                continue;

            // A path such as "Screens/UIShop" gives "UIShop"; a path ending in a separator gives
            // an empty name and is skipped.
            var uiName = System.IO.Path.GetFileName(path);
            if (string.IsNullOrEmpty(uiName))
                continue;

            var buttonObj = GameObject.Instantiate(buttonPrefab.gameObject);
            buttonObj.transform.SetParent(buttonsParent);
            // Resets the scale because SetParent keeps world position and can alter it.
            buttonObj.transform.localScale = Vector3.one;
            buttonObj.name = "OpenUI" + uiName;
            buttonObj.SetActive(true);

            var buttonText = buttonObj.GetComponentInChildren<Text>();
            if (buttonText != null)
                buttonText.text = "Open " + uiName;

            var button = buttonObj.GetComponent<Button>();
            if (button != null)
            {
                // uiName is declared inside the loop, so each listener keeps its own screen name.
                button.onClick.AddListener(() =>
                {
                    OnUIClick(uiName);
                });
            }
        }
    }

    public void OnUIClick(string uiName)
    {
        UIMgr.Open(uiName);
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void OnIncGems(int val)
    {
        PlayerData.IncGems(val);
    }

    public void OnResetGems()
    {
        PlayerData.ResetGems();
    }

    public void OnResetGates()
    {
        PlayerData.ResetGates();
    }

    public void OnShowMbox()
    {
        UIMgr.Open("UIMysteryBox");

        GameMgr.Instance.ToggleUICategory(false);

        OnClose();
    }

    public void OnShowMboxReal()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // The flag reaches UIMysteryBox through the open parameters; OnShowMbox opens it without
        // any.
        dict["isRealDebug"] = true;

        UIMgr.Open("UIMysteryBox", dict);

        GameMgr.Instance.ToggleUICategory(false);

        OnClose();
    }
}
