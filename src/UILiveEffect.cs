using UnityEngine;

/// <summary>
/// Keeps a UI element alive while it is enabled: it floats up and down by floatAmount pixels and,
/// with bulge set, swells and shrinks by bulgeAmount. Disabling it puts the element back where and
/// as large as it was.
/// </summary>
public class UILiveEffect : MonoBehaviour
{
    public float floatAmount = 5f;
    public float floatSpeed = 2f;
    public bool bulge = false;
    public float bulgeAmount = 0.05f;
    public float bulgeSpeed = 4f;

    Vector3 _basePosition;
    Vector3 _baseScale;
    float _time;
    bool _hasBase;

    void OnEnable()
    {
        _basePosition = transform.localPosition;
        _baseScale = transform.localScale;
        _hasBase = true;
        _time = 0f;
    }

    void OnDisable()
    {
        if (_hasBase)
        {
            transform.localPosition = _basePosition;
            transform.localScale = _baseScale;
            _hasBase = false;
        }
    }

    void Update()
    {
        if (!_hasBase)
        {
            OnEnable();
        }
        _time += Time.unscaledDeltaTime;

        // A sine wave around the starting point: floatAmount 15 moves between 15 above and 15
        // below it.
        Vector3 pos = _basePosition;
        pos.y += Mathf.Sin(_time * floatSpeed) * floatAmount;
        transform.localPosition = pos;

        // Without bulge the scale stays as it was, so switching bulge off mid-swell settles it.
        float scale = bulge ? 1f + Mathf.Sin(_time * bulgeSpeed) * bulgeAmount : 1f;
        transform.localScale = _baseScale * scale;
    }
}
