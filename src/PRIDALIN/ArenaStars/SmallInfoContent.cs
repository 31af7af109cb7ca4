/*
 * Serializable record with text fields and an ultimate flag describing one piece of info.
 */
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    [System.Serializable]
    public class SmallInfoContent
    {
        public string title;
        public string body;
        public string iconName;
        public string rechargeLabel;
        public bool isUltimate;
    }
}
