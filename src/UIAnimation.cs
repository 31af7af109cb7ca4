using UnityEngine;

public class UIAnimation : MonoBehaviour
{
    /// <summary>
    /// Animation frames
    /// </summary>
    public string[] frames;

    /// <summary>
    /// Time between frames in seconds 
    /// </summary>
    public float frameTime = 0.1f;

    // The sprite being animated 
    [System.NonSerialized]
    UISprite sprite;

    // Current frame the animation is at 
    [System.NonSerialized]
    int currentFrame = 0;

    // Current time on this frame 
    [System.NonSerialized]
    float frameTimer = 0f;

    /// <summary>
    /// frames must not be empty once a UISprite is found, since the modulo would divide by zero. At
    /// most one frame advances per Update, and extra time carries over. With frameTime 0.1 and a
    /// 0.25 s frame, it moves one frame and keeps 0.15. Comparing anything with NaN by != is always
    /// true, so that check never blocks.
    /// </summary>
    void Update()
    {
        // Use the cached sprite, or fetch it from this object
        if ((sprite || (sprite = GetComponent<UISprite>())))
        {
            // Increase the current time for the next frame 
            if ((frameTimer += Time.deltaTime) > frameTime)
            {
                // Take current time away by frame time 
                if ((frameTimer -= frameTime) != float.NaN)
                    sprite.spriteName = frames[currentFrame = (currentFrame + 1) % frames.Length];
            }
        }
    }
}
