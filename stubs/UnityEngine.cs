// Plain stand-in for the Unity engine (namespace UnityEngine), written for this project's scripts:
// only the members they call. Objects, components and the transform hierarchy, the MonoBehaviour
// life (Awake/OnEnable at AddComponent on an active object, Start before the first Update,
// coroutines, OnDestroy), a perspective or orthographic camera, ray casts against box colliders,
// meshes, materials and textures do their plain work. Drawing (GL, GUI) is the renderer's and
// draws nothing. Engine.RunFrame runs one frame; the start feeds Input and registers what
// Resources.Load gives back. The Android activity writes each call as one line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId = -1;
        readonly int m_Id = s_NextId--;
        internal bool m_Destroyed;
        string m_Name = string.Empty;
        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public int GetInstanceID() { return m_Id; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
        public override int GetHashCode() { return m_Id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        internal virtual Object Clone() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Engine.CloneHierarchy(go);
            if (original is Component c) return (T)(Object)Engine.CloneHierarchy(c.gameObject).GetComponent(c.GetType());
            Object copy = original.Clone();
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject go ? go.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static void Destroy(Object obj) { if (obj) Engine.s_DestroyLater.Add(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.s_Scene.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array arr = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_IsAsset;
        bool m_Active = true;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.m_GameObject = this;
            m_Components.Add(transform);
            Engine.s_Scene.Add(this);
        }

        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!m_Active || m_IsAsset || m_Destroyed) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is BoxCollider box)
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf != null && mf.sharedMesh != null) { box.center = mf.sharedMesh.bounds.center; box.size = mf.sharedMesh.bounds.size; }
            }
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Wake(mb);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.m_Active) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.m_Children) Collect(child, includeInactive, list);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        /// <summary>
        /// Messages go to every MonoBehaviour of the object whether or not the object is active in
        /// this stub, unlike Unity, which sends no messages to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { value });
                received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.s_Scene) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            Mesh mesh = new Mesh();
            mesh.name = type.ToString();
            // Every primitive gets a two-vertex mesh spanning 1 x 2 x 1 with no triangles, and
            // every type but Capsule gets a BoxCollider, in this stub. In Unity each type has its
            // own full mesh (a Cube spans 1 x 1 x 1), a Sphere gets a SphereCollider, a Cylinder a
            // CapsuleCollider, and a Plane or Quad a MeshCollider.
            mesh.vertices = new Vector3[] { new Vector3(-0.5f, -1f, -0.5f), new Vector3(0.5f, 1f, 0.5f) };
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Capsule) go.AddComponent<CapsuleCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy)
                {
                    if (value) Engine.Wake(mb); else Engine.Call(mb, "OnDisable");
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class Coroutine { internal IEnumerator m_Routine; internal MonoBehaviour m_Owner; }
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// isDone is always true in this stub, unlike Unity, where it stays false until the operation
    /// has finished.
    /// </summary>
    public sealed class AsyncOperation : YieldInstruction { public bool isDone { get { return true; } } }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;
        /// <summary>
        /// The first step runs at once even on an inactive object in this stub, unlike Unity, which
        /// refuses to start a coroutine on an inactive object and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Routine = routine, m_Owner = this };
            try { if (routine.MoveNext()) Engine.s_Coroutines.Add(co); }
            catch (Exception e) { Debug.LogError(e); }
            return co;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Vector3 m_LocalPosition = Vector3.zero;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;
        Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = newParent;
            if (newParent != null) newParent.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(ps.x != 0 ? scale.x / ps.x : scale.x, ps.y != 0 ? scale.y / ps.y : scale.y, ps.z != 0 ? scale.z / ps.z : scale.z);
            }
            if (!was && gameObject.activeInHierarchy) Engine.Activate(gameObject);
            else if (was && !gameObject.activeInHierarchy) Engine.Deactivate(gameObject);
        }

        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }
        /// <summary>
        /// Only direct children are matched, by their whole name, in this stub, unlike Unity, which
        /// also takes a path such as "a/b" to descend several levels.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform c in m_Children) if (c.name == n || c.gameObject.name == n) return c;
            return null;
        }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    // ---------------------------------------------------------------- meshes, materials, textures

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        int[] m_Triangles = new int[0];
        public Bounds bounds { get; set; }

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = (Vector2[])value.Clone(); } }
        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                if (value.Any(i => i < 0 || i >= m_Vertices.Length)) { Debug.LogError("Mesh.triangles: an index is out of range"); return; }
                m_Triangles = (int[])value.Clone();
            }
        }
        public int vertexCount { get { return m_Vertices.Length; } }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        internal override Object Clone()
        {
            Mesh m = (Mesh)MemberwiseClone();
            m.m_Vertices = vertices; m.m_Normals = normals; m.m_UV = uv; m.m_Triangles = triangles;
            return m;
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// An unknown shader name still gives a new Shader in this stub, unlike Unity, which
        /// returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; m_Colors = new Dictionary<string, Color>(source.m_Colors); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string propertyName, Color c) { m_Colors[propertyName] = c; }
        public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public bool SetPass(int pass) { return true; }
        internal override Object Clone() { return new Material(this); }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height;
            m_Pixels = new Color32[width * height];
        }
        public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = Color32Of(color); }
        /// <summary>
        /// A pixel outside the texture throws IndexOutOfRangeException in this stub, unlike Unity,
        /// which clamps or repeats the coordinates according to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_Pixels[y * width + x]; }
        public void Apply() { }
        static Color32 Color32Of(Color c)
        {
            Func<float, byte> b = f => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f);
            return new Color32(b(c.r), b(c.g), b(c.b), b(c.a));
        }
        /// <summary>Decodes PNG or JPEG bytes (StbImageSharp) and resizes the texture to the image; false on anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            width = img.Width; height = img.Height;
            m_Pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4; // image rows run top-down, texture rows bottom-up
                    m_Pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            return true;
        }
    }

    public class Renderer : Component
    {
        Material m_Material;
        bool m_OwnMaterial;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_OwnMaterial = false; } }
        /// <summary>The renderer's own copy of its material, made at the first use.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Standard"));
                    m_Material.name += " (Instance)";
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_OwnMaterial = true; }
        }
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
                return Engine.WorldBounds(transform, mf.sharedMesh.bounds.center, mf.sharedMesh.bounds.size);
            }
        }
    }
    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Own;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Own = false; } }
        /// <summary>The object's own copy of its mesh, made at the first use.</summary>
        public Mesh mesh
        {
            get
            {
                // The copy is named after the original with "(Clone)" appended in this stub,
                // unlike Unity, whose per-object mesh copy is named with " Instance" appended.
                if (!m_Own) { m_Mesh = m_Mesh != null ? Instantiate(m_Mesh) : new Mesh(); m_Own = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Own = true; }
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    // ---------------------------------------------------------------- colliders and ray casts

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return Engine.WorldBounds(transform, center, size); } }
    }
    /// <summary>
    /// A CapsuleCollider has no size and is never hit, since ray casts here test only box
    /// colliders; in Unity every enabled collider, capsules included, can be hit.
    /// </summary>
    public class CapsuleCollider : Collider { }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
        public int value;
        public static int NameToLayer(string layerName) { int l; return s_Layers.TryGetValue(layerName, out l) ? l : -1; }
        /// <summary>Stand-in: names a user layer, as the project's tag manager would.</summary>
        public static void AddLayer(string layerName, int layer) { s_Layers[layerName] = layer; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }
        /// <summary>Hits of the ray on the enabled box colliders of active objects on the layers of the mask.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.s_Scene.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    Matrix4x4 toLocal = go.transform.worldToLocalMatrix;
                    Ray local = new Ray(toLocal.MultiplyPoint3x4(ray.origin), toLocal.MultiplyVector(ray.direction));
                    float enter;
                    if (!new Bounds(box.center, box.size).IntersectRay(local, out enter)) continue;
                    Vector3 point = go.transform.TransformPoint(local.GetPoint(enter));
                    float tEnter = Vector3.Distance(ray.origin, point);
                    if (tEnter > maxDistance) continue;
                    // The normal is the reversed ray direction in this stub, unlike Unity, which
                    // gives the surface normal of the face hit. For example, a ray falling at 45
                    // degrees onto the top of a box gets a slanted normal here instead of straight
                    // up.
                    hits.Add(new RaycastHit { distance = tEnter, point = point, collider = box, normal = -ray.direction });
                }
            }
            return hits.ToArray();
        }
    }

    // ---------------------------------------------------------------- camera, screen, input, time

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = Color.black;
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.s_Scene)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        // The view volume at depth z: half-width and half-height of the visible area.
        Vector2 HalfExtent(float z)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 e = HalfExtent(v.z);
            return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * e.x, (v.y * 2f - 1f) * e.y, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            Vector2 e = HalfExtent(local.z);
            return new Vector3((local.x / e.x + 1f) * 0.5f, (local.y / e.y + 1f) * 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 720 x 1280 pixels in this stub, so every camera's aspect is 0.5625;
        /// Unity reports the device's actual resolution.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static bool fullScreen { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, R = 114, T = 116, Z = 122 }

    /// <summary>Input as the device gives it; the start feeds it for the next frame.</summary>
    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        /// <summary>
        /// Mouse queries always give false or zero in this stub; Unity on a touch device by default
        /// also reports the first touch as the left mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        /// <summary>Stand-in: the touches of the next frame.</summary>
        public static void SetTouches(params Touch[] touches) { s_Touches = touches; }
        /// <summary>Stand-in: a key that goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) { s_KeysDown.Add(key); }
        internal static void EndFrame() { s_Touches = new Touch[0]; s_KeysDown.Clear(); }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s in this stub, so Time.time after n frames is n/60 (for
        /// example 1 after 60 RunFrame calls, up to float rounding); Unity measures the real time
        /// between frames.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get { return time; } }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>This plug-in is built for Android.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// This gives the process's working directory in this stub, unlike Unity on Android, where
        /// it is the path of the installed application package.
        /// </summary>
        public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
        public static int targetFrameRate { get; set; }
    }

    public static class QualitySettings { public static int vSyncCount { get; set; } }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        public static Object Load(string path) { Object o; return s_Assets.TryGetValue(path, out o) ? o : null; }
        /// <summary>
        /// This unloads nothing and returns an already finished operation in this stub, unlike
        /// Unity, which frees the assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        /// <summary>Stand-in: what Load gives back for path. A GameObject leaves the scene and becomes a prefab.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) { go.transform.parent = null; go.m_IsAsset = true; go.SetActive(true); }
            s_Assets[path] = asset;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("ERROR " + message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    // ---------------------------------------------------------------- drawing: the renderer's, draws nothing

    public static class GL
    {
        public const int LINES = 1, TRIANGLES = 4, QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
    }
    public static class GUI
    {
        public static Color color { get; set; } = UnityEngine.Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
    }
    public static class GUIUtility { public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { } }
    public class GUIStyle { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    // ---------------------------------------------------------------- the Android activity

    public class AndroidJavaObject
    {
        /// <summary>Stand-in: where the activity's calls are written, one line each.</summary>
        public static TextWriter Output = Console.Out;
        readonly string m_ClassName;
        public AndroidJavaObject(string className) { m_ClassName = className; }
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (m_ClassName == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
                return (FieldType)(object)new AndroidJavaObject("currentActivity");
            // Any other class or field gives the type's default (null for objects) in this stub,
            // unlike Unity, which reads the Java static field.
            return default(FieldType);
        }
        public void Call(string methodName, params object[] args)
        {
            string line = methodName + "(" + string.Join(", ", args.Select(a => a is string s ? "\"" + s + "\"" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
            Output.WriteLine(line);
            Output.Flush();
        }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }

    // ---------------------------------------------------------------- the frame loop

    /// <summary>Stand-in: what the player loop does. RunFrame runs one frame.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_Scene = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_DestroyLater = new List<Object>();

        public static int RunningCoroutines { get { return s_Coroutines.Count; } }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                if (m != null) return m;
            }
            return null;
        }
        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null && m.GetParameters().Length == 0)
            {
                // An IEnumerator returned by Start or any other message is discarded in this stub,
                // so its body never runs; Unity runs an IEnumerator Start as a coroutine.
                try { m.Invoke(mb, null); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            }
        }
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.m_Destroyed) Call(mb, "OnEnable");
        }
        static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            return go.GetComponentsInChildren<MonoBehaviour>(true).Where(mb => mb.gameObject.activeInHierarchy).ToArray();
        }
        internal static void Activate(GameObject go) { foreach (MonoBehaviour mb in Behaviours(go)) Wake(mb); }
        /// <summary>
        /// Coroutines of the deactivated objects stay in the list and keep running in this stub,
        /// unlike Unity, which stops every coroutine of a GameObject when it is deactivated.
        /// </summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) if (mb.enabled && mb.m_Awoken) Call(mb, "OnDisable");
        }

        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return b;
        }

        /// <summary>Instantiate of a GameObject: the whole hierarchy with its components; references inside it point at the copies.</summary>
        internal static GameObject CloneHierarchy(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneObject(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (copy.activeInHierarchy) Activate(copy);
            return copy;
        }
        static GameObject CloneObject(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { layer = original.layer, tag = original.tag };
            copy.SetActive(false);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            foreach (Component c in original.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.m_Children) CloneObject(child.gameObject, copy.transform, map);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            if (original.activeSelf) { copy.m_IsAsset = true; copy.SetActive(true); copy.m_IsAsset = false; }
            return copy;
        }
        // Engine and UI-library components keep all their state; the project's scripts keep their public fields, as Unity serializes them.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Project scripts lose their non-public fields and share, rather than copy,
                    // the arrays and lists in their public fields in this stub. Unity also copies
                    // private fields marked SerializeField, skips public ones marked
                    // NonSerialized, and gives the clone its own serialized arrays and lists.
                    if (f.Name == "m_GameObject" || f.Name == "m_Awoken" || f.Name == "m_Started" || (!engine && !f.IsPublic)) continue;
                    object v = f.GetValue(from);
                    Object mapped;
                    if (v is Object o && map.TryGetValue(o, out mapped)) v = mapped;
                    f.SetValue(to, v);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken)
                    {
                        if (active && mb.enabled) Call(mb, "OnDisable");
                        Call(mb, "OnDestroy");
                    }
                go.transform.SetParent(null, false);
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                s_Scene.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour mb && mb.m_Awoken) Call(mb, "OnDestroy");
                c.gameObject.m_Components.Remove(c);
            }
            s_Coroutines.RemoveAll(co => co.m_Owner == obj || co.m_Owner.gameObject == obj);
            obj.m_Destroyed = true;
        }

        /// <summary>One frame: Start where due, Update, LateUpdate, coroutines, OnPostRender on cameras, deferred Destroy.</summary>
        public static void RunFrame()
        {
            Time.time += Time.deltaTime;
            MonoBehaviour[] live = s_Scene.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour mb in live)
                if (!mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled && !mb.m_Destroyed) { mb.m_Started = true; Call(mb, "Start"); }
            // No FixedUpdate or OnGUI is ever called in this stub, unlike Unity, which calls both
            // as part of its player loop while the behaviour is active and enabled.
            foreach (string step in new[] { "Update", "LateUpdate" })
                foreach (MonoBehaviour mb in live)
                    if (mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed) Call(mb, step);
            // Every coroutine resumes once per frame after LateUpdate in this stub, whatever it
            // yielded and whether or not its owner is active. In Unity, yield null resumes after
            // Update and before LateUpdate, WaitForEndOfFrame resumes after rendering, and a
            // yielded Coroutine is waited for until it ends.
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!s_Coroutines.Contains(co)) continue;
                bool more;
                try { more = co.m_Routine.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); more = false; }
                if (!more) s_Coroutines.Remove(co);
            }
            foreach (Camera cam in live.Select(mb => mb.gameObject).Distinct().Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled))
                foreach (MonoBehaviour mb in cam.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Call(mb, "OnPostRender");
            // Objects passed to Destroy still get OnPostRender in this frame in this stub, unlike
            // Unity, which destroys them after the Update loop but before rendering.
            foreach (Object o in s_DestroyLater.ToArray()) DestroyNow(o);
            s_DestroyLater.Clear();
            Input.EndFrame();
        }

        /// <summary>Stand-in: forgets the whole scene, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Scene) { go.m_Destroyed = true; foreach (Component c in go.m_Components) c.m_Destroyed = true; }
            s_Scene.Clear();
            s_Coroutines.Clear();
            s_DestroyLater.Clear();
            Input.EndFrame();
            Time.time = 0f;
        }
    }
}
