/*
 * Enumerates local notification kinds valued 0 to 10, and Count equals 11.
 */
using System;
using UnityEngine.Purchasing;
using Object = UnityEngine.Object;

namespace PRIDALIN.ArenaStars
{
  public enum eTinyLocalNotifType {
    ChestReady,
    ChestForgotten,
    MissYou,
    WeMissYou,
    ForgotDailyCrownChest,
    NewDailyCrownsAvailable,
    CommonChestReady,
    RareChestReady,
    EpicChestReady,
    LegendaryChestReady,
    HeroicChestReady,
    Count,

      /// <summary>
      /// NewsNotif is pinned at 10000, well outside the 0 to Count range.
      /// </summary>
      NewsNotif = 10000,
  }
}
