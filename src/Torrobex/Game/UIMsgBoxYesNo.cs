/*
 * Two-button confirmation box opened through UIMgr.MsgBoxYesNo. Set resolves the message, title
 * and button labels as localization terms, using the given text when no translation exists and the
 * Generic/Yes and Generic/No terms for empty labels. It also stores one callback per button. Each
 * button handler runs its callback and then closes the box through UIMgr.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Torrobex.Game
{
    public class UIMsgBoxYesNo : MonoBehaviour
    {
        public class Param
        {
            public string message = string.Empty;
            public string title = string.Empty;
            public string buttonYes = string.Empty;
            public string buttonNo = string.Empty;
            public Action onYes;
            public Action onNo;
        }

        /// <summary>
        /// Optional inspector references; Set skips any that are unassigned.
        /// </summary>
        [SerializeField] Text textTitle;
        [SerializeField] Text textMessage;
        [SerializeField] Text textYes;
        [SerializeField] Text textNo;

        Action onYes;
        Action onNo;

        public void Set (Param p)
        {
            // A null Param leaves the previous texts and callbacks in place.
            if (p == null)
            {
                return;
            }

            string localized;

            // The message is always looked up as a term; an untranslated term is shown as given.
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

            string localizedYes;
            if (!string.IsNullOrEmpty(p.buttonYes))
            {
                if (!I2.Loc.LocalizationManager.TryGetTranslation (p.buttonYes, out localizedYes))
                {
                    localizedYes = p.buttonYes;
                }
            }
            else
            {
                localizedYes = I2.Loc.LocalizationManager.GetTranslation ("Generic/Yes");
            }

            string localizedNo;
            if (!string.IsNullOrEmpty(p.buttonNo))
            {
                if (!I2.Loc.LocalizationManager.TryGetTranslation (p.buttonNo, out localizedNo))
                {
                    localizedNo = p.buttonNo;
                }
            }
            else
            {
                localizedNo = I2.Loc.LocalizationManager.GetTranslation ("Generic/No");
            }

            if (textTitle != null)
            {
                textTitle.text = localizedTitle;
            }

            if (textMessage != null)
            {
                textMessage.text = localized;
            }

            if (textYes != null)
            {
                textYes.text = localizedYes;
            }

            if (textNo != null)
            {
                textNo.text = localizedNo;
            }

            // Set Action
            onYes = p.onYes;
            onNo = p.onNo;
        }

        /// <summary>
        /// Runs onYes before closing; UIMgr.Close only starts the close animation, so the box stays
        /// visible until UIHelper removes it.
        /// </summary>
        public void OnButtonYes ()
        {
            if (onYes != null)
            {
                onYes ();
            }

            // Close this MsgBox
            UIMgr.Close (name);
        }

        /// <summary>
        /// Same order as OnButtonYes: the callback first, then UIMgr.Close by this object's name.
        /// </summary>
        public void OnButtonNo ()
        {
            if (onNo != null)
            {
                onNo ();
            }

            // Close this MsgBox
            UIMgr.Close (name);
        }
    }
}
