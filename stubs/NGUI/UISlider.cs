// Stand-in for NGUI's UISlider (the UI library, not the library itself): a progress bar the player drags.
using UnityEngine;

public partial class UISlider : UIProgressBar
{
    public float sliderValue { get { return value; } set { this.value = value; } }
}
