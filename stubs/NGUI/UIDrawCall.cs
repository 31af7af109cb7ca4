// Stand-in for NGUI's UIDrawCall (the UI library, not the library itself): nothing is drawn; it names how a panel clips.
using UnityEngine;

public partial class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}
