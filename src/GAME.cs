/*
 * Gathers static game helpers: starting and stopping coroutines through MonoBehaviorUtility,
 * opening confirmation popups, shaking cameras, and spawning floating damage, heal and text
 * effects on the UI overlay. Every camera shake goes through Shake, which keeps one
 * CoroutineDispose per transform in shakeCRs. Because of that entry, a new shake on a transform
 * first stops the running one and fires its onDispose callback. The named shake helpers choose a
 * ShakeParams preset from ArenaStars.GameDefinition and a target camera, and Spine animation
 * events reach them through HandleAnimationEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Spine;
using PRIDALIN.ArenaStars;

public static class GAME
{
    public static Coroutine RunCR(IEnumerator routine)
    {
        // A null routine returns null instead of starting anything, so callers can pass an
        // optional routine.
        if (routine == null) return null;
        return MonoBehaviorUtility.StartCR(routine);
    }

    public static void StopCR(IEnumerator routine)
    {
        if (routine == null) return;
        MonoBehaviorUtility.StopCR(routine);
    }

    public static void StopCR(ref Coroutine routine)
    {
        if (routine == null) return;
        MonoBehaviorUtility.StopCR(routine);
        // Clearing the caller's variable makes a repeated call a no-op and lets callers test it
        // for null.
        routine = null;
    }

    public static Coroutine ShowOverlayBits(OverlayElementType overlayMask)
    {
        return ScreenOverlay.instance.ShowElementBits(overlayMask);
    }

    /// <summary>
    ///     Show overlay bits that are masked, and back button on the screen with custom text.
    /// </summary>
    public static Coroutine ShowOverlayBitsAndBack(OverlayElementType overlayMask, string backText, Action onBackClick)
    {
        return ScreenOverlay.instance.ShowElementBitsAndBack(overlayMask, backText, onBackClick);
    }

    public static void ShowNotEnoughHardCurrency()
    {
        // The prompt appears only while ScreenMain is showing; on any other screen the call does
        // nothing. Choosing yes opens the store's Currency tab for hard currency.
        if (TinyUI.IsShowingUI<ScreenMain>())
        {
            TinyUI.Show<PopupConfirmChoice>(false, true, new YesNoContent()
            {
                yesCallback = () =>
                {
                    ScreenOverlay.instance.ShowStore(SelectedStoreTab.Currency,
                        eCurrencyType.HardCurrency);
                },
                noCallback = null,
                title = TinyLoc.GetText("ui_not_enough_title"),
                message = TinyLoc.GetText("ui_not_enough_hard_currency"),
                removeBackButtonMask = true,
                removeProfileMask = true,
            });
        }
    }

    public static void ShowNotEnoughSoftCurrency()
    {
        if (TinyUI.IsShowingUI<ScreenMain>())
        {
            TinyUI.Show<PopupConfirmChoice>(false, true, new YesNoContent()
            {
                yesCallback = () =>
                {
                    ScreenOverlay.instance.ShowStore(SelectedStoreTab.Currency,
                        eCurrencyType.SoftCurrency);
                },
                noCallback = null,
                title = TinyLoc.GetText("ui_not_enough_title"),
                message = TinyLoc.GetText("ui_not_enough_soft_currency"),
                removeBackButtonMask = true,
                removeProfileMask = true,
            });
        }
    }

    /// <summary>
    /// Maps each shaken transform to its latest shake so Shake can cancel it; Shake reuses an
    /// existing entry instead of adding a second one.
    /// </summary>
    public static Dictionary<Transform, CoroutineDispose> shakeCRs = new Dictionary<Transform, CoroutineDispose>();

    public static void ShowYesNo(Action yes = null, Action no = null, string title = null, string yesText = null, string noText = null, string message = null)
    {
        YesNoContent content = new YesNoContent();
        content.yesCallback = yes;
        content.noCallback = no;
        content.title = title;
        content.message = message;
        content.yes = yesText;
        content.no = noText;

        TinyUI.Show<PopupConfirmChoice>(false, true, content);
    }


    public static void HandleAnimationEvent(TrackEntry trackEntry, Spine.Event e)
    {
        string eventName = e.Data.Name;
        // Event names not listed here are ignored; KOShake has no case here and must be called
        // directly.
        switch (eventName)
        {
            case "LargeCamShake":
                LargeCamShake();
                break;
            case "MedCamShake":
                MedCamShake();
                break;
            case "SmallCamShake":
                SmallCamShake();
                break;
            case "LargeDisplayCamShake":
                LargeDisplayCamShake();
                break;
            case "MedDisplayCamShake":
                MedDisplayCamShake();
                break;
            case "SmallDisplayCamShake":
                SmallDisplayCamShake();
                break;
        }
    }


    public static Coroutine Shake(Transform transform, ShakeParams args, float shakeModifier = 1f, bool useWorldRot = false, Action onDispose = null)
    {
        // A null preset or a shake amount of zero or less returns null before the dictionary is
        // touched, so a shake already running on this transform keeps going and its onDispose does
        // not fire.
        if (args == null || args.shakeAmount <= 0f) return null;

        CoroutineDispose c = null;
        // The dictionary lookup throws ArgumentNullException for a null transform.
        if (shakeCRs.TryGetValue(transform, out c))
        {
            if (c.coroutine != null)
            {
                GAME.StopCR(ref c.coroutine);
            }

            if (c.onDispose != null)
            {
                // The previous callback runs even if its coroutine already ended, because the
                // entry keeps it until it is replaced.
                c.onDispose();
            }
        }
        else
        {
            c = new CoroutineDispose();
            shakeCRs.Add(transform, c);
        }

        c.coroutine = RunCR(TinyCR.Shake(transform, args, shakeModifier, useWorldRot));
        // Overwrites the old callback; passing null leaves no callback for the next replacement.
        c.onDispose = onDispose;

        return c.coroutine;
    }


    //Shakes from GAME.
    public static Coroutine LargeCamShake()
    {
        return Shake(ArenaStars.instance.battleCamera.transform, ArenaStars.GameDefinition.largeCamShake);
    }

    public static Coroutine MedCamShake()
    {
        return Shake(ArenaStars.instance.battleCamera.transform, ArenaStars.GameDefinition.mediumCamShake);
    }

    public static Coroutine SmallCamShake()
    {
        return Shake(ArenaStars.instance.battleCamera.transform, ArenaStars.GameDefinition.smallCamShake);
    }

    public static Coroutine KOShake()
    {
        return Shake(ArenaStars.instance.battleCamera.transform, ArenaStars.GameDefinition.princessKOShake);
    }


    public static Coroutine DisplayCamShake(ShakeParams args)
    {
        // Display shakes reuse the battle presets but move the management camera, which gets its
        // own shakeCRs entry.
        return Shake(ScreenMain.managementCamera.transform, args);
    }

    public static Coroutine LargeDisplayCamShake()
    {
        return DisplayCamShake(ArenaStars.GameDefinition.largeCamShake);
    }

    public static Coroutine MedDisplayCamShake()
    {
        return DisplayCamShake(ArenaStars.GameDefinition.mediumCamShake);
    }

    public static Coroutine SmallDisplayCamShake()
    {
        return DisplayCamShake(ArenaStars.GameDefinition.smallCamShake);
    }

    public static void DamageNumber(float amount, Color outlineColor, Transform followTransform, int colorVariation = 1)
    {
        DamageNumberConfig config = ArenaStars.GameDefinition.defaultDamageNumbers;
        // Damage numbers use the default config and no prefix; HealNumber differs only in its
        // config and a plus prefix.
        CmpDamage.Spawn(TinyUI.uiOverlayT, followTransform, config, amount, outlineColor, colorVariation, string.Empty);
    }

    public static void HealNumber(float amount, Color outlineColor, Transform followTransform, int colorVariation = 1)
    {
        DamageNumberConfig config = ArenaStars.GameDefinition.healNumbers;
        CmpDamage.Spawn(TinyUI.uiOverlayT, followTransform, config, amount, outlineColor, colorVariation, "+");
    }

    public static void TextEffectScene(string text, Vector3 worldPos, TextEffectConfig config)
    {
        // The world position is converted to UI space before spawning; TextEffectUI skips this
        // step.
        worldPos = TinyUI.WorldToUI(worldPos);
        CmpText.Spawn(TinyUI.uiOverlayT, worldPos, config, text);
    }

    /// <summary>
    /// uiPos must already be in UI space. TextEffectScene converts a world position first.
    /// </summary>
    public static void TextEffectUI(string text, Vector3 uiPos, TextEffectConfig config)
    {
        CmpText.Spawn(TinyUI.uiOverlayT, uiPos, config, text);
    }
}

/// <summary>
/// Pairs a transform's running shake coroutine with the callback that Shake invokes when a later
/// shake on that transform replaces it.
/// </summary>
public class CoroutineDispose
{
    public Coroutine coroutine;
    public Action onDispose;
}
