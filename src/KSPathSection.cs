/*
 * Turns lists of waypoints into route strips, each with a coloured arrow at its end.
 * KSPassRouteSystem collects waypoints through Add. Its Build groups them into paths at each start
 * flag and hands each path's points, plus an offset shadow copy, to KSPassArrow. PathSectionUnit
 * smooths a point list through KSPassBezier and cuts the result into PathBoundUnit quads whose
 * shared edges are mitred at the joints. It places an arrow prefab at the last input point and
 * later feeds the quads to GL as triangles. KSPassMaterial caches one material per colour, and it
 * and the route system are looked up on the scene object named MainSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Call Build once with a point list, then SetShow and RenderPath each frame. Clear destroys the
/// arrow and empties every list, after which Build can run again.
/// </summary>
public class PathSectionUnit
{
    GameObject			oArrowPrefab;
    GameObject			oArrow;

    /// <summary>
    /// Starts false, so RenderPath emits nothing until SetShow(true) is called.
    /// </summary>
    bool              m_bShow = false;

    /// <summary>
    /// Smoothed points returned by the bezier helper; BuildBoundUnit cuts these, not the raw input,
    /// into quads.
    /// </summary>
    List<Vector3>     ListPoint = new List<Vector3>();
    List<PathBoundUnit> m_ListBoundUnit = new List<PathBoundUnit>();

    /// <summary>
    /// Copy of the raw input points; the arrow's position and heading come from its last two
    /// entries.
    /// </summary>
    List<Vector3>     points = new List<Vector3>();
    float             m_lineWidth = 2f;

    KSPassBezier     bezierPath = new KSPassBezier();
    KSPassBezier     bezierPath2 = new KSPassBezier();

	public PathSectionUnit ()
    {

    }
    public void Build(List<Vector3> ListVector,Color color,float lineWidth,
                      float arrowsize_width, float arrowsize_height)
    {
        // Stored before BuildBoundUnit runs, because that method copies it into every
        // PathBoundUnit it creates.
        m_lineWidth = lineWidth;
        foreach (Vector3 vData in ListVector)
        {
            points.Add(vData);
        }

        bezierPath.Interpolate(points, 0.1f);
        List<Vector3> ListDrawPoint = bezierPath.GetDrawingPoints2();
        bezierPath2.SetControlPoints(ListDrawPoint);

        List<Vector3> ListDrawPoint1 = bezierPath.GetDrawingPoints1();

        // ListPoint and points are only appended to here, so Clear must run before a second Build
        // or the new route is joined onto the old one.
        for (int i = 0; i < ListDrawPoint1.Count; i++)
        {
            ListPoint.Add(ListDrawPoint1[i]);
        }

        // BuildBoundUnit needs at least three smoothed points, since its final step reads the unit
        // before the last one.
        BuildBoundUnit();

        oArrowPrefab = KSPassRouteSystem.Instance.oArrowPrefab;
        oArrow = GameObject.Instantiate(oArrowPrefab);
        oArrow.name = "arrow";
        // The arrow sits on the last raw input point, not on the last smoothed point.
        oArrow.transform.position = points[points.Count-1];

        // Renderer.material hands back a per-object copy of the material, so the colour change
        // does not reach the prefab's shared material; Clear destroys that copy.
        Renderer re = oArrow.GetComponent<Renderer>();
        re.material.SetColor("_Color", color);

        // Needs at least two input points; the heading is the direction of the final raw segment.
        Vector3 vDir = points[points.Count - 1] - points[points.Count - 2];
        vDir.Normalize();
        // LookRotation turns the arrow's local z axis along the final segment, and the extra 90
        // degrees about z rolls it around that axis.
        oArrow.transform.rotation = Quaternion.LookRotation(vDir) * Quaternion.Euler(0, 0, 90);

        // The near-zero x scale flattens the arrow into a sheet whose size is set by the y and z
        // scales.
        oArrow.transform.localScale = new Vector3(0.0001f, arrowsize_width, arrowsize_height);
        // Parenting under the route system's Path_Root keeps all arrows under one scene object.
        oArrow.transform.parent = KSPassRouteSystem.Instance.oPathRoot.transform;

        bezierPath.Clear();
        bezierPath2.Clear();
    }
    public void Clear()
    {
        ListPoint.Clear();
        foreach (PathBoundUnit data in m_ListBoundUnit)
        {
            data.Clear();
        }
        m_ListBoundUnit.Clear();

        points.Clear();

        // Unity's boolean test on a destroyed object is false, so a repeated Clear skips this
        // block even though oArrow is not reset to null.
        if (oArrow)
        {
            // The arrow's own material, made by Build, goes with it.
            GameObject.DestroyImmediate(oArrow.GetComponent<Renderer>().material);
            GameObject.DestroyImmediate(oArrow);
        }
    }
    public void SetShow(bool bShow)
    {
        m_bShow = bShow;
        // oArrow only exists after Build, so this must not be called on a unit that has never been
        // built.
        oArrow.SetActive(bShow);
    }
    public void RenderPath()
    {
        if (!m_bShow)
            return;
            

        // Only emits vertices, so the caller must wrap this in GL.Begin with triangle mode and
        // GL.End.
        for (int i = 0; i < m_ListBoundUnit.Count; ++i)
        {
            PathBoundUnit data = m_ListBoundUnit[i];

            List<Vector3> ListData = data.m_ListVector;
            // t1 and t0 are the start corners on the +right and -right sides, while t2 and t3 are
            // the end corners on the -right and +right sides. The triangles (t0, t2, t1) and (t1,
            // t2, t3) share the diagonal t1 to t2 and together tile the quad.
            Vector3 t0 = ListData[1];
            Vector3 t1 = ListData[0];
            Vector3 t2 = ListData[2];
            Vector3 t3 = ListData[3];

            GL.Vertex3(t0.x, t0.y, t0.z);
            GL.Vertex3(t2.x, t2.y, t2.z);
            GL.Vertex3(t1.x, t1.y, t1.z);

            GL.Vertex3(t1.x, t1.y, t1.z);
            GL.Vertex3(t2.x, t2.y, t2.z);
            GL.Vertex3(t3.x, t3.y, t3.z);
        }
    }
    /// <summary>
    /// Outlines every quad with Debug.DrawLine, so the result only shows up in the editor's debug
    /// drawing.
    /// </summary>
    public void Render()
    {
        for (int i = 0; i < m_ListBoundUnit.Count; ++i)
        {
            PathBoundUnit data = m_ListBoundUnit[i];
            data.Render();
        }
    }

    /// <summary>
    /// Makes one quad per consecutive pair of ListPoint, which is Count - 1 units, and needs at
    /// least three points. For example, with 4 points the loop builds units 0 and 1, and the final
    /// block builds unit 2 from points 2 to 3, whose start edge is taken from unit 1.
    /// </summary>
    void BuildBoundUnit()
    {
        for (int i = 0; i < ListPoint.Count-2; ++i)
        {
            Vector3 vStartPoint = ListPoint[i];
            Vector3 vMidPoint = ListPoint[i+1];
            Vector3 vEndPoint = ListPoint[i + 2];

            Vector3 vStartDir = vMidPoint - vStartPoint;
            Vector3 vEndDir = vEndPoint - vMidPoint;

            // Crossing world up with the segment direction gives a horizontal vector to the
            // segment's right. A vertical or zero-length segment yields a zero vector here.
            Vector3 vStartRight = Vector3.Cross(Vector3.up, vStartDir);
            vStartRight.Normalize();

            Vector3 vEndRight = Vector3.Cross(Vector3.up, vEndDir);
            vEndRight.Normalize();

            // Averaging the right vectors of the incoming and outgoing segments gives the
            // direction of the shared edge at the joint. If the two segments point in exactly
            // opposite directions, the sum is zero and Normalize leaves it zero, so that edge
            // collapses to a point.
            Vector3 t = vStartRight + vEndRight;
            t = t / 2;
            t.Normalize();

            PathBoundUnit temp = new PathBoundUnit();
            // Only the first quad gets a start edge that is square to its own segment. Every later
            // quad reuses the previous quad's end edge, so neighbours share two corners and leave
            // no gap.
            if (i == 0)
            {
                temp.vStartRight = vStartRight;
                temp.vEndRight = t;
            }
            else
            {
                temp.vStartRight = m_ListBoundUnit[i - 1].vEndRight;
                temp.vEndRight = t;
            }

            temp.lineWidth = m_lineWidth;
            temp.Set(vStartPoint, vMidPoint);
            m_ListBoundUnit.Add(temp);
        }

        //lastdata
        int v = ListPoint.Count-2;
        Vector3 vStartPoint1 = ListPoint[v];
        Vector3 vMidPoint1 = ListPoint[v + 1];
        Vector3 vEndDir1 = vMidPoint1 - vStartPoint1;
        Vector3 vEndRight1 = Vector3.Cross(Vector3.up, vEndDir1);
        vEndRight1.Normalize();

        PathBoundUnit temp1 = new PathBoundUnit();
        temp1.vStartRight = m_ListBoundUnit[v-1].vEndRight;
        temp1.vEndRight = vEndRight1;

        temp1.lineWidth = m_lineWidth;
        temp1.Set(vStartPoint1, vMidPoint1);
        m_ListBoundUnit.Add(temp1);
    }

}


/// <summary>
/// One quad of the strip between two points. Its end edges lie along vStartRight and vEndRight,
/// spread by half of lineWidth to each side. Those three fields must be set before Set, because Set
/// calls Build, which reads them.
/// </summary>
public class PathBoundUnit
{
    public Vector3  vStartRight = Vector3.zero;
    public Vector3  vEndRight = Vector3.zero;
    public float    lineWidth_Half;
    public float    lineWidth = 2f;
    public List<Vector3> m_ListVector = new List<Vector3>();

    private Vector3 m_vStart = Vector3.zero;
    private Vector3 m_vEnd = Vector3.zero;
    private Vector3 m_Dir = Vector3.zero;

    public PathBoundUnit()
    {
    }

    public void Set(Vector3 start, Vector3 vEnd)
    {
        lineWidth_Half = lineWidth /2;

        m_vStart = start;
        m_vEnd = vEnd;
        m_Dir = m_vEnd - m_vStart;
        m_Dir.Normalize();

        Build();
    }

    private void Build()
    {
        // For example, with start (0,0,0), vStartRight (1,0,0) and lineWidth 2, off0 is (1,0,0)
        // and off1 is (-1,0,0).
        Vector3 off0 = m_vStart + vStartRight * (lineWidth / 2);
        Vector3 off1 = m_vStart + vStartRight * (lineWidth / -2);
        Vector3 off2 = m_vEnd + vEndRight * (lineWidth / -2);
        Vector3 off3 = m_vEnd + vEndRight * (lineWidth / 2);

        // The corners go around the rim in this order: start +right, start -right, end -right, end
        // +right. off0 is added again at the end to close the loop, so Render draws four edges.
        // RenderPath reads indices 0 to 3 in this order.
        m_ListVector.Clear();
        m_ListVector.Add(off0);
        m_ListVector.Add(off1);
        m_ListVector.Add(off2);
        m_ListVector.Add(off3);
        m_ListVector.Add(off0);
    }

    public void Clear()
    {
        m_ListVector.Clear();
    }

    public void Render()
    {
        Color cColor = new Color();
        cColor = Color.blue;
        for (int i = 0; i < m_ListVector.Count - 1; ++i)
            Debug.DrawLine(m_ListVector[i], m_ListVector[i + 1], cColor);
    }
}


/// <summary>
/// Caches one material per colour, all built on the same custom shader, and destroys them together
/// when the component is destroyed.
/// </summary>
public class KSPassMaterial : MonoBehaviour
{
    Dictionary<Color, Material> m_DictMaterial = new Dictionary<Color, Material>();


    private static KSPassMaterial m_Instance = null;
    public static KSPassMaterial Instance
    {
        get
        {
            // The scene search is repeated on every access while the component has not been found,
            // and the getter returns null if MainSystem or the component is absent.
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

    public Material GetMaterial(Color color)
    {
        // Returns null for any colour not yet registered, and colours match only on exactly equal
        // components.
        if( m_DictMaterial.ContainsKey(color))
        {
            return m_DictMaterial[color];
        }

        return null;
    }

    public Material RegMaterial(Color color)
    {
        Material mat = new Material(Shader.Find("Custom/MatPathDepth0"));
        // Dictionary.Add throws on a colour that is already registered, so callers check
        // GetMaterial first.
        m_DictMaterial.Add(color, mat);
        return mat;
    }

    void OnDestroy()
    {
        KSUtilAPI.Log("KSPassMaterial  OnDestory : start ");
        foreach (KeyValuePair<Color, Material> kvp in m_DictMaterial)
        {
            Material material = kvp.Value;
            GameObject.DestroyImmediate(material);
        }
        m_DictMaterial.Clear();
        KSUtilAPI.Log("KSPassMaterial  OnDestory : end ");
    }
}

/// <summary>
/// Holds the raw waypoints and the paths built from them, and drives KSPassArrow: Add fills
/// ListWayPointData, Build splits it into ListTotalPath and hands it on, and Clear undoes both.
/// </summary>
public class KSPassRouteSystem : MonoBehaviour
{
    public GameObject oArrowPrefab;

    public GameObject oPathRoot;

    /// <summary>
    /// Set by Build, and cleared by Clear or SetIsBuild(false). While it is true, Build does
    /// nothing.
    /// </summary>
    bool                        m_bBuild = false;

    public List<WayPointData>	ListWayPointData = new List<WayPointData>();
    /// <summary>
    /// Filled only by Build; each entry is the run of waypoints from one start flag up to the next.
    /// </summary>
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

    public void Clear()
    {
        m_bBuild = false;

        foreach (OnePathData data in ListTotalPath)
        {
            data.data.Clear();
        }
        ListTotalPath.Clear();

        ListWayPointData.Clear();
        
        // At teardown the camera, and with it the arrow system, may already be gone.
        if (KSPassArrow.Instance != null) KSPassArrow.Instance.Clear();
    }

    void OnDestroy()
    {
        Clear();
    }
    public void SetShow(bool bShow)
    {
        if (bShow)
        {
            Build();
        }

        // KSPassArrow is looked up through its singleton, which must exist here.
        KSPassArrow.Instance.SetShow(bShow);
    }

    void Start()
    {
        oPathRoot = new GameObject();
        oPathRoot.name = "Path_Root";
        oPathRoot.transform.position = Vector3.zero;

        oArrowPrefab = Resources.Load("Path/Arrow_Path") as GameObject;

        // Only in the Windows editor, a sample route is loaded and shown. It has twelve waypoints,
        // and three of them are start waypoints, which makes paths of 6, 4 and 2 points.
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

    public void Add(bool bStart, Vector3 vPos, float length, string color, float shadow_off_x, float shadow_off_y, float shadow_off_z, 
        string shadow_color, float arrowsize_width, float arrowsize_height)
    {
		WayPointData temp = new WayPointData();
        temp.vPos.x = vPos.x;
        // The raised y also shifts the shadow, which is offset from the raised position. For
        // example, (18.31, 9.21, 77.31) with offsets 0.30, -0.40, 0.30 gives vPos (18.31, 9.81,
        // 77.31) and shadow (18.61, 9.41, 77.61).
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

    public void Build()
    {
        // This guard makes Build run once per Clear. Without it, ListTotalPath would gain
        // duplicate paths and KSPassArrow would receive each route again.
        if (m_bBuild)
            return;

        m_bBuild = true;

        OnePathData data = null;

        //path 나누기 작업
        for(int i = 0; i < ListWayPointData.Count; ++i )
        {
            WayPointData waypoint = ListWayPointData[i];
            if( waypoint.bStart )
            {
                data = new OnePathData();
                ListTotalPath.Add(data);
            }

            // The first waypoint must have bStart set; otherwise data is still null here and this
            // line throws.
            data.data.Add(waypoint);
        }

        // The one list is cleared and refilled for the main route and again for its shadow route.
        List<Vector3> ListVector = new List<Vector3>();

        foreach (OnePathData path in ListTotalPath)
        {
            ListVector.Clear();
            Color color = Color.black;
            float length = 1.0f;
            float arrowsize_width = 0.05f;
            float arrowsize_height = 0.05f;

            for (int i = 0; i < path.data.Count; ++i)
            {
                WayPointData wayPoint = path.data[i];
                // A path always begins with its start waypoint, and only that waypoint has bStart
                // set, so these settings always come from it rather than from the defaults above.
                if( wayPoint.bStart )
                {
                    color = wayPoint.color;
                    length = wayPoint.length;
                    arrowsize_width = wayPoint.arrowsize_width;
                    arrowsize_height = wayPoint.arrowsize_height;
                }
                ListVector.Add(wayPoint.vPos);
            }
            KSPassArrow.Instance.Add(ListVector, color, length, arrowsize_width, arrowsize_height);

            // The second pass sends the same path again, using the shadow positions and the shadow
            // colour.
            ListVector.Clear();
            for (int i = 0; i < path.data.Count; ++i)
            {
                WayPointData wayPoint = path.data[i];
                if (wayPoint.bStart)
                {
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
