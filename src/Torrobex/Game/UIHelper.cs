/*
 * Component for a UI prefab that follows the animator's base-layer state and turns state changes
 * into lifecycle messages for the UI's own scripts. UIMgr instantiates the prefab with its Canvas
 * disabled and the Animator bool "Open" set. Start then runs a coroutine that samples the state
 * every frame. On entering Open it sends OnUIOpen; on entering Close it sends OnUIClose and
 * unregisters the UI from UIMgr, and it destroys the object when Close follows Closing. The
 * remaining methods forward to UIMgr, SceneMgr and Application, so UI events can call them using
 * the object's own name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Torrobex.Game
{
    [RequireComponent (typeof (Animator))]
    [RequireComponent (typeof (CanvasGroup))]

    public class UIHelper : MonoBehaviour
    {
        /// <summary>
        /// Read by UIMgr.CheckForFullScreen, where a full-screen UI hides every canvas below it;
        /// OnClosing clears it so lower UIs reappear as soon as closing starts.
        /// </summary>
        public bool isFullScreen;
        /// <summary>
        /// Set by UIMgr only when it instantiates the prefab; reopening an instance that is already
        /// in the active list keeps the old payload.
        /// </summary>
        private Dictionary<string, object> payload = null;
        /// <summary>
        /// Hashes of animator state short names, compared against shortNameHash; the animator's
        /// states must carry exactly these names for the messages to fire.
        /// </summary>
        private static int OPEN    = Animator.StringToHash ("Open");
        private static int OPENING = Animator.StringToHash ("Opening");
        private static int CLOSE   = Animator.StringToHash ("Close");
        private static int CLOSING = Animator.StringToHash ("Closing");

        private Animator animator;

        /// <summary>
        /// Last sampled state hashes; both keep the int default until the coroutine's first sample,
        /// so the Is* queries reflect the animator only from then on.
        /// </summary>
        private int currHash;
        private int prevHash;

        void Start ()
        {
            // Camera-space and world-space canvases need a camera; Camera.main is the camera
            // tagged MainCamera and can be null.
            Canvas c = GetComponent<Canvas> ();
            if (c != null)
            {
                c.worldCamera = Camera.main;
            }
            animator = GetComponent <Animator> ();
            // Started by string name, so it can be stopped with the same string; it ends itself
            // when there is no animator or once the UI is destroyed.
            StartCoroutine ("CheckAnimStatesCR");
        }

        public void Open ()
        {
            // name is the GameObject name, which UIMgr strips of "(Clone)" so that it matches the
            // config entry and the active-set lookup.
            Open (name);
        }

        public void Open (string uiName)
        {
            UIMgr.Open (uiName);
        }

        public void Close ()
        {
            Close (name);
        }

        public void Close (string uiName)
        {
            UIMgr.Close (uiName);
        }

        public bool IsFullScreen ()
        {
            return isFullScreen;
        }

        public Dictionary<string, object> GetPayload ()
        {
            return payload;
        }
        
        /// <summary>
        /// Does nothing when no SceneMgr instance exists.
        /// </summary>
        public void LoadScene (string sceneName)
        {
            var sm = SceneMgr.Instance;
            if (sm != null)
            {
                sm.Load (sceneName);
            }
        }

        IEnumerator CheckAnimStatesCR ()
        {
            if (animator == null)
            {
                yield break;
            }

            // Waits one frame, then enables the Canvas that UIMgr.OpenInternal disabled at
            // creation, before taking the first state sample.
            yield return null;

            Canvas c = GetComponent<Canvas> ();
            if (c != null)
            {
                c.enabled = true;
            }

            AnimatorStateInfo currState = animator.GetCurrentAnimatorStateInfo (0);
            prevHash = currState.shortNameHash;
            currHash = prevHash;

            while (true)
            {
                yield return null;

                currState = animator.GetCurrentAnimatorStateInfo (0);
                currHash = currState.shortNameHash;

                // Only transitions send messages; staying in a state sends nothing. Example:
                // Opening to Open sends OnUIOpen once; Open to Closing to Close sends OnUIClose,
                // removes the entry and destroys the object.
                if (prevHash != currHash)
                {
                    if (currHash == OPEN)
                    {
                        // Just opened
                        SendMessageHelper ("OnUIOpen");
                    }
                    else if (currHash == CLOSE)
                    {
                        // Just closed
                        SendMessageHelper ("OnUIClose");

                        // Runs on any entry into Close; only when the previous state was Closing
                        // is the object also destroyed and the loop ended.
                        UIMgr.Remove (name);
                        if (prevHash == CLOSING)
                        {
                            // Was closing and is now closed
                            Destroy (gameObject);
                            yield break;
                        }
                    }
                    prevHash = currHash;
                }
            }
        }

        void SendMessageHelper(string name)
        {
            // DontRequireReceiver avoids an error when no script on this object implements the
            // method.
            gameObject.SendMessage (name, null, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// These report the state last sampled by the coroutine, so they can lag the animator by a
        /// frame.
        /// </summary>
        public bool IsOpen ()
        {
            return currHash == OPEN;
        }

        public bool IsOpening ()
        {
            return currHash == OPENING;
        }

        public bool IsClose ()
        {
            return currHash == CLOSE;
        }

        public bool IsClosing ()
        {
            return currHash == CLOSING;
        }

        /// <summary>
        /// Called by UIMgr.Close and CloseAll right after they clear the Open bool.
        /// </summary>
        public void OnClosing ()
        {
            SendMessageHelper ("OnUIClosing");
            isFullScreen = false;
        }

        public void SetPayload (Dictionary<string, object> _payload)
        {
            payload = _payload;
        }

        /// <summary>
        /// Called by UIMgr right after instantiation, while the canvas is still disabled.
        /// </summary>
        public void OnOpening ()
        {
            SendMessageHelper ("OnUIOpening");
        }
        
        public void OpenURL (string url)
        {
            Application.OpenURL (url);
        }
        
        /// <summary>
        /// loc is treated as a localization term by UIMsgBoxOK.Set, which falls back to showing it
        /// as plain text.
        /// </summary>
        public void OpenMsgBoxOK (string loc)
        {
            var p = new UIMsgBoxOK.Param ();
            p.message = loc;
            UIMgr.MsgBoxOK (p);
        }
    }
}
