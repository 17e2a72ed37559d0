using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one runtime material per route colour, created from the Custom/MatPathDepth0 shader.
/// </summary>
public class KSPassMaterial : MonoBehaviour
{
    Dictionary<Color, Material> m_DictMaterial = new Dictionary<Color, Material>();


    private static KSPassMaterial m_Instance = null;
    /// <summary>
    /// Looks for the component on the object named MainSystem. It returns null while that object is
    /// absent and searches again on every call until it is found.
    /// </summary>
    public static KSPassMaterial Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject root = GameObject.Find("MainSystem");
                if (root != null)
                {
                    m_Instance = root.GetComponent<KSPassMaterial>();
                }
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Returns null when nothing is registered for this exact colour. Color keys compare all four
    /// float channels exactly.
    /// </summary>
    public Material GetMaterial(Color color)
    {
        if( m_DictMaterial.ContainsKey(color))
        {
            return m_DictMaterial[color] as Material;
        }

        return null;
    }

    /// <summary>
    /// Throws ArgumentException if the colour is already registered, so check GetMaterial first.
    /// </summary>
    public Material RegMaterial(Color color)
    {
        Material mat = new Material(Shader.Find("Custom/MatPathDepth0"));
        m_DictMaterial.Add(color, mat);
        return mat;
    }

    /// <summary>
    /// Materials made with new Material are not released along with the dictionary, so each one is
    /// destroyed here.
    /// </summary>
    void OnDestroy()
    {
        KSUtilAPI.Log("KSPassMaterial  OnDestory : start ");
        foreach (KeyValuePair<Color, Material> kvp in m_DictMaterial)
        {
            Material materials = kvp.Value;
            GameObject.DestroyImmediate(materials);
        }
        m_DictMaterial.Clear();
        KSUtilAPI.Log("KSPassMaterial  OnDestory : end ");
    }
}

/// <summary>
/// Collects waypoints, splits them into paths, and passes each path and its shadow to KSPassArrow.
/// </summary>
public class KSPassRouteSystem : MonoBehaviour
{
    public GameObject oArrowPrefab;

    public GameObject oPathRoot;

    bool                        m_bBuild = false;

    public List<WayPointData>	ListWayPointData = new List<WayPointData>();
    public List<OnePathData>    ListTotalPath = new List<OnePathData>();

	public class WayPointData
	{
		public float			length;
		public Color            color;
        public Color            colorShadow;
		public Vector3			vPos;
        public Vector3			vPosShadow;
		public bool				bStart;

        public float            arrowsize_width;
        public float            arrowsize_height;
	}

    public class OnePathData
    {
        public List<WayPointData> data = new List<WayPointData>();
    }

    private static KSPassRouteSystem m_Instance = null;
    public static KSPassRouteSystem Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject root = GameObject.Find("MainSystem");
                if (root != null)
                {
                    m_Instance = root.GetComponent<KSPassRouteSystem>();
                }
            }
            return m_Instance;
        }
    }

    public void SetIsBuild(bool bBuild)
    {
        m_bBuild = bBuild;
    }
    public bool IsBuild()
    {
        return m_bBuild;
    }

    /// <summary>
    /// Resets the build flag and drops every waypoint, so the waypoints must be added again before
    /// the next Build.
    /// </summary>
    public void Clear()
    {
        m_bBuild = false;

        foreach (OnePathData data in ListTotalPath)
        {
            data.data.Clear();
        }
        ListTotalPath.Clear();

        ListWayPointData.Clear();
        
        KSPassArrow.Instance.Clear();
    }

    void OnDestroy()
    {
        Clear();
    }
    /// <summary>
    /// Showing builds only the first time. Hiding keeps the built paths, and showing again reuses
    /// them because m_bBuild stays set.
    /// </summary>
    public void SetShow(bool bShow)
    {
        if (bShow)
        {
            Build();
        }

        KSPassArrow.Instance.SetShow(bShow);
    }

    /// <summary>
    /// oPathRoot must exist before any path is built, because PathSectionUnit parents its arrow
    /// under it.
    /// </summary>
    void Start()
    {
        oPathRoot = new GameObject();
        oPathRoot.name = "Path_Root";
        oPathRoot.transform.position = Vector3.zero;

        oArrowPrefab = Resources.Load("Path/Arrow_Path") as GameObject;

        // Editor-only sample route. Its three bStart entries produce three separate paths.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            float pathLength = 1.0f;
            float arrowsize_width = 0.05f;
            float arrowsize_height = 0.05f;
            Add(true, new Vector3(18.31f, 9.21f, 77.31f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(10.58f, 9.21f, 75.35f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(7.45f, 9.21f, 74.18f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(-0.74f, 9.21f, 69.49f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(-3.08f, 9.21f, 67.93f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(-10.14f, 9.21f, 63.17f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(true, new Vector3(-10.69f, 8.83f, 60.35f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(-3.73f, 4.54f, 50.12f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(-3.81f, 3.91f, 47.85f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(-11.55f, 3.87f, 42.46f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(true, new Vector3(-14.44f, 4.94f, 44.26f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            Add(false, new Vector3(-20.84f, 8.9f, 53.79f), pathLength, "FFFF00", 0.30f, -0.40f, 0.30f, "4D4D4D", arrowsize_width, arrowsize_height);
            SetShow(true);
        }


    }

    /// <summary>
    /// color and shadow_color are hex strings for KSUtilAPI.HexToColor. The point is raised 0.6 and
    /// the shadow offset is added to the raised point: y 9.21 becomes 9.81, and a shadow y offset
    /// of -0.40 gives 9.41.
    /// </summary>
    public void Add(bool bStart, Vector3 vPos, float length, string color, float shadow_off_x, float shadow_off_y, float shadow_off_z, 
        string shadow_color, float arrowsize_width, float arrowsize_height)
    {
		WayPointData temp = new WayPointData();
        temp.vPos.x = vPos.x;
        temp.vPos.y = vPos.y + 0.6f;
        temp.vPos.z = vPos.z;

        temp.vPosShadow = new Vector3( temp.vPos.x+ shadow_off_x, temp.vPos.y+ shadow_off_y, temp.vPos.z + shadow_off_z);

        temp.length = length;
        temp.color = KSUtilAPI.HexToColor(color);
        temp.colorShadow = KSUtilAPI.HexToColor(shadow_color);
        temp.bStart = bStart;

        temp.arrowsize_width = arrowsize_width;
        temp.arrowsize_height = arrowsize_height;

        ListWayPointData.Add(temp);
    }

    /// <summary>
    /// Runs once, until Clear or SetIsBuild(false) resets the flag.
    /// </summary>
    public void Build()
    {
        if (m_bBuild)
            return;

        m_bBuild = true;

        OnePathData data = null;

        //path 나누기 작업
        for(int i = 0; i < ListWayPointData.Count; ++i )
        {
            WayPointData waypoint = ListWayPointData[i];
            // A bStart waypoint opens a new path, and the waypoints after it join that path. The
            // first waypoint must have bStart set, or data is still null when it is added.
            if( waypoint.bStart )
            {
                data = new OnePathData();
                ListTotalPath.Add(data);
            }

            data.data.Add(waypoint);
        }

        List<Vector3> ListVector = new List<Vector3>();

        foreach (OnePathData data1 in ListTotalPath)
        {
            ListVector.Clear();
            // These defaults are always replaced, because every path begins with its bStart
            // waypoint.
            Color color = Color.black;
            float length = 1.0f;
            float arrowsize_width = 0.05f;
            float arrowsize_height = 0.05f;

            for (int i = 0; i < data1.data.Count; ++i)
            {
                WayPointData wayPoint = data1.data[i];
                if( wayPoint.bStart )
                {
                    color = wayPoint.color;
                    length = wayPoint.length;
                    arrowsize_width = wayPoint.arrowsize_width;
                    arrowsize_height = wayPoint.arrowsize_height;
                }
                ListVector.Add(wayPoint.vPos);
            }
            // The same list is cleared and refilled between calls, so anything the arrow system
            // needs from it must be taken during the call.
            KSPassArrow.Instance.Add(ListVector, color, length, arrowsize_width, arrowsize_height);

            ListVector.Clear();
            for (int i = 0; i < data1.data.Count; ++i)
            {
                WayPointData wayPoint = data1.data[i];
                if (wayPoint.bStart)
                {
                    // The shadow pass uses colorShadow but keeps the same length and arrow sizes.
                    color = wayPoint.colorShadow;
                    length = wayPoint.length;
                    arrowsize_width = wayPoint.arrowsize_width;
                    arrowsize_height = wayPoint.arrowsize_height;
                }
                ListVector.Add(wayPoint.vPosShadow);
            }
            KSPassArrow.Instance.AddShadow(ListVector, color, length, arrowsize_width, arrowsize_height);
        }

    }

}
