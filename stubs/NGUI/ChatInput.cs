// Stand-in for NGUI's ChatInput (the UI library, not the library itself): a text input that submits a line.
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public partial class ChatInput : MonoBehaviour
{
}
