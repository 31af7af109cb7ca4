using UnityEngine;

/// <summary>
/// Apart from the screen point conversions, these assume an orthographic camera; orthographicSize
/// is half the visible height.
/// </summary>
public static class TinyCameraExtensions
{
    /// <summary>
    /// Get the mouse position based off of the camera position.
    /// </summary>
    /// <returns>
    /// The mouse position.
    /// </returns>
    public static Vector3 GetWorldMouse(this Camera This)
    {
        var mouse = Input.mousePosition;
        if (!This.orthographic)
            mouse.z = This.nearClipPlane;
        var worldMouse = This.ScreenToWorldPoint(mouse);
        return worldMouse;
    }

    /// <summary>
    /// Screen pixels per world unit along x: orthographicSize 5 on a 1080-pixel-high full screen
    /// gives 108.
    /// </summary>
    public static float GetScreenUnitsPerWorldUnit(this Camera C)
    {
        float Ratio;
        var UnitXOnScreen = C.WorldToScreenPoint(new Vector3(1, 0, 0));
        var OriginOnScreen = C.WorldToScreenPoint(new Vector3(0, 0, 0));
        Ratio = UnitXOnScreen.x - OriginOnScreen.x;
        return Ratio;
    }

    public static float ToWorldMinY(this Camera cam)
    {
        // Viewport (0,0) is the bottom-left of the camera view.
        return cam.ViewportToWorldPoint(Vector3.zero).y;
    }

    /// <summary>
    /// Get the world position of the camera's *Max* Y.
    /// </summary>
    public static float ToWorldMaxY(this Camera cam)
    {
        // The top edge of the camera's viewport.
        return ToWorldMinY(cam) + WorldHeight(cam);
    }

    public static float ToWorldMinX(this Camera cam)
    {
        return cam.ViewportToWorldPoint(Vector3.zero).x;
    }

    /// <summary>
    /// Get the world position of the camera's *Max* X.
    /// </summary>
    public static float ToWorldMaxX(this Camera cam)
    {
        return ToWorldMinX(cam) + WorldWidth(cam);
    }

    /// <summary>
    /// Get the world height of the camera.
    /// </summary>
    public static float WorldHeight(this Camera cam)
    {
        return 2f * cam.orthographicSize;
    }

    /// <summary>
    /// Get the world width of the camera.
    /// </summary>
    public static float WorldWidth(this Camera cam)
    {
        return WorldHeight(cam) * cam.aspect;
    }

    /// <summary>
    /// Get the top middle position of the camera.
    /// </summary>
    public static Vector2 TopMiddle(this Camera cam)
    {
        var middleX = ToWorldMinX(cam) + WorldWidth(cam) / 2;
        var topY = ToWorldMaxY(cam);

        return new Vector2(middleX, topY);
    }

    /// <summary>
    /// Get the world center position of the camera.
    /// </summary>
    public static Vector2 WorldCenter(this Camera cam)
    {
        var middleX = ToWorldMinX(cam) + WorldWidth(cam) / 2;
        var middleY = ToWorldMinY(cam) + WorldHeight(cam) / 2;

        return new Vector2(middleX, middleY);
    }

    /// <summary>
    /// Get the world bounds of the camera.
    /// </summary>
    public static Bounds GetWorldBounds(this Camera cam)
    {
        // The z size is 0, so the box is flat.
        return new Bounds(cam.WorldCenter(), new Vector3(cam.WorldWidth(), cam.WorldHeight()));
    }

    public static Bounds GetCameraBounds(Camera Cam, float Aspect)
    {
        return new Bounds
        {
            min = Cam.ScreenToWorldPoint(new Vector3(0, 0, 0)),
            max = Cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0))
        };
    }

    /// <summary>
    /// Fits a 16:9 view inside the window with bars.
    /// </summary>
    public static void SetAspect(this Camera cam)
    {
        float targetaspect = 16.0f / 9.0f;
        float windowaspect = (float)Screen.width / (float)Screen.height;
        float scaleheight = windowaspect / targetaspect;
        // A 4:3 window gives 0.75: the view is 0.75 high with 0.125 bars above and below.
        if (scaleheight < 1.0f)
        {
            Rect rect = cam.rect;
            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;
            cam.rect = rect;
        }
        else // add pillarbox
        {
            // A 21:9 window gives 1.3125, so the width is about 0.762 with bars of about 0.119
            // each side.
            float scalewidth = 1.0f / scaleheight;

            Rect rect = cam.rect;

            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;

            cam.rect = rect;
        }
    }
}
