using UnityEngine;

/// <summary>
/// One page of the main screen (home, team, events, guild). The main screen owns it and calls
/// Init, Tick every frame once the page is initialized, OnCentered when its page comes to rest in
/// the middle and OnLanguageChanged after a language switch.
/// </summary>
public class UIInnerScreen : MonoBehaviour
{
    /// <summary>
    /// Set by the page itself at the end of its first Init, which it reads to do first-time setup.
    /// </summary>
    [System.NonSerialized]
    public bool initialized;

    public virtual void Init()
    {
    }

    public virtual void Tick(float dt)
    {
    }

    public virtual void OnCentered()
    {
    }

    /// <summary>Relabels every TinyLabel under the page.</summary>
    public virtual void OnLanguageChanged()
    {
        var labels = GetComponentsInChildren<TinyLabel>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].LocalizationChanged();
        }
    }
}
