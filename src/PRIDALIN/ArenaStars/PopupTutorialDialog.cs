/*
 * Plays a scripted tutorial conversation as a popup. The background dims, a character slides in
 * from off screen, a text box grows open, and each dialog line is typed out in turn. A tap either
 * finishes the current line early or, once the Next or Close button has faded in, moves to the
 * next line or closes the popup. SetContent must run before TransInCR, because the content's
 * dialog list and the shared line index drive every later step. SetNextDialog hooks the
 * typewriter, whose finish callback runs EndCR; EndCR advances the index and reveals the button
 * that ScreenTapped then consumes. When the content asks for a new account, TransOutCR pauses on a
 * name-entry panel until the platform callback reports a created player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using PRIDALIN.ArenaStars;
using UnityEngine;

namespace PRIDALIN.ArenaStars {

    /// <summary>
    /// Tutorial popup built on UIBase; its lifecycle overrides (Init, Tick, SetContent, TransInCR,
    /// TransOutCR, Cleanup) are driven from outside, and the rest of its state is private.
    /// </summary>
    public class PopupTutorialDialog : UIBase {
        /// <summary>
        /// Timings in seconds for the coroutines below; the background fade, the wait after it, the
        /// character slide and the pause after the slide are each used once on the way in and
        /// again, in reverse order, on the way out.
        /// </summary>
        public float                                bgFadeInTime            = 0.2f;
        public float                                fadeInWait              = 0.5f;
        public float                                characterSlideInTime    = 0.5f;
        public float                                characterSlideInPause   = 0.5f;
        /// <summary>
        /// Used for every text box and name panel open or close, where a scale and a move run side
        /// by side over this same time.
        /// </summary>
        public float                                textScaleTime           = 0.5f;
        /// <summary>
        /// Pause after a line finishes typing, before the Next or Close button begins to fade in
        /// (see EndCR).
        /// </summary>
        public float                                finishTextWaitTime      = 0.5f;
        public float                                buttonFadeInTime        = 0.2f;

        /// <summary>
        /// Scene references filled by Awake through a name lookup rather than saved with the
        /// object; the key string passed for each field is the field's own name, so renaming a
        /// field means renaming its key in Awake too.
        /// </summary>
        [NonSerialized] public BoxCollider2D                        EnterNameInputBacking_BoxCollider2D;
        [NonSerialized] public BoxCollider2D                        EnterNameButton_BoxCollider2D;
        [NonSerialized] public BoxCollider2D                        OffscreenAutomatedTestButton_BoxCollider2D;
        [NonSerialized] public ChatInput                            EnterNameInputBacking_ChatInput;
        [NonSerialized] public MeshFilter                           Character_MeshFilter;
        [NonSerialized] public MeshRenderer                         Character_MeshRenderer;
        [NonSerialized] public PopupTutorialDialog                  PopupTutorialDialog_PopupTutorialDialog;
        [NonSerialized] public Spine.Unity.SkeletonAnimation        Character_SkeletonAnimation;
        [NonSerialized] public TinyButton                           EnterNameButton_TinyButton;
        [NonSerialized] public TinyButton                           OffscreenAutomatedTestButton_TinyButton;
        [NonSerialized] public TinyLabel                            TextContainerText_TinyLabel;
        [NonSerialized] public TinyLabel                            TextContainerCharacterName_TinyLabel;
        [NonSerialized] public TinyLabel                            EnterNameContainerText_TinyLabel;
        [NonSerialized] public TinyLabel                            EnterNameContainerCharacterName_TinyLabel;
        [NonSerialized] public TinyLabel                            EnterNameButtonLabel_TinyLabel;
        [NonSerialized] public TinyLabel                            EnterNameErrorLabel_TinyLabel;
        [NonSerialized] public Transform                            PopupTutorialDialog_Transform;
        [NonSerialized] public Transform                            Dim_Transform;
        [NonSerialized] public Transform                            Window_Transform;
        [NonSerialized] public Transform                            Character_Transform;
        [NonSerialized] public Transform                            TextContainer_Transform;
        [NonSerialized] public Transform                            TextContainerBG1_Transform;
        [NonSerialized] public Transform                            TextContainerBG2_Transform;
        [NonSerialized] public Transform                            TextContainerBG3_Transform;
        [NonSerialized] public Transform                            TextContainerNameBacking_Transform;
        [NonSerialized] public Transform                            TextContainerText_Transform;
        [NonSerialized] public Transform                            TextContainerCharacterName_Transform;
        [NonSerialized] public Transform                            EnterNameContainer_Transform;
        [NonSerialized] public Transform                            EnterNameContainerBG1_Transform;
        [NonSerialized] public Transform                            EnterNameContainerBG2_Transform;
        [NonSerialized] public Transform                            EnterNameContainerBG3_Transform;
        [NonSerialized] public Transform                            EnterNameContainerNameBacking_Transform;
        [NonSerialized] public Transform                            EnterNameContainerText_Transform;
        [NonSerialized] public Transform                            EnterNameContainerCharacterName_Transform;
        [NonSerialized] public Transform                            EnterNameInputBacking_Transform;
        [NonSerialized] public Transform                            EnterNameLabel_Transform;
        [NonSerialized] public Transform                            EnterNameButton_Transform;
        [NonSerialized] public Transform                            EnterNameButtonBacking_Transform;
        [NonSerialized] public Transform                            EnterNameButtonLabel_Transform;
        [NonSerialized] public Transform                            EnterNameButtonBlack_Transform;
        [NonSerialized] public Transform                            CreateAccountSpinnerContainer_Transform;
        [NonSerialized] public Transform                            EnterNameErrorLabel_Transform;
        [NonSerialized] public Transform                            NextButtonContainer_Transform;
        [NonSerialized] public Transform                            NextButtonBacking_Transform;
        [NonSerialized] public Transform                            NextButton_Transform;
        [NonSerialized] public Transform                            NextButtonInner_Transform;
        [NonSerialized] public Transform                            CloseButtonContainer_Transform;
        [NonSerialized] public Transform                            CloseButtonBacking_Transform;
        [NonSerialized] public Transform                            CloseButton_Transform;
        [NonSerialized] public Transform                            CloseInner_Transform;
        [NonSerialized] public Transform                            CloseIcon_Transform;
        [NonSerialized] public Transform                            OffscreenAutomatedTestButton_Transform;
        [NonSerialized] public TypewriterEffect                     TextContainerText_TypewriterEffect;
        [NonSerialized] public UIInput                              EnterNameInputBacking_UIInput;
        [NonSerialized] public UIKeyBinding                         EnterNameInputBacking_UIKeyBinding;
        [NonSerialized] public UILabel                              TextContainerText_UILabel;
        [NonSerialized] public UILabel                              TextContainerCharacterName_UILabel;
        [NonSerialized] public UILabel                              EnterNameContainerText_UILabel;
        [NonSerialized] public UILabel                              EnterNameContainerCharacterName_UILabel;
        [NonSerialized] public UILabel                              EnterNameLabel_UILabel;
        [NonSerialized] public UILabel                              EnterNameButtonLabel_UILabel;
        [NonSerialized] public UILabel                              EnterNameErrorLabel_UILabel;
        [NonSerialized] public UIPanel                              PopupTutorialDialog_UIPanel;
        [NonSerialized] public UISprite                             Dim_UISprite;
        [NonSerialized] public UISprite                             Window_UISprite;
        [NonSerialized] public UISprite                             TextContainerBG1_UISprite;
        [NonSerialized] public UISprite                             TextContainerBG2_UISprite;
        [NonSerialized] public UISprite                             TextContainerBG3_UISprite;
        [NonSerialized] public UISprite                             TextContainerNameBacking_UISprite;
        [NonSerialized] public UISprite                             EnterNameContainerBG1_UISprite;
        [NonSerialized] public UISprite                             EnterNameContainerBG2_UISprite;
        [NonSerialized] public UISprite                             EnterNameContainerBG3_UISprite;
        [NonSerialized] public UISprite                             EnterNameContainerNameBacking_UISprite;
        [NonSerialized] public UISprite                             EnterNameInputBacking_UISprite;
        [NonSerialized] public UISprite                             EnterNameButton_UISprite;
        [NonSerialized] public UISprite                             EnterNameButtonBacking_UISprite;
        [NonSerialized] public UISprite                             EnterNameButtonBlack_UISprite;
        [NonSerialized] public UISprite                             NextButtonBacking_UISprite;
        [NonSerialized] public UISprite                             NextButton_UISprite;
        [NonSerialized] public UISprite                             NextButtonInner_UISprite;
        [NonSerialized] public UISprite                             CloseButtonBacking_UISprite;
        [NonSerialized] public UISprite                             CloseButton_UISprite;
        [NonSerialized] public UISprite                             CloseInner_UISprite;
        [NonSerialized] public UISprite                             CloseIcon_UISprite;
        [NonSerialized] public UISprite                             OffscreenAutomatedTestButton_UISprite;
        [NonSerialized] public UIWidget                             NextButtonContainer_UIWidget;
        [NonSerialized] public UIWidget                             CloseButtonContainer_UIWidget;

        /// <summary>
        /// Set to the showing popup in SetContent and cleared to null at the very end of
        /// TransOutCR, after the closing animation has finished.
        /// </summary>
        public static PopupTutorialDialog instance;

        /// <summary>
        /// Alpha of the dim sprite as authored, read in Awake before any fade changes it; both
        /// fades run between zero and this value.
        /// </summary>
        float                                       _initialBgAlpha;
        /// <summary>
        /// Resting local position of the character; the text box and name panel also start and end
        /// their moves at this point, so they appear to grow out of the character.
        /// </summary>
        Vector3                                     _characterInitialPos;
        /// <summary>
        /// Copy of the resting position with x moved to 2000, so the character slides in and out
        /// horizontally at its normal height.
        /// </summary>
        Vector3                                     _characterOffScreenPos;
        PopupTutorialDialogContent                  _content;
        /// <summary>
        /// True once a tap has finished the current line's typing; it stops later taps and held
        /// frames from calling Finish again until SetNextDialog clears it.
        /// </summary>
        bool                                        _finished;
        /// <summary>
        /// Index of the next line to show. SetNextDialog reads it and EndCR increments it after a
        /// line finishes typing, so while a button is visible it already points past the shown line
        /// and equals dialog.Count after the last one.
        /// </summary>
        int                                         _currentDialogIndex;
        /// <summary>
        /// Raised by EndCR once the button fade completes and lowered by the tap that acts on it,
        /// so a single tap advances or closes exactly once.
        /// </summary>
        bool                                        _buttonsFinishedShowing;
        /// <summary>
        /// Seconds left before a tap may skip typing; SetNextDialog sets it to 0.2 so the tap that
        /// opened a line cannot immediately finish it.
        /// </summary>
        float                                       _canSkipTimer;
        /// <summary>
        /// Set only by a successful create-player callback; WaitForNewAccountCR polls it every
        /// frame.
        /// </summary>
        bool                                        _accountCreated;
        /// <summary>
        /// Overlay mask that was active before the popup opened, saved in TransInCR and put back at
        /// the end of TransOutCR.
        /// </summary>
        OverlayElementType                          _previousMask;
        CmpSpinner                                  _createAccountSpinner;
        /// <summary>
        /// Pattern used to accept or reject each typed name character in OnValidateInput.
        /// </summary>
        Regex                                       _validCharacters;

        /// <summary>
        /// Gathers the child components into a name-keyed dictionary, assigns every reference field
        /// from it, then records the starting positions and alpha and wires the input and buttons.
        /// </summary>
        public void Awake() {
            Dictionary<string, Component> d;
            InstaFinderUtils.Dic(gameObject, out d);
            InstaFinderUtils.Set<BoxCollider2D>(ref EnterNameInputBacking_BoxCollider2D, "EnterNameInputBacking_BoxCollider2D", d);
            InstaFinderUtils.Set<BoxCollider2D>(ref EnterNameButton_BoxCollider2D, "EnterNameButton_BoxCollider2D", d);
            InstaFinderUtils.Set<BoxCollider2D>(ref OffscreenAutomatedTestButton_BoxCollider2D, "OffscreenAutomatedTestButton_BoxCollider2D", d);
            InstaFinderUtils.Set<ChatInput>(ref EnterNameInputBacking_ChatInput, "EnterNameInputBacking_ChatInput", d);
            InstaFinderUtils.Set<MeshFilter>(ref Character_MeshFilter, "Character_MeshFilter", d);
            InstaFinderUtils.Set<MeshRenderer>(ref Character_MeshRenderer, "Character_MeshRenderer", d);
            InstaFinderUtils.Set<PopupTutorialDialog>(ref PopupTutorialDialog_PopupTutorialDialog, "PopupTutorialDialog_PopupTutorialDialog", d);
            InstaFinderUtils.Set<Spine.Unity.SkeletonAnimation>(ref Character_SkeletonAnimation, "Character_SkeletonAnimation", d);
            InstaFinderUtils.Set<TinyButton>(ref EnterNameButton_TinyButton, "EnterNameButton_TinyButton", d);
            InstaFinderUtils.Set<TinyButton>(ref OffscreenAutomatedTestButton_TinyButton, "OffscreenAutomatedTestButton_TinyButton", d);
            InstaFinderUtils.Set<TinyLabel>(ref TextContainerText_TinyLabel, "TextContainerText_TinyLabel", d);
            InstaFinderUtils.Set<TinyLabel>(ref TextContainerCharacterName_TinyLabel, "TextContainerCharacterName_TinyLabel", d);
            InstaFinderUtils.Set<TinyLabel>(ref EnterNameContainerText_TinyLabel, "EnterNameContainerText_TinyLabel", d);
            InstaFinderUtils.Set<TinyLabel>(ref EnterNameContainerCharacterName_TinyLabel, "EnterNameContainerCharacterName_TinyLabel", d);
            InstaFinderUtils.Set<TinyLabel>(ref EnterNameButtonLabel_TinyLabel, "EnterNameButtonLabel_TinyLabel", d);
            InstaFinderUtils.Set<TinyLabel>(ref EnterNameErrorLabel_TinyLabel, "EnterNameErrorLabel_TinyLabel", d);
            InstaFinderUtils.Set<Transform>(ref PopupTutorialDialog_Transform, "PopupTutorialDialog_Transform", d);
            InstaFinderUtils.Set<Transform>(ref Dim_Transform, "Dim_Transform", d);
            InstaFinderUtils.Set<Transform>(ref Window_Transform, "Window_Transform", d);
            InstaFinderUtils.Set<Transform>(ref Character_Transform, "Character_Transform", d);
            InstaFinderUtils.Set<Transform>(ref TextContainer_Transform, "TextContainer_Transform", d);
            InstaFinderUtils.Set<Transform>(ref TextContainerBG1_Transform, "TextContainerBG1_Transform", d);
            InstaFinderUtils.Set<Transform>(ref TextContainerBG2_Transform, "TextContainerBG2_Transform", d);
            InstaFinderUtils.Set<Transform>(ref TextContainerBG3_Transform, "TextContainerBG3_Transform", d);
            InstaFinderUtils.Set<Transform>(ref TextContainerNameBacking_Transform, "TextContainerNameBacking_Transform", d);
            InstaFinderUtils.Set<Transform>(ref TextContainerText_Transform, "TextContainerText_Transform", d);
            InstaFinderUtils.Set<Transform>(ref TextContainerCharacterName_Transform, "TextContainerCharacterName_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameContainer_Transform, "EnterNameContainer_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameContainerBG1_Transform, "EnterNameContainerBG1_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameContainerBG2_Transform, "EnterNameContainerBG2_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameContainerBG3_Transform, "EnterNameContainerBG3_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameContainerNameBacking_Transform, "EnterNameContainerNameBacking_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameContainerText_Transform, "EnterNameContainerText_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameContainerCharacterName_Transform, "EnterNameContainerCharacterName_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameInputBacking_Transform, "EnterNameInputBacking_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameLabel_Transform, "EnterNameLabel_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameButton_Transform, "EnterNameButton_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameButtonBacking_Transform, "EnterNameButtonBacking_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameButtonLabel_Transform, "EnterNameButtonLabel_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameButtonBlack_Transform, "EnterNameButtonBlack_Transform", d);
            InstaFinderUtils.Set<Transform>(ref CreateAccountSpinnerContainer_Transform, "CreateAccountSpinnerContainer_Transform", d);
            InstaFinderUtils.Set<Transform>(ref EnterNameErrorLabel_Transform, "EnterNameErrorLabel_Transform", d);
            InstaFinderUtils.Set<Transform>(ref NextButtonContainer_Transform, "NextButtonContainer_Transform", d);
            InstaFinderUtils.Set<Transform>(ref NextButtonBacking_Transform, "NextButtonBacking_Transform", d);
            InstaFinderUtils.Set<Transform>(ref NextButton_Transform, "NextButton_Transform", d);
            InstaFinderUtils.Set<Transform>(ref NextButtonInner_Transform, "NextButtonInner_Transform", d);
            InstaFinderUtils.Set<Transform>(ref CloseButtonContainer_Transform, "CloseButtonContainer_Transform", d);
            InstaFinderUtils.Set<Transform>(ref CloseButtonBacking_Transform, "CloseButtonBacking_Transform", d);
            InstaFinderUtils.Set<Transform>(ref CloseButton_Transform, "CloseButton_Transform", d);
            InstaFinderUtils.Set<Transform>(ref CloseInner_Transform, "CloseInner_Transform", d);
            InstaFinderUtils.Set<Transform>(ref CloseIcon_Transform, "CloseIcon_Transform", d);
            InstaFinderUtils.Set<Transform>(ref OffscreenAutomatedTestButton_Transform, "OffscreenAutomatedTestButton_Transform", d);
            InstaFinderUtils.Set<TypewriterEffect>(ref TextContainerText_TypewriterEffect, "TextContainerText_TypewriterEffect", d);
            InstaFinderUtils.Set<UIInput>(ref EnterNameInputBacking_UIInput, "EnterNameInputBacking_UIInput", d);
            InstaFinderUtils.Set<UIKeyBinding>(ref EnterNameInputBacking_UIKeyBinding, "EnterNameInputBacking_UIKeyBinding", d);
            InstaFinderUtils.Set<UILabel>(ref TextContainerText_UILabel, "TextContainerText_UILabel", d);
            InstaFinderUtils.Set<UILabel>(ref TextContainerCharacterName_UILabel, "TextContainerCharacterName_UILabel", d);
            InstaFinderUtils.Set<UILabel>(ref EnterNameContainerText_UILabel, "EnterNameContainerText_UILabel", d);
            InstaFinderUtils.Set<UILabel>(ref EnterNameContainerCharacterName_UILabel, "EnterNameContainerCharacterName_UILabel", d);
            InstaFinderUtils.Set<UILabel>(ref EnterNameLabel_UILabel, "EnterNameLabel_UILabel", d);
            InstaFinderUtils.Set<UILabel>(ref EnterNameButtonLabel_UILabel, "EnterNameButtonLabel_UILabel", d);
            InstaFinderUtils.Set<UILabel>(ref EnterNameErrorLabel_UILabel, "EnterNameErrorLabel_UILabel", d);
            InstaFinderUtils.Set<UIPanel>(ref PopupTutorialDialog_UIPanel, "PopupTutorialDialog_UIPanel", d);
            InstaFinderUtils.Set<UISprite>(ref Dim_UISprite, "Dim_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref Window_UISprite, "Window_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref TextContainerBG1_UISprite, "TextContainerBG1_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref TextContainerBG2_UISprite, "TextContainerBG2_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref TextContainerBG3_UISprite, "TextContainerBG3_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref TextContainerNameBacking_UISprite, "TextContainerNameBacking_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref EnterNameContainerBG1_UISprite, "EnterNameContainerBG1_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref EnterNameContainerBG2_UISprite, "EnterNameContainerBG2_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref EnterNameContainerBG3_UISprite, "EnterNameContainerBG3_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref EnterNameContainerNameBacking_UISprite, "EnterNameContainerNameBacking_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref EnterNameInputBacking_UISprite, "EnterNameInputBacking_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref EnterNameButton_UISprite, "EnterNameButton_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref EnterNameButtonBacking_UISprite, "EnterNameButtonBacking_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref EnterNameButtonBlack_UISprite, "EnterNameButtonBlack_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref NextButtonBacking_UISprite, "NextButtonBacking_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref NextButton_UISprite, "NextButton_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref NextButtonInner_UISprite, "NextButtonInner_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref CloseButtonBacking_UISprite, "CloseButtonBacking_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref CloseButton_UISprite, "CloseButton_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref CloseInner_UISprite, "CloseInner_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref CloseIcon_UISprite, "CloseIcon_UISprite", d);
            InstaFinderUtils.Set<UISprite>(ref OffscreenAutomatedTestButton_UISprite, "OffscreenAutomatedTestButton_UISprite", d);
            InstaFinderUtils.Set<UIWidget>(ref NextButtonContainer_UIWidget, "NextButtonContainer_UIWidget", d);
            InstaFinderUtils.Set<UIWidget>(ref CloseButtonContainer_UIWidget, "CloseButtonContainer_UIWidget", d);

            // Must read the authored alpha here, before TransInCR sets the dim sprite to zero at
            // the start of its fade.
            _initialBgAlpha = Dim_UISprite.alpha;
            _characterInitialPos = Character_Transform.localPosition;
            _characterOffScreenPos = _characterInitialPos;
            _characterOffScreenPos.x = 2000f;
            // The name panel stays hidden until WaitForNewAccountCR turns it on during the close.
            EnterNameContainer_Transform.SetActive(false);

            EnterNameButton_TinyButton.clickCallback = CreateAccountClicked;

            // The spinner is created once inside its container, drawn at depth 1000, then hidden
            // with the container until an account request is in flight; Tick advances it every
            // frame.
            _createAccountSpinner       = CmpSpinner.Spawn(CreateAccountSpinnerContainer_Transform);
            _createAccountSpinner.SetDepth(1000);
            CreateAccountSpinnerContainer_Transform.SetActive(false);
            // The input's own limit comes from the same maximum that CreateAccountClicked checks,
            // so typing alone cannot go past it.
            EnterNameInputBacking_UIInput.characterLimit = DefManager.globalGameDefs.maxNameLength;
            // Each typed character is passed through OnValidateInput before it is added.
            EnterNameInputBacking_UIInput.onValidate += OnValidateInput;
            // Allows ASCII letters, digits, period, underscore, hyphen, space and round brackets;
            // only one character is ever tested, so the + has no effect.
            _validCharacters              = new Regex(@"[A-Za-z0-9\._\- \(\)]+");

            // Lets the hidden test button drive the dialog through the same path as a screen tap.
            OffscreenAutomatedTestButton_TinyButton.clickCallback = ScreenTapped;
        }

        /// <summary>
        /// Checks only the single added character; the current text and position are ignored. For
        /// example 'k' or '(' is returned unchanged, while '!' or 'é' is not in the pattern and the
        /// null character is returned, which the input takes as a rejection.
        /// </summary>
        char OnValidateInput(string text, int charIndex, char addedChar) {
            string toCheck = "" + addedChar;
            if(_validCharacters.IsMatch(toCheck)) {
                return addedChar;
            } else {
                return '\0';
            }
        }

        /// <summary>
        /// Runs base setup, then turns off closing by escape so the popup can only be left through
        /// its own buttons.
        /// </summary>
        public override void Init() {
            base.Init();
            // The guide's lines and the name entry are not left by the back key.
            closeWithEscape = false;
        }

        /// <summary>
        /// Advances the spinner, counts down the skip delay and turns mouse input into taps once
        /// per frame.
        /// </summary>
        public override void Tick( float dt ) {
            base.Tick( dt );

            if (_createAccountSpinner != null) {
                _createAccountSpinner.Tick(dt);
            }

            // Counts down only while not negative, so the timer stops just below zero, for example
            // 0.2 falls to about -0.008 after thirteen 16 ms frames, which still passes the <= 0
            // check in ScreenTapped.
            if(_canSkipTimer >= 0f) {
                _canSkipTimer -= dt;
            }

            // GetMouseButton is true on every frame the button is held, not only on the press; the
            // state and focus checks ignore taps during transitions or while another window has
            // focus, and the flags in ScreenTapped keep a held press from acting twice on one
            // stage.
            if(state == State.Active && hasFocus && Input.GetMouseButton(0)) {
                ScreenTapped();
            }
        }

        /// <summary>
        /// Handles one tap in two stages. While a line is typing and the skip delay has run out, it
        /// finishes the typing. Once a button has faded in, it either closes or opens the next
        /// line. With three lines, the last EndCR leaves the index at 3, the Close button shows,
        /// and the next tap finds 3 &gt;= 3 and closes.
        /// </summary>
        void ScreenTapped() {
            if(!_finished && _canSkipTimer <= 0.0f) {
                _finished = true;
                TextContainerText_TypewriterEffect.Finish();
            }
            if(_buttonsFinishedShowing) {
                _buttonsFinishedShowing = false;
                if(_currentDialogIndex >= _content.dialog.Count) {
                    Game.PlaySound(eSoundFXType.UI_ButtonPositive);
                    Close();
                } else {
                    Game.PlaySound(eSoundFXType.UI_Click);
                    SetNextDialog();
                }
            }
        }

        /// <summary>
        /// Hooked to the typewriter's text update by method name in SetNextDialog, so the name
        /// string there must change with this method; plays one typing sound per update.
        /// </summary>
        public void TypewritterTyped() {
            Game.PlaySound(eSoundFXType.TextTypeSound);
        }

        /// <summary>
        /// Hooked to the typewriter's finish by method name in SetNextDialog; starts EndCR on the
        /// shared coroutine runner.
        /// </summary>
        public void TypewritterFinished() {
            MonoBehaviorUtility.StartCR(EndCR());
        }

        /// <summary>
        /// Switches the character to a looping idle, waits finishTextWaitTime, advances the index
        /// and fades in a button. With two lines, finishing the first leaves the index at 1 &lt; 2
        /// and shows Next; finishing the second leaves it at 2 and shows Close. Only after the fade
        /// does it let ScreenTapped act.
        /// </summary>
        IEnumerator EndCR() {
            Character_SkeletonAnimation.AnimationState.SetAnimation(0, "Idle", true);
            yield return new WaitForSeconds(finishTextWaitTime);
            _currentDialogIndex++;
            UIWidget button = (_currentDialogIndex >= _content.dialog.Count) ? CloseButtonContainer_UIWidget : NextButtonContainer_UIWidget;
            yield return TinyCR.Fade( ( alpha ) => {
                    button.alpha = alpha;
                }, 0f, 1f, buttonFadeInTime );
            _buttonsFinishedShowing = true;
        }


        /// <summary>
        /// Starts the line at _currentDialogIndex, which must be below dialog.Count; ScreenTapped
        /// checks this before calling, and TransInCR calls it with index 0, so the content needs at
        /// least one line.
        /// </summary>
        void SetNextDialog() {
            // Both buttons are hidden while a line types; EndCR reveals one of them again.
            NextButtonContainer_UIWidget.alpha = 0f;
            CloseButtonContainer_UIWidget.alpha = 0f;
            _finished = false;
            _canSkipTimer = 0.2f;
            DialogData data = _content.dialog[_currentDialogIndex];
            Character_SkeletonAnimation.AnimationState.SetAnimation(0, "Talk", true);
            // A line with its own voice callout plays that voice; any other line plays the generic
            // emote sound instead.
            if(data.voiceCallout != eSoundFXType.None) {
                Game.PlayVoice(data.voiceCallout);
            } else {
                Game.PlaySound(eSoundFXType.ArenaMasterEmote);
            }
            TextContainerText_UILabel.text = TinyLoc.GetText(data.textToken);
            // The handler lists are emptied before ResetToBeginning and filled only after it, so
            // any callback raised by the reset reaches no handler and cannot start EndCR for the
            // line being replaced.
            TextContainerText_TypewriterEffect.onFinished = new List<EventDelegate>();
            TextContainerText_TypewriterEffect.onTextUpdated = new List<EventDelegate>();
            TextContainerText_TypewriterEffect.ResetToBeginning();
            TextContainerText_TypewriterEffect.onFinished = new List<EventDelegate>() { new EventDelegate( this, "TypewritterFinished" ) };
            TextContainerText_TypewriterEffect.onTextUpdated = new List<EventDelegate>() { new EventDelegate( this, "TypewritterTyped" ) };
        }

        public override void Cleanup() {
            base.Cleanup();
        }


        /// <summary>
        /// Takes the content as PopupTutorialDialogContent; any other type leaves _content null,
        /// and the later methods read it without a check. Resets the line index and stage flags so
        /// the dialog always starts at its first line.
        /// </summary>
        public override void SetContent(object content = null) {
            base.SetContent(content);
            _content = content as PopupTutorialDialogContent;
            _finished = false;
            _currentDialogIndex = 0;
            _buttonsFinishedShowing = false;
            instance = this;
        }

        /// <summary>
        /// Opening sequence: hide the overlay, reset every animated part, fade in the dim, slide in
        /// the character, grow the text box out of the character, then start the first line.
        /// </summary>
        public override IEnumerator TransInCR() {
            // The current mask is saved before it is replaced so TransOutCR can restore it.
            _previousMask = ScreenOverlay.currentMask;
            ScreenOverlay.instance.ShowElementBits(OverlayElementType.None);
            // Resets every animated part each time, so a reopened popup starts from the same state
            // as the first time.
            Character_Transform.localPosition = _characterOffScreenPos;
            TextContainerText_UILabel.text = "";
            NextButtonContainer_UIWidget.alpha = 0f;
            CloseButtonContainer_UIWidget.alpha = 0f;
            TextContainer_Transform.localScale = Vector3.zero;

            yield return TinyCR.Fade((alpha) => {
                Dim_UISprite.alpha = alpha;
            }, 0f, _initialBgAlpha, bgFadeInTime);

            yield return new WaitForSeconds(fadeInWait);

            yield return TinyCR.Move(Character_Transform, _characterOffScreenPos, _characterInitialPos, characterSlideInTime, TinyUI.CurrentSettings.curves.hugeOverShoot);
            yield return new WaitForSeconds(characterSlideInPause);

            Game.PlaySound(eSoundFXType.StatContainerScrape);
            // The scale runs as a separate coroutine while the move is awaited; both last
            // textScaleTime, so the box widens from zero width at the character to full width at
            // the center and both finish together.
            MonoBehaviorUtility.StartCR(
                    TinyCR.Scale(TextContainer_Transform, new Vector3(0f, 1f, 1f), new Vector3(1f, 1f, 1f), textScaleTime, TinyUI.CurrentSettings.curves.hugeOverShoot)
                );
            yield return TinyCR.Move(TextContainer_Transform, _characterInitialPos, Vector3.zero, textScaleTime, TinyUI.CurrentSettings.curves.hugeOverShoot);

            // The first line starts only once the text box is fully open.
            SetNextDialog();
        }

        /// <summary>
        /// Closing sequence, the reverse of TransInCR, with the optional name entry placed between
        /// hiding the text box and sliding the character away.
        /// </summary>
        public override IEnumerator TransOutCR() {
            // Emptying the handler lists first means a line still typing can no longer start EndCR
            // or play typing sounds while the popup closes.
            TextContainerText_TypewriterEffect.onFinished = new List<EventDelegate>();
            TextContainerText_TypewriterEffect.onTextUpdated = new List<EventDelegate>();
            NextButtonContainer_UIWidget.alpha = 0f;
            CloseButtonContainer_UIWidget.alpha = 0f;
            Game.PlaySound(eSoundFXType.StatContainerScrape);
            MonoBehaviorUtility.StartCR(
                    TinyCR.Scale(TextContainer_Transform, new Vector3(1f, 1f, 1f), new Vector3(0f, 1f, 1f), textScaleTime, TinyUI.CurrentSettings.curves.transOut)
                );
            yield return TinyCR.Move(TextContainer_Transform, Vector3.zero, _characterInitialPos, textScaleTime, TinyUI.CurrentSettings.curves.transOut);

            // With waitForNewAccount set, the close stops here until an account has been created.
            if(_content.waitForNewAccount) {
                yield return WaitForNewAccountCR();
            }
            yield return new WaitForSeconds(characterSlideInPause);
            yield return TinyCR.Move(Character_Transform, _characterInitialPos, _characterOffScreenPos, characterSlideInTime, TinyUI.CurrentSettings.curves.transOut);
            yield return new WaitForSeconds(fadeInWait);
            yield return TinyCR.Fade((alpha) => {
                Dim_UISprite.alpha = alpha;
            }, _initialBgAlpha, 0f, bgFadeInTime);
            // The overlay mask and the static instance are only restored after every animation has
            // finished.
            ScreenOverlay.instance.ShowElementBits(_previousMask);
            instance = null;
        }

        /// <summary>
        /// Opens the name panel the same way the text box opens, with its colliders off while it
        /// animates. It then enables input, reports a step string to TutorialManager and waits
        /// frame by frame for _accountCreated before closing the panel again.
        /// </summary>
        IEnumerator WaitForNewAccountCR() {
            EnterNameContainer_Transform.SetActive(true);
            // Colliders stay off until the panel has finished growing, so nothing can be clicked
            // mid-animation.
            EnableInputAndSubmitButton(false);
            MonoBehaviorUtility.StartCR(
                    TinyCR.Scale(EnterNameContainer_Transform, new Vector3(0f, 1f, 1f), new Vector3(1f, 1f, 1f), textScaleTime, TinyUI.CurrentSettings.curves.hugeOverShoot)
            );
            yield return TinyCR.Move(EnterNameContainer_Transform, _characterInitialPos, Vector3.zero, textScaleTime, TinyUI.CurrentSettings.curves.hugeOverShoot);
            EnableInputAndSubmitButton(true);
            TutorialManager.UpdateScriptedBattleStep("account created and slideout hidden");
            while(!_accountCreated) {
                yield return null;
            }
            // Input is disabled again before the panel shrinks, so no second request can start
            // while it closes.
            EnableInputAndSubmitButton(false);
            MonoBehaviorUtility.StartCR(
                    TinyCR.Scale(EnterNameContainer_Transform, new Vector3(1f, 1f, 1f), new Vector3(0f, 1f, 1f), textScaleTime, TinyUI.CurrentSettings.curves.transOut)
            );
            yield return TinyCR.Move(EnterNameContainer_Transform, Vector3.zero, _characterInitialPos, textScaleTime, TinyUI.CurrentSettings.curves.transOut);
        }

        /// <summary>
        /// Switches only the two colliders, so the input and button stay visible but stop taking
        /// touches; it leaves the spinner and error label alone.
        /// </summary>
        void EnableInputAndSubmitButton(bool enable) {
            EnterNameButton_BoxCollider2D.enabled = enable;
            EnterNameInputBacking_BoxCollider2D.enabled = enable;
        }

        /// <summary>
        /// Validates the trimmed name from the label and, if it passes, locks input, shows the
        /// spinner and sends the create-player request. An empty name is ignored with no message.
        /// If the minimum were 3, "ab" would show the too-short text with {MIN_AMOUNT} replaced by
        /// 3 and leave input enabled.
        /// </summary>
        void CreateAccountClicked() {
            string nameText = EnterNameLabel_UILabel.text.Trim();
            if(string.IsNullOrEmpty(nameText)) {
                return;
            }
            if(nameText.Length < DefManager.globalGameDefs.minNameLength) {
                EnterNameErrorLabel_UILabel.text = TinyLoc.GetText("ui_name_too_short").Replace("{MIN_AMOUNT}", DefManager.globalGameDefs.minNameLength.ToString());
                return;
            }
            if(nameText.Length > DefManager.globalGameDefs.maxNameLength) {
                EnterNameErrorLabel_UILabel.text = TinyLoc.GetText("ui_name_too_long").Replace("{MAX_AMOUNT}", DefManager.globalGameDefs.maxNameLength.ToString());
                return;
            }
            // Input stays locked from here until OnCreatePlayerCallback either unlocks it or the
            // account is created.
            EnableInputAndSubmitButton(false);
            CreateAccountSpinnerContainer_Transform.SetActive(true);
            EnterNameErrorLabel_UILabel.text = string.Empty;
            // The request carries the trimmed name, the current local settings and the content's
            // tracking id.
            CreatePlayerData cp = new CreatePlayerData { name = nameText, settings = ArenaStars.localSettings, tutorialId = _content.tutorialTrackingId };
            TinyPlatform.CreatePlayer(cp, OnCreatePlayerCallback);
        }

        /// <summary>
        /// Always hides the spinner first. A name error token unlocks input and shows the localized
        /// message; both placeholders are replaced because the token may be either a minimum or a
        /// maximum message. A result counts as success only with both player data and a guid;
        /// anything else unlocks input again with no message.
        /// </summary>
        void OnCreatePlayerCallback(PlayerClientData newPlayerData, string guid, string nameValidationErrorToken) {
            CreateAccountSpinnerContainer_Transform.SetActive(false);
            if(!nameValidationErrorToken.IsNullOrEmpty()) {
                EnableInputAndSubmitButton(true);
                string errorText = TinyLoc.GetText(nameValidationErrorToken);
                errorText = errorText.Replace("{MIN_AMOUNT}", DefManager.globalGameDefs.minNameLength.ToString());
                errorText = errorText.Replace("{MAX_AMOUNT}", DefManager.globalGameDefs.maxNameLength.ToString());
                EnterNameErrorLabel_UILabel.text = errorText;
                return;
            }
            if(newPlayerData != null && !guid.IsNullOrEmpty()) {
                // On success a new save file is created for the guid, the API client gets the
                // player's id and token, the player manager is initialized, and the server's
                // settings replace, apply and save the local ones.
                TinyPlatform.CreateNewSaveFile(guid, ArenaStars.instance.shouldLinkNewAccount);
                TinyApiServer.SetPlayerIdAndToken(newPlayerData.id, newPlayerData.authToken);
                PlayerManager.Initialize(newPlayerData);
                ArenaStars.localSettings = newPlayerData.settings;
                ArenaStars.localSettings.ApplySettings();
                ArenaStars.SaveSettingsLocally();
                // Releases the wait loop in WaitForNewAccountCR, which then closes the name panel
                // and lets TransOutCR finish.
                _accountCreated = true;
            } else {
                EnableInputAndSubmitButton(true);
            }
        }
    }
}
