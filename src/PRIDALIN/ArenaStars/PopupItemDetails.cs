/*
 * Shows the details of one in-app purchase item in a popup, and fades the popup in and out. Awake
 * fills every component field by name from a lookup built over this GameObject. It also wires the
 * exit button and the shadow backdrop to Close and publishes the object through the static
 * instance. SetContent then copies a request's item definition into the labels and sprites and
 * points the buy button at BuyCurrentDef. Because SetContent reads fields that only Awake fills,
 * Awake has to run on this object before any content is set.
 */
using UnityEngine;
using System.Collections;

namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Popup screen built on UIBase, which calls Init, SetContent, Tick, Cleanup and the two
    /// transition coroutines overridden below.
    /// </summary>
    public class PopupItemDetails : UIBase
    {
        /// <summary>
        /// Every field marked NonSerialized is neither saved nor shown in the Unity Inspector, so
        /// it stays null until Awake fills it at runtime from the name lookup. Each field name has
        /// the form objectName_ComponentType, and Awake passes that same text as the lookup key.
        /// </summary>
        [System.NonSerialized]
        public BoxCollider2D shadowBox_BoxCollider2D;

        [System.NonSerialized]
        public BoxCollider2D exitButton_BoxCollider2D;

        [System.NonSerialized]
        public BoxCollider2D buyButton_BoxCollider2D;

        [System.NonSerialized]
        public PopupItemDetails PopupItemDetails_PopupItemDetails;

        [System.NonSerialized]
        public TinyButton shadowBox_TinyButton;

        [System.NonSerialized]
        public TinyButton exitButton_TinyButton;

        [System.NonSerialized]
        public TinyButton buyButton_TinyButton;

        [System.NonSerialized]
        public TinyLabel Desc_TinyLabel;

        [System.NonSerialized]
        public TinyLabel buyButtonText_TinyLabel;

        [System.NonSerialized]
        public TinyLabel buyButtonCost_TinyLabel;

        [System.NonSerialized]
        public TinyLabel Title_TinyLabel;

        [System.NonSerialized]
        public TinyLabel SkinName_TinyLabel;

        [System.NonSerialized]
        public TinyLabel rarityLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel rarityTypeLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel archetypeLabel_TinyLabel;

        [System.NonSerialized]
        public TinyLabel archetypeTypeLabel_TinyLabel;

        [System.NonSerialized]
        public Transform PopupItemDetails_Transform;

        [System.NonSerialized]
        public Transform shadowBox_Transform;

        [System.NonSerialized]
        public Transform popupContainer_Transform;

        [System.NonSerialized]
        public Transform backingShadow_Transform;

        [System.NonSerialized]
        public Transform backingOutlineWhite_Transform;

        [System.NonSerialized]
        public Transform backingOutlineBlack_Transform;

        [System.NonSerialized]
        public Transform backing_Transform;

        [System.NonSerialized]
        public Transform backingInner_Transform;

        [System.NonSerialized]
        public Transform backingDesc_Transform;

        [System.NonSerialized]
        public Transform Desc_Transform;

        [System.NonSerialized]
        public Transform skinImage_Transform;

        [System.NonSerialized]
        public Transform exitButton_Transform;

        [System.NonSerialized]
        public Transform exitButtonInner_Transform;

        [System.NonSerialized]
        public Transform exitIcon_Transform;

        [System.NonSerialized]
        public Transform buyButton_Transform;

        [System.NonSerialized]
        public Transform buyButtonBacking_Transform;

        [System.NonSerialized]
        public Transform buyButtonInner_Transform;

        [System.NonSerialized]
        public Transform buyButtonInnerDark_Transform;

        [System.NonSerialized]
        public Transform buyButtonText_Transform;

        [System.NonSerialized]
        public Transform buyCurrencyIcon_Transform;

        [System.NonSerialized]
        public Transform buyButtonCost_Transform;

        [System.NonSerialized]
        public Transform topSection_Transform;

        [System.NonSerialized]
        public Transform blackBackingBar_Transform;

        [System.NonSerialized]
        public Transform Title_Transform;

        [System.NonSerialized]
        public Transform SkinName_Transform;

        [System.NonSerialized]
        public Transform rarityLabel_Transform;

        [System.NonSerialized]
        public Transform rarityTypeLabel_Transform;

        [System.NonSerialized]
        public Transform archetypeLabel_Transform;

        [System.NonSerialized]
        public Transform archetypeTypeLabel_Transform;

        [System.NonSerialized]
        public UILabel Desc_UILabel;

        [System.NonSerialized]
        public UILabel buyButtonText_UILabel;

        [System.NonSerialized]
        public UILabel buyButtonCost_UILabel;

        [System.NonSerialized]
        public UILabel Title_UILabel;

        [System.NonSerialized]
        public UILabel SkinName_UILabel;

        [System.NonSerialized]
        public UILabel rarityLabel_UILabel;

        [System.NonSerialized]
        public UILabel rarityTypeLabel_UILabel;

        [System.NonSerialized]
        public UILabel archetypeLabel_UILabel;

        [System.NonSerialized]
        public UILabel archetypeTypeLabel_UILabel;

        [System.NonSerialized]
        public UIPanel PopupItemDetails_UIPanel;

        [System.NonSerialized]
        public UISprite shadowBox_UISprite;

        [System.NonSerialized]
        public UISprite backingShadow_UISprite;

        [System.NonSerialized]
        public UISprite backingOutlineWhite_UISprite;

        [System.NonSerialized]
        public UISprite backingOutlineBlack_UISprite;

        [System.NonSerialized]
        public UISprite backing_UISprite;

        [System.NonSerialized]
        public UISprite backingInner_UISprite;

        [System.NonSerialized]
        public UISprite backingDesc_UISprite;

        [System.NonSerialized]
        public UISprite skinImage_UISprite;

        [System.NonSerialized]
        public UISprite exitButton_UISprite;

        [System.NonSerialized]
        public UISprite exitButtonInner_UISprite;

        [System.NonSerialized]
        public UISprite exitIcon_UISprite;

        [System.NonSerialized]
        public UISprite buyButton_UISprite;

        [System.NonSerialized]
        public UISprite buyButtonBacking_UISprite;

        [System.NonSerialized]
        public UISprite buyButtonInner_UISprite;

        [System.NonSerialized]
        public UISprite buyButtonInnerDark_UISprite;

        [System.NonSerialized]
        public UISprite buyCurrencyIcon_UISprite;

        [System.NonSerialized]
        public UISprite blackBackingBar_UISprite;

        [System.NonSerialized]
        public UIWidget popupContainer_UIWidget;

        /// <summary>
        /// Set at the end of Awake, so it holds whichever PopupItemDetails ran Awake most recently,
        /// and only after that object's own fields and button callbacks are wired.
        /// </summary>
        public static PopupItemDetails instance;

        public void Awake()
        {
            var _c = new System.Collections.Generic.Dictionary<string, Component>();

            // Builds a map from text keys to the components under this GameObject. The out
            // parameter replaces the dictionary created on the line above, and each Set call below
            // reads its key from this map.
            InstaFinderUtils.Dic(gameObject, out _c);

            // Each Set call looks up the key given as its string and writes into the field passed
            // by ref. Renaming a child object or a field means keeping this string in step,
            // because the key is plain text that the compiler cannot check.
            InstaFinderUtils.Set(ref shadowBox_BoxCollider2D, "shadowBox_BoxCollider2D", _c);
            InstaFinderUtils.Set(ref exitButton_BoxCollider2D, "exitButton_BoxCollider2D", _c);
            InstaFinderUtils.Set(ref buyButton_BoxCollider2D, "buyButton_BoxCollider2D", _c);
            InstaFinderUtils.Set(ref PopupItemDetails_PopupItemDetails, "PopupItemDetails_PopupItemDetails", _c);
            InstaFinderUtils.Set(ref shadowBox_TinyButton, "shadowBox_TinyButton", _c);
            InstaFinderUtils.Set(ref exitButton_TinyButton, "exitButton_TinyButton", _c);
            InstaFinderUtils.Set(ref buyButton_TinyButton, "buyButton_TinyButton", _c);
            InstaFinderUtils.Set(ref Desc_TinyLabel, "Desc_TinyLabel", _c);
            InstaFinderUtils.Set(ref buyButtonText_TinyLabel, "buyButtonText_TinyLabel", _c);
            InstaFinderUtils.Set(ref buyButtonCost_TinyLabel, "buyButtonCost_TinyLabel", _c);
            InstaFinderUtils.Set(ref Title_TinyLabel, "Title_TinyLabel", _c);
            InstaFinderUtils.Set(ref SkinName_TinyLabel, "SkinName_TinyLabel", _c);
            InstaFinderUtils.Set(ref rarityLabel_TinyLabel, "rarityLabel_TinyLabel", _c);
            InstaFinderUtils.Set(ref rarityTypeLabel_TinyLabel, "rarityTypeLabel_TinyLabel", _c);
            InstaFinderUtils.Set(ref archetypeLabel_TinyLabel, "archetypeLabel_TinyLabel", _c);
            InstaFinderUtils.Set(ref archetypeTypeLabel_TinyLabel, "archetypeTypeLabel_TinyLabel", _c);
            InstaFinderUtils.Set(ref PopupItemDetails_Transform, "PopupItemDetails_Transform", _c);
            InstaFinderUtils.Set(ref shadowBox_Transform, "shadowBox_Transform", _c);
            InstaFinderUtils.Set(ref popupContainer_Transform, "popupContainer_Transform", _c);
            InstaFinderUtils.Set(ref backingShadow_Transform, "backingShadow_Transform", _c);
            InstaFinderUtils.Set(ref backingOutlineWhite_Transform, "backingOutlineWhite_Transform", _c);
            InstaFinderUtils.Set(ref backingOutlineBlack_Transform, "backingOutlineBlack_Transform", _c);
            InstaFinderUtils.Set(ref backing_Transform, "backing_Transform", _c);
            InstaFinderUtils.Set(ref backingInner_Transform, "backingInner_Transform", _c);
            InstaFinderUtils.Set(ref backingDesc_Transform, "backingDesc_Transform", _c);
            InstaFinderUtils.Set(ref Desc_Transform, "Desc_Transform", _c);
            InstaFinderUtils.Set(ref skinImage_Transform, "skinImage_Transform", _c);
            InstaFinderUtils.Set(ref exitButton_Transform, "exitButton_Transform", _c);
            InstaFinderUtils.Set(ref exitButtonInner_Transform, "exitButtonInner_Transform", _c);
            InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", _c);
            InstaFinderUtils.Set(ref buyButton_Transform, "buyButton_Transform", _c);
            InstaFinderUtils.Set(ref buyButtonBacking_Transform, "buyButtonBacking_Transform", _c);
            InstaFinderUtils.Set(ref buyButtonInner_Transform, "buyButtonInner_Transform", _c);
            InstaFinderUtils.Set(ref buyButtonInnerDark_Transform, "buyButtonInnerDark_Transform", _c);
            InstaFinderUtils.Set(ref buyButtonText_Transform, "buyButtonText_Transform", _c);
            InstaFinderUtils.Set(ref buyCurrencyIcon_Transform, "buyCurrencyIcon_Transform", _c);
            InstaFinderUtils.Set(ref buyButtonCost_Transform, "buyButtonCost_Transform", _c);
            InstaFinderUtils.Set(ref topSection_Transform, "topSection_Transform", _c);
            InstaFinderUtils.Set(ref blackBackingBar_Transform, "blackBackingBar_Transform", _c);
            InstaFinderUtils.Set(ref Title_Transform, "Title_Transform", _c);
            InstaFinderUtils.Set(ref SkinName_Transform, "SkinName_Transform", _c);
            InstaFinderUtils.Set(ref rarityLabel_Transform, "rarityLabel_Transform", _c);
            InstaFinderUtils.Set(ref rarityTypeLabel_Transform, "rarityTypeLabel_Transform", _c);
            InstaFinderUtils.Set(ref archetypeLabel_Transform, "archetypeLabel_Transform", _c);
            InstaFinderUtils.Set(ref archetypeTypeLabel_Transform, "archetypeTypeLabel_Transform", _c);
            InstaFinderUtils.Set(ref Desc_UILabel, "Desc_UILabel", _c);
            InstaFinderUtils.Set(ref buyButtonText_UILabel, "buyButtonText_UILabel", _c);
            InstaFinderUtils.Set(ref buyButtonCost_UILabel, "buyButtonCost_UILabel", _c);
            InstaFinderUtils.Set(ref Title_UILabel, "Title_UILabel", _c);
            InstaFinderUtils.Set(ref SkinName_UILabel, "SkinName_UILabel", _c);
            InstaFinderUtils.Set(ref rarityLabel_UILabel, "rarityLabel_UILabel", _c);
            InstaFinderUtils.Set(ref rarityTypeLabel_UILabel, "rarityTypeLabel_UILabel", _c);
            InstaFinderUtils.Set(ref archetypeLabel_UILabel, "archetypeLabel_UILabel", _c);
            InstaFinderUtils.Set(ref archetypeTypeLabel_UILabel, "archetypeTypeLabel_UILabel", _c);
            InstaFinderUtils.Set(ref PopupItemDetails_UIPanel, "PopupItemDetails_UIPanel", _c);
            InstaFinderUtils.Set(ref shadowBox_UISprite, "shadowBox_UISprite", _c);
            InstaFinderUtils.Set(ref backingShadow_UISprite, "backingShadow_UISprite", _c);
            InstaFinderUtils.Set(ref backingOutlineWhite_UISprite, "backingOutlineWhite_UISprite", _c);
            InstaFinderUtils.Set(ref backingOutlineBlack_UISprite, "backingOutlineBlack_UISprite", _c);
            InstaFinderUtils.Set(ref backing_UISprite, "backing_UISprite", _c);
            InstaFinderUtils.Set(ref backingInner_UISprite, "backingInner_UISprite", _c);
            InstaFinderUtils.Set(ref backingDesc_UISprite, "backingDesc_UISprite", _c);
            InstaFinderUtils.Set(ref skinImage_UISprite, "skinImage_UISprite", _c);
            InstaFinderUtils.Set(ref exitButton_UISprite, "exitButton_UISprite", _c);
            InstaFinderUtils.Set(ref exitButtonInner_UISprite, "exitButtonInner_UISprite", _c);
            InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", _c);
            InstaFinderUtils.Set(ref buyButton_UISprite, "buyButton_UISprite", _c);
            InstaFinderUtils.Set(ref buyButtonBacking_UISprite, "buyButtonBacking_UISprite", _c);
            InstaFinderUtils.Set(ref buyButtonInner_UISprite, "buyButtonInner_UISprite", _c);
            InstaFinderUtils.Set(ref buyButtonInnerDark_UISprite, "buyButtonInnerDark_UISprite", _c);
            InstaFinderUtils.Set(ref buyCurrencyIcon_UISprite, "buyCurrencyIcon_UISprite", _c);
            InstaFinderUtils.Set(ref blackBackingBar_UISprite, "blackBackingBar_UISprite", _c);
            InstaFinderUtils.Set(ref popupContainer_UIWidget, "popupContainer_UIWidget", _c);

            // Tapping either the exit button or the dimmed shadow box behind the popup closes it,
            // because both get the same Close callback.
            exitButton_TinyButton.clickCallback = Close;
            // A clickSoundId of zero is treated as unset. It is replaced with the close-window
            // sound only in that case, so any nonzero sound already on the button is kept.
            if (exitButton_TinyButton.clickSoundId == 0)
                exitButton_TinyButton.clickSoundId = (int)GameDefinition.closeWindowSoundEffect;
            shadowBox_TinyButton.clickCallback = Close;

            instance = this;
        }

        /// <summary>
        /// Adds nothing of its own and only forwards to UIBase. It stays as an override point for
        /// setup that runs when the screen is initialised.
        /// </summary>
        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// The item currently on display. It is replaced on each SetContent with a non-null request
        /// and stays in place after the popup closes until the next one.
        /// </summary>
        public IAPItemDef def;

        /// <summary>
        /// Expects a PopupItemDetailsRequest. Any other non-null type makes the cast throw
        /// InvalidCastException. A null request passes the cast as null, so the check below skips
        /// all updates and the popup keeps whatever item it showed before.
        /// </summary>
        public override void SetContent(object request)
        {
            PopupItemDetailsRequest r = (PopupItemDetailsRequest)request;
            if (r != null)
            {
                // Stored before the UI is filled, so any later handler, such as the buy callback,
                // can reach the item that is shown. The lines below read def without a null check,
                // so a request whose def is null fails on the first access.
                def = r.def;

                // Sprite and label contents come straight from the definition. The archetype and
                // rarity values go through LocalizedName, and the currency type gives the name of
                // its icon sprite.
                skinImage_UISprite.spriteName = def.detailsImage;
                archetypeTypeLabel_UILabel.text = def.archetype.LocalizedName();
                rarityTypeLabel_UILabel.text = def.rarity.LocalizedName();
                buyCurrencyIcon_UISprite.spriteName = def.currencyType.IconName();
                // The buy button text is the same for every item and is looked up by a fixed
                // localisation key, not taken from the definition.
                buyButtonText_UILabel.text = TinyLoc.GetText("ui_buy_skin");
                // The title shows the raw enum name of the rarity, not its localised name as used
                // for rarityTypeLabel above.
                Title_UILabel.text = def.rarity.ToString();
                // The label named for the skin name is filled from tempAmount turned into text,
                // not from any name field.
                SkinName_UILabel.text = def.tempAmount.ToString() ;
                Desc_UILabel.text = def.description;
                // Cost is written with the default ToString of its type, so no currency symbol or
                // grouping is added here. The currency is shown only by the icon set above.
                buyButtonCost_UILabel.text = def.cost.ToString(); 

                // Assigned with =, so it replaces any earlier callback. Calling SetContent several
                // times leaves exactly one buy handler attached, not a stack of them.
                buyButton_TinyButton.clickCallback = BuyCurrentDef;
            }
        }

        public void BuyCurrentDef()
        {

        }

        /// <summary>
        /// Forwards the frame delta to UIBase and adds no per-frame work for this popup.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        /// <summary>
        /// Only forwards to UIBase. Neither def nor the buy callback is cleared here, so both keep
        /// their last values after cleanup.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }

        /// <summary>
        /// The shadow fade runs as its own coroutine and is not awaited. The panel fade is awaited,
        /// so the transition ends when the panel has finished fading in. The shadow takes its own
        /// arguments, separate from the panel's.
        /// </summary>
        public override IEnumerator TransInCR()
        {
            StartCoroutine(FadeInCR(shadowBox_UISprite, 0.75f, 0));
            yield return FadeInCR(PopupItemDetails_UIPanel, 1f, 0f);
        }

        /// <summary>
        /// Same pattern in reverse. The shadow fades out on a separate coroutine while this
        /// coroutine waits only on the panel, so the two fades overlap and completion follows the
        /// panel.
        /// </summary>
        public override IEnumerator TransOutCR()
        {
            StartCoroutine(FadeOutCR(shadowBox_UISprite));
            yield return FadeOutCR(PopupItemDetails_UIPanel);
        }
    }

    /// <summary>
    /// Carries the item to display from the caller into SetContent, which casts the untyped request
    /// back to this class.
    /// </summary>
    public class PopupItemDetailsRequest
    {
        /// <summary>
        /// Read by SetContent without a null check, so callers need to set it before passing the
        /// request.
        /// </summary>
        public IAPItemDef def;
    }
}
