/*
 * Turns OnClick, OnPress, OnHover, OnDragOut and OnLongPress messages into callbacks, a click
 * sound, a press-in scale and optional bulge and highlight effects. RunButtonCode is the single
 * click path, reached from OnClick or, with activeOnPress, from the press itself. Awake records
 * the scale of the transform GetCurrentBulgeTransform picks, and press and release swap that
 * transform between the original and pressed scales.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(UISprite))]
[ExecuteInEditMode]
public class TinyButton : MonoBehaviour {
    [NonSerialized]
    public Action clickCallback;
    [NonSerialized]
    public Action<bool> hoverCallback;
    [NonSerialized]
    public Action longPressCallback;
    [SerializeField]
    public int clickSoundId;

    [SerializeField]
    public bool activeOnPress;
    [SerializeField]
    public bool bulgeOnClick;
    [SerializeField]
    public bool bulgeParent;
    [SerializeField]
    public bool highlightOnClick;
    [SerializeField]
    public string scrollTextToken;
    [NonSerialized]
    public UISprite sprite;
    [NonSerialized]
    public BoxCollider2D boxCollider;
    [NonSerialized]
    public bool holdingDown;
    [NonSerialized]
    public float holdTime;
    [NonSerialized]
    Vector2 _startSize;
    [NonSerialized]
    string _origSpriteName;
    [NonSerialized]
    public TinySprite[] tinySprites;
    [NonSerialized]
    public bool playSoundDirectFromCode;

    /// <summary>
    /// When set, OnPress still runs the click and resets holdTime but skips hold tracking and
    /// scaling, so holdTime never grows.
    /// </summary>
    public bool ignoreOnPressFeedback;

    [SerializeField]
    public Transform alternateBulgeTransform;

    [NonSerialized]
    public Vector2 originalPressScale;

    [NonSerialized]
    public Vector2 pressScale;
    /// <summary>
    /// The pressed scale is 90% of the original, so (1, 1) becomes (0.9, 0.9).
    /// </summary>
    public const float PRESS_IN_AMOUNT = 0.90f;

    [NonSerialized]
    private bool _enabled = true;

    void Awake()
    {
        Initialize();

        // Captured once from whichever transform is chosen now. Casting to Vector2 drops z, and
        // Unity's Vector2-to-Vector3 conversion sets z to 0 whenever these scales are written
        // back.
        originalPressScale = (Vector2)GetCurrentBulgeTransform().localScale;
        pressScale = originalPressScale * PRESS_IN_AMOUNT;
    }

    /// <summary>
    /// The sprite == null guard makes repeat calls do nothing. tinySprites is built here only if
    /// highlightOnClick is already set; TryHighlight with force can build it later.
    /// </summary>
    public void Initialize()
    {
        if(sprite == null)
        {
            sprite = GetComponent<UISprite>();
            if ( highlightOnClick )
            {
                tinySprites = TinySprite.Init(this.transform.GetComponentsInChildren<UIWidget>());
            }
            boxCollider = GetComponent<BoxCollider2D>();
            _startSize = new Vector2( sprite.width, sprite.height );
            _origSpriteName = sprite.spriteName;
        }
    }

    void Update()
    {
        if ( holdingDown )
        {
            holdTime += Time.deltaTime;
        }
    }

    void OnEnable()
    {
        holdingDown = false;
    }

    /// <summary>
    /// Each Subscribe replaces the earlier callback instead of adding to it.
    /// </summary>
    public void Subscribe( Action callback, int soundId = 0 )
    {
        clickCallback = callback;
        clickSoundId = soundId;
    }

    public void Subscribe( int param, Action<int> callback, int soundId = 0 )
    {
        // The lambda captures param, so the callback receives the value given at subscribe time.
        clickCallback = () => { callback(param); };
        clickSoundId = soundId;
    }

    public void Select(
        bool selected,
        Action<UISprite> selectedSprite,
        Action<UISprite> notSelectedSprite
    )
    {
        // The name is always rebuilt from _origSpriteName, so suffixes never stack: "play" becomes
        // "play_selected" and back. Initialize must have run first.
        sprite.spriteName = selected
            ? _origSpriteName + "_selected"
            : _origSpriteName;
        sprite.MakePixelPerfect();
        _startSize = new Vector2( sprite.width, sprite.height );
        if ( selected )
        {
            if(selectedSprite != null)
                selectedSprite(sprite);
        }
        else if (notSelectedSprite != null)
        {
            notSelectedSprite(sprite);
        }
    }

    void OnLongPress()
    {
        if(longPressCallback != null)
            longPressCallback();
    }

    void OnHover( bool IsHovering )
    {
        hoverCallback.SafeInvoke<bool>(IsHovering);
    }

    public void PlayButtonSound()
    {
        TinyAudio.PlaySound( TinyAudio.LookupSound, clickSoundId );
    }

    /// <summary>
    /// A disabled button does nothing, not even the sound. The active check comes after the
    /// callback, so a callback that hides the button also skips the bulge and highlight.
    /// </summary>
    public void RunButtonCode()
    {
        if(!this._enabled)
            return;

        if( !playSoundDirectFromCode )
            PlayButtonSound();

        if ( clickCallback != null )
        {
            clickCallback();
        }

        if ( gameObject.activeSelf && gameObject.activeInHierarchy )
        {
            if ( bulgeOnClick )
            {
                ButtonBulge();
            }
            if ( highlightOnClick )
            {
                this.TryHighlight(PRIDALIN.ArenaStars.ArenaStars.GameDefinition.buttonClickHighlight);
            }
        }
    }

    public void TryHighlight(TinySprite.HighlightArgs args , bool force = false)
    {
        if (this.tinySprites == null && force)
        {
            this.tinySprites = TinySprite.Init(this.transform.GetComponentsInChildren<UIWidget>());
        }
        
        if ( this.tinySprites != null )
        {
            this.tinySprites.RunFuncOnAll(x=>{
                x.Highlight( args );
            });

        }
    }

    void OnClick()
    {
        if ( !activeOnPress )
        {
            RunButtonCode();
        }
    }

    /// <summary>
    /// Scale changes only when the holding state flips, so repeated pressed messages apply it once.
    /// Release resets holdTime even when feedback is ignored.
    /// </summary>
    void OnPress( bool pressed )
    {
        if ( pressed )
        {
            if ( activeOnPress )
            {
                RunButtonCode();
            }
        }
        else
        {
            holdTime = 0;
        }

        if (this.ignoreOnPressFeedback)
            return;

        bool wasHolding = holdingDown;
        holdingDown = pressed;

        bool propertyChanged = wasHolding != holdingDown;
        if (propertyChanged)
        {
            if (pressed)
            {
                if (gameObject.activeInHierarchy)
                {
                    var bulgeTransform = GetCurrentBulgeTransform();
                    // holdingDown is already true here, even when the object is inactive and the
                    // scale is left alone.
                    bulgeTransform.localScale = pressScale;
                }
            }
            else{
                CancelPress();
            }
        }
    }

    /// <summary>
    /// Shows the press state from code without running the click or touching holdTime. Releasing
    /// also clears holdingDown through CancelPress.
    /// </summary>
    public void ShowVisuallyPressed(bool pressed)
    {
        if (pressed)
        {
            if (gameObject.activeInHierarchy)
            {
                var bulgeTransform = GetCurrentBulgeTransform();
                bulgeTransform.localScale = pressScale;
            }
        }
        else
        {
            CancelPress();
        }
    }

    /// <summary>
    /// Priority order: alternateBulgeTransform, then the parent when bulgeParent is set, else this
    /// transform.
    /// </summary>
    Transform GetCurrentBulgeTransform()
    {
        if(alternateBulgeTransform != null)
            return alternateBulgeTransform;
        if (bulgeParent == true)
        {
            return this.transform.parent;
        }

        return this.transform;
    }

    void CancelPress()
    {
        this.holdingDown = false;

        var bulgeTransform = GetCurrentBulgeTransform();
        bulgeTransform.localScale = originalPressScale;
    }

    void OnDragOut()
    {
        if ( holdingDown )
        {
            CancelPress();
        }
    }

    /// <summary>
    /// Only gates RunButtonCode, so press scaling and hover callbacks still respond.
    /// </summary>
    public void EnableButton(bool enabled)
    {
        this._enabled = enabled;
    }

    public void ButtonBulge()
    {
        if ( sprite != null)
        {
            var target = GetCurrentBulgeTransform();
            if ( target != null )
            {
                target.Pop(0.1f, 0.1f);
            }
        }
    }
}
