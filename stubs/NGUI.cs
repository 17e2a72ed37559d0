// Plain stand-in for the NGUI UI library, written for this project's scripts (src/). It holds only the
// members those scripts call. The widgets keep the values set on them (text, texture, colour, size, depth).
// UICamera turns touches into OnPress(true)/OnPress(false) on the touched collider's object, as NGUI does.
// NGUITools.AddChild and NGUIMath.CalculateRelativeWidgetBounds do what their names say.
// As in NGUI, the classes are in the global namespace.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the drawn UI elements. Its rect is centred on its transform and sized width x height.</summary>
public class UIWidget : MonoBehaviour
{
    public int width { get; set; } = 100;
    public int height { get; set; } = 100;
    public int depth { get; set; }
    public Color color { get; set; } = Color.white;
}

public class UITexture : UIWidget
{
    public Texture mainTexture { get; set; }
    public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}

public class UILabel : UIWidget
{
    public string text { get; set; } = "";
    public int fontSize { get; set; } = 16;
    public UIFont bitmapFont { get; set; }
    public NGUIText.Alignment alignment { get; set; } = NGUIText.Alignment.Automatic;
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}

/// <summary>A bitmap font asset. Only its name is read.</summary>
public class UIFont : UnityEngine.Object
{
}

public class UIToggle : MonoBehaviour
{
    public bool value { get; set; }
    public int group { get; set; }
}

/// <summary>Lays out its active children in child order, one cell apart.</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    public void Reposition()
    {
        Transform t = transform;
        int index = 0;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(index * cellWidth, 0f, 0f)
                : new Vector3(0f, -index * cellHeight, 0f);
            ++index;
        }
    }
}

public class UIPanel : MonoBehaviour
{
    /// <summary>Clip region: centre x, y and size z (width), w (height).</summary>
    public Vector4 baseClipRegion { get; set; }
}

public class UIButtonMessage : MonoBehaviour
{
    public UIButtonMessage() { }
}

/// <summary>
/// Sits on a UI camera. Each frame it casts each new touch into the scene through its camera (on the layers
/// the camera sees); of the colliders hit, the object whose widget has the highest depth gets OnPress(true),
/// and the same object gets OnPress(false) when that finger lifts.
/// </summary>
public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();

    public static GameObject hoveredObject { get; set; }

    readonly Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();

    void Awake() { Register(); }
    void OnEnable() { Register(); }
    void OnDisable() { list.Remove(this); }
    void OnDestroy() { list.Remove(this); }

    void Register()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    /// <summary>The first live UI camera whose camera sees the layer, or null.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        int bit = 1 << layer;
        for (int i = 0; i < list.Count; ++i)
        {
            UICamera uc = list[i];
            if (uc == null || !uc.enabled || !uc.gameObject.activeInHierarchy) continue;
            Camera cam = uc.GetComponent<Camera>();
            if (cam != null && (cam.cullingMask & bit) != 0) return uc;
        }
        return null;
    }

    void Update()
    {
        Camera cam = GetComponent<Camera>();
        int count = Input.touchCount;
        for (int i = 0; i < count; ++i)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
            {
                if (cam == null) continue;
                GameObject hit = Raycast(cam, touch.position);
                if (hit == null) continue;
                pressed[touch.fingerId] = hit;
                hit.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                GameObject go;
                if (!pressed.TryGetValue(touch.fingerId, out go)) continue;
                pressed.Remove(touch.fingerId);
                if (go != null)
                    go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// The object of the collider under the screen point whose widget has the highest depth (the nearest of equal
    /// depths), or null.
    /// </summary>
    static GameObject Raycast(Camera cam, Vector2 screenPos)
    {
        Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, cam.cullingMask);
        if (hits == null || hits.Length == 0) return null;
        int best = 0;
        int bestDepth = RaycastDepth(hits[0].transform);
        for (int i = 1; i < hits.Length; ++i)
        {
            int depth = RaycastDepth(hits[i].transform);
            if (depth > bestDepth || (depth == bestDepth && hits[i].distance < hits[best].distance))
            {
                best = i;
                bestDepth = depth;
            }
        }
        Transform t = hits[best].transform;
        return t != null ? t.gameObject : null;
    }

    /// <summary>The depth of the object's widget; without one, the lowest depth of the widgets under it (0 if none).</summary>
    static int RaycastDepth(Transform t)
    {
        if (t == null) return 0;
        UIWidget widget = t.GetComponent<UIWidget>();
        if (widget != null) return widget.depth;
        UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
        int depth = widgets.Length > 0 ? widgets[0].depth : 0;
        for (int i = 1; i < widgets.Length; ++i) depth = Mathf.Min(depth, widgets[i].depth);
        return depth;
    }
}

public static class NGUITools
{
    /// <summary>A new child object of parent (zero local offset, no rotation, unit scale, parent's layer) carrying a new T.</summary>
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go.AddComponent<T>();
    }
}

public static class NGUIMath
{
    /// <summary>
    /// The box around the rects of the widgets on content and under it, in relativeTo's local space.
    /// With no widget: a zero-size box at content's position.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
        bool started = false;
        Bounds b = new Bounds(relativeTo.InverseTransformPoint(content.position), Vector3.zero);
        for (int i = 0; i < widgets.Length; ++i)
        {
            UIWidget w = widgets[i];
            float hx = w.width * 0.5f;
            float hy = w.height * 0.5f;
            Vector3[] corners =
            {
                new Vector3(-hx, -hy, 0f), new Vector3(-hx, hy, 0f),
                new Vector3(hx, hy, 0f), new Vector3(hx, -hy, 0f),
            };
            for (int c = 0; c < corners.Length; ++c)
            {
                Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corners[c]));
                if (!started)
                {
                    b = new Bounds(p, Vector3.zero);
                    started = true;
                }
                else
                {
                    b.Encapsulate(p);
                }
            }
        }
        return b;
    }
}
