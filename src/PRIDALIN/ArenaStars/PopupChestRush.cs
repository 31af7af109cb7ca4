/*
 * Shows a popup offering to rush one chest: it displays the chest's SpeedUpUnlockingGemCost and,
 * when the buy button is used, calls PlayerDataMediator.RushChest. Awake binds every UI reference
 * by name. SetContent fills the chest icon, cost label and rarity-tinted rays from a
 * PopupChestRushContent. TransInCR reveals the popup and only then wires the buttons, and
 * TransOutCR undoes its HUD changes and removes any sparkle effect. currentContent and
 * currentChestDef carry the chest from SetContent to the transition and purchase code, so
 * SetContent has to run before TransInCR and PurchaseRush for them to act on the right chest.
 */
namespace PRIDALIN.ArenaStars
{
    /// <summary>
    /// Close, panel, FadeInCR and FadeOutCR are not declared here and come from the UIBase side;
    /// PurchaseRush and both transitions depend on them.
    /// </summary>
    public class PopupChestRush : UIBase
    {
        /// <summary>
        /// Every reference field below is marked NonSerialized, so Unity does not store it with the
        /// object; each stays null until Awake assigns it by name.
        /// </summary>
        [System.NonSerialized]
        public UnityEngine.BoxCollider2D Dim_BoxCollider2D;
        [System.NonSerialized]
        public UnityEngine.BoxCollider2D closeButton_BoxCollider2D;
        [System.NonSerialized]
        public UnityEngine.BoxCollider2D BuyButton_BoxCollider2D;
        /// <summary>
        /// A reference to a component of this same class, looked up like the others rather than
        /// taken from this.
        /// </summary>
        [System.NonSerialized]
        public PopupChestRush PopupChestRush_PopupChestRush;
        [System.NonSerialized]
        public TinyButton Dim_TinyButton;
        [System.NonSerialized]
        public TinyButton closeButton_TinyButton;
        [System.NonSerialized]
        public TinyButton BuyButton_TinyButton;
        [System.NonSerialized]
        public TinyLabel OpenLabel_TinyLabel;
        [System.NonSerialized]
        public TinyLabel CostLabel_TinyLabel;
        [System.NonSerialized]
        public UnityEngine.Transform PopupChestRush_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform Dim_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform RushContainer_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform RayFront_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform RayBack_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform RushContainerBacking_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform RushContainerBackingInnerLight_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform RushContainerBackingInner_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform InfoContainer_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform OpenLabel_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform closeButton_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform closeButtonInner_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform exitIcon_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform ChestBacking_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform ChestIcon_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform BuyButton_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform CurrencyIcon_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform CostLabel_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform BuyButtonOuter_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform BuyButtonInner_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform StarLeft_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform StarLeftTop_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform StarRight_Transform;
        [System.NonSerialized]
        public UnityEngine.Transform StarRightTop_Transform;
        [System.NonSerialized]
        public UILabel OpenLabel_UILabel;
        [System.NonSerialized]
        public UILabel CostLabel_UILabel;
        [System.NonSerialized]
        public UILiveEffect RayFront_UILiveEffect;
        [System.NonSerialized]
        public UILiveEffect RayBack_UILiveEffect;
        [System.NonSerialized]
        public UIPanel PopupChestRush_UIPanel;
        [System.NonSerialized]
        public UISprite Dim_UISprite;
        [System.NonSerialized]
        public UISprite RayFront_UISprite;
        [System.NonSerialized]
        public UISprite RayBack_UISprite;
        [System.NonSerialized]
        public UISprite RushContainerBacking_UISprite;
        [System.NonSerialized]
        public UISprite RushContainerBackingInnerLight_UISprite;
        [System.NonSerialized]
        public UISprite RushContainerBackingInner_UISprite;
        [System.NonSerialized]
        public UISprite closeButton_UISprite;
        [System.NonSerialized]
        public UISprite closeButtonInner_UISprite;
        [System.NonSerialized]
        public UISprite exitIcon_UISprite;
        [System.NonSerialized]
        public UISprite ChestBacking_UISprite;
        [System.NonSerialized]
        public UISprite ChestIcon_UISprite;
        [System.NonSerialized]
        public UISprite BuyButton_UISprite;
        [System.NonSerialized]
        public UISprite CurrencyIcon_UISprite;
        [System.NonSerialized]
        public UISprite BuyButtonOuter_UISprite;
        [System.NonSerialized]
        public UISprite BuyButtonInner_UISprite;
        [System.NonSerialized]
        public UISprite StarLeft_UISprite;
        [System.NonSerialized]
        public UISprite StarLeftTop_UISprite;
        [System.NonSerialized]
        public UISprite StarRight_UISprite;
        [System.NonSerialized]
        public UISprite StarRightTop_UISprite;
        [System.NonSerialized]
        public UIWidget RushContainer_UIWidget;
        /// <summary>
        /// Binds all UI references in one pass, so any method that touches a widget relies on Awake
        /// having run first.
        /// </summary>
        public void Awake()
        {
            System.Collections.Generic.Dictionary<string, UnityEngine.Component> components;
            // Builds one name-to-component dictionary from this game object, which every Set call
            // below reads from.
            InstaFinderUtils.Dic(base.gameObject, out components);
            // Each key string matches the name of the field it fills, so adding or renaming a
            // field means adding or renaming its key here as well.
            InstaFinderUtils.Set(ref Dim_BoxCollider2D, "Dim_BoxCollider2D", components);
            InstaFinderUtils.Set(ref closeButton_BoxCollider2D, "closeButton_BoxCollider2D", components);
            InstaFinderUtils.Set(ref BuyButton_BoxCollider2D, "BuyButton_BoxCollider2D", components);
            InstaFinderUtils.Set(ref PopupChestRush_PopupChestRush, "PopupChestRush_PopupChestRush", components);
            InstaFinderUtils.Set(ref Dim_TinyButton, "Dim_TinyButton", components);
            InstaFinderUtils.Set(ref closeButton_TinyButton, "closeButton_TinyButton", components);
            InstaFinderUtils.Set(ref BuyButton_TinyButton, "BuyButton_TinyButton", components);
            InstaFinderUtils.Set(ref OpenLabel_TinyLabel, "OpenLabel_TinyLabel", components);
            InstaFinderUtils.Set(ref CostLabel_TinyLabel, "CostLabel_TinyLabel", components);
            InstaFinderUtils.Set(ref PopupChestRush_Transform, "PopupChestRush_Transform", components);
            InstaFinderUtils.Set(ref Dim_Transform, "Dim_Transform", components);
            InstaFinderUtils.Set(ref RushContainer_Transform, "RushContainer_Transform", components);
            InstaFinderUtils.Set(ref RayFront_Transform, "RayFront_Transform", components);
            InstaFinderUtils.Set(ref RayBack_Transform, "RayBack_Transform", components);
            InstaFinderUtils.Set(ref RushContainerBacking_Transform, "RushContainerBacking_Transform", components);
            InstaFinderUtils.Set(ref RushContainerBackingInnerLight_Transform, "RushContainerBackingInnerLight_Transform", components);
            InstaFinderUtils.Set(ref RushContainerBackingInner_Transform, "RushContainerBackingInner_Transform", components);
            InstaFinderUtils.Set(ref InfoContainer_Transform, "InfoContainer_Transform", components);
            InstaFinderUtils.Set(ref OpenLabel_Transform, "OpenLabel_Transform", components);
            InstaFinderUtils.Set(ref closeButton_Transform, "closeButton_Transform", components);
            InstaFinderUtils.Set(ref closeButtonInner_Transform, "closeButtonInner_Transform", components);
            InstaFinderUtils.Set(ref exitIcon_Transform, "exitIcon_Transform", components);
            InstaFinderUtils.Set(ref ChestBacking_Transform, "ChestBacking_Transform", components);
            InstaFinderUtils.Set(ref ChestIcon_Transform, "ChestIcon_Transform", components);
            InstaFinderUtils.Set(ref BuyButton_Transform, "BuyButton_Transform", components);
            InstaFinderUtils.Set(ref CurrencyIcon_Transform, "CurrencyIcon_Transform", components);
            InstaFinderUtils.Set(ref CostLabel_Transform, "CostLabel_Transform", components);
            InstaFinderUtils.Set(ref BuyButtonOuter_Transform, "BuyButtonOuter_Transform", components);
            InstaFinderUtils.Set(ref BuyButtonInner_Transform, "BuyButtonInner_Transform", components);
            InstaFinderUtils.Set(ref StarLeft_Transform, "StarLeft_Transform", components);
            InstaFinderUtils.Set(ref StarLeftTop_Transform, "StarLeftTop_Transform", components);
            InstaFinderUtils.Set(ref StarRight_Transform, "StarRight_Transform", components);
            InstaFinderUtils.Set(ref StarRightTop_Transform, "StarRightTop_Transform", components);
            InstaFinderUtils.Set(ref OpenLabel_UILabel, "OpenLabel_UILabel", components);
            InstaFinderUtils.Set(ref CostLabel_UILabel, "CostLabel_UILabel", components);
            InstaFinderUtils.Set(ref RayFront_UILiveEffect, "RayFront_UILiveEffect", components);
            InstaFinderUtils.Set(ref RayBack_UILiveEffect, "RayBack_UILiveEffect", components);
            InstaFinderUtils.Set(ref PopupChestRush_UIPanel, "PopupChestRush_UIPanel", components);
            InstaFinderUtils.Set(ref Dim_UISprite, "Dim_UISprite", components);
            InstaFinderUtils.Set(ref RayFront_UISprite, "RayFront_UISprite", components);
            InstaFinderUtils.Set(ref RayBack_UISprite, "RayBack_UISprite", components);
            InstaFinderUtils.Set(ref RushContainerBacking_UISprite, "RushContainerBacking_UISprite", components);
            InstaFinderUtils.Set(ref RushContainerBackingInnerLight_UISprite, "RushContainerBackingInnerLight_UISprite", components);
            InstaFinderUtils.Set(ref RushContainerBackingInner_UISprite, "RushContainerBackingInner_UISprite", components);
            InstaFinderUtils.Set(ref closeButton_UISprite, "closeButton_UISprite", components);
            InstaFinderUtils.Set(ref closeButtonInner_UISprite, "closeButtonInner_UISprite", components);
            InstaFinderUtils.Set(ref exitIcon_UISprite, "exitIcon_UISprite", components);
            InstaFinderUtils.Set(ref ChestBacking_UISprite, "ChestBacking_UISprite", components);
            InstaFinderUtils.Set(ref ChestIcon_UISprite, "ChestIcon_UISprite", components);
            InstaFinderUtils.Set(ref BuyButton_UISprite, "BuyButton_UISprite", components);
            InstaFinderUtils.Set(ref CurrencyIcon_UISprite, "CurrencyIcon_UISprite", components);
            InstaFinderUtils.Set(ref BuyButtonOuter_UISprite, "BuyButtonOuter_UISprite", components);
            InstaFinderUtils.Set(ref BuyButtonInner_UISprite, "BuyButtonInner_UISprite", components);
            InstaFinderUtils.Set(ref StarLeft_UISprite, "StarLeft_UISprite", components);
            InstaFinderUtils.Set(ref StarLeftTop_UISprite, "StarLeftTop_UISprite", components);
            InstaFinderUtils.Set(ref StarRight_UISprite, "StarRight_UISprite", components);
            InstaFinderUtils.Set(ref StarRightTop_UISprite, "StarRightTop_UISprite", components);
            InstaFinderUtils.Set(ref RushContainer_UIWidget, "RushContainer_UIWidget", components);
        }
        /// <summary>
        /// Adds nothing to the base initialisation; the popup's content is set up in SetContent
        /// instead.
        /// </summary>
        public override void Init()
        {
            base.Init();
        }
        /// <summary>
        /// Runs the base tick first, then reapplies the dim settings on every tick rather than once
        /// at setup.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
            // The dim sprite is sized through TinyUI.SetMaxDimensions on each tick, so a change in
            // screen size is picked up while the popup is open.
            TinyUI.SetMaxDimensions(Dim_UISprite);
            // Tapping the dim area gives no press feedback; because this is set on every tick, a
            // value set elsewhere is overwritten on the next tick.
            Dim_TinyButton.ignoreOnPressFeedback = true;
        }
        public override void Cleanup()
        {
            base.Cleanup();
        }
        /// <summary>
        /// The content from the last successful SetContent; PurchaseRush and TransInCR read it, and
        /// it is not cleared when later content is rejected.
        /// </summary>
        public PopupChestRushContent currentContent;
        /// <summary>
        /// The Def of currentContent.inst, kept so TransInCR can choose a sparkle effect by rarity.
        /// </summary>
        public ChestDef currentChestDef;
        /// <summary>
        /// Resets the button callbacks and, for valid content, copies the chest's icon, gem cost
        /// and rarity colour into the widgets.
        /// </summary>
        public override void SetContent(object content = null)
        {
            base.SetContent(content);
            // All three callbacks are cleared here and are only assigned again at the end of
            // TransInCR, so taps between SetContent and the end of the fade-in do nothing.
            BuyButton_TinyButton.clickCallback = null;
            closeButton_TinyButton.clickCallback = null;
            Dim_TinyButton.clickCallback = null;
            // The as-cast gives null both for a null argument and for any other content type, and
            // the next check treats those cases the same way.
            PopupChestRushContent inst = content as PopupChestRushContent;
            // When the cast fails or inst is null, the fields and widgets keep whatever an earlier
            // call put in them.
            if (inst != null && inst.inst != null)
            {
                currentContent = inst;
                currentChestDef = inst.inst.Def;
                GameDef gameDef = ArenaStars.GameDefinition;
                ChestIcon_UISprite.spriteName = currentChestDef.icon;
                // The label shows the instance's SpeedUpUnlockingGemCost as a number string, not a
                // value taken from the definition.
                CostLabel_UILabel.text = TinyIntExtensions.ToCommaString(inst.inst.SpeedUpUnlockingGemCost);
                // Both ray sprites get the same rarity colour from GetRarityColor, passed through
                // SetAlpha with 0.6, so the front and back rays always match.
                UnityEngine.Color raysColor = TinyColorExtensions.SetAlpha(gameDef.GetRarityColor(currentChestDef.rarity), 0.6f);
                RayFront_UISprite.color = raysColor;
                RayBack_UISprite.color = raysColor;
            }
        }
        /// <summary>
        /// The sparkle effect spawned in TransInCR for Epic or Legendary chests; TransOutCR kills
        /// it and resets it to null.
        /// </summary>
        public CmpParticleEffect glow;
        /// <summary>
        /// The buy button's action, wired in TransInCR only when currentContent was set, so
        /// currentContent is non-null when it runs through that path.
        /// </summary>
        public void PurchaseRush()
        {
            // The popup is closed before the rush is requested, so the chest is rushed only after
            // Close has been called.
            Close();
            PlayerDataMediator.RushChest(currentContent.inst);
        }
        /// <summary>
        /// Adjusts the shared HUD, adds rarity sparkles, fades in and flashes the chest icon, and
        /// wires the buttons only after all of that.
        /// </summary>
        public override System.Collections.IEnumerator TransInCR()
        {
            // Shows the currency overlay and hides navigation buttons while the popup is up;
            // TransOutCR restores the main HUD and the navigation buttons.
            GAME.ShowOverlayBits(OverlayElementType.currencies);
            ScreenMain.instance.ToggleNavigationButtons(false);
            // The null check covers a popup shown without valid content. Only Epic and Legendary
            // chests get sparkles, and other rarities spawn nothing.
            if (currentChestDef != null && (currentChestDef.rarity == eRarityType.Epic || currentChestDef.rarity == eRarityType.Legendary))
            {
                // Epic picks epicChestSparkles, and the only other case that reaches here,
                // Legendary, picks legChestSparkles. The effect is placed at the chest icon's
                // position.
                glow = CmpParticleEffect.Spawn(currentChestDef.rarity == eRarityType.Epic ? ArenaStars.GameDefinition.epicChestSparkles : ArenaStars.GameDefinition.legChestSparkles, ChestIcon_Transform.position, true);
            }
            // Waits for the fade-in to finish before the icon pops and before any button becomes
            // active.
            yield return FadeInCR(panel, 1f, 0f);
            NGUIExtensions.FlashAndPop(ChestIcon_UISprite);
            // Without content there is no chest to rush, so the buy button stays without a
            // callback and only the close paths work.
            if (currentContent != null)
            {
                BuyButton_TinyButton.clickCallback = PurchaseRush;
            }
            // The close button and a tap on the dim both close the popup.
            closeButton_TinyButton.clickCallback = Close;
            Dim_TinyButton.clickCallback = Close;
        }
        /// <summary>
        /// Removes the sparkles, restores the HUD and navigation buttons hidden by TransInCR, and
        /// then fades out.
        /// </summary>
        public override System.Collections.IEnumerator TransOutCR()
        {
            // glow is only set for Epic or Legendary chests, so it may be null here.
            if (glow != null)
            {
                glow.FullKill();
                // Clearing the reference keeps a later TransOutCR from killing the same effect
                // again.
                glow = null;
            }
            ScreenMain.ShowMainHudElements();
            ScreenMain.instance.ToggleNavigationButtons(true);
            // The fade runs after the HUD is restored, so the main HUD is back while the popup is
            // still fading out.
            yield return FadeOutCR(panel, 0f);
        }
    }
    /// <summary>
    /// The content type SetContent accepts; its inst supplies the chest definition, the gem cost
    /// and the chest that gets rushed.
    /// </summary>
    public class PopupChestRushContent
    {
        public ChestInst inst;
    }
}
