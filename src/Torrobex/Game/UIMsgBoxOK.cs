/*
 * Message box with one button, opened through UIMgr.MsgBoxOK, which stacks a new instance each
 * time. Set fills the title, message and button texts from localization terms, falling back to the
 * given text when a term has no translation. It also shows the one icon group that matches the
 * type and stores the OK callback. OnButtonClick runs that callback and then starts closing the
 * box through UIMgr.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torrobex.Game
{
    public class UIMsgBoxOK : MonoBehaviour
    {
        public enum Type
        {
            Message,
            Warning,
            Error,
        }

        public class Param
        {
            /// <summary>
            /// message is always looked up as a term; title and button are looked up only when
            /// non-empty, and an empty button uses the Generic/OK term.
            /// </summary>
            public string message = string.Empty;
            public string title   = string.Empty;
            public string button  = string.Empty;
            public Type type = Type.Message;
            public Action onOK;
        }
        
        /// <summary>
        /// Inspector references; any of them may be left unassigned, since Set checks each one for
        /// null.
        /// </summary>
        [SerializeField] Text textTitle;
        [SerializeField] Text textMessage;
        [SerializeField] Text textButton;
        
        /// <summary>
        /// After Set, only the group that matches Param.type is active.
        /// </summary>
        [SerializeField] GameObject groupMessage;
        [SerializeField] GameObject groupWarning;
        [SerializeField] GameObject groupError;
        
        // Action to do on "OK" button is pressed.
        Action onOK;
        
        public void Set (Param p)
        {
            // Set Text
            string localized;

            // TryGetTranslation returns false when the term has no translation, and the raw text
            // is shown instead, so both terms and literal strings work.
            if (!I2.Loc.LocalizationManager.TryGetTranslation (p.message, out localized))
            {
                localized = p.message;
            }

            string localizedTitle;
            if (!string.IsNullOrEmpty(p.title))
            {
                if (!I2.Loc.LocalizationManager.TryGetTranslation (p.title, out localizedTitle))
                {
                    localizedTitle = p.title;
                }
            }
            else
            {
                localizedTitle = string.Empty;
            }

            string localizedButton;
            if (!string.IsNullOrEmpty(p.button))
            {
                if (!I2.Loc.LocalizationManager.TryGetTranslation (p.button, out localizedButton))
                {
                    localizedButton = p.button;
                }
            }
            else
            {
                localizedButton = I2.Loc.LocalizationManager.GetTranslation ("Generic/OK");
            }

            if (textTitle != null)
            {
                textTitle.text = localizedTitle;
            }

            if (textMessage != null)
            {
                textMessage.text = localized;
            }

            if (textButton != null)
            {
                textButton.text = localizedButton;
            }

            // The group whose first Text child also receives the title, for layouts that show a
            // title inside the icon group.
            GameObject chosen = null;

            if (groupMessage != null)
            {
                groupMessage.SetActive (p.type == Type.Message);
            }

            if (groupWarning != null)
            {
                groupWarning.SetActive (p.type == Type.Warning);
            }

            if (groupError != null)
            {
                groupError.SetActive (p.type == Type.Error);
            }

            if (groupMessage != null && p.type == Type.Message)
            {
                chosen = groupMessage;
            }
            if (groupWarning != null && p.type == Type.Warning)
            {
                chosen = groupWarning;
            }
            if (groupError != null && p.type == Type.Error)
            {
                chosen = groupError;
            }

            // Only a non-empty title is copied, so the group keeps its own text when no title is
            // given.
            if (!string.IsNullOrEmpty(localizedTitle) && chosen != null)
            {
                Text text = chosen.GetComponentInChildren<Text> ();
                if (text != null)
                {
                    text.text = localizedTitle;
                }
            }

            // Set Action
            onOK = p.onOK;
        }

        /// <summary>
        /// The callback runs before closing starts; the box is then closed by its GameObject name
        /// through UIMgr, which plays the close animation.
        /// </summary>
        public void OnButtonClick ()
        {
            if (onOK != null)
            {
                onOK ();
            }

            // Close this MsgBox
            UIMgr.Close (name);
        }

        // Quick Helpers

        public static void Open (string message, Action onOKAction = null)
        {
            // Both helpers build a Param and leave the button text to the Generic/OK default.
            UIMgr.MsgBoxOK(new Param()
            {
                message = message,
                onOK = onOKAction
            });
        }

        public static void Open (string message, string title, Type type = Type.Message, Action onOKAction = null)
        {
            UIMgr.MsgBoxOK(new Param()
            {
                message = message,
                title = title,
                type = type,
                onOK = onOKAction
            });
        }
    }
}
