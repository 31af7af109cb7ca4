// Stand-in for NGUI's UIKeyBinding (the UI library, not the library itself): a key that clicks the object it is on.
using UnityEngine;

public partial class UIKeyBinding : MonoBehaviour
{
    public KeyCode keyCode = KeyCode.None;

    void Update()
    {
        if (keyCode != KeyCode.None && Input.GetKeyUp(keyCode)) gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}
