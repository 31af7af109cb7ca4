using UnityEngine;

/// <summary>
/// The UI's settings asset (Resources/Data/TinyUISettings): the design resolution the UIRoot
/// scales to, where the UI sits in the world, the touch thresholds the UI camera uses, the prefab
/// folder TinyUI loads UIs from, and the shared curves and label styles.
/// </summary>
[CreateAssetMenu(fileName = "TinyUISettings", menuName = "Tiny/UI Settings")]
public class TinyUISettings : ScriptableObject
{
    public int Width = 1080;
    public int Height = 1920;
    public bool FitWidth = true;
    public bool FitHeight = true;
    public Vector3 defaultPos = new Vector3(0f, 0f, -1000f);

    public float mouseClickThreshold = 10f;
    public float mouseDragThreshold = 4f;
    public float touchClickThreshold = 40f;
    public float touchDragThreshold = 40f;
    public float tinyButtonLongPressTime = 0.5f;

    public string uiPrefabPath = "Resources/UI";

    public TinyUICurves curves = new TinyUICurves();
    public TinyUIStyle styles = new TinyUIStyle();
}
