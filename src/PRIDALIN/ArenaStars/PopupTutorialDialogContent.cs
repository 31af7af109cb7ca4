/*
 * Serializable data for a tutorial popup: an ordered list of dialog lines, each a text token with
 * an optional voice callout, plus a new-account wait flag and a tracking id.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PRIDALIN.ArenaStars
{
    [System.Serializable]
    public class DialogData
    {
        public string textToken;
        public eSoundFXType voiceCallout;

        /// <summary>
        /// Omitting playSound leaves the line with eSoundFXType.None.
        /// </summary>
        public DialogData(string token, eSoundFXType playSound = eSoundFXType.None)
        {
            textToken = token;
            voiceCallout = playSound;
        }
    }

    [System.Serializable]
    public class PopupTutorialDialogContent
    {
        public bool waitForNewAccount;

        public List<DialogData> dialog = new List<DialogData>();

        public long tutorialTrackingId = -1;
    }
}
