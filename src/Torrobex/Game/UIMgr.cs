/*
 * Static registry of the open UI canvases that controls their draw order, visibility and input
 * focus. OpenInternal either raises an already-open canvas to the top or instantiates its prefab
 * from UIListConfig with a sorting order one above the highest. Closing only clears the Animator's
 * Open bool, and the canvas stays listed until UIHelper calls Remove once the close animation
 * ends. After each change, SetTopInteractable sorts the list ascending by sortingOrder, hides the
 * canvases beneath the topmost full-screen UI and makes only the top order interactable. Message
 * boxes always get a fresh instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Game
{
    public static class UIMgr
    {
        /// <summary>
        /// Canvases of open UIs; after SortActiveSet the last element is the topmost. Destroyed
        /// objects compare equal to null in Unity, which is why most loops skip null entries.
        /// </summary>
        static List<Canvas> activeSet = new List<Canvas> ();
        /// <summary>
        /// Recomputed on each pass of CheckForFullScreen.
        /// </summary>
        static bool hasFullScreenActive = false;
        public static bool HasFullScreenActive
        {
            get
            {
                return hasFullScreenActive;
            }
        }

        /// <summary>
        /// Raised once per open call, for new and reused canvases alike; the argument is null when
        /// the prefab has no Canvas.
        /// </summary>
        static Action<Canvas> onUIOpen;
        public static event Action<Canvas> OnUIOpen
        {
            add
            {
                onUIOpen += value;
            }
            remove
            {
                onUIOpen -= value;
            }
        }

        public static void Clear ()
        {
            activeSet.Clear ();
        }

        /// <summary>
        /// Drops tracking first, then destroys every active object tagged UI; Destroy takes effect
        /// at the end of the frame.
        /// </summary>
        public static void InitCurrentScene()
        {
            Clear();

            var list = GameObject.FindGameObjectsWithTag("UI");
            foreach (var ui in list)
            {
                GameObject.Destroy(ui);
            }
        }

        public static int GetActiveUICount()
        {
            return activeSet.Count;
        }

        public static Canvas Open (string name)
        {
            return OpenInternal (name, false, null);
        }

        public static Canvas Open (string name, Dictionary<string, object> payload)
        {
            return OpenInternal (name, false, payload);
        }

        static Canvas OpenInternal (string name, bool createNew, Dictionary<string, object> payload)
        {
            // Get top most UI layer and add UI w/ valute +1 than Top UI;
            int layerValue = GetTopLayerValue () + 1;

            bool found = false;

            Canvas ui = null;
            // Reuse path, skipped when createNew is set so duplicates can stack: an open canvas
            // with the same name moves to layerValue. With orders 1 and 2 open, reopening the
            // order-1 UI moves it to 3; with nothing open, layerValue is 1 because
            // GetTopLayerValue starts at 0.
            if (!createNew)
            {
                foreach (var c in activeSet)
                {
                    if (Util.StringCompare (c.name, name, false) != 0)
                    {
                        continue;
                    }

                    SetSortingOrder (c, layerValue);
                    found = true;
                    ui = c;
                    break;
                }
            }
            if (!found)
            {
                // The requested name must match a prefab name known to UIListConfig.
                GameObject g = UIListConfig.GetUI (name);
                if (g == null)
                {
                    Debug.LogWarningFormat ("Cannot find ui: " + name);
                    return null;
                }

                GameObject newUI = GameObject.Instantiate (g);

                if (newUI == null)
                {
                    return null;
                }

                // Instantiate appends "(Clone)"; stripping it keeps the instance name equal to the
                // requested name for later lookups and for UIHelper's name-based calls.
                newUI.name = newUI.name.Replace ("(Clone)", string.Empty);
                newUI.SetActive (true);

                ui = newUI.GetComponent<Canvas> ();
                if (ui != null)
                {
                    // Disabled at creation; CheckForFullScreen, run through SetTopInteractable,
                    // and UIHelper's coroutine can enable it again.
                    ui.enabled = false;
                    SetSortingOrder (ui, layerValue);
                    activeSet.Add (ui);
                }

                Animator animator = newUI.GetComponent<Animator> ();
                if (animator != null)
                {
                    // Starts the open animation; UIHelper reports the states the animator then
                    // enters.
                    animator.SetBool ("Open", true);
                }

                UIHelper uiHelper = newUI.GetComponent<UIHelper> ();
                if (uiHelper != null)
                {
                    uiHelper.SetPayload (payload);
                    uiHelper.OnOpening ();
                }

                CanvasGroup cg = newUI.GetComponent<CanvasGroup> ();
                if (cg != null)
                {
                    // Set non-interactable so SetTopInteractable sees a change and sends
                    // OnGainFocus to the new UI.
                    cg.interactable = false;
                }
            }

            // Runs on both paths, since a reused canvas has also changed order.
            SetTopInteractable ();

            // Notify
            if (onUIOpen != null)
            {
                onUIOpen (ui);
            }

            return ui;
        }

        public static void CloseAll (string[] exclude = null)
        {
            // Only starts the close animations; canvases stay in activeSet until UIHelper calls
            // Remove, and no SetTopInteractable runs here. Excluded names are matched exactly with
            // ==, not with the StringCompare used by the other lookups.
            foreach (var c in activeSet)
            {
                if (c == null)
                {
                    continue;
                }

                bool skip = false;
                if (exclude != null)
                {
                    foreach (var e in exclude)
                    {
                        if (c.name == e)
                        {
                            skip = true;
                            break;
                        }
                    }
                }
                if (skip)
                {
                    continue;
                }

                Animator animator = c.GetComponent<Animator> ();
                if (animator != null)
                {
                    animator.SetBool ("Open", false);
                }
                UIHelper uiHelper = c.GetComponent<UIHelper> ();
                if (uiHelper != null)
                {
                    uiHelper.OnClosing ();
                }
            }
        }

        public static void Close (string name)
        {
            var c = GetFromActive (name);

            if (c != null)
            {
                // Clearing Open starts the close animation; the entry stays listed, so focus and
                // full-screen hiding change only when UIHelper calls Remove at its end.
                Animator animator = c.GetComponent<Animator> ();
                if (animator != null)
                {
                    animator.SetBool ("Open", false);
                }
                UIHelper uiHelper = c.GetComponent<UIHelper> ();
                if (uiHelper != null)
                {
                    uiHelper.OnClosing ();
                }
            }
            else
            {
                Debug.LogWarningFormat ("UIMgr.Close: UI " + name + " is not open.");
            }

            // Runs even when no canvas was found.
            SetTopInteractable ();
        }

        public static void CloseImmediate (string name)
        {
            var c = GetFromActive (name);

            if (c != null)
            {
                // Skips the animation and the UIHelper messages: the entry is dropped now and the
                // object is destroyed at the end of the frame.
                activeSet.Remove (c);
                GameObject.Destroy (c.gameObject);
            }
            else
            {
                Debug.LogWarningFormat ("UIMgr.Close: UI " + name + " is not open.");
            }

            SetTopInteractable ();
        }

        /// <summary>
        /// Called by UIHelper when the animator reaches Close; removes only the list entry and
        /// leaves destroying the object to the caller.
        /// </summary>
        public static void Remove (string name)
        {
            var c = GetFromActive (name);
            if (c != null)
            {
                activeSet.Remove (c);
            }

            SetTopInteractable ();
        }

        public static void SortActiveSet ()
        {
            // Sorts ascending by sortingOrder, so index 0 is the bottom and the last index is the
            // top; List.Sort is not stable, so canvases with equal orders can swap places.
            activeSet.Sort (
                (Canvas a, Canvas b) =>
            {
                if (a.sortingOrder == b.sortingOrder)
                {
                    return 0;
                }
                else if (a.sortingOrder < b.sortingOrder)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            );
        }

        /// <summary>
        /// Walks from the top down: every canvas down to and including the first full-screen one is
        /// enabled, and all below it are disabled. Orders 1 (full), 2, 3 (full), 4 leave 4 and 3
        /// shown, hide 2 and 1, and set HasFullScreenActive. It depends on the list already being
        /// sorted.
        /// </summary>
        public static void CheckForFullScreen ()
        {
            // With no active UI it returns before resetting hasFullScreenActive.
            if (activeSet.Count <= 0)
            {
                return;
            }

            int lastIdx = activeSet.Count - 1;
            bool encounteredFullScreen = false;
            hasFullScreenActive = false;

            for (int i = lastIdx; i >= 0; --i)
            {
                Canvas c = activeSet[i];
                if (c == null)
                {
                    continue;
                }
                UIHelper uiHelper = c.GetComponent<UIHelper> ();
                if (uiHelper == null)
                {
                    // Canvases without UIHelper are neither toggled nor counted as full screen.
                    continue;
                }

                ToggleUI (c, !encounteredFullScreen);

                if (uiHelper.IsFullScreen ())
                {
                    encounteredFullScreen = true;
                    hasFullScreenActive = true;
                }
            }
        }

        /// <summary>
        /// Every canvas whose order equals the top value becomes interactable, so tied orders share
        /// focus; OnGainFocus and OnLoseFocus go only to canvases whose state actually changed.
        /// </summary>
        public static void SetTopInteractable ()
        {
            SortActiveSet ();
            CheckForFullScreen ();

            // Full-screen hiding does not affect which canvas gets focus; only the sorting order
            // does.
            int layerValue = GetTopLayerValue ();

            foreach (var c in activeSet)
            {
                CanvasGroup cg = c.GetComponent<CanvasGroup> ();
                if (cg == null)
                {
                    continue;
                }
                bool was = cg.interactable;
                bool isNow = c.sortingOrder == layerValue;
                cg.interactable = isNow;
                if (was != isNow)
                {
                    if (isNow)
                    {
                        cg.gameObject.SendMessage ("OnGainFocus", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        cg.gameObject.SendMessage ("OnLoseFocus", SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        /// <summary>
        /// Starts at 0, so an empty list and negative orders both yield 0.
        /// </summary>
        static int GetTopLayerValue ()
        {
            int topLayerValue = 0;
            foreach (var c in activeSet)
            {
                if (c == null)
                {
                    continue;
                }
                if (c.sortingOrder > topLayerValue)
                {
                    topLayerValue = c.sortingOrder;
                }
            }
            return topLayerValue;
        }

        /// <summary>
        /// Returns the first match in list order; when several canvases share a name, as with
        /// message boxes opened with createNew, that is the lowest one after sorting.
        /// </summary>
        static Canvas GetFromActive (string name)
        {
            foreach (var c in activeSet)
            {
                if (c == null)
                {
                    continue;
                }
                if (Util.StringCompare (c.name, name, false) == 0)
                {
                    return c;
                }
            }
            return null;
        }

        public static bool IsOpen (string name)
        {
            return GetFromActive (name) != null;
        }

        /// <summary>
        /// Compares the named canvas's order with the highest order. A name that is not in the list
        /// keeps 0, so it counts as top whenever no canvas has a positive order, for example when
        /// the list is empty. With several matches, the last in list order is used.
        /// </summary>
        public static bool IsTopLayerUI (string name)
        {
            int topLayerValue = 0;
            int thisLayerValue = 0;
            foreach (var c in activeSet)
            {
                if (c == null)
                {
                    continue;
                }

                if (Util.StringCompare (c.name, name, false) == 0)
                {
                    thisLayerValue = c.sortingOrder;
                }

                if (c.sortingOrder > topLayerValue)
                {
                    topLayerValue = c.sortingOrder;
                }
            }
            return (thisLayerValue == topLayerValue);
        }
        
        /// <summary>
        /// createNew always stacks a new box, even when one is already open; the text and callback
        /// are set after OpenInternal, so OnUIOpening has already been sent by then.
        /// </summary>
        public static Canvas MsgBoxOK (UIMsgBoxOK.Param p)
        {
            Canvas c = OpenInternal ("UIMsgBoxOK", true, null);
            if (c == null)
            {
                return c;
            }

            UIMsgBoxOK uiMsgBoxOK = c.GetComponent<UIMsgBoxOK> ();
            if (uiMsgBoxOK != null)
            {
                uiMsgBoxOK.Set (p);
            }
            return c;
        }

        public static Canvas MsgBoxYesNo (UIMsgBoxYesNo.Param p)
        {
            Canvas c = OpenInternal ("UIMsgBoxYesNo", true, null);
            if (c == null)
            {
                return c;
            }

            UIMsgBoxYesNo uiMsgBoxYesNo = c.GetComponent<UIMsgBoxYesNo> ();
            if (uiMsgBoxYesNo != null)
            {
                uiMsgBoxYesNo.Set (p);
            }
            return c;
        }
        
        // This is used when the UI Camera is off (such as during MsgBoxOK) to temporarily turn off the background UI
        public static void HideAllActive ()
        {
            foreach (var ui in activeSet)
            {
                ToggleUI (ui, false);
            }
        }
        
        /// <summary>
        /// Enables every active canvas regardless of full-screen state; the next SetTopInteractable
        /// hides those below a full-screen UI again.
        /// </summary>
        public static void ShowAllActive ()
        {
            foreach (var ui in activeSet)
            {
                ToggleUI (ui, true);
            }
        }
        
        /// <summary>
        /// Applies the order to the canvas and to every SpriteRenderer beneath it, inactive ones
        /// included, so those sprites sort together with their canvas.
        /// </summary>
        static void SetSortingOrder (Canvas c, int order)
        {
            if (c == null)
            {
                return;
            }

            // Update canvas order
            c.sortingOrder = order;

            // Update sprite order
            var sprites = c.GetComponentsInChildren<SpriteRenderer> (true);
            foreach (var sprite in sprites)
            {
                if (sprite == null)
                {
                    continue;
                }
                sprite.sortingOrder = order;
            }
        }
        
        static void ToggleUI (Canvas c, bool isActive)
        {
            if (c == null)
            {
                return;
            }
            
            c.enabled = isActive;
            
            // Special hacks
            Transform p = c.transform;
            
            // Find with a plain name looks only at direct children; these two named children, when
            // present, are switched along with the canvas.
            Transform t = p.Find ("UIBGProcedural1");
            if (t != null)
            {
                t.gameObject.SetActive (isActive);
            }
            
            t = p.Find ("Earth");
            if (t != null)
            {
                t.gameObject.SetActive (isActive);
            }
        }
    }
}
