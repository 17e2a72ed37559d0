/*
 * Creates and maintains beacon icons that share one atlas material and one quad mesh. Begin must
 * run first: it makes the root that icons are parented to, gets or builds the material, and builds
 * the template quad. CreateBeacon copies that quad for each ID, gives the copy its own UVs, and
 * stores the icon hidden in DictObject. Each update call turns every stored icon to the camera's
 * orientation and rescales it so its on-screen size holds steady with distance, and End frees
 * meshes and objects and empties the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------------------------------------
public class KSBeaconIcon : KSSingleton<KSBeaconIcon>
{
    /// <summary>
    /// Icons keyed by beacon ID; filled by CreateBeacon, walked by the update and show methods,
    /// emptied by End.
    /// </summary>
    private Dictionary<string, GameObject> DictObject = new Dictionary<string, GameObject>();

    Material mat;
    Texture2D tex;

    /// <summary>
    /// Parent of every icon, created in Begin and destroyed in End, so CreateBeacon needs Begin to
    /// have run.
    /// </summary>
    private GameObject m_RootBeacon = null;

    /// <summary>
    /// Only stored and returned here; Awake and End reset it to false, and SetIsBuild is the only
    /// setter.
    /// </summary>
    private bool m_IsBuild;

    public KSBeaconIcon()
    {

    }
    //-------------------------------------------------------------------------------------------------------
    public void Awake()
    {
        m_IsBuild = false;
    }
    //-------------------------------------------------------------------------------------------------------
    public void SetIsBuild(bool IsBuild)
    {
        m_IsBuild = IsBuild;
    }
    //-------------------------------------------------------------------------------------------------------
    public bool IsBuild()
    {
        return m_IsBuild;
    }
    //-------------------------------------------------------------------------------------------------------
    public Texture2D CreateTexture(string fileName)
    {
        string sFileName = KSMain.Instance.s_Path_Resource + fileName;
        byte[] bmpBytes = KSFileUtilAPI.readByteFromFile(sFileName);
        if (bmpBytes == null)
        {
            return null;
        }
        // The 1x1 size is only a start value; LoadImage resizes the texture to the decoded image.
        Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        bool bIsLoad = tex.LoadImage(bmpBytes);
        // A missing file, or LoadImage returning false for unreadable bytes, gives the caller null
        // rather than a 1x1 placeholder.
        if (bIsLoad == false)
        {
            return null;
        }
        return tex;
        
    }
    
    //-------------------------------------------------------------------------------------------------------
    Mesh oResMesh;

    public void Begin()
    {
        m_RootBeacon = new GameObject();
        m_RootBeacon.name = "Root_Beacon";
        m_RootBeacon.transform.position = Vector3.zero;

        string atlasName = "MyBeaconAtlas.png";
        // Looked up by atlas name first so icons share one material; on a miss it is built and
        // registered under that name, so a later Begin finds it.
        mat = KSTextureSystem.Instance.GetMaterial(atlasName);
        if (mat == null)
        {
            tex = this.CreateTexture("MyBeaconAtlas.png");
            mat = new Material(Shader.Find("Unlit/Transparent_Depth1"));
            mat.name = "mat_poi";
            mat.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f));
            mat.mainTexture = tex;

            KSTextureSystem.Instance.RegMaterial(atlasName, tex, mat);
        }

        oResMesh = new Mesh();
        Vector3[] vertices = new Vector3[4];
        float frontDepth = 64.0f;
        float frontWidth = 64.0f;

        float halfW = frontWidth * 0.5f;
        float halfH = frontDepth * 0.5f;
        // With both sizes 64, halfW = halfH = maxHalf = 32, so tempW = tempH = 1; if the sizes
        // differed, the longer side would stay at 1.
        float maxHalf = Mathf.Max(halfW, halfH);
        float tempW = halfW / maxHalf;
        float tempH = halfH / maxHalf;

        // The quad spans x -1..1 and y -2..0, so the object's origin is at its top edge centre;
        // the negative x and y scale from the update methods turns it about that point so it is
        // drawn above the beacon position.
        vertices[0] = new Vector3(-tempW, -tempH * 2, 0f);
        vertices[1] = new Vector3(tempW, -tempH * 2, 0f);
        vertices[2] = new Vector3(-tempW, 0f, 0f);
        vertices[3] = new Vector3(tempW, 0f, 0f);

        oResMesh.vertices = vertices;

        int[] triangles = new int[6];

        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;

        triangles[3] = 1;
        triangles[4] = 3;
        triangles[5] = 2;

        oResMesh.triangles = triangles;
        Vector3[] normals = new Vector3[4];
        normals[0] = -Vector3.forward;
        normals[1] = -Vector3.forward;
        normals[2] = -Vector3.forward;
        normals[3] = -Vector3.forward;

        oResMesh.normals = normals;
        Vector2[] uv = new Vector2[4];
        // Vertex order is bottom-left, bottom-right, top-left, top-right; per-icon UVs from
        // CreateBeacon follow that order.
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(1, 0);
        uv[2] = new Vector2(0, 1);
        uv[3] = new Vector2(1, 1);
        oResMesh.uv = uv;
    }

    //-------------------------------------------------------------------------------------------------------                    
    public void End()
    {
        KSUtilAPI.Log("KSBeaconIcon End() 01");
        m_IsBuild = false;
        // Destroying the root also destroys every icon parented to it, but not the icons' meshes or
        // the template, which are freed first. The dictionary is cleared afterwards because its
        // entries would point at destroyed objects.
        foreach (KeyValuePair<string, GameObject> lTemp in DictObject)
            if (lTemp.Value != null) Object.DestroyImmediate(lTemp.Value.GetComponent<MeshFilter>().sharedMesh);
        Object.DestroyImmediate(oResMesh);
        Object.DestroyImmediate(m_RootBeacon);
        DictObject.Clear();
        KSUtilAPI.Log("KSBeaconIcon End() 02");
    }

    //-------------------------------------------------------------------------------------------------------
    public void CreateBeacon(string ID,string name, Vector3 vPos, Vector3 vScale, Vector2[] uv)
    {
        // A repeated ID is ignored, so the first icon keeps its name, position and UVs.
        if (DictObject.ContainsKey(ID) == true)
        {
            return;
        }
        GameObject obj = new GameObject(name);
        obj.transform.position = vPos;
        obj.transform.localScale = vScale;
        obj.transform.parent = m_RootBeacon.transform;
        obj.AddComponent<KSBeaconProp>();
        KSBeaconProp mProp = obj.GetComponent<KSBeaconProp>();
        mProp.ID = ID;
        // Kept separately because the update methods overwrite localScale on every call.
        mProp.vInitScale = vScale;
        MeshRenderer mr = obj.AddComponent<MeshRenderer>();
        MeshFilter mf = obj.AddComponent<MeshFilter>();

        //--------------------------------------
        Mesh Object_mesh = mf.sharedMesh;
        if (Object_mesh == null)
        {
            Object_mesh = new Mesh();
        }
        // A copy of the template, so setting this beacon's UVs leaves oResMesh and the other icons
        // unchanged. The mesh it replaces is freed.
        Object.Destroy(Object_mesh);
        Object_mesh = UnityEngine.Object.Instantiate(oResMesh); //500KB
        // Expected to hold four entries, matching the template's vertex order.
        Object_mesh.uv = uv;
        mf.sharedMesh = Object_mesh;
        //--------------------------------------
        Mesh sharedMesh = mf.sharedMesh;
        if (sharedMesh == null)
        {
            mf.mesh = new Mesh();

            sharedMesh = mf.sharedMesh;
        }
        //--------------------------------------
        mr.sharedMaterial = mat;
        // New icons start inactive and appear only after Show(true) or AllShow.
        SetShow(obj, false);
        KSUtilAPI.Log("CreateBeacon ID " + ID);
        DictObject.Add(ID, obj);
        
    }

    //-------------------------------------------------------------------------------------------------------
    public void Update()
    {
        Update_Portrait();
    }


   

    public void Update_Landscape()
    {
        // Distance is measured perpendicular to the view plane, the depth the frustum-height
        // formula expects.
        Plane cameraPlane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);
        float fScreenAspect = (float)Screen.height / (float)Screen.width;
        foreach (KeyValuePair<string, GameObject> lTemp in DictObject)
        {
            GameObject oTemp = lTemp.Value;
            // Forward is set opposite the camera's view direction with the camera's up, so icons
            // lie parallel to the view plane rather than aimed at the camera position.
            oTemp.transform.LookAt(oTemp.transform.position + Camera.main.transform.rotation * Vector3.back, Camera.main.transform.rotation * Vector3.up);
            float Dis = cameraPlane.GetDistanceToPoint(oTemp.transform.position);

            // World height of one screen pixel at this depth: frustum height 2·d·tan(fov/2)
            // divided by Screen.height.
            float fPixelHeight = 2.0f / Screen.height * Dis * Mathf.Tan(0.5f * Camera.main.fieldOfView * Mathf.Deg2Rad);
            float fDefaultScale = Screen.height * 50 / 720.0f;
            // For 1280x720, a 60° field of view and depth 10: fPixelHeight ≈ 0.0160, fDefaultScale
            // = 50, aspect = 0.5625, fScale ≈ 0.451, so the two-unit quad covers about 56 pixels
            // at any depth.
            float fScale = fDefaultScale * fPixelHeight * fScreenAspect;
            // Negating x and y together is a half turn about z, not a mirror, so the triangle
            // winding is kept.
            oTemp.transform.localScale = new Vector3(-fScale, -fScale, 1.0f);
        }
    }

    //-------------------------------------------------------------------------------------------------------
    public void Update_Portrait()
    {
        Plane cameraPlane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);
        foreach (KeyValuePair<string, GameObject> lTemp in DictObject)
        {
            GameObject oTemp = lTemp.Value;
            oTemp.transform.LookAt(oTemp.transform.position + Camera.main.transform.rotation * Vector3.back, Camera.main.transform.rotation * Vector3.up);
            float Dis = cameraPlane.GetDistanceToPoint(oTemp.transform.position);

            float iconWidth = 64.0f;
            // Frustum height at the icon's depth; times camera_aspect it gives the visible width.
            float visibleHeight = 2.0f * Dis * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float visibleWidth = visibleHeight * KSMain.Instance.camera_aspect;
            // The quad is two units wide, so its world width is 64 · visibleWidth / camera_width.
            // For a 60° field of view, depth 10, aspect 0.5625 and camera_width 1080:
            // visibleHeight ≈ 11.55, visibleWidth ≈ 6.50, iconScale ≈ 0.193. A point behind the
            // camera gives a negative distance, which flips the scale's sign.
            float iconScale = visibleWidth / KSMain.Instance.camera_width * iconWidth * 0.5f;

            oTemp.transform.localScale = new Vector3(-iconScale, -iconScale, 1.0f);
        }
    }

    //-------------------------------------------------------------------------------------------------------
    public KSBeacon GetBeaconInfo(string id)
    {
        // Reads the beacon table by ID and does not touch the icons in DictObject.
        KSTableBeaconInfo tableInfo = KSTableBeacon.Instance.TableBeanconInfo;
        KSBeacon beacon = tableInfo.FindChild(id);
        return beacon;
    }

    //-------------------------------------------------------------------------------------------------------
    public void Show(bool bShow)
    {
        // Same effect as AllShow or AllHide, with the call and icon count logged.
        KSUtilAPI.Log("KSBeaconIcon Show 0: " + bShow + " count = " +  DictObject.Count);
        foreach (KeyValuePair<string, GameObject> lTemp in DictObject)
        {
            GameObject oTemp = lTemp.Value;
            this.SetShow(oTemp, bShow);
        }
        KSUtilAPI.Log("KSBeaconIcon Show 1: " + bShow);
    }
    //-------------------------------------------------------------------------------------------------------
    public void AllShow()
    {
        foreach (KeyValuePair<string, GameObject> lTemp in DictObject)
        {
            GameObject oTemp = lTemp.Value;
            this.SetShow(oTemp, true);
        }
    }
    //-------------------------------------------------------------------------------------------------------
    public void AllHide()
    {
        foreach (KeyValuePair<string, GameObject> lTemp in DictObject)
        {
            GameObject oTemp = lTemp.Value;
            this.SetShow(oTemp, false);
        }
    }
    //-------------------------------------------------------------------------------------------------------
    public void SetShow(GameObject obj, bool bShow)
    {
        //从unity4.0 开始，管理显示用 SetActive ，代替 renderer.enabled
        obj.SetActive(bShow);
    }
}
