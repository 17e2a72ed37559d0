// The start. Unity and the Android app are not here, so this does their part and no more: it
// builds the objects the scene would hold and registers the prefabs, runs Unity's order (every
// Awake, then every Start, then frames), and reads the app's commands, one a line:
//   <messageType> <json body>      sent as UnitySendMessage would, to "KSAndroidPluginManager"
//   touch <x> <y> <phase> ...       one frame of touches, a triple per finger (Began, Moved, Stationary, Ended)
//   key back                        the Android back key (Escape) in one frame
//   frames <n>                      runs n frames
// After each command it runs frames until the message queue is empty and no coroutine is left,
// at most MaxFrames. Every call the activity receives is printed as one line on standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class MapViewerHost
{
    public const int MaxFrames = 300;
    static readonly List<GameObject> s_Scene = new List<GameObject>();
    static readonly Dictionary<int, Vector2> s_LastTouch = new Dictionary<int, Vector2>();

    public static int Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start();
        using (TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
        {
            string line;
            while ((line = input.ReadLine()) != null) Command(line);
        }
        return 0;
    }

    /// <summary>What loading the scene does: every object and prefab, every Awake, then the first frame with every Start.</summary>
    public static void Start()
    {
        s_Scene.Clear();
        s_LastTouch.Clear();
        LayerMask.AddLayer("2DUX", 8);

        GameObject cameraRoot = SceneObject("Camera_Root", null);
        cameraRoot.AddComponent<KSTouchControl>();
        GameObject mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        mainCamera.transform.parent = cameraRoot.transform;
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<KSPassArrow>();

        GameObject bg = SceneObject("UI Root_bg", null);
        new GameObject("Sprite_BG").transform.parent = bg.transform;

        // NGUI's root: pixels scaled to the UI camera's orthographic size of 1, far from the map.
        GameObject uiRoot = SceneObject("UI Root", null);
        uiRoot.layer = 5;
        uiRoot.transform.position = new Vector3(0, 0, 100000);
        uiRoot.transform.localScale = Vector3.one * (2f / Screen.height);
        GameObject uiCameraObject = UIChild("Camera", uiRoot);
        Camera uiCamera = uiCameraObject.AddComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.nearClipPlane = -10;
        uiCamera.farClipPlane = 10;
        uiCamera.cullingMask = 1 << 5;
        uiCameraObject.AddComponent<UICamera>();
        cameraRoot.GetComponent<KSTouchControl>().hUICamera = uiCamera;
        GameObject[] anchors = new GameObject[9];
        float w = Screen.width / 2, h = Screen.height / 2;
        Vector2[] anchorPos = { new Vector2(0, 0), new Vector2(0, h), new Vector2(w, h), new Vector2(w, 0), new Vector2(w, -h),
                                new Vector2(0, -h), new Vector2(-w, -h), new Vector2(-w, 0), new Vector2(-w, h) };
        for (int i = 0; i < anchors.Length; i++)
        {
            anchors[i] = UIChild("Anchor_" + (UXAnchorType)i, uiRoot);
            anchors[i].transform.localPosition = anchorPos[i];
        }

        GameObject mainSystem = SceneObject("MainSystem", null);
        mainSystem.AddComponent<KSMain>();
        mainSystem.AddComponent<KSCommonAPI>();
        mainSystem.AddComponent<KSTextureSystem>();
        UXEditorManager ux = mainSystem.AddComponent<UXEditorManager>();
        ux.m_Anchor = anchors;
        ux.m_FontDefault = new UIFont { name = "default" };
        ux.m_UIRoot = uiRoot;
        mainSystem.AddComponent<KSPassMaterial>();
        mainSystem.AddComponent<KSPassRouteSystem>();
        mainSystem.AddComponent<KSMyIcon>();
        mainSystem.AddComponent<KSEventController>();

        RegisterPrefabs();
        foreach (GameObject go in s_Scene) go.SetActive(true);
        Engine.RunFrame();
        Settle();
    }

    static GameObject SceneObject(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.parent = parent.transform;
        s_Scene.Add(go);
        return go;
    }

    static GameObject UIChild(string name, GameObject parent)
    {
        GameObject go = new GameObject(name) { layer = 5 };
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    // The prefabs carry the components and inspector references the scripts read from them; no art.
    static void RegisterPrefabs()
    {
        GameObject text = Prefab("POI_Text", 0);
        text.AddComponent<TextMesh>();
        text.AddComponent<MeshRenderer>();
        text.AddComponent<BoxCollider>();
        Resources.Register("POI/POI_Text", text);

        GameObject arrow = Prefab("Arrow_Path", 0);
        arrow.AddComponent<MeshFilter>();
        arrow.AddComponent<MeshRenderer>();
        Resources.Register("Path/Arrow_Path", arrow);

        Resources.Register("Prefabs/Button2D", Button(null));
        Resources.Register("Prefabs/Frame2D", Frame(null));

        GameObject list = Prefab("ListControl", 5);
        ListControl listControl = list.AddComponent<ListControl>();
        listControl.m_BackGround = Frame(list).GetComponent<KJFrame>();
        GameObject scrollView = UIChild("ScrollView", list);
        listControl.m_ScrollView = scrollView.AddComponent<UIPanel>();
        listControl.m_RootGrid = UIChild("Grid", scrollView).AddComponent<UIGrid>();
        listControl.m_RootGrid.arrangement = UIGrid.Arrangement.Vertical;
        Resources.Register("Prefabs/ListControl", list);

        GameObject item = Prefab("ListControlItem", 5);
        item.AddComponent<BoxCollider>();
        ListControlItem listItem = item.AddComponent<ListControlItem>();
        listItem.m_Background = Frame(item).GetComponent<KJFrame>();
        listItem.m_ImageButton = Button(item).GetComponent<KJButton>();
        listItem.m_LabelButton = Button(item).GetComponent<KJButton>();
        Resources.Register("Prefabs/ListControlItem", item);
    }

    static GameObject Prefab(string name, int layer)
    {
        GameObject go = new GameObject(name) { layer = layer };
        go.SetActive(false);
        return go;
    }

    static GameObject Button(GameObject parent)
    {
        GameObject button = parent == null ? Prefab("Button2D", 5) : UIChild("Button2D", parent);
        button.AddComponent<UITexture>();
        button.AddComponent<BoxCollider>();
        button.AddComponent<UIToggle>().enabled = false;
        KJButton kj = button.AddComponent<KJButton>();
        kj.m_Label = UIChild("Label", button).AddComponent<UILabel>();
        return button;
    }

    static GameObject Frame(GameObject parent)
    {
        GameObject frame = parent == null ? Prefab("Frame2D", 5) : UIChild("Frame2D", parent);
        frame.AddComponent<UITexture>();
        frame.AddComponent<BoxCollider>();
        frame.AddComponent<KJFrame>();
        return frame;
    }

    /// <summary>One line of the app's commands.</summary>
    public static void Command(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "frames":
                for (int i = int.Parse(words[1]); i > 0; i--) Engine.RunFrame();
                return;
            case "key":
                if (words[1] == "back") Input.PressKey(KeyCode.Escape);
                Engine.RunFrame();
                break;
            case "touch":
                Touch[] touches = new Touch[(words.Length - 1) / 3];
                for (int i = 0; i < touches.Length; i++)
                {
                    Vector2 pos = new Vector2(float.Parse(words[1 + i * 3]), float.Parse(words[2 + i * 3]));
                    TouchPhase phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), words[3 + i * 3], true);
                    Vector2 last;
                    Vector2 delta = phase != TouchPhase.Began && s_LastTouch.TryGetValue(i, out last) ? pos - last : Vector2.zero;
                    s_LastTouch[i] = pos;
                    touches[i] = new Touch { fingerId = i, position = pos, deltaPosition = delta, phase = phase, tapCount = 1 };
                }
                Input.SetTouches(touches);
                Engine.RunFrame();
                break;
            default:
                int space = line.IndexOf(' ');
                string type = space < 0 ? line : line.Substring(0, space);
                string body = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                GameObject manager = GameObject.Find("KSAndroidPluginManager");
                manager.SendMessage("SendMapViewerMessageType", type);
                manager.SendMessage("SendMapViewerMessage", body);
                break;
        }
        Settle();
    }

    static readonly FieldInfo s_Queue = typeof(KSAndroidPluginManager).GetField("m_MsgQueue", BindingFlags.NonPublic | BindingFlags.Static);

    /// <summary>Runs frames until the message queue is empty and no coroutine is left, at most MaxFrames.</summary>
    static void Settle()
    {
        for (int i = 0; i < MaxFrames; i++)
        {
            if (((System.Collections.IList)s_Queue.GetValue(null)).Count == 0 && Engine.RunningCoroutines == 0) return;
            Engine.RunFrame();
        }
    }
}
