/*
 * Declares the fields for the popup's child components, one for each key that Awake passes to
 * InstaFinderUtils.Set. NonSerialized keeps Unity from saving these fields or showing them in the
 * Inspector. As a result, they hold values only after Awake has filled them by lookup, not through
 * scene references set in the editor.
 */
using UnityEngine;
using System;

namespace PRIDALIN.ArenaStars
{
    public partial class PopupLevelUp
    {
        /// <summary>
        /// Collider of the dim layer. The click callbacks belong to the TinyButton declared below.
        /// </summary>
        [NonSerialized]
        public BoxCollider2D Dim_BoxCollider2D;

        [NonSerialized]
        public BoxCollider2D collectButton_BoxCollider2D;

        [NonSerialized]
        public PopupLevelUp PopupLevelUp_PopupLevelUp;

        /// <summary>
        /// Click target for the dim layer. Its callback is null from Init until the button
        /// container fades in, then becomes Close or NextLevelup. Init also turns its press
        /// feedback off.
        /// </summary>
        [NonSerialized]
        public TinyButton Dim_TinyButton;

        /// <summary>
        /// The main button. At every point where callbacks change, it is given the same callback as
        /// the dim layer, so both always act alike.
        /// </summary>
        [NonSerialized]
        public TinyButton collectButton_TinyButton;

        [NonSerialized]
        public TinyLabel levelLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel titleLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel messageLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel statsLabel_TinyLabel;

        [NonSerialized]
        public TinyLabel collectButtonLabel_TinyLabel;

        [NonSerialized]
        public Transform PopupLevelUp_Transform;

        [NonSerialized]
        public Transform Dim_Transform;

        [NonSerialized]
        public Transform Window_Transform;

        [NonSerialized]
        public Transform confirmContainer_Transform;

        [NonSerialized]
        public Transform levelGlow1_Transform;

        [NonSerialized]
        public Transform levelGlow2_Transform;

        [NonSerialized]
        public Transform levelLabel_Transform;

        [NonSerialized]
        public Transform titleLabel_Transform;

        [NonSerialized]
        public Transform messageLabel_Transform;

        [NonSerialized]
        public Transform statsLabel_Transform;

        [NonSerialized]
        public Transform iconLevelUp_Transform;

        [NonSerialized]
        public Transform CollectContainer_Transform;

        [NonSerialized]
        public Transform collectButton_Transform;

        [NonSerialized]
        public Transform collectButtonLabel_Transform;

        [NonSerialized]
        public Transform collectButtonLight_Transform;

        [NonSerialized]
        public Transform collectButtonBlack_Transform;

        [NonSerialized]
        public Transform windowContainer_Transform;

        [NonSerialized]
        public Transform whiteBacking_Transform;

        [NonSerialized]
        public Transform blackBacking_Transform;

        [NonSerialized]
        public Transform lightOutline_Transform;

        [NonSerialized]
        public Transform lightBacking_Transform;

        [NonSerialized]
        public Transform fillBacking_Transform;

        /// <summary>
        /// The four star transforms are popped together by LevelUpEffect, each with the same 0.2
        /// values.
        /// </summary>
        [NonSerialized]
        public Transform starLeft_Transform;

        [NonSerialized]
        public Transform starLeftTop_Transform;

        [NonSerialized]
        public Transform starRight_Transform;

        [NonSerialized]
        public Transform starRightTop_Transform;

        [NonSerialized]
        public Transform WhiteDetail_TR_Transform;

        [NonSerialized]
        public Transform WhiteDetail_TL_Transform;

        [NonSerialized]
        public Transform WhiteDetail_BL_Transform;

        [NonSerialized]
        public Transform WhiteDetail_BR_Transform;

        [NonSerialized]
        public Transform WhiteDetail_R_Transform;

        [NonSerialized]
        public Transform WhiteDetail_L_Transform;

        [NonSerialized]
        public Transform upperContainer_Transform;

        [NonSerialized]
        public Transform upperBlackBacking_Transform;

        /// <summary>
        /// Receives the new level number from SetContent.
        /// </summary>
        [NonSerialized]
        public UILabel levelLabel_UILabel;

        [NonSerialized]
        public UILabel titleLabel_UILabel;

        /// <summary>
        /// The message and stats labels get localised text with the bonus name, and the stats label
        /// also gets the percentage. Both are filled only when a previous level definition is
        /// present.
        /// </summary>
        [NonSerialized]
        public UILabel messageLabel_UILabel;

        [NonSerialized]
        public UILabel statsLabel_UILabel;

        [NonSerialized]
        public UILabel collectButtonLabel_UILabel;

        [NonSerialized]
        public UILiveEffect levelGlow1_UILiveEffect;

        [NonSerialized]
        public UILiveEffect levelGlow2_UILiveEffect;

        [NonSerialized]
        public UILiveEffect levelLabel_UILiveEffect;

        [NonSerialized]
        public UIPanel PopupLevelUp_UIPanel;

        /// <summary>
        /// Sized by TinyUI.SetMaxDimensions in Init.
        /// </summary>
        [NonSerialized]
        public UISprite Dim_UISprite;

        [NonSerialized]
        public UISprite levelGlow1_UISprite;

        [NonSerialized]
        public UISprite levelGlow2_UISprite;

        /// <summary>
        /// Its sprite name follows the upgrade type in SetContent. Its transform's position is
        /// where LevelUpEffect spawns the star particles.
        /// </summary>
        [NonSerialized]
        public UISprite iconLevelUp_UISprite;

        [NonSerialized]
        public UISprite collectButton_UISprite;

        [NonSerialized]
        public UISprite collectButtonLight_UISprite;

        [NonSerialized]
        public UISprite collectButtonBlack_UISprite;

        [NonSerialized]
        public UISprite whiteBacking_UISprite;

        [NonSerialized]
        public UISprite blackBacking_UISprite;

        [NonSerialized]
        public UISprite lightBacking_UISprite;

        [NonSerialized]
        public UISprite fillBacking_UISprite;

        [NonSerialized]
        public UISprite starLeft_UISprite;

        [NonSerialized]
        public UISprite starLeftTop_UISprite;

        [NonSerialized]
        public UISprite starRight_UISprite;

        [NonSerialized]
        public UISprite starRightTop_UISprite;

        [NonSerialized]
        public UISprite WhiteDetail_TR_UISprite;

        [NonSerialized]
        public UISprite WhiteDetail_TL_UISprite;

        [NonSerialized]
        public UISprite WhiteDetail_BL_UISprite;

        [NonSerialized]
        public UISprite WhiteDetail_BR_UISprite;

        [NonSerialized]
        public UISprite WhiteDetail_R_UISprite;

        [NonSerialized]
        public UISprite WhiteDetail_L_UISprite;

        [NonSerialized]
        public UISprite upperBlackBacking_UISprite;

        /// <summary>
        /// Container of the collect button. Its alpha is set to 0 at the start of TransInCR, it
        /// fades in before the buttons are wired, and NextLevelup fades it out.
        /// </summary>
        [NonSerialized]
        public UIWidget CollectContainer_UIWidget;

    }
}
