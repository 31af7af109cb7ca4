/*
 * Builds the NGUI root and orthographic UI camera, then manages the open screens: a stack of shown
 * screens, a first-in-first-out queue of screens waiting to be shown, and one overlay kept above
 * the stack. Init must run first, because it creates the collections every stack method reads and
 * the root, camera and mask that SetSettings writes to. Screens come from per-type cached prefabs
 * through CreateUI. Show pushes a screen at once, while Queue holds it until CheckQueue, run on
 * each Tick and on each Pop, finds that the top screen is not itself from the queue. Tick also
 * notices screen resizes and refreshes cachedSize before notifying screens and OnScreenResize
 * subscribers. The rest are coordinate, anchoring, atlas-extraction and tween helpers built on the
 * same camera and settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TinyUI
{
    /// <summary>
    /// Pairs a screen that is already created with the focus flag to pass to ShowUi when CheckQueue
    /// finally pushes it.
    /// </summary>
    public class TinyQueuedUI
    {
        public UIBase ui;
        public bool disableUiBelow;
    }

    public static UIRoot uiRoot;
    public static UIPanel uiPanel;
    public static Camera camera;
    public static UICamera uiCamera;


    /// <summary>
    /// Only the "UI" layer bit is set, in Init. SetSettings uses it as both the camera culling mask
    /// and the event receiver mask, so it must exist before SetSettings runs.
    /// </summary>
    public static LayerMask mask;
    public const string rootName = "UIRoot";
    public const string cameraName = "UICamera";
    public const string prefabsPath = "UI/";
    public const string innerScreensName = "InnerScreens";

    /// <summary>
    /// Holds one loaded prefab per screen type, filled by the first CreateUI call for that type.
    /// Only successful loads are stored, so a failed load is tried again on the next request.
    /// </summary>
    public static Dictionary<System.Type, UIBase> uiPrefabCache;
    public static UIBase uiOverlay;
    public static Transform uiOverlayT;
    /// <summary>
    /// Open screens from bottom to top. The last element is the top screen, which Pop removes and
    /// IsTopUI inspects.
    /// </summary>
    public static List<UIBase> uiStack;
    /// <summary>
    /// Created but not yet shown screens. CheckQueue always takes index 0, so they appear in the
    /// order they were queued.
    /// </summary>
    public static List<TinyQueuedUI> queuedUi;


    /// <summary>
    /// The UI camera's transform, which CreateUI uses as the parent of every screen it creates.
    /// </summary>
    public static Transform main_T = null;
    /// <summary>
    /// Screen size in UI units from FinalSize. It is refreshed in Init and on resize in Tick. topY
    /// and botY are only computed in Init.
    /// </summary>
    public static Vector2 cachedSize;
    public static float topY;
    public static float botY;
    /// <summary>
    /// Collections are created before the root and camera, and SetSettings comes after both,
    /// because SetSettings writes to uiRoot, camera and uiCamera, and FinalSize reads
    /// uiRoot.activeHeight.
    /// </summary>
    public static void Init(TinyUISettings settings)
    {
        Colors.Init();
        uiPrefabCache = new Dictionary<Type, UIBase>();
        uiStack = new List<UIBase>();
        queuedUi = new List<TinyQueuedUI>();


        var rootGO = new GameObject(rootName);
        var rootT = rootGO.transform;
        rootT.transform.position = settings.defaultPos;
        uiRoot = rootGO.AddComponent<UIRoot>();

        var cameraGO = new GameObject(cameraName);
        main_T = cameraGO.transform;
        main_T.SetParent(rootT);
        main_T.localPosition = Vector3.zero;

        camera = cameraGO.AddComponent<Camera>();
        uiCamera = cameraGO.AddComponent<UICamera>();

        
        int uiLayer = LayerMask.NameToLayer("UI");
        mask = (1 << uiLayer);
        // The root and camera are put on the UI layer that the camera culls and raycasts with, so
        // only objects on that layer are drawn and receive events.
        rootGO.layer = uiLayer;
        cameraGO.layer = uiLayer;

        SetSettings(settings);

        cachedSize = FinalSize();
        // The UI origin is the screen centre, so the edges sit at half the height. For example, a
        // cachedSize.y of 1334 gives topY 667 and botY -667.
        topY = cachedSize.y / 2f;
        botY = -topY;

        // Both offsets are reset on every Init. IsIphoneX below returns false, so they stay 0.
        TOP_BAR_OFFSET = 0;
        BOTTOM_BAR_OFFSET = 0;

        if (TinyUI.IsIphoneX())
        {
            TOP_BAR_OFFSET = -15;
            BOTTOM_BAR_OFFSET = 12;
        }

        // This snapshot is what Tick compares against to detect a resize.
        TinyUI.curScreenWidth = Screen.width;
        TinyUI.curScreenHeight = Screen.height;
    }

    /// <summary>
    /// The overlay is created without content and is not pushed on uiStack, so Pop and the Close
    /// helpers never reach it. Tick, LocalizationChanged and UpdateUIOverlaySortOrder handle it
    /// separately.
    /// </summary>
    public static void AddOverlayUI<T>() where T : UIBase
    {
        uiOverlay = CreateUI<T>(null);
        uiOverlayT = uiOverlay.transform;
        uiOverlay.Init();
        uiOverlay.gameObject.SetActive(true);
    }

    const string SETTINGS_RESOURCE_PATH = "Data/TinyUISettings";
    public static string SettingsPath { get { return SETTINGS_RESOURCE_PATH; } }

	const string INNER_SCREENS_RESOURCE_PATH = "UI/InnerScreens";
	public static string InnerScreensPath { get { return INNER_SCREENS_RESOURCE_PATH; } }
    /// <summary>
    /// Set by SetSettings, or loaded from SettingsPath the first time CurrentSettings is read while
    /// it is still null.
    /// </summary>
    static TinyUISettings _currentSettings = null;
    public static TinyUISettings CurrentSettings
    {
        get
        {
            if (_currentSettings == null)
            {
                _currentSettings = TinyRes.LoadRes<TinyUISettings>(SettingsPath);
            }

            return _currentSettings;
        }
    }

    public static TinyUICurves curves
    {
        get { return CurrentSettings.curves; }
    }

    public static TinyUIStyle Style
    {
        get { return CurrentSettings.styles; }
    }

    /// <summary>
    /// Differs from the lowercase field only by case. When the field is null it looks the camera up
    /// by name and falls back to any camera in the scene. The result is cached in the field.
    /// </summary>
    public static Camera Camera
    {
        get
        {
            if (camera == null)
            {
                var cameraGO = GameObject.Find(cameraName);
                if (cameraGO)
                {
                    camera = cameraGO.GetComponent<Camera>();
                }
                else
                {
                    camera = UnityEngine.Object.FindObjectOfType<Camera>();
                }
            }

            return camera;
        }
    }

    /// <summary>
    /// Needs uiRoot, camera, uiCamera and mask from Init. Constrained scaling uses the settings'
    /// manual width and height, and the fit flags decide which dimension is fitted.
    /// </summary>
    public static void SetSettings(TinyUISettings settings)
    {
        _currentSettings = settings;

        uiRoot.scalingStyle = UIRoot.Scaling.Constrained;
        uiRoot.manualHeight = settings.Height;
        uiRoot.manualWidth = settings.Width;

        uiRoot.fitHeight = settings.FitHeight;
        uiRoot.fitWidth = settings.FitWidth;

        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = Color.black;
        camera.orthographic = true;
        // With an orthographic size of 1 the camera spans 2 world units vertically, which is what
        // Height() returns. The clip range takes in objects from -10 to 10 along the view axis.
        camera.orthographicSize = 1f;
        camera.nearClipPlane = -10f;
        camera.farClipPlane = 10f;
        camera.cullingMask = mask;
        camera.useOcclusionCulling = true;
        camera.fieldOfView = 60f;
        camera.depth = 0f;

        uiCamera.eventType = UICamera.EventType.UI_2D;
        uiCamera.eventReceiverMask = mask;
        uiCamera.eventsGoToColliders = true;
        uiCamera.processEventsIn = UICamera.ProcessEventsIn.Update;
        // Input is touch only, with single touch. Mouse, keyboard and controller events are
        // switched off. The long-press time from the settings is used as the tooltip delay.
        uiCamera.allowMultiTouch = false;
        uiCamera.mouseClickThreshold = settings.mouseClickThreshold;
        uiCamera.mouseDragThreshold = settings.mouseDragThreshold;
        uiCamera.touchClickThreshold = settings.touchClickThreshold;
        uiCamera.touchDragThreshold = settings.touchDragThreshold;
        uiCamera.tooltipDelay = settings.tinyButtonLongPressTime;
        uiCamera.useMouse = false;
        uiCamera.useTouch = true;  
        uiCamera.useKeyboard = false;
        uiCamera.useController = false;
    }

    /// <summary>
    /// Multiplies by the root's local y scale. With a scale of 0.0015, an input of 200 becomes 0.3.
    /// </summary>
    public static float RootScaledY(float WorldY)
    {
        var NewY = RootScale.y * WorldY;
        return NewY;
    }
    public static float RootScaledX(float WorldX)
    {
        var NewX = RootScale.x * WorldX;
        return NewX;
    }

    /// <summary>
    /// Screens are ticked bottom to top, then the overlay, then the resize check. CheckQueue runs
    /// last, so at most one queued screen is pushed per Tick.
    /// </summary>
    public static void Tick(float dt)
    {
        for (int i = 0; i < uiStack.Count; i++)
        {
            var ui = uiStack[i];
            ui.Tick(dt);
        }
        if (uiOverlay != null)
        {
            uiOverlay.Tick(dt);
        }


        int curWidth = Screen.width;
        int curHeight = Screen.height;
        // cachedSize is updated before screens and subscribers are notified, so their handlers
        // read the new size. topY and botY are not recomputed here.
        if (curScreenWidth != curWidth || curScreenHeight != curHeight)
        {
            //RESIZED
            cachedSize = FinalSize();

            uiStack.RunFuncOnAll(x => x.OnScreenSizeChange());
            OnScreenResize.SafeInvoke();

            curScreenWidth = curWidth;
            curScreenHeight = curHeight;
        }
        CheckQueue();
    }
    /// <summary>
    /// Compares the component's runtime GetType(), not the finalType that the other checks use.
    /// Only an exact type match counts, and queued screens are not considered.
    /// </summary>
    static public bool IsUIActive<T>()
    {
        bool IsActive = false;

        System.Type TargetType = typeof(T);

        for (int i = 0; i < uiStack.Count; i++)
        {
            var ui = uiStack[i];
            var CurType = ui.GetType();
            if (CurType == TargetType)
            {
                IsActive = true;
                break;
            }
        }

        return IsActive;
    }

    /// <summary>
    /// Checks once per frame and finishes only after a screen of type T has been pushed on the
    /// stack. If none ever appears, it never ends.
    /// </summary>
    static public IEnumerator WaitUntilUIIsActive<T>()
    {
        while (!IsUIActive<T>())
        {
            yield return null;
        }
    }

    static public IEnumerator WaitUntilUIIsClosed<T>()
    {
        while (IsUIActive<T>())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Stops at the first popup it finds. IsShowingPopup gives the same answer but always scans the
    /// whole stack.
    /// </summary>
    public static bool DoesStackContainPopups()
    {
        bool IsShowingPopup = false;
        for (int i = 0; i < uiStack.Count; i++)
        {
            var TargetUI = uiStack[i];
            if (TargetUI.isPopup)
            {
                IsShowingPopup = true;
                break;
            }
        }

        return IsShowingPopup;
    }
    static public IEnumerator WaitUntilPopupsAreClosed()
    {
        while (DoesStackContainPopups())
        {
            yield return null;
        }
    }


    /// <summary>
    /// Queued screens are updated too, so they already show the new language when CheckQueue pushes
    /// them.
    /// </summary>
    public static void LocalizationChanged(eTinyLocLanguage newLanguage)
    {
        for (int i = 0; i < uiStack.Count; i++)
        {
            var ui = uiStack[i];

            ui.LocalizationChanged(newLanguage);
        }

        for (int i = 0; i < queuedUi.Count; i++)
        {
            var q = queuedUi[i];
            q.ui.LocalizationChanged(newLanguage);
        }

        if (uiOverlay != null)
        {
            uiOverlay.LocalizationChanged(newLanguage);
        }
    }

    /// <summary>
    /// Points the camera at the texture for a single Render with the given clear flags, then
    /// restores the previous target texture and clear flags.
    /// </summary>
    static void RenderCameraToTexture(Camera camera, RenderTexture texture, CameraClearFlags clearFlags)
    {
        RenderTexture cameraTexture = camera.targetTexture;
        CameraClearFlags cameraClearFlags = camera.clearFlags;

        camera.targetTexture = texture;
        camera.clearFlags = clearFlags;
        camera.Render();

        camera.targetTexture = cameraTexture;
        camera.clearFlags = cameraClearFlags;
    }

    /// <summary>
    /// The screen is loaded, set up and given its content right away, but stays inactive until
    /// CheckQueue shows it. Unlike Show, it does not skip types that are already shown or queued.
    /// </summary>
    public static void Queue<T>(bool disableUiBelow = true, object uiContent = null)
    {
        var ui = CreateUI<T>(uiContent);
        TinyQueuedUI q = new TinyQueuedUI { ui = ui, disableUiBelow = disableUiBelow };

        queuedUi.Add(q);
    }

    /// <summary>
    /// Does nothing if a screen of type T is already on the stack. Queued screens do not count for
    /// this check.
    /// </summary>
    public static void Show<T>(bool clearStack = false, bool disableUiBelow = true, object uiContent = null)
    {
        bool alreadyShowingUI = IsShowingUI<T>();
        if (alreadyShowingUI)
        {
            return;
        }

        if (clearStack)
        {
            // Each Pop runs CheckQueue. Once the stack empties, a queued screen is pushed and then
            // popped by this same loop, so clearing can also drain the queue.
            while (uiStack.Count > 0)
            {
                Pop();
            }
        }

        var newUI = CreateUI<T>(uiContent);
        if (newUI != null)
        {
            ShowUi(newUI, disableUiBelow);
        }
    }

    /// <summary>
    /// The path is the settings prefab folder plus the type name, with "Resources/" removed. For
    /// example, "Resources/UI" and ShopUI give "UI/ShopUI", a path relative to a Resources folder.
    /// </summary>
    private static UIBase CreateUI<T>(object uiContent)
    {
        System.Type uiType = typeof(T);

        var uiName = uiType.Name;
        UIBase prefab = null;
        if (!uiPrefabCache.TryGetValue(uiType, out prefab))
        {
            var path = (CurrentSettings.uiPrefabPath + "/" + uiName).Replace("Resources/", string.Empty);
            prefab = TinyRes.LoadRes<UIBase>(path);

            if (prefab)
            {
                uiPrefabCache.Add(uiType, prefab);
            }
            else
            {
                Debug.LogError("[UI] -- Couldn't load prefab for ui element: " + uiName);
            }
        }

        // The spawned screen is kept inactive, parented under the camera, named after the prefab
        // and reset. finalType records the requested type for the stack checks. Setup runs before
        // SetContent.
        var ui = TinyObjectPooling.Spawn<UIBase>(prefab, Vector3.zero, Quaternion.identity);
        if (ui != null)
        {
            ui.finalType = uiType;
            ui.transform.SetActive(false);
            ui.transform.SetParent(main_T);
            ui.transform.name = prefab.name;
            ui.transform.Reset();

            ui.Setup();
            ui.SetContent(uiContent);
        }

        return ui;
    }

    private static void ShowUi(UIBase ui, bool disableUiBelow)
    {
        // A screen opened on top of a queued screen is also flagged as from the queue. CheckQueue
        // therefore keeps waiting until every screen opened over a queued one is gone.
        if (uiStack.Count > 0)
        {
            var cur = uiStack.LastElement();
            if (cur.isFromQueue)
            {
                ui.isFromQueue = true;
            }

            if (disableUiBelow)
            {
                cur.SetFocus(false);
            }
        }

        // With disableUiBelow, every screen already on the stack loses focus. Without it, they
        // keep their current focus.
        if (disableUiBelow)
        {
            for (int i = 0; i < uiStack.Count; i++)
            {
                var curUI = uiStack[i];
                curUI.SetFocus(false);
            }
        }

        uiStack.Add(ui);
        ui.gameObject.SetActive(true);

        // Sort order steps by 100 per depth. The third screen gets 300, and
        // UpdateUIOverlaySortOrder then gives the overlay 400.
        int baseSortOrder = uiStack.Count * 100;
        ui.SetPanelSortOrder(baseSortOrder);
        ui.Init();
        // The opening coroutine runs on the screen itself, so it has to start after the screen is
        // activated two lines above.
        ui.StartCoroutine(ui.OpenCR());

        UpdateUIOverlaySortOrder();
    }

    private static void UpdateUIOverlaySortOrder()
    {
        if (uiOverlay != null)
        {
            int baseSortOrder = (uiStack.Count + 1) * 100;
            uiOverlay.SetPanelSortOrder(baseSortOrder);
        }
    }

    /// <summary>
    /// Removes the top screen without calling Close, gives focus back to the screen below, and lets
    /// CheckQueue push a waiting screen. A pushed screen can take that focus away again. Cleanup
    /// and despawning of the removed screen happen last.
    /// </summary>
    public static void Pop()
    {
        if (uiStack.Count > 0)
        {
            var ui = uiStack.LastElement();
            uiStack.RemoveAt(uiStack.Count - 1);

            var prev = uiStack.Count > 0 ? uiStack.LastElement() : null;
            if (prev != null)
            {
                prev.SetFocus(true);
            }

            CheckQueue();
            UpdateUIOverlaySortOrder();

            ui.Cleanup();
            TinyObjectPooling.Despawn(ui);
        }
    }

    /// <summary>
    /// If a screen of type T is open, every other screen is closed through Close. Otherwise the
    /// stack is cleared and T is shown on its own.
    /// </summary>
    public static void ForceShowUI<T>()
    {
        bool alreadyShowing = IsShowingUI<T>();
        if (alreadyShowing)
        {
            CloseAllExceptUI<T>();
        }
        else
        {
            TinyUI.Show<T>(true);
        }
    }

    public static bool IsTopUI<T>()
    {
        bool isTop = false;

        if (uiStack.Count > 0)
        {
            System.Type curUiType = typeof(T);

            var ui = uiStack[uiStack.Count - 1];
            if (ui.finalType == curUiType)
            {
                isTop = true;
            }
        }

        return isTop;
    }

    /// <summary>
    /// Scans the whole stack without stopping early. The result is the same as stopping at the
    /// first match.
    /// </summary>
    public static bool IsShowingUI<T>()
    {
        bool IsDisplaying = false;

        System.Type curUiType = typeof(T);
        for (int i = 0; i < uiStack.Count; i++)
        {
            var ui = uiStack[i];
            if (ui.finalType == curUiType)
            {
                IsDisplaying = true;
            }
        }

        return IsDisplaying;
    }

    public static bool IsShowingPopup()
    {
        bool showingPopup = false;
        for (int i = 0; i < uiStack.Count; i++)
        {
            var ui = uiStack[i];
            if (ui.isPopup)
            {
                showingPopup = true;
            }
        }

        return showingPopup;
    }

    public static void CloseIfShowing<T>()
    {
        System.Type curUiType = typeof(T);
        // Walks from the top down, so if Close removes entries at or above the current index, the
        // entries still to visit do not shift.
        for (int i = uiStack.Count - 1; i > -1; i--)
        {
            var ui = uiStack[i];
            if (ui.finalType == curUiType)
            {
                ui.Close();
            }
        }
    }

    public static void CloseAllExceptUI<T>()
    {
        System.Type curUiType = typeof(T);
        for (int i = uiStack.Count - 1; i > -1; i--)
        {
            var ui = uiStack[i];
            if (ui.finalType != curUiType)
            {
                ui.Close();
            }
        }
    }

    /// <summary>
    /// Waits while the top screen is flagged as from the queue. For example, with queue [A, B] and
    /// stack [Menu], A is pushed, and B waits until A and anything opened over it have been popped.
    /// </summary>
    private static void CheckQueue()
    {
        if (queuedUi.Count > 0)
        {
            var q = queuedUi[0];

            var top = uiStack.Count > 0 ? uiStack.LastElement() : null;
            if (top == null || !top.isFromQueue)
            {
                queuedUi.RemoveAt(0);
                q.ui.isFromQueue = true;
                ShowUi(q.ui, q.disableUiBelow);
            }
        }
    }

    /// <summary>
    /// Only stacked screens in TransIn or TransOut count. The overlay and queued screens are not
    /// checked.
    /// </summary>
    public static bool TransitionInProgress()
    {
        bool inProgress = false;
        for (int i = 0; i < uiStack.Count; i++)
        {
            var ui = uiStack[i];

            if (ui.state == UIBase.State.TransIn
             || ui.state == UIBase.State.TransOut)
            {
                inProgress = true;
                break;
            }
        }

        return inProgress;
    }


    /// <summary>
    /// Screen size seen on the last Init or resize, compared in Tick.
    /// </summary>
    public static int curScreenWidth;
    public static int curScreenHeight;



    public static Vector3 WorldToUI(Vector3 pos)
    {
        // Maps a point in Camera.main's world space into the UI camera's space through NGUIMath.
        return NGUIMath.WorldToLocalPoint(pos, Camera.main, TinyUI.Camera, null).Vec2();
    }
    public static Vector3 UIToWorld(Vector3 pos)
    {
        // Goes through viewport space: from the UI camera's world to the viewport, then to
        // Camera.main's world.
        pos = Camera.WorldToViewportPoint(pos);
        pos = Camera.main.ViewportToWorldPoint(pos);
        return pos;
    }
    public static float MinY()
    {
        // World point of the bottom-left screen pixel as seen by the UI camera. Max values add the
        // full extent: an orthographic size of 1 gives a Height of 2, and an aspect of 0.5625
        // gives a Width of 1.125.
        return Camera.ScreenToWorldPoint(Vector3.zero).y;
    }
    public static float MaxY()
    {
        return MinY() + Height();
    }
    public static float MinX()
    {
        return Camera.ScreenToWorldPoint(Vector3.zero).x;
    }
    public static float MaxX()
    {
        return MinX() + Width();
    }
    public static float Height()
    {
        return 2f * Camera.orthographicSize;
    }
    public static float Width()
    {
        return Height() * Camera.aspect;
    }
    public static Vector2 TopLeftWorld()
    {
        return new Vector2(MinX(), MaxY());
    }
    public static Vector2 TopRightWorld()
    {
        return new Vector2(MaxX(), MaxY());
    }
    public static Vector2 BotRightWorld()
    {
        return new Vector2(MaxX(), MinY());
    }
    public static Vector2 BotLeftWorld()
    {
        return new Vector2(MinX(), MinY());
    }
    public static Vector2 MidLeftWorld()
    {
        return new Vector2(MinX(), MinY() + Height() / 2);
    }
    public static Vector2 MidRightWorld()
    {
        return new Vector2(MaxX(), MinY() + Height() / 2);
    }
    public static Vector2 MidTopWorld()
    {
        return new Vector2(MinX() + Width() / 2, MaxY());
    }
    public static Vector2 MidBotWorld()
    {
        return new Vector2(MinX() + Width() / 2, MinY());
    }
    /// <summary>
    /// These use FinalCamBounds, which is centred on the origin. A 750x1334 size gives a top-left
    /// of (-375, 667) and a mid-left of (-375, 0).
    /// </summary>
    public static Vector2 LocalTopLeft()
    {
        Bounds bounds = FinalCamBounds();
        return new Vector2(bounds.min.x, bounds.max.y);
    }
    public static Vector2 LocalTopRight()
    {
        Bounds bounds = FinalCamBounds();
        return new Vector2(bounds.max.x, bounds.max.y);
    }
    public static Vector2 LocalBotRight()
    {
        Bounds bounds = FinalCamBounds();
        return new Vector2(bounds.max.x, bounds.min.y);
    }
    public static Vector2 LocalBotLeft()
    {
        Bounds bounds = FinalCamBounds();
        return new Vector2(bounds.min.x, bounds.min.y);
    }
    public static Vector2 LocalMidLeft()
    {
        return new Vector2(FinalCamBounds().min.x, 0);
    }
    public static Vector2 LocalMidRight()
    {
        return new Vector2(FinalCamBounds().max.x, 0);
    }
    public static Vector2 LocalMidTop()
    {
        Bounds bounds = FinalCamBounds();
        return new Vector2(0, bounds.max.y);
    }
    public static Vector2 LocalMidBot()
    {
        Bounds bounds = FinalCamBounds();
        return new Vector2(0, bounds.min.y);
    }

    public static Bounds CamBounds()
    {
        Bounds bounds = Camera != null ? Camera.GetWorldBounds() : new Bounds();
        return bounds;
    }

    /// <summary>
    /// World units per design pixel. For example, bounds 1.125 wide with a settings width of 750
    /// give 0.0015 per pixel.
    /// </summary>
    public static Vector2 GetPixelSize()
    {
        Bounds bounds = TinyUI.CamBounds();

        float width = TinyUI.CurrentSettings.Width;
        float height = TinyUI.CurrentSettings.Height;

        float uPerPX = bounds.size.x / width;
        float vPerPX = bounds.size.y / height;

        Vector2 perPix = new Vector2(uPerPX, vPerPX);
        return perPix;
    }

    public static Bounds FinalCamBounds()
    {
        // Gives zero-size bounds when no camera can be found.
        Bounds bounds = Camera != null ? new Bounds(Vector3.zero, FinalSize()) : new Bounds();
        return bounds;
    }

    public static UnityEngine.Vector2 RootScale
    {
        get
        {
            if (TinyUI.uiRoot == null)
            {
                TinyUI.uiRoot = GameObject.Find(rootName).GetComponent<UIRoot>();
            }
            // The root is found by name the first time it is needed. Vector2.zero is returned only
            // if the root has no UIRoot component.
            return (TinyUI.uiRoot != null) ? TinyUI.uiRoot.transform.localScale.Vec2() : UnityEngine.Vector2.zero;
        }
    }

    public static Vector2 MousePosWorld
    {
        get
        {
            Vector3 mousePos = Input.mousePosition;
            // The pixel position is turned into 0..1 viewport fractions and clamped, so a pointer
            // outside the window maps to the nearest edge.
            mousePos.x = Mathf.Clamp01(mousePos.x / Screen.width);
            mousePos.y = Mathf.Clamp01(mousePos.y / Screen.height);
            Vector2 worldPos = Camera.ViewportToWorldPoint(mousePos);
            return worldPos;
        }
    }

    public static bool DidClickUiElement()
    {
        bool clickedUi = false;
        // A zero-direction 2D raycast reports the collider under the point. Only the layer of that
        // first hit is checked.
        RaycastHit2D hit = Physics2D.Raycast(MousePosWorld, Vector2.zero, 100f);
        if (hit.collider != null && hit.collider.gameObject != null)
        {
            int uiLayer = LayerMask.NameToLayer("UI");
            clickedUi = hit.collider.gameObject.layer == uiLayer;
        }

        return clickedUi;
    }

    public static Vector2 MousePosLocal
    {
        get
        {
            return Camera.transform.InverseTransformPoint(MousePosWorld);
        }
    }

    public static bool IsInitialized
    {
        get
        {
            // True once Init has created both collections.
            return uiStack != null && queuedUi != null;
        }
    }

    static public UIWidget GetAnchoredWidget(eUIPosition position, GameObject target, bool updateAnchorsOnUpdate)
    {
        // A new child widget named after the position is parented to the target, keeping its local
        // transform rather than its world position.
        var Anchor = new GameObject(position.ToString()).transform.AddComponent<UIWidget>();
        Anchor.transform.SetParent(target.transform, false);


        // Center gets no anchors. Other positions refresh their anchors either every update or
        // only on enable.
        if (position != eUIPosition.Center)
        {
            Anchor.updateAnchors = updateAnchorsOnUpdate ? UIRect.AnchorUpdate.OnUpdate : UIRect.AnchorUpdate.OnEnable;

            SetWidgetAnchors(position, Anchor, target);
        }

        Anchor.transform.localScale = Vector3.one;
        Anchor.transform.localPosition = Vector3.zero;

        return Anchor;
    }

    /// <summary>
    /// Arguments are pairs of a relative edge (0 for left or bottom, 1 for right or top) and a
    /// pixel offset, ordered left, bottom, right, top. BottomCenter, for example, pins all four
    /// edges to the bottom middle with offsets of ±1, making a 2x2 box. Unlisted positions set
    /// nothing.
    /// </summary>
    public static void SetWidgetAnchors(eUIPosition position, UIWidget obj, GameObject target)
    {
        switch (position)
        {
            case eUIPosition.BottomCenter:
                {
                    obj.SetAnchor(target, .5f, -1, 0f, -1, .5f, 01, 0f, 01);

                    break;
                }


            case eUIPosition.BottomLeft:
                {
                    obj.SetAnchor(target, 0f, -1, 0f, -1, 0f, 01, 0f, 01);
                    break;
                }


            case eUIPosition.BottomRight:
                {
                    obj.SetAnchor(target, 1f, 0, 0f, 0, 1f, 0, 0f, 0);
                    break;
                }


            case eUIPosition.MidLeft:
                {
                    obj.SetAnchor(target, 0f, -1, .5f, -1, 0f, 01, .5f, 01);
                    break;
                }


            case eUIPosition.MidRight:
                {
                    obj.SetAnchor(target, 1f, 0, .5f, -1, 1f, 0, .5f, 01);
                    break;
                }

               

            case eUIPosition.TopCenter:
                {
                    obj.SetAnchor(target, .5f, 0, 1f, 0, .5f, 0, 1f, 0);
                    break;
                }

            case eUIPosition.TopLeft:
                {
                    obj.SetAnchor(target, 0f, 0, 1f, 0, 0f, 0, 1f, 0);
                    break;
                }


            case eUIPosition.TopRight:
                {
                    obj.SetAnchor(target, 1f, 0, 1f, 0, 1f, 0, 1f, 0);
                    break;
                }
        }
    }

    public static void SetMaxDimensions(UIWidget widget)
    {

        if (widget != null)
        {
            // Makes the widget 10 units larger than the cached screen in each dimension. A
            // 750x1334 cache gives 760x1344.
            widget.SetDimensions((int) cachedSize.x+10, (int) cachedSize.y +10);

        }
    }

    /// <summary>
    /// Adds a new looping TweenPosition on every call and hands it back through tweenPos.
    /// </summary>
    public static void AddTweenFromTo(GameObject obj, Vector2 from, Vector2 to, AnimationCurve curve, out TweenPosition tweenPos)
    {
        tweenPos = obj.AddComponent<TweenPosition>();
        tweenPos.from = from;
        tweenPos.to = to;
        tweenPos.animationCurve = curve;
        tweenPos.style = UITweener.Style.Loop;
    }
    public static void SetTabSelected(bool selected, UISprite tabSprite)
    {
        tabSprite.spriteName = selected ? "tab_selected" : "tab";
    }
    public static void SetTabSelected(bool selected, UISprite tabSprite, UISprite tabIcon, TweenPosition tween)
    {
        SetTabSelected(selected, tabSprite);
        tabSprite.spriteName = selected ? "tab_selected" : "tab";

        // The icon sits at y 12 when selected and 10 otherwise. The tween runs only while the tab
        // is selected and is rewound either way.
        tabIcon.transform.localPosition = new Vector3(0, (selected ? 12f : 10f));

        tween.enabled = selected;
        tween.ResetToBeginning();
    }

    public static Sprite ExtractSpriteFromAtlas(UIAtlas atlas, string spriteName, Vector2? pivot = null)
    {
        int width;
        int height;

        var tex = ExtractTexFromAtlas(atlas, spriteName, out width, out height);
        tex.anisoLevel = 0;
        tex.filterMode = FilterMode.Point;
        tex.wrapMode = TextureWrapMode.Clamp;

        if (pivot == null)
        {
            pivot = new Vector2(0.5f, 0.5f);
        }

        var rect = new Rect(0f, 0f, width, height);
        // The sprite covers the whole extracted texture at 100 pixels per unit, with the pivot
        // defaulting to the centre.
        var sprite = Sprite.Create(tex, rect, pivot.Value, 100f);
        return sprite;
    }

    public static Texture2D ExtractTexFromAtlas(UIAtlas atlas, string spriteName)
    {
        int newWidth;
        var tex = ExtractTexFromAtlas(atlas, spriteName, out newWidth, out newWidth);
        return tex;
    }

    /// <summary>
    /// The atlas texture must be readable for GetPixels32. The sprite's pixels are copied into a
    /// new point-filtered texture of the clamped sprite size.
    /// </summary>
    public static Texture2D ExtractTexFromAtlas(UIAtlas atlas, string spriteName, out int newWidth, out int newHeight)
    {
        UISpriteData sprite = atlas.GetSprite(spriteName);
        Texture2D texture = atlas.texture as Texture2D;
        Color32[] colors = texture.GetPixels32();
        int texWidth = texture.width;
        int texHeight = texture.height;

        int fromX = Mathf.Clamp(sprite.x, 0, texWidth);
        int fromY = Mathf.Clamp(sprite.y, 0, texHeight);
        // Reads are clamped to the last texture pixel, so a sprite that extends past the atlas
        // edge repeats the edge pixels.
        int toX = Mathf.Min(fromX + sprite.width, texWidth - 1);
        int toY = Mathf.Min(fromY + sprite.height, texHeight - 1);

        newWidth = Mathf.Clamp(sprite.width, 0, texWidth);
        newHeight = Mathf.Clamp(sprite.height, 0, texHeight);

        // A zero-width or zero-height sprite yields null instead of a texture.
        if (newWidth == 0 || newHeight == 0)
        {
            return null;
        }

         Color32[] newColors = new Color32[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++)
        {
            int fromY2 = fromY + y;
            if (fromY2 > toY)
            {
                fromY2 = toY;
            }

            for (int x = 0; x < newWidth; x++)
            {
                int fromX2 = fromX + x;
                if (fromX2 > toX)
                {
                    fromX2 = toX;
                }

                // Sprite y counts from the top, while pixel arrays start at the bottom row, so
                // both indices are flipped. With texHeight 512, sprite y 10 and height 20, output
                // row 0 reads array row 501 and is written to row 19, which keeps the top row on
                // top.
                int newIndex = ((newHeight - 1 - y) * newWidth) + x;
                int fromIndex = ((texHeight - 1 - fromY2) * texWidth) + fromX2;
                newColors[newIndex] = colors[fromIndex];
            }
        }

        var newTexture = new Texture2D(newWidth, newHeight);
        newTexture.name = sprite.name;
        newTexture.filterMode = FilterMode.Point;
        newTexture.SetPixels32(newColors);
        newTexture.Apply();

        return newTexture;
    }


    public static Vector2 FinalSize()
    {
        // Height in UI units per screen pixel, with the width scaled by the same factor and
        // rounded up. An activeHeight of 1000 on a 1000x2000 screen gives 500x1000.
        float pixelSize = (float)TinyUI.uiRoot.activeHeight / Screen.height;
        float staticWidth = (int)Mathf.Ceil(Screen.width * pixelSize);
        float staticHeight = (int)Mathf.Ceil(Screen.height * pixelSize);

        return new Vector2(staticWidth, staticHeight);
    }

    //CALL THIS TO CONVERT UR CameraUiChildCoords into World Coords (NGUI/x=0|y=0=center).
    public static Vector2 ToWorldCoords(Vector2 uiCameraChildCoords)
    {
        // This works from the settings height rather than uiRoot.activeHeight. The result is only
        // equal to FinalSize when the active height matches the settings height.
        float pixelSize = TinyUI.CurrentSettings.Height / (float)Screen.height;
        // With a settings height of 1334 on a 750x1334 screen, the pixel size is 1 and the
        // multiplier is (750, 1334).
        float staticWidth = (int)Mathf.Ceil((float)Screen.width * pixelSize);
        float staticHeight = (int)Mathf.Ceil((float)Screen.height * pixelSize);

        return uiCameraChildCoords.Mult(new Vector2(staticWidth, staticHeight));
    }

    public static bool IsIphoneX()
    {
		return false;
    }

    public static UIDragScrollView MakeSVItem(GameObject It, UIScrollView SV)
    {
        // GetOrAddComponent reuses an existing drag component, so repeated calls only repoint it
        // at SV. Dragging the item then scrolls that view.
        var SVItem = It.GetOrAddComponent<UIDragScrollView>();
        SVItem.scrollView = SV;

        return SVItem;
    }


    public static UIDragScrollView MakeSVItem(UnityEngine.Component It, UIScrollView SV)
    {
        var SVItem = It.GetOrAddComponent<UIDragScrollView>();
        SVItem.scrollView = SV;

        return SVItem;
    }

	public static void OneShotCenterOn(Transform Parent, Transform Target, System.Action OnFinished = null)
	{
        // The centring component is removed once centring finishes, after the caller's callback
        // runs, so a later call starts with a fresh one.
        var Center = Parent.GetOrAddComponent<UICenterOnChild>();
		Center.CenterOn(Target);
		Center.onFinished = () =>
		{
            OnFinished.SafeInvoke();

            TinyRes.DestroyIt(Center);
        };
	}

    /// <summary>
    /// Each cycle moves down by half the amount, up by the full amount, then down by half again,
    /// ending where it started and taking 4/Speed seconds. Amount 10 at Speed 2 gives -5 over 0.5s,
    /// +10 over 1s, and -5 over 0.5s. The condition is checked only between cycles, and the
    /// original position is restored at the end.
    /// </summary>
    public static IEnumerator HoverItWhileCR(Transform It, int Amount, float Speed,Func<bool> Condition = null,Action OnDone = null)
    {
        var OriginalP = It.localPosition;
        var Duration = 1f / Speed;


        if(Condition == null)
        {
            Condition = () =>
            {
                return It != null && It.gameObject.activeInHierarchy;
            };
        }

        while (Condition())
        {
            yield return MonoBehaviorUtility.StartCR(MoveItLocalCR(It, ToOffsetY(-Amount * .5f), Duration));
            yield return MonoBehaviorUtility.StartCR(MoveItLocalCR(It, ToOffsetY(Amount), Duration * 2f));
            yield return MonoBehaviorUtility.StartCR(MoveItLocalCR(It, ToOffsetY(-Amount * .5f), Duration));
        }

        if (It)
        {
            It.localPosition = OriginalP;
        }

        OnDone.SafeInvoke();
    }

    public static IEnumerator MoveItLocalCR(Transform Target, Displacement D, float Duration, AnimationCurve Curve = null, Action OnFinished = null)
    {
        if(Target)
        {
            var CurrentPosition = Target.localPosition;
            // The destination is computed once from the starting position. Unscaled time keeps the
            // move going while the time scale is 0, and LerpUnclamped lets curves overshoot past
            // 1.
            var TargetPosition = D.GetValueFrom(CurrentPosition);

            if (Duration > 0)
            {
                var t = 0.0f;
                while (t < 1.0f && Target)
                {
                    t += Time.unscaledDeltaTime / Duration;
                    Target.localPosition = Vector3.LerpUnclamped(CurrentPosition, TargetPosition, Curve == null ? t : Curve.Evaluate(t));
                    yield return null;
                }
            }

            // The final snap lands exactly on the destination even when t overshoots 1 or Duration
            // is zero or negative. OnFinished runs only if Target existed at the start.
            if (Target)
            {
                Target.localPosition = TargetPosition;
            }

            OnFinished.SafeInvoke();
        }
    }

    /// <summary>
    /// Absolute positions take precedence. If either PositionX or PositionY is set, offsets are
    /// ignored and an unset axis keeps its current value. z is always kept. From (3,4,5), OffsetY 2
    /// gives (3,6,5), while PositionX 0 with OffsetY 2 gives (0,4,5).
    /// </summary>
    public struct Displacement
    {
        public float? PositionX, PositionY, OffsetX, OffsetY;

        public UnityEngine.Vector3 GetValueFrom(UnityEngine.Vector3 Current)
        {
            UnityEngine.Vector3 NewPos;

            if (PositionX != null || PositionY != null)
            {
                NewPos.x = PositionX.HasValue ? PositionX.Value : Current.x;
                NewPos.y = PositionY.HasValue ? PositionY.Value : Current.y;
            }
            else
            {
                NewPos = Current + new UnityEngine.Vector3(OffsetX.HasValue ? OffsetX.Value : 0, OffsetY.HasValue ? OffsetY.Value : 0, 0);
            }

            NewPos.z = Current.z;
            return NewPos;
        }
    }

    public static TinyUI.Displacement ToOffset(float X, float Y)
    {
        return new Displacement { OffsetX = X, OffsetY = Y };
    }
    public static TinyUI.Displacement ToOffset(UnityEngine.Vector2 Value)
    {
        return ToOffset(Value.x, Value.y);
    }
    public static TinyUI.Displacement ToOffsetX(float Value)
    {
        return new Displacement { OffsetX = Value };
    }
    public static TinyUI.Displacement ToOffsetY(float Value)
    {
        return new Displacement { OffsetY = Value };
    }


    public static TinyUI.Displacement ToPositionY(float Value)
    {
        return new Displacement { PositionY = Value };
    }
    public static TinyUI.Displacement ToPositionX(float Value)
    {
        return new Displacement { PositionX = Value };
    }
    public static TinyUI.Displacement ToPosition(UnityEngine.Vector2 Position)
    {
        return new Displacement { PositionX = Position.x, PositionY = Position.y };
    }
    public static TinyUI.Displacement ToPosition(float X, float Y)
    {
        return new Displacement { PositionX = X, PositionY = Y };
    }

    public static TinyUI.Displacement ToZero()
    {
        return ToPosition(0, 0);
    }
    public static TinyUI.Displacement ToZeroX()
    {
        return ToPositionX(0);
    }
    public static TinyUI.Displacement ToZeroY()
    {
        return ToPositionY(0);
    }


    /// <summary>
    /// Raised from Tick after every stacked screen has handled the resize.
    /// </summary>
    public static event Action OnScreenResize;
    /// <summary>
    /// Edge offsets for device bars, set in Init.
    /// </summary>
    public static int TOP_BAR_OFFSET = 0;
    public static int BOTTOM_BAR_OFFSET = 0;
}
