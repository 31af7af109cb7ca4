// Stand-in for NGUI's UISliderColors (the UI library, not the library itself): colours a slider by its value.
using UnityEngine;

public partial class UISliderColors : MonoBehaviour
{
}
