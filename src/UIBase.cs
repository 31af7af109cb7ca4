using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen and popup that TinyUI shows. TinyUI spawns it from its prefab, calls Setup
/// and SetContent while it is still inactive, then activates it, gives it its sort order, calls
/// Init and runs OpenCR. Close plays TransOutCR and takes it off TinyUI's stack.
/// </summary>
public class UIBase : MonoBehaviour
{
    /// <summary>
    /// The game's tuning asset, which screens and popups read directly.
    /// </summary>
    protected static PRIDALIN.ArenaStars.GameDef GameDefinition { get { return PRIDALIN.ArenaStars.ArenaStars.GameDefinition; } }

    /// <summary>Open is 0: PopupDevNews takes a state of 0 as open, no transition under way.</summary>
    public enum State
    {
        Open = 0,
        None,
        TransIn,
        TransOut,
        Closed,
        Active = Open
    }

    /// <summary>Seconds a window takes to fade or slide in or out.</summary>
    public static float windowTransSpeed = 0.25f;

    [NonSerialized]
    public Type finalType;
    [NonSerialized]
    public bool isFromQueue;
    [NonSerialized]
    public State state = State.None;
    [NonSerialized]
    public bool hasFocus;
    /// <summary>
    /// Whether the back key may close this UI now: a popup may unless it turns it off while it must
    /// not be left; a screen only once it turns it on.
    /// </summary>
    [NonSerialized]
    public bool closeWithEscape = true;
    [NonSerialized]
    public UIPanel panel;
    [NonSerialized]
    public UIPanel[] panels;
    [NonSerialized]
    public object content;

    // Each panel's own sort order and depth in the prefab, kept as offsets inside the band that
    // SetPanelSortOrder gives this UI.
    int[] _panelSortOffsets;
    int[] _panelDepthOffsets;
    // Resting local positions of the transforms MoveInCR brings in, so a reused UI slides back to
    // the same place.
    readonly Dictionary<Transform, Vector3> _restPositions = new Dictionary<Transform, Vector3>();

    /// <summary>Popups are the UIs whose type name starts with "Popup".</summary>
    public virtual bool isPopup
    {
        get { return GetType().Name.StartsWith("Popup", StringComparison.Ordinal); }
    }

    /// <summary>
    /// Runs each time TinyUI spawns this UI. Finds the panels under it and keeps their sort orders
    /// as offsets; a UI without a panel of its own gets one.
    /// </summary>
    public virtual void Setup()
    {
        panel = GetComponent<UIPanel>();
        if (panel == null)
        {
            panel = gameObject.AddComponent<UIPanel>();
        }
        if (panels == null)
        {
            panels = GetComponentsInChildren<UIPanel>(true);
            _panelSortOffsets = new int[panels.Length];
            _panelDepthOffsets = new int[panels.Length];
            for (int i = 0; i < panels.Length; i++)
            {
                _panelSortOffsets[i] = panels[i].sortingOrder;
                _panelDepthOffsets[i] = panels[i].depth;
            }
        }
        state = State.None;
        hasFocus = false;
        closeWithEscape = isPopup;
    }

    public virtual void SetContent(object content = null)
    {
        this.content = content;
    }

    public virtual void Init()
    {
        hasFocus = true;
    }

    /// <summary>
    /// On the device's back key, the UI on top, if it may be left now, does what its own exit or
    /// close button does (it closes when it has none).
    /// </summary>
    public virtual void Tick(float dt)
    {
        var stack = TinyUI.uiStack;
        if (Input.GetKeyUp(KeyCode.Escape) && stack.Count > 0 && stack[stack.Count - 1] == this && CanCloseWithEscape())
        {
            var button = Array.Find(GetComponentsInChildren<TinyButton>(), b => b.name.StartsWith("exitButton", StringComparison.OrdinalIgnoreCase) || b.name.StartsWith("closeButton", StringComparison.OrdinalIgnoreCase));
            if (button != null)
            {
                button.RunButtonCode();
            }
            else
            {
                Close();
            }
        }
    }

    /// <summary>Plays the way in; the UI counts as open once TransInCR ends.</summary>
    public virtual IEnumerator OpenCR()
    {
        state = State.TransIn;
        yield return TransInCR();
        if (state == State.TransIn)
        {
            state = State.Open;
        }
    }

    public virtual IEnumerator TransInCR()
    {
        yield break;
    }

    public virtual IEnumerator TransOutCR()
    {
        yield break;
    }

    /// <summary>
    /// Plays the way out, then takes this UI off TinyUI's stack. A second Close while it is going
    /// out does nothing.
    /// </summary>
    public virtual void Close()
    {
        if (state == State.TransOut || state == State.Closed)
        {
            return;
        }
        state = State.TransOut;
        hasFocus = false;
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(CloseCR());
        }
        else
        {
            Remove();
        }
    }

    IEnumerator CloseCR()
    {
        yield return TransOutCR();
        Remove();
    }

    void Remove()
    {
        state = State.Closed;
        var stack = TinyUI.uiStack;
        if (stack != null && stack.Count > 0 && stack[stack.Count - 1] == this)
        {
            TinyUI.Pop();
        }
        else if (stack != null && stack.Remove(this))
        {
            Cleanup();
            TinyObjectPooling.Despawn(this);
        }
        OnClosed();
    }

    /// <summary>Runs after the UI has left the stack, when it is about to go back to the pool.</summary>
    public virtual void Cleanup()
    {
        StopAllCoroutines();
        state = State.Closed;
        hasFocus = false;
    }

    public virtual void OnClosed()
    {
    }

    public virtual void SetFocus(bool focus)
    {
        bool gained = focus && !hasFocus;
        hasFocus = focus;
        if (gained)
        {
            OnGainFocus();
        }
    }

    public virtual void OnGainFocus()
    {
    }

    public virtual bool CanCloseWithEscape()
    {
        return closeWithEscape && state == State.Open && hasFocus;
    }

    public virtual void OnScreenSizeChange()
    {
    }

    /// <summary>Each panel is placed at the base plus the offset it had in the prefab.</summary>
    public virtual void SetPanelSortOrder(int baseSortOrder)
    {
        if (panels == null)
        {
            Setup();
        }
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] == null)
            {
                continue;
            }
            panels[i].sortingOrder = baseSortOrder + _panelSortOffsets[i];
            panels[i].depth = baseSortOrder + _panelDepthOffsets[i];
        }
    }

    public virtual void LocalizationChanged(eTinyLocLanguage newLanguage)
    {
        var labels = GetComponentsInChildren<TinyLabel>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].LocalizationChanged();
        }
    }

    /// <summary>The highlight FullFlash plays when none is given (the game definition's full flash, set when the main screen wakes).</summary>
    public static TinySprite.HighlightArgs fullFlashDefault = new TinySprite.HighlightArgs();

    /// <summary>Flashes every widget under the transform with the highlight.</summary>
    public void FullFlash(Transform target, TinySprite.HighlightArgs args = null)
    {
        if (target == null)
        {
            return;
        }
        var sprites = TinySprite.Init(target.GetComponentsInChildren<UIWidget>());
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].Highlight(args ?? fullFlashDefault);
        }
    }

    /// <summary>
    /// Fades the widget or panel from clear to alpha over the time in seconds (the window
    /// transition's time when none is given; 0 shows it at once).
    /// </summary>
    public IEnumerator FadeInCR(UIRect rect, float alpha = 1f, float time = -1f, Action onDone = null)
    {
        if (rect != null)
        {
            rect.alpha = 0f;
        }
        yield return FadeCR(rect, alpha, TinyUI.curves.transIn, time < 0f ? windowTransSpeed : time);
        onDone.SafeInvoke();
    }

    /// <summary>Fades the widget or panel from where it is to alpha.</summary>
    public IEnumerator FadeOutCR(UIRect rect, float alpha = 0f, Action onDone = null)
    {
        yield return FadeCR(rect, alpha, TinyUI.curves.transOut, windowTransSpeed);
        onDone.SafeInvoke();
    }

    static IEnumerator FadeCR(UIRect rect, float to, AnimationCurve curve, float time)
    {
        if (rect == null)
        {
            yield break;
        }
        float from = rect.alpha;
        float t = time > 0f ? 0f : 1f;
        while (t < 1f && rect != null)
        {
            t += Time.unscaledDeltaTime / time;
            rect.alpha = Mathf.Lerp(from, to, curve.Evaluate(Mathf.Clamp01(t)));
            yield return null;
        }
        if (rect != null)
        {
            rect.alpha = to;
        }
    }

    /// <summary>Slides the transform up from below the screen to its resting place.</summary>
    public IEnumerator MoveInCR(Transform target)
    {
        if (target == null)
        {
            yield break;
        }
        Vector3 rest;
        if (!_restPositions.TryGetValue(target, out rest))
        {
            rest = target.localPosition;
            _restPositions[target] = rest;
        }
        target.localPosition = rest + new Vector3(0f, -TinyUI.cachedSize.y, 0f);
        yield return TinyUI.MoveItLocalCR(target, TinyUI.ToPosition(rest), windowTransSpeed, TinyUI.curves.transIn);
    }

    /// <summary>Slides the transform from where it is down below the screen.</summary>
    public IEnumerator MoveOutCR(Transform target)
    {
        if (target == null)
        {
            yield break;
        }
        if (!_restPositions.ContainsKey(target))
        {
            _restPositions[target] = target.localPosition;
        }
        yield return TinyUI.MoveItLocalCR(target, TinyUI.ToOffsetY(-TinyUI.cachedSize.y), windowTransSpeed, TinyUI.curves.transOut);
    }
}
