// Stand-in for NGUI's UIRoot (the UI library, not the library itself): the top of the UI, scaling a design size to the screen.
using UnityEngine;

public partial class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    public bool fitWidth;
    public bool fitHeight = true;

    /// <summary>
    /// The UI's height in its own units. Constrained to a design size, it fits the design height,
    /// or the design width when the screen is narrower than the design (fitting whichever the
    /// settings ask for); flexible, it is the screen height kept within the limits.
    /// </summary>
    public int activeHeight
    {
        get
        {
            float sw = Mathf.Max(1, Screen.width), sh = Mathf.Max(1, Screen.height);
            if (scalingStyle == Scaling.Flexible) return Mathf.Clamp((int)sh, minimumHeight, maximumHeight);
            float screenAspect = sw / sh, designAspect = manualWidth / (float)Mathf.Max(1, manualHeight);
            if (fitWidth && fitHeight) return screenAspect < designAspect ? Mathf.RoundToInt(manualWidth / screenAspect) : manualHeight;
            if (fitWidth) return Mathf.RoundToInt(manualWidth / screenAspect);
            return manualHeight;
        }
    }

    /// <summary>World units per UI unit: 2 divided by the active height, so the UI fills a camera of size 1.</summary>
    public float pixelSizeAdjustment { get { return 2f / activeHeight; } }

    void Update()
    {
        float s = pixelSizeAdjustment;
        transform.localScale = new Vector3(s, s, s);
    }
}
