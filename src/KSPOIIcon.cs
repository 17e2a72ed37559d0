/*
 * Creates billboarded POI icons with text labels under one root object and updates them each
 * frame. Begin builds the root, a shared quad mesh and one material per POI texture name.
 * CreatePOI then adds, per POI ID, an icon that copies the quad and a label parent holding a
 * POI_Text prefab instance; both are kept in dictionaries keyed by POI ID and start inactive.
 * Update turns every icon and label parallel to the view plane, picks a LOD type from its category
 * by depth and rescales it to a fixed share of the view width.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class KSPOIIcon : KSSingleton<KSPOIIcon>
{
    /// <summary>
    /// Modes for ShowPOIInfo(bool, int, string): each matches a single POI ID, catagoryid matches a
    /// category or sub-category ID. Values start at 1, so 0 falls into the default branch, where
    /// all icons are only hidden.
    /// </summary>
    public enum ePOIVisualizeMode
    {
        each = 1,
        catagoryid,
    }

 	// Prefab Resource를 로드한다. KSPOIIcon.Instance에서 사용될 속성.
    private GameObject m_RootPOI;
    /// <summary>
    /// POI_Text prefab loaded in Begin; CreatePOI instantiates it once per label.
    /// </summary>
    private GameObject m_oPOIResource;
    /// <summary>
    /// Template quad built in Begin. CreatePOI instantiates a copy per icon, so per-POI uv never
    /// reach this mesh.
    /// </summary>
    private Mesh oResMesh;

    /// <summary>
    /// Reset to false by Awake and End; otherwise only SetIsBuild changes it and only IsBuild reads
    /// it.
    /// </summary>
    private bool m_IsBuild = false;
 
    // Manage POIs by 'POIID'.
    private Dictionary<string, GameObject> DictObject = new Dictionary<string, GameObject>();
    /// <summary>
    /// Label parents keyed by the same POI IDs as DictObject; Update_Portrait, setTypePoi and End
    /// all take the text object as child 0 of each.
    /// </summary>
    private Dictionary<string, GameObject> DictObjectText = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keyed by texture name, so POIs that share a texture share one material.
    /// </summary>
    private Dictionary<string, Material> DictMaterial = new Dictionary<string, Material>();
    /// <summary>
    /// Scratch values reused every frame; Vector3 and Plane are structs, so assigning this vector
    /// to many localScale properties copies it each time.
    /// </summary>
    private Vector3 m_vCashVector3 = new Vector3(0.0f, 0.0f, 0.0f);
    private Plane m_CashPlane = new Plane();

    /// <summary>
    /// Applied to every visible label on each Update_Portrait; set by setColorTextPOI.
    /// </summary>
    private Color m_TextColor = Color.black;

    /// <summary>
    /// Declared static but never filled or read anywhere; LOD comes from each KSCategory
    /// instead.
    /// </summary>
    private static Dictionary<string, int> lod_distance;
    private static Dictionary<string, int> lod_list;

    /// <summary>
    /// GetPoiInfoList clears, refills and returns this same list, so an earlier result changes on
    /// the next call.
    /// </summary>
    public List<KSPOIInfo> m_ListPoiInfo = new List<KSPOIInfo>();

    public void Awake()
    {
        m_IsBuild = false;
    }

    public void SetIsBuild(bool IsBuild)
    {
        m_IsBuild = IsBuild;
    }

    public bool IsBuild()
    {
        return m_IsBuild;
    }

    /// <summary>
    /// Reads the file under the resource path and returns null if the bytes can't be read or
    /// LoadImage can't decode them. LoadImage resizes the 1x1 texture to the image's size.
    /// </summary>
    public Texture2D CreateTexture(string fileName)
    {
        string path = KSMain.Instance.s_Path_Resource + fileName;

        //이미지 로드
        byte[] readBinary = KSFileUtilAPI.readByteFromFile(path);
        if (readBinary == null)
        {
            return null;
        }
        //png 파일로부터 텍스쳐 생성
        Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        bool isLoad = texture.LoadImage(readBinary);
        if (!isLoad)
        {
            return null;
        }
        return texture;
    }

    /// <summary>
    /// Must run before CreatePOI, which parents to m_RootPOI, copies oResMesh, reads DictMaterial
    /// and instantiates m_oPOIResource.
    /// </summary>
    public void Begin()
    {
        m_RootPOI = new GameObject();
        m_RootPOI.name = "Root_POI";
        m_RootPOI.transform.position = Vector3.zero;

        oResMesh = new Mesh();
        Vector3[] vertices = new Vector3[4];
        
        float width = 64f;
        float height = 64f;

        // 화면 비율에 맞게 보정
        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;
        // Normalises so the longer side is 1: with 64 by 64 both halves are 32, wx = hx = 1, and
        // the quad spans x -1..1 and y -2..0 with its pivot at the top centre. Update_Portrait's
        // negative y scale flips it so the icon rises above the POI position.
        float longerHalf = Mathf.Max(halfWidth, halfHeight);
        float wx = halfWidth / longerHalf;
        float hx = halfHeight / longerHalf;
        vertices[0] = new Vector3(-wx, -hx * 2f, 0.0f);
        vertices[1] = new Vector3(wx, -hx * 2f, 0.0f);
        vertices[2] = new Vector3(-wx, 0.0f, 0.0f);
        vertices[3] = new Vector3(wx, 0.0f, 0.0f);

        oResMesh.vertices = vertices;

        int[] tri = new int[6];
        // unity는 시계방향의 경우 앞에 팔렛이 구성됨.
        // Lower left triangle.
        tri[0] = 0;
        tri[1] = 1;
        tri[2] = 2;
        // Upper right triangle.
        tri[3] = 1;
        tri[4] = 3;
        tri[5] = 2;

        oResMesh.triangles = tri;

        Vector3[] normals = new Vector3[4];
        normals[0] = -Vector3.forward;
        normals[1] = -Vector3.forward;
        normals[2] = -Vector3.forward;
        normals[3] = -Vector3.forward;

        oResMesh.normals = normals;

        // Full-texture uv; CreatePOI replaces them on each icon's own copy.
        Vector2[] uv = new Vector2[4];
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(1, 0);
        uv[2] = new Vector2(0, 1);
        uv[3] = new Vector2(1, 1);

        oResMesh.uv = uv;

        // Only texture names in the POI table at this moment get a material, and CreatePOI indexes
        // DictMaterial directly.
        CreateMaterials();

        m_oPOIResource = Resources.Load("POI/POI_Text") as GameObject;
    }

    /// <summary>
    /// Destroying the root also destroys every icon and label, so the dictionaries are cleared to
    /// drop their now-dead references. The icons' meshes, the shared quad and the labels' own
    /// materials are not part of the objects, so they are freed first.
    /// </summary>
    public void End()
    {
        m_IsBuild = false;
        foreach (KeyValuePair<string, GameObject> pair in DictObject)
            if (pair.Value != null) UnityEngine.Object.DestroyImmediate(pair.Value.GetComponent<MeshFilter>().sharedMesh);
        foreach (KeyValuePair<string, GameObject> pair in DictObjectText)
            if (pair.Value != null) UnityEngine.Object.DestroyImmediate(pair.Value.transform.GetChild(0).GetComponent<Renderer>().material);
        UnityEngine.Object.DestroyImmediate(oResMesh);
        UnityEngine.Object.DestroyImmediate(m_RootPOI);
        DictObject.Clear();
        DictObjectText.Clear();
        DictMaterial.Clear();
    }

    /// <summary>
    /// Visits the POI table, skipping texture names already handled. A material registered with
    /// KSTextureSystem under that name is reused; otherwise the texture is loaded, wrapped in a
    /// white-tinted Unlit/Transparent_Depth1 material and registered so later lookups share it. If
    /// the file can't be loaded, the material is still created and registered, with no main
    /// texture.
    /// </summary>
    public void CreateMaterials()
    {
        KSTablePOIInfo poiinfo = KSSingleton<KSTablePOI>.Instance.TablePOIInfo;
        for (int i = 0; i < poiinfo.GetCount(); i++)
        {
            KSPOIInfo info = poiinfo.GetChild(i);
            if (DictMaterial.ContainsKey(info.POITexName))
            {
                continue;
            }

            string TexName = info.POITexName;

            Material m = KSTextureSystem.Instance.GetMaterial(TexName);
            if (m == null)
            {
                Texture2D tex = this.CreateTexture(TexName);
                KSUtilAPI.Log("POI tex = " + TexName);
                m = new Material(Shader.Find("Unlit/Transparent_Depth1"));
                m.name = "mat_poi";
                m.SetColor("_Color", new Color(1f, 1f, 1f));
                m.mainTexture = tex;

                KSTextureSystem.Instance.RegMaterial(TexName, tex, m);
            }

            DictMaterial.Add(info.POITexName, m);
        }
    }

    public void CreatePOI(KSPOIInfo info, string name, Vector3 vPos, Vector3 vScale, Vector2[] uv)
    {
        // A repeated POI ID returns here, before any object is made, so the first icon and label
        // for an ID are kept.
        if (DictObject.ContainsKey(info.POIID))
        {
            return;
        }

        GameObject oEle = new GameObject(name);
        oEle.transform.position = vPos;
        oEle.transform.localScale = vScale;
        // The root sits at the origin with default rotation and scale, so parenting after setting
        // position and scale leaves them as set.
        oEle.transform.parent = m_RootPOI.transform;

        KSPOIProp poi_pop = oEle.AddComponent<KSPOIProp>();
        poi_pop.ID = info.POIID;
        poi_pop.vInitScale = vScale;
        poi_pop.m_PoiInfo = info;
        // The category is looked up by sub-category ID; Update_Portrait takes LOD distances from
        // it and skips LOD switching when it is null.
        poi_pop.m_Category = KSSingleton<KSTableCategory>.Instance.TableCategoryInfo.FindID(info.CategorySubID);
        poi_pop.m_width = (float)info.POIWidth;
        oEle.AddComponent<MeshRenderer>();
        MeshFilter meshFilter = oEle.AddComponent<MeshFilter>();
        Mesh oMesh = meshFilter.sharedMesh;
        
        if (oMesh == null)
        {
            oMesh = new Mesh();
        }

        // Each POI gets its own copy of the shared quad so its own uv can be set without changing
        // the other icons. The mesh it replaces is freed.
        UnityEngine.Object.Destroy(oMesh);
        oMesh = UnityEngine.Object.Instantiate(oResMesh);
        oMesh.uv = uv;
        meshFilter.sharedMesh = oMesh;

        Mesh m = meshFilter.sharedMesh;
        if (m == null)
        {
            meshFilter.mesh = new Mesh();
            m = meshFilter.sharedMesh;
        }

        // The POI's texture name must have been seen by CreateMaterials; otherwise this indexer
        // throws KeyNotFoundException.
        oEle.GetComponent<Renderer>().sharedMaterial = DictMaterial[info.POITexName];

        KSModel model = oEle.AddComponent<KSModel>();
        model.ObjectID = info.POIID;
        model.CategoryID = info.CategoryID;
        model.eType = KSModel.eModelType.poi;
        // 클릭이 되도록 컬라이더 설정
        BoxCollider clickBox = oEle.AddComponent<BoxCollider>();
        // Added after the mesh is in place, the BoxCollider fits the quad bounds, 2 by 2. Each
        // side is then enlarged by 70 percent, to 3.4 by 3.4 with zero depth, giving a click area
        // larger than the drawn icon.
        Vector3 boxSize = clickBox.size;
        float kvalue = 0.7f;
        clickBox.size = new Vector3(boxSize.x * kvalue + boxSize.x, boxSize.y * kvalue + boxSize.y, 0.0f);

        DictObject.Add(info.POIID, oEle);
        // Icons start inactive; the Show methods activate them.
        this.SetShow(oEle, false);

        string txt_root = name + "txt_root";
        GameObject oParent = new GameObject(txt_root);
        oParent.name = txt_root;
        // The text is a child, so the parent can be billboarded and scaled each frame while LOD
        // types move and re-anchor the child inside it. The offset -6, 7.1 is the same one LOD
        // type 3 restores.
        GameObject oTXT = UnityEngine.Object.Instantiate(m_oPOIResource);
        oTXT.transform.parent = oParent.transform;
        oTXT.transform.localPosition = new Vector3(-6f, 7.1f, 0.0f);
        oTXT.transform.localScale = -Vector3.one;

        TextMesh tm = oTXT.GetComponent<TextMesh>();
        tm.text = info.NameKO;

        // The text object gets its own KSModel and KSPOIProp with the same ID and category,
        // because Update_Portrait reads the category from the text child, not from its parent.
        KSModel txt_model = oTXT.AddComponent<KSModel>();
        txt_model.ObjectID = info.POIID;
        txt_model.CategoryID = info.CategoryID;
        txt_model.eType = KSModel.eModelType.poi;

        KSPOIProp txt_poi_pop = oTXT.AddComponent<KSPOIProp>();
        txt_poi_pop.ID = info.POIID;
        txt_poi_pop.vInitScale = vScale;
        txt_poi_pop.m_PoiInfo = info;
        txt_poi_pop.m_Category = poi_pop.m_Category;
        txt_poi_pop.m_width = (float)info.POIWidth;

        oParent.transform.position = vPos;
        oParent.transform.localScale = Vector3.one;
        oParent.transform.parent = m_RootPOI.transform;
        DictObjectText.Add(info.POIID, oParent);

        // The label starts inactive as well, matching its icon.
        this.SetShow(oParent, false);
    }

    /// <summary>
    /// Only the portrait scaling runs here.
    /// </summary>
    public void Update()
    {
        Update_Portrait();
    }
    
    /// <summary>
    /// World size of one pixel at the icon's depth is 2 * depth * tan(fov/2) / Screen.height, and
    /// pixelsPerUnit is 50 on a 720-pixel-high screen. On a 720x1280 screen, aspect is 0.5625, so
    /// one local unit spans 28.125 pixels and the 2-unit quad about 56 pixels at any depth.
    /// </summary>
    public void Update_Landscape()
    {
        Plane OrthPlane = new Plane(Camera.main.transform.forward, Camera.main.transform.position);

        float aspect = (float)Screen.height / (float)Screen.width;

        foreach (KeyValuePair<string, GameObject> pair in DictObject)
        {
            GameObject oEle = pair.Value;

            oEle.transform.LookAt(oEle.transform.position + (Camera.main.transform.rotation * Vector3.back), Camera.main.transform.rotation * Vector3.up);

            float objDist = OrthPlane.GetDistanceToPoint(oEle.transform.position);
            float worldHeight = (2.0f * (1.0f / Screen.height)) * objDist * Mathf.Tan(0.5f * Camera.main.fieldOfView * Mathf.Deg2Rad);
            float pixelsPerUnit = (Screen.height * 50) / 720f;    // 1 pixel = 1 unit - 50
            float fPixelFactor = pixelsPerUnit * worldHeight * aspect;

            m_vCashVector3.x = -fPixelFactor;
            m_vCashVector3.y = -fPixelFactor;
            m_vCashVector3.z = 1f;
            oEle.transform.localScale = m_vCashVector3;
        }
    }

    public void Update_Portrait()
    {
        // The plane passes through the camera with its forward as the normal, so
        // GetDistanceToPoint gives depth along the view axis rather than straight-line distance,
        // and it is negative behind the camera.
        m_CashPlane.SetNormalAndPosition(Camera.main.transform.forward, Camera.main.transform.position);

        // Multiplied by depth, this gives the full visible height at that depth.
        float tan = 2.0f * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);

        foreach (KeyValuePair<string, GameObject> pair in DictObject)
        {
            GameObject oEle = pair.Value;
            // LookAt points each icon's +Z along the camera's back direction with the camera's up,
            // so all icons lie parallel to the view plane instead of turning toward the camera
            // position.
            oEle.transform.LookAt(oEle.transform.position + (Camera.main.transform.rotation * Vector3.back), Camera.main.transform.rotation * Vector3.up);

            float distanceToCamera = m_CashPlane.GetDistanceToPoint(oEle.transform.position);

            // POI를 보여진다. ON
            oEle.GetComponent<Renderer>().enabled = true;

            KSPOIProp e_prop = oEle.GetComponent<KSPOIProp>();

            KSCategory cat = e_prop.m_Category;
            if (cat != null)
            {
                // Depth picks the LOD type: below CameraMinDistance the min type, from min up to
                // CameraMaxDistance the middle type, at or beyond max the max type. With min 50
                // and max 200, a depth of 120 uses CameraLODType.
                int lod_type = cat.CameraMinLODType;
                if (distanceToCamera < cat.CameraMinDistance)
                {
                    lod_type = cat.CameraMinLODType;
                }
                else if (distanceToCamera >= cat.CameraMinDistance && distanceToCamera < cat.CameraMaxDistance)
                {
                    lod_type = cat.CameraLODType;
                }
                else if (distanceToCamera >= cat.CameraMaxDistance)
                {
                    lod_type = cat.CameraMaxLODType;
                }

                switch (lod_type)
                {
                    case 4:     // off
                        oEle.GetComponent<Renderer>().enabled = false; // 사라진다.
                        break;
                    case 1:     // always
                        oEle.GetComponent<Renderer>().enabled = false;
                        break;
                    case 2:     // text off
                        break;
                    case 3:     // right top
                        break;
                }
            }

            // Only icons left enabled are rescaled; hidden ones keep their last scale.
            if (oEle.GetComponent<Renderer>().enabled == true)
            {
                float lod_width = CalculateLOD(oEle, distanceToCamera);

                float worldHeight = distanceToCamera * tan;
                float worldWidth = worldHeight * KSMain.Instance.camera_aspect;
                // World width per camera_width unit, times half the POI width. Because the quad is
                // 2 units wide, the icon covers lod_width / camera_width of the view width at any
                // depth; with lod_width 64 and camera_width 1080, that is 64/1080 whether the icon
                // is near or far.
                float PixelFactor = (worldWidth / KSMain.Instance.camera_width) * lod_width * 0.5f;
                m_vCashVector3.x = -PixelFactor; // local scale 에 영향
                m_vCashVector3.y = -PixelFactor; // local scale 에 영향
                m_vCashVector3.z = 1.0f;
                oEle.transform.localScale = m_vCashVector3;
            }
        }

        foreach (KeyValuePair<string, GameObject> pair in DictObjectText)
        {
            GameObject oEle = pair.Value;
            oEle.transform.LookAt(oEle.transform.position + (Camera.main.transform.rotation * Vector3.back), Camera.main.transform.rotation * Vector3.up);

            float distanceToCamera = m_CashPlane.GetDistanceToPoint(oEle.transform.position);

            // POI를 보여진다. ON
            GameObject oText = oEle.transform.GetChild(0).gameObject;
            oText.GetComponent<Renderer>().enabled = true;

            // The text's collider is switched off every frame and switched back on only for LOD
            // type 1, so a label is clickable only in that state.
            BoxCollider txt_bc = oText.GetComponent<BoxCollider>();
            if (txt_bc != null)
            {
                txt_bc.enabled = false;
            }

            // Labels use the same depth bands as icons, reading the category from the text child's
            // KSPOIProp.
            KSPOIProp e_prop = oText.GetComponent<KSPOIProp>();

            KSCategory cat = e_prop.m_Category;
            if (cat != null)
            {
                int lod_type = cat.CameraMinLODType;
                if (distanceToCamera < cat.CameraMinDistance)
                {
                    lod_type = cat.CameraMinLODType;
                }
                else if (distanceToCamera >= cat.CameraMinDistance && distanceToCamera < cat.CameraMaxDistance)
                {
                    lod_type = cat.CameraLODType;
                }
                else if (distanceToCamera >= cat.CameraMaxDistance)
                {
                    lod_type = cat.CameraMaxLODType;
                }

                // Types 4 and 2 both hide the text. Type 1 moves it to the parent's origin,
                // anchored lower-centre. Type 3 restores the lower-left anchor and the offset set
                // in CreatePOI.
                switch (lod_type)
                {
                    case 4:     // off
                        oText.GetComponent<Renderer>().enabled = false; // 사라진다.
                        break;
                    case 1:     // always
                        if (txt_bc != null)
                        {
                            txt_bc.enabled = true;
                        }
                        TextMesh ctm = oText.GetComponent<TextMesh>();
                        ctm.anchor = TextAnchor.LowerCenter;
                        oText.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                        break;
                    case 2:     // text off
                        oText.GetComponent<Renderer>().enabled = false;
                        break;
                    case 3:     // right top
                        TextMesh rtm = oText.GetComponent<TextMesh>();
                        rtm.anchor = TextAnchor.LowerLeft;
                        oText.transform.localPosition = new Vector3(-6f, 7.1f, 0.0f);
                        break;
                }
            }

            if (oText.GetComponent<Renderer>().enabled == true)
            {
                // Text Color Change
                Material mat = oText.transform.GetComponent<MeshRenderer>().material;
                // Renderer.material makes a per-renderer copy on first access, so each label owns
                // its colour; End destroys these copies.
                mat.SetColor("_Color", m_TextColor);

                // POI Text Only 사이즈 계산
                float lod_width = 10f;
                // Every label uses width 10, so one local unit of the parent covers 5 /
                // camera_width of the view width at any depth. The scale stays positive; the text
                // child carries its own -1 scale from CreatePOI.
                float worldHeight = distanceToCamera * tan;
                float worldWidth = worldHeight * KSMain.Instance.camera_aspect;
                float PixelFactor = (worldWidth / KSMain.Instance.camera_width) * lod_width * 0.5f;
                m_vCashVector3.x = PixelFactor; // local scale 에 영향
                m_vCashVector3.y = PixelFactor; // local scale 에 영향
                m_vCashVector3.z = 1.0f;
                oEle.transform.localScale = m_vCashVector3;
            }
        }
    }

    /// <summary>
    /// Returns the on-screen width stored in the icon's KSPOIProp, set from POIWidth in CreatePOI.
    /// </summary>
    public float CalculateLOD(GameObject obj, float dist)
    {
        KSPOIProp kp = obj.GetComponent<KSPOIProp>();
        return kp.m_width;
    }

    /// <summary>
    /// Linear scans of the POI table: collects the category's POIs, then returns the first with the
    /// given ID in table order, or null when none match.
    /// </summary>
    public KSPOIInfo GetPOIInfo(string catagory_id, string poi_id)
    {
        KSTablePOIInfo poiinfo = KSSingleton<KSTablePOI>.Instance.TablePOIInfo;
        List<KSPOIInfo> categoryPois = new List<KSPOIInfo>();
        for (int i = 0; i < poiinfo.GetCount(); i ++)
        {
            KSPOIInfo info = poiinfo.GetChild(i);
            if (info.CategoryID == catagory_id)
            {
                categoryPois.Add(info);
            }
        }
        foreach (KSPOIInfo poi in categoryPois)
        {
            if (poi.POIID.Equals(poi_id))
            {
                return poi;
            }
        }

        return null;
    }

    /// <summary>
    /// AllShow and AllHide touch icons only, and labels keep their state; AllShowEx covers labels
    /// too.
    /// </summary>
    public void AllShow()
    {
        foreach (var pair in DictObject)
        {
            GameObject go = pair.Value;
            SetShow(go, true);
        }
    }

    public void AllHide()
    {
        foreach (var pair in DictObject)
        {
            GameObject go = pair.Value;
            SetShow(go, false);
        }
    }

    public void AllShowEx(bool bShow)
    {
        foreach (var pair in DictObject)
        {
            GameObject go = pair.Value;
            SetShow(go, bShow);
        }
        foreach (var pair in DictObjectText)
        {
            GameObject go = pair.Value;
            SetShow(go, bShow);
        }
    }

    /// <summary>
    /// Deactivated objects stay in the dictionaries and are still rescaled by Update_Portrait.
    /// </summary>
    public void SetShow(GameObject obj, bool bShow)
    {
        obj.SetActive(bShow);
    }

    /// <summary>
    /// Shows or hides the icon only when poi_id belongs to catagory_id in the POI table; the label
    /// is not touched. The POI must have been created, since DictObject is indexed directly.
    /// </summary>
    public void ShowPOIInfo(bool bShow, string catagory_id, string poi_id)
    {
        KSTablePOIInfo poiinfo = KSSingleton<KSTablePOI>.Instance.TablePOIInfo;
        List<string> Ids = new List<string>();
        for (int i = 0; i < poiinfo.GetCount(); i++)
        {
            KSPOIInfo info = poiinfo.GetChild(i);
            if (info.CategoryID == catagory_id)
            {
                Ids.Add(info.POIID);
            }
        }
        foreach (string id in Ids)
        {
            if (id.Equals(poi_id))
            {
                GameObject go = DictObject[id];
                SetShow(go, bShow);

                KSUtilAPI.Log("KSPOIIcon ShowPOIInfo show false id" + poi_id);
            }
        }
    }

    /// <summary>
    /// An unknown icon ID returns before the label is reached; when the icon exists, its label is
    /// also toggled if one was created.
    /// </summary>
    public void ShowPoi(string poi_id, bool bShow)
    {
        if (!DictObject.ContainsKey(poi_id))
        {
            // 일단 return
            return;
        }

        {
            GameObject go = DictObject[poi_id];

            if (go != null)
            {
                KSUtilAPI.Log("KSPOIIcon ShowPoi obj show");
            }

            SetShow(go, bShow);
            
        }

        if (!DictObjectText.ContainsKey(poi_id))
        {
            // 일단 return
            return;
        }

        {
            GameObject go = DictObjectText[poi_id];

            if (go != null)
            {
                KSUtilAPI.Log("KSPOIIcon ShowPoi obj show");
            }

            SetShow(go, bShow);

        }
    }

    /// <summary>
    /// Type strings match case-sensitively against 2D/2d and 3D/3d, and any other value leaves both
    /// layers as they are. For labels, only the text child changes layer, not the parent.
    /// </summary>
    public void setTypePoi(string id, string type)
    {
        if (DictObject.ContainsKey(id))
        {
            GameObject go = DictObject[id];

            switch (type)
            {
                case "2D":
                case "2d":
                    go.layer = LayerMask.NameToLayer("2DUX");
                    break;
                case "3D":
                case "3d":
                    go.layer = 0;//default layre
                    break;
            }

            if (!DictObjectText.ContainsKey(id))
            {
                return;
            }

            {
                GameObject obj = DictObjectText[id];

                GameObject child = obj.transform.GetChild(0).gameObject;

                switch (type)
                {
                    case "2D":
                    case "2d":
                        child.layer = LayerMask.NameToLayer("2DUX");
                        break;
                    case "3D":
                    case "3d":
                        child.layer = 0;//default layre
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns Vector3.zero for an unknown ID, which can't be told apart from a POI placed at the
    /// origin.
    /// </summary>
    public Vector3 GetPosFromID(string poi_id)
    {
        if (DictObject.ContainsKey(poi_id))
        {
            GameObject go = DictObject[poi_id];
            return go.transform.position;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Hides all icons first, then applies visibility to icons whose category or sub-category is
    /// filter_category.
    /// </summary>
    public void ShowPoi_Category(bool visibility, string filter_category)
    {
        ShowPOIInfo(visibility, (int)ePOIVisualizeMode.catagoryid, filter_category);
    }

    /// <summary>
    /// Every call starts with AllHide, so afterwards only matching icons can be visible, and with
    /// bShow false all icons end hidden; labels are left alone.
    /// </summary>
    public void ShowPOIInfo(bool bShow, int mode, string id)
    {
        this.AllHide();

        ePOIVisualizeMode vmode = (ePOIVisualizeMode)mode;
        switch (vmode)
        {
            case ePOIVisualizeMode.each:
                {
                    foreach (var pair in DictObject)
                    {
                        GameObject go = pair.Value;
                        if(pair.Key == id)
                        {
                            SetShow(go, bShow);
                        }
                    }
                }
                break;
            case ePOIVisualizeMode.catagoryid:
                {
                    KSTablePOIInfo poiinfo = KSSingleton<KSTablePOI>.Instance.TablePOIInfo;
                    List<string> result = new List<string>();
                    for (int i = 0; i < poiinfo.GetCount(); i++)
                    {
                        KSPOIInfo info = poiinfo.GetChild(i);
                        // Matches either CategoryID or CategorySubID. Every matching POI in the
                        // table must have been created, because DictObject is indexed directly.
                        if (info.CategoryID == id || info.CategorySubID == id)
                        {
                            result.Add(info.POIID);
                        }
                    }

                    // all
                    foreach (string poiId in result)
                    {
                        GameObject obj = DictObject[poiId];
                        this.SetShow(obj, bShow);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Takes effect on the next Update_Portrait, for visible labels only.
    /// </summary>
    public void setColorTextPOI(Color color)
    {
        m_TextColor = color;
    }

    /// <summary>
    /// "-1" is a wildcard for either filter. A sub-category matches POIs by CategorySubID; any
    /// other category collects the IDs of categories whose ParentID equals it and matches POIs
    /// whose CategorySubID is among them. For parent 10 with children 11 and 12, POIs with sub ID
    /// 11 or 12 in the map are returned.
    /// </summary>
    public List<KSPOIInfo> GetPoiInfoList(string filter_category, string filter_map_id)
    {
        m_ListPoiInfo.Clear();

        if (filter_category == "-1")
        {
            KSTablePOIInfo poiinfo = KSSingleton<KSTablePOI>.Instance.TablePOIInfo;
            for (int i = 0; i < poiinfo.GetCount(); i++)
            {
                KSPOIInfo info = poiinfo.GetChild(i);
                if (info.SceneID == filter_map_id || filter_map_id == "-1")
                {
                    m_ListPoiInfo.Add(info);
                }
            }
        }
        else
        {
            KSCategory cat = KSSingleton<KSTableCategory>.Instance.TableCategoryInfo.FindID(filter_category);
            if (cat.IsSubCategory == 1)
            {
                int count = 0;
                KSTablePOIInfo poiinfo = KSSingleton<KSTablePOI>.Instance.TablePOIInfo;
                for (int i = 0; i < poiinfo.GetCount(); i++)
                {
                    KSPOIInfo info = poiinfo.GetChild(i);
                    if (info.CategorySubID == filter_category)
                    {
                        if (info.SceneID == filter_map_id || filter_map_id == "-1")
                        {
                            m_ListPoiInfo.Add(info);
                            count++;
                        }
                    }
                }
            }
            else
            {
                // parent id를 가지고 있는 카테고리들의 id를 얻는다.
                KSCategory[] cats = KSSingleton<KSTableCategory>.Instance.TableCategoryInfo.KSCategorys;
                List<string> catids = new List<string>();
                for (int i = 0; i < cats.Length; i++)
                {
                    KSCategory category = cats[i];
                    if (category.ParentID == filter_category)
                    {
                        catids.Add(category.CategoryID);
                    }
                }

                int count = 0;
                KSTablePOIInfo poiinfo = KSSingleton<KSTablePOI>.Instance.TablePOIInfo;
                for (int i = 0; i < poiinfo.GetCount(); i++)
                {
                    KSPOIInfo info = poiinfo.GetChild(i);
                    if (catids.Contains(info.CategorySubID))
                    {
                        if (info.SceneID == filter_map_id || filter_map_id == "-1")
                        {
                            m_ListPoiInfo.Add(info);
                            count++;
                        }
                    }
                }
            }
        }



        return m_ListPoiInfo;
    }


 }
