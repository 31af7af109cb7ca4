/*
 * Plain data holder bundling a scene prop, a card and two level-up callbacks.
 */
using System;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
    public class PopupUnitDetailsRequest
    {
        public SceneProp sceneProp;
        public CardInst card;
        public Action onLevelUpCallback;
        public Action onLevelUpStart;
    }
}
