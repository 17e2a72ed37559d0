/*
 * Builds camera-facing icon quads and text labels at world positions and keeps them in two
 * dictionaries under the same string id. Begin must run first: it creates the root that every
 * object is parented to and loads the label prefab that addDynamicPoi instantiates. Each frame,
 * Update re-aims every icon and label at the camera and rescales it by its depth from the camera
 * plane, so on-screen size stays about the same. The other public methods find objects by id to
 * show, move, re-anchor, change layer, recolour, relabel or release them, and End destroys
 * everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KSDynamicPOI : KSSingleton<KSDynamicPOI>
{
    // dynamic POI
    private bool m_IsBuild;
    /// <summary>
    /// Icon quads by id. Each one has its own Mesh, which End and releaseDynamicPoi destroy.
    /// </summary>
    private Dictionary<string, GameObject> DictObject = new Dictionary<string, GameObject>();
    /// <summary>
    /// Label roots by id. Other methods find the label as child 0 of each root, which holds the
    /// TextMesh and a KSPOIProp.
    /// </summary>
    private Dictionary<string, GameObject> DictObjectText = new Dictionary<string, GameObject>();
    private GameObject m_RootDynamicPOI;
    private GameObject m_oPOIResource;

    // cashing
    private Vector3 m_vCashVector3 = new Vector3(0,0,0);
    /// <summary>
    /// Rebuilt at the start of every Update_Portrait as the plane through the camera, facing along
    /// its forward axis.
    /// </summary>
    private Plane m_CashPlane = new Plane();

    /*
     * Method - operator
     */
    public bool IsBuild()
    {
        return m_IsBuild;
    }

    public void Begin()
    {
        // After End, the destroyed root compares equal to null under Unity's object equality, so
        // Begin can set things up again.
        if (m_RootDynamicPOI != null) return;

		m_RootDynamicPOI = new GameObject();
		m_RootDynamicPOI.name = "Root_DynamicPOI";
		m_RootDynamicPOI.transform.position = Vector3.zero;

        // addDynamicPoi instantiates this prefab for every label, so it must load before the first
        // add.
        m_oPOIResource = Resources.Load("POI/POI_Text") as GameObject;
    }

    public void End()
    {
		// Per-item objects are destroyed before the root. The dictionaries are cleared only after
		// both loops have run.
		foreach(KeyValuePair<string, GameObject> entry in DictObject)
		{
			// Each icon's mesh and each label's own material are freed with their objects.
			if (entry.Value != null) UnityEngine.Object.DestroyImmediate(entry.Value.GetComponent<MeshFilter>().sharedMesh);
			UnityEngine.GameObject.DestroyImmediate(entry.Value);
		}
		
		foreach(KeyValuePair<string, GameObject> entry in DictObjectText)
		{
			// The label's material is its own instance, created when Update_Portrait reads
			// Renderer.material, so it is destroyed here. The icon's material is registered with
			// KSTextureSystem and is left alone.
			if (entry.Value != null) UnityEngine.Object.DestroyImmediate(entry.Value.transform.GetChild(0).GetComponent<Renderer>().material);
			UnityEngine.GameObject.DestroyImmediate(entry.Value);
		}

        if (m_RootDynamicPOI != null) UnityEngine.GameObject.DestroyImmediate(m_RootDynamicPOI);

        DictObject.Clear();
        DictObjectText.Clear();
    }

    public void addDynamicPoi(string id,
                              float x, float y, float z,
                              int ux, int uy, int vx, int vy,
                              string texname,
                              string type,
                              string text)
    {
		KSUtilAPI.Log("addDynamicPoi : 01");

        // A duplicate id returns without changing anything, and that includes the label registered
        // under the same id.
        if (DictObject.ContainsKey(id))
        {
            return;
        }

        int tex_width = 1;
		int tex_height = 1;

        // A material already registered under texname is reused, and the pixel size comes from its
        // texture. Otherwise the file is loaded and a new material is registered under texname.
        Material oMaterial = KSTextureSystem.Instance.GetMaterial(texname);
        if (oMaterial == null)
        {
            // A texture that does not load leaves nothing registered or built.
            Texture2D oTexture = this.CreateTexture(texname);
            if (oTexture == null)
            {
                KSUtilAPI.LogError("error addDynamicPoi texture : " + texname);
                return;
            }
            oMaterial = new Material(Shader.Find("Unlit/Transparent_Depth1"));
			oMaterial.name = "mat_dynamicpoi";
            oMaterial.SetColor("_Color", new Color(1, 1, 1));
            oMaterial.mainTexture = oTexture;
            tex_width = oTexture.width;
			tex_height = oTexture.height;

            KSTextureSystem.Instance.RegMaterial(texname, oTexture, oMaterial);
        }

        // set poi width, height
        else
        {
            // Pixel size of the reused texture, which GetU and GetV need to normalise the
            // sub-rectangle.
            tex_width = oMaterial.mainTexture.width;
            tex_height = oMaterial.mainTexture.height;
        }


		KSUtilAPI.Log("addDynamicPoi : 02");

        // Each icon gets its own mesh so that setAnchor can rewrite its vertices without touching
        // other icons.
        Mesh oMesh = new Mesh();
        Vector3[] vertices = new Vector3[4];

        // vx must differ from ux or vy from uy. Otherwise longerHalf below is zero and the vertices
        // divide by it.
        float width = vx - ux;
        float height = vy - uy;
        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;
        // The quad is normalised so its longer side spans 2 units. For example, a 64x32 rect gives
        // halfWidth 32, halfHeight 16 and longerHalf 32, so the x half-extent is 1 and the y
        // half-extent is 0.5.
        float longerHalf = Mathf.Max(halfWidth, halfHeight);
        float n_half_width = halfWidth / longerHalf;
		float n_half_height = halfHeight / longerHalf;

        // The quad spans y from -2*n_half_height up to 0, so its top edge lies on the object's
        // origin. This is the same layout as the "bottom" anchor in setAnchor.
        vertices[0] = new Vector3(-n_half_width, -n_half_height*2, 0);
        vertices[1] = new Vector3(n_half_width, -n_half_height * 2, 0);
        vertices[2] = new Vector3(-n_half_width, 0, 0);
        vertices[3] = new Vector3(n_half_width, 0, 0);

        oMesh.vertices = vertices;

        int[] triangles = new int[6];
        // Two triangles, 0-1-2 and 1-3-2, cover the quad.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 1;
        triangles[4] = 3;
        triangles[5] = 2;

        oMesh.triangles = triangles;

        Vector3[] normals = new Vector3[4];
        normals[0] = -Vector3.forward;
        normals[1] = -Vector3.forward;
        normals[2] = -Vector3.forward;
        normals[3] = -Vector3.forward;

        oMesh.normals = normals;

        Vector2[] uv = new Vector2[4];
        // This full-texture UV set is replaced in CreateDynamic by uvTex.
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(1, 0);
        uv[2] = new Vector2(0, 1);
        uv[3] = new Vector2(1, 1);
        oMesh.uv = uv;

		KSUtilAPI.Log("addDynamicPoi : 03");


        float u, v, w, h;

        // Converts the pixel rect (ux,uy)-(vx,vy) to texture space, with V flipped because rows
        // are counted from the top. For example, rect 0,0-64,32 on a 128x128 texture gives u 0, w
        // 0.5, v 0 and h 0.25, so the bottom vertices get V 1 and the top ones get V 0.75.
        u = GetU(ux, tex_width);
        v = GetV(uy, tex_height);
        w = GetU(ux + width, tex_width);
        h = GetV(uy + height, tex_height);

        Vector2[] uvTex = new Vector2[4];
        uvTex[0] = new Vector2(u, 1 - v);
        uvTex[1] = new Vector2(w, 1 - v);
        uvTex[2] = new Vector2(u, 1 - h);
        uvTex[3] = new Vector2(w, 1 - h);


        // CreateDynamic stores width and height truncated to int in the icon's KSPOIProp. The
        // label's KSPOIProp below keeps the float values.
        GameObject oNewObject = CreateDynamic(
			id, "DynamicPoI", x, y, z, 
			Vector3.one, 
			uvTex, oMesh, oMaterial, (int)width, (int)height);

        m_IsBuild = true;
		KSUtilAPI.Log("addDynamicPoi : 04");
 
        // New icons and labels start hidden, and showDynamicPoi makes them visible.
        oNewObject.SetActive(false);
		KSUtilAPI.Log("addDynamicPoi : 05");

        // dictionary에 추가
        DictObject.Add(id, oNewObject);
		KSUtilAPI.Log("addDynamicPoi : 06");

        // The icon was already placed at x,y,z. The root sits at the origin, so reparenting leaves
        // it where it is.
        oNewObject.transform.parent = m_RootDynamicPOI.transform;

		KSUtilAPI.Log("addDynamicPoi : 07");
        
        // Any type other than 2D or 3D, in either case, leaves the default layer on the object.
        switch (type)
        {
            case "2D":
            case "2d":
                oNewObject.layer = LayerMask.NameToLayer("2DUX");
                 KSUtilAPI.Log("KSDynamicPOI setTypeDynamicPoi 2d layer");
                break;
            case "3D":
            case "3d":
                oNewObject.layer = 0;
                KSUtilAPI.Log("KSDynamicPOI setTypeDynamicPoi 3d layer");
                break;
        }

		KSUtilAPI.Log("addDynamicPoi : 08");

        // step 텍스트
        string strTextRoot = id+"txt_root";
        // The label has its own root so that Update_Portrait can turn and scale it apart from the
        // icon.
        GameObject oNewObjectTextRoot = new GameObject(strTextRoot);
        oNewObjectTextRoot.name = strTextRoot;

		KSUtilAPI.Log("addDynamicPoi : 09");

        // The prefab instance must carry a TextMesh and must be the root's first child. setAnchor,
        // setTextDynamicPOI, setColorTextDynamicPOI, setTypeDynamicPoi and releaseDynamicPoi all
        // depend on this.
        GameObject oText = UnityEngine.Object.Instantiate(m_oPOIResource);
        oText.transform.parent = oNewObjectTextRoot.transform;
		KSUtilAPI.Log("addDynamicPoi : 10");

		// Same placement as setAnchor's "bottom" case. For a 64x32 rect, min is 32, so labelY is
		// 6.4 - 2.133 ≈ 4.27 and x is -6.4 - 0.192 = -6.592.
		float min = Mathf.Min(width, height);
		float labelY = 0.2f*min;
		labelY = labelY - labelY/3f;
        oText.transform.localPosition = new Vector3(-width * 0.1f - (width * 0.1f) * 0.03f, labelY, 0);
        // The negative scale flips the label on both axes, in the same way Update_Portrait flips
        // the icon with negative x and y scale.
        oText.transform.localScale = -Vector3.one;
        TextMesh _TextMesh = oText.GetComponent<TextMesh>();
        _TextMesh.text = text;

		KSUtilAPI.Log("addDynamicPoi : 11");

        // textmesh에 ksmodel 부여
        KSModel oModelText = oText.AddComponent<KSModel>();
        // Only the label's KSModel gets the id. The icon's KSModel set in CreateDynamic gets only
        // a type.
        oModelText.ObjectID = id;
        oModelText.eType = KSModel.eModelType.poi;

		KSUtilAPI.Log("addDynamicPoi : 12");

        // textmesh에 prop 부여
        KSPOIProp oPoiPropText = oText.AddComponent<KSPOIProp>();
        oPoiPropText.ID = id;
        // setAnchor reads m_width and m_height from this child-level KSPOIProp to place the label.
        oPoiPropText.vInitScale = Vector3.one;
        oPoiPropText.m_width = width;
        oPoiPropText.m_height = height;

		KSUtilAPI.Log("addDynamicPoi : 13");

        // The label root starts at the icon's position. setPositionDynamicPoi moves both together
        // later.
        oNewObjectTextRoot.transform.position = new Vector3(x, y, z);
        oNewObjectTextRoot.transform.localScale = new Vector3(1, 1, 1);
        oNewObjectTextRoot.transform.parent = m_RootDynamicPOI.transform;

		DictObjectText.Add(id, oNewObjectTextRoot);

		KSUtilAPI.Log("addDynamicPoi : 14");

        SetShow(oNewObjectTextRoot, false);

		KSUtilAPI.Log("addDynamicPoi : 15");

        // The layer goes on the label itself, not its root, and setTypeDynamicPoi does the same.
        switch (type)
        {
            case "2D":
            case "2d":
                oText.layer = LayerMask.NameToLayer("2DUX");
                 KSUtilAPI.Log("KSDynamicPOI setTypeDynamicPoi 2d layer");
                break;
            case "3D":
            case "3d":
                oText.layer = 0;
                KSUtilAPI.Log("KSDynamicPOI setTypeDynamicPoi 3d layer");
                break;
        }

		KSUtilAPI.Log("addDynamicPoi : 16");
    }

    /// <summary>
    /// Builds the icon object around a quad mesh and material supplied by the caller. The uv
    /// argument is written into that mesh.
    /// </summary>
    public GameObject CreateDynamic(string ID,
        string name, float x, float y, float z, Vector3 vScale, Vector2[] uv,
        Mesh oResMesh, Material mat, int width, int height)
    {
		UnityEngine.MeshFilter oMeshFilter;

        GameObject oNewObject = new GameObject(name);

		KSUtilAPI.Log("addDynamicPoi : CreateDynamic 01");

        oNewObject.transform.position = new Vector3(x, y, z);
        oNewObject.transform.localScale = vScale;

		KSUtilAPI.Log("addDynamicPoi : CreateDynamic 02");

        // width and height recorded here drive Update_Portrait's scaling and setAnchor's vertex
        // layout.
        oNewObject.AddComponent<KSPOIProp>();
        KSPOIProp oPoiProp = oNewObject.GetComponent<KSPOIProp>();
        oPoiProp.ID = ID;
        oPoiProp.m_width = width;
        oPoiProp.m_height = height;

		KSUtilAPI.Log("addDynamicPoi : CreateDynamic 03");

        oPoiProp.vInitScale = vScale;
        oNewObject.AddComponent<MeshRenderer>();
        oMeshFilter = oNewObject.AddComponent<MeshFilter>();

		KSUtilAPI.Log("addDynamicPoi : CreateDynamic 04");

        oResMesh.uv = uv;
        oMeshFilter.sharedMesh = oResMesh;

		KSUtilAPI.Log("addDynamicPoi : CreateDynamic 05");

        oNewObject.GetComponent<Renderer>().sharedMaterial = mat;

		KSUtilAPI.Log("addDynamicPoi : CreateDynamic 06");

        KSModel oModel = oNewObject.AddComponent<KSModel>();
        oModel.eType = KSModel.eModelType.myPositionIcon;

		KSUtilAPI.Log("addDynamicPoi : CreateDynamic 07");

        // touch collider
        BoxCollider oBoxCollider = oNewObject.AddComponent<BoxCollider>();
        Vector3 _v = oBoxCollider.size;
        float _k = 0.2f;
        oBoxCollider.size = new Vector3(_v.x * _k + _v.x, _v.y * _k + _v.y, 1);

		KSUtilAPI.Log("addDynamicPoi : CreateDynamic 08");

        return oNewObject;
    }

    /// <summary>
    /// Divides a pixel coordinate by texture size, so 32 on a 128-wide texture gives 0.25.
    /// </summary>
    float GetU(float u, int tex_width)
    {
        return u / (float)tex_width;
    }

    float GetV(float v, int tex_height)
    {
        return v / (float)tex_height;
    }


    /*
     * Update
     */
    public void Update()
    {
        Update_Portrait();
    }

    public void Update_Portrait()
    {
        // 2 * tanf(시야각/2) = 카메라에서 관찰되는 구의 초점까지의 거리
        m_CashPlane.SetNormalAndPosition(Camera.main.transform.forward, Camera.main.transform.position);
        // 2*tan(fov/2) times depth is the height of the view at that depth. At fov 60 this is
        // about 1.1547, so depth 10 sees about 11.55 units.
        float fieldOfViewNum = 2 *
                        Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);

        // 카메라의 rotation값을 dynamic poi의 rotation값으로 reset해줌으로써 항상 자신을 바라보게처리
        foreach(KeyValuePair<string, GameObject> entry in DictObject)
        {
            GameObject oGameObject = entry.Value;
            // Points each object's forward axis along the camera's back direction with the
            // camera's up, so every icon faces the view plane the same way.
            oGameObject.transform.LookAt(
                oGameObject.transform.position +
                Camera.main.transform.rotation * Vector3.back,
                Camera.main.transform.rotation * Vector3.up);

            // 현재 참조 카메라에서 구의 좌표까지의 거리
            float planeDistance = m_CashPlane.GetDistanceToPoint(oGameObject.transform.position);

			KSPOIProp prop = oGameObject.GetComponent<KSPOIProp>();

			float widthByTexture = prop.m_width;

            // Visible height, times aspect gives visible width, divided by camera_width gives
            // world units per camera_width unit, times half of m_width gives the scale. The quad's
            // longer side is 2 units, so the icon ends up m_width units wide. For example, depth
            // 10, fov 60, aspect 0.5625, camera_width 1080 and m_width 64 give a scale of about
            // 0.192.
            float currentDistance = planeDistance*fieldOfViewNum;
            float realWidth = currentDistance*KSMain.Instance.camera_aspect;
            float viewportWidth = realWidth/KSMain.Instance.camera_width*widthByTexture*0.5f;

            // update object size
            oGameObject.transform.localScale = new Vector3(-viewportWidth, -viewportWidth, 1);
        }

        // text
        foreach(KeyValuePair<string, GameObject> entry in DictObjectText)
        {
            GameObject oGameObject = entry.Value;
            oGameObject.transform.LookAt(
                oGameObject.transform.position +
                Camera.main.transform.rotation * Vector3.back,
                Camera.main.transform.rotation * Vector3.up);

            // 현재 참조 카메라에서 구의 좌표까지의 거리
            float planeDistance = m_CashPlane.GetDistanceToPoint(oGameObject.transform.position);

            GameObject oChild = oGameObject.transform.GetChild(0).gameObject;

            TextMesh oTextMesh = oChild.GetComponent<TextMesh>();
            // Labels with empty text are skipped, so their colour and scale are not updated this
            // frame.
            if (oTextMesh.text.Length == 0) continue;

            oChild.GetComponent<Renderer>().enabled = true;

            oTextMesh.anchor = TextAnchor.LowerLeft;

            if (oChild.GetComponent<Renderer>().enabled == false)
                continue;

            // Reading Renderer.material gives this label its own material instance, and that
            // instance is freed in End and releaseDynamicPoi.
            Material oMat = oChild.transform.GetComponent<MeshRenderer>().material;
            KSPOIProp oPOIProp = oChild.GetComponent<KSPOIProp>();
            // Colour is copied from KSPOIProp on every frame, so setColorTextDynamicPOI takes
            // effect on the next Update.
            oMat.SetColor("_Color", oPOIProp.m_color);

			// A fixed 10 instead of the icon width, so label size does not depend on icon size.
			float dim = 10f;
            float currentDistance = planeDistance*fieldOfViewNum;
            float realWidth = currentDistance*KSMain.Instance.camera_aspect;
            float viewportWidth = realWidth/
                    KSMain.Instance.camera_width*dim*0.5f;

            // update object size
			m_vCashVector3.x = viewportWidth;
			m_vCashVector3.y = viewportWidth;
			m_vCashVector3.z = 1;
            oGameObject.transform.localScale = m_vCashVector3;
        }
    }

    public void setColorTextDynamicPOI(string id, Color color)
    {
		// Unknown ids are ignored. The colour is only stored here and is applied in
		// Update_Portrait.
		if(DictObjectText.ContainsKey(id))
		{ 
			GameObject oObject = DictObjectText[id];
            GameObject oChild = oObject.transform.GetChild(0).gameObject;

            KSPOIProp oPOIProp = oChild.GetComponent<KSPOIProp>();
            oPOIProp.m_color = color;
        }
    }

    public void setTextDynamicPOI(string id, string text)
    {
        // An empty string returns at once, so this method cannot clear a label.
        if (text.Length == 0) return;

		if(DictObjectText.ContainsKey(id))
        {
			GameObject oObject = DictObjectText[id];
            GameObject oChild = oObject.transform.GetChild(0).gameObject;

            TextMesh oTextMesh = oChild.GetComponent<TextMesh>();
            oTextMesh.text = text;
        }
    }

    public void showDynamicPoi(bool bShow, string poi_id)
    {
        // "-1" selects every icon and label. Any other value is a comma-separated id list, and ids
        // are matched exactly, spaces included.
        if (poi_id == "-1")
        {
			// icon
			foreach(KeyValuePair<string, GameObject> entry in DictObject)
			{
				GameObject oObject = entry.Value;
				SetShow(oObject, bShow);
			}
			
			// text
			foreach(KeyValuePair<string, GameObject> entry in DictObjectText)
			{
				GameObject oObject = entry.Value;
				SetShow(oObject, bShow);
			}
        }
        else
        {
            // Ids missing from either dictionary are skipped, so one id can match an icon, a
            // label, or both.
            string[] arr = poi_id.Split(',');
            foreach (string id in arr)
            {
				// icon
				if(DictObject.ContainsKey(id))
				{
					GameObject oObject = DictObject[id];
					SetShow(oObject, bShow);
				}
				
				// text
				if(DictObjectText.ContainsKey(id))
				{
					GameObject oObject = DictObjectText[id];
					SetShow(oObject, bShow);
				}
            }
        }
    }

	public void setDynamicPoiAnchor(string poi_id, string anchor)
	{
		// Uses the same "-1" and comma-separated id rules as showDynamicPoi.
		if (poi_id == "-1")
		{
			// icon
			foreach(KeyValuePair<string, GameObject> entry in DictObject)
			{
				GameObject oObject = entry.Value;
				setAnchor(oObject, anchor, false);
			}
			
			// text
			foreach(KeyValuePair<string, GameObject> entry in DictObjectText)
			{
				GameObject oObject = entry.Value;
				setAnchor(oObject, anchor, true);
			}
		}
		else
		{
			string[] arr = poi_id.Split(',');
			foreach (string id in arr)
			{
				// icon
				if(DictObject.ContainsKey(id))
				{
					GameObject oObject = DictObject[id];
					setAnchor(oObject, anchor, false);
				}
				
				// text
				if(DictObjectText.ContainsKey(id))
				{
					GameObject oObject = DictObjectText[id];
					setAnchor(oObject, anchor, true);
				}
			}
		}
	}
	/// <summary>
	/// For labels, moves the text child inside its root. For icons, rewrites the quad's vertices
	/// and rebuilds the collider to fit.
	/// </summary>
	public void setAnchor(GameObject obj, string anchor, bool bText)
	{
		if (obj == null) return;

		if(bText)
		{
			GameObject oChild = obj.transform.GetChild(0).gameObject;
			KSPOIProp oPOIProp = oChild.GetComponent<KSPOIProp>();
			
			float width = oPOIProp.m_width;
			float height = oPOIProp.m_height;
			
			float min = Mathf.Min(width, height);
			float labelY = 0.2f*min;
			
			// Any anchor other than center or bottom keeps labelY at 0.2*min.
			switch(anchor)
			{
			case "center":
			case "CENTER":
				// Centre offset is labelY*(1 - 1/3 - 1/2) = labelY/6. For example, min 32 gives 6.4/6 ≈
				// 1.07.
				labelY = labelY - labelY/3f - labelY/2f;
				break;
			case "bottom":
			case "BOTTOM":
				labelY = labelY - labelY/3f;
				break;
			}
			
			oChild.transform.localPosition = new Vector3(-width * 0.1f - (width * 0.1f) * 0.03f, labelY, 0);
		}
		else
		{
			KSPOIProp oPOIProp = obj.GetComponent<KSPOIProp>();
			float width = oPOIProp.m_width;
			float height = oPOIProp.m_height;
			
			Vector3[] vertices = new Vector3[4];
			float halfWidth = width * 0.5f;
			float halfHeight = height * 0.5f;
			float longerHalf = Mathf.Max(halfWidth, halfHeight);

			// Same normalisation as addDynamicPoi, with the longer half-extent set to 1. m_width
			// and m_height must not both be zero.
			float n_width = halfWidth/longerHalf;
			float n_height = halfHeight/longerHalf;
			
			// Only these two anchor values assign the vertices. "center" centres the quad on the
			// origin, and "bottom" hangs it below the origin as addDynamicPoi does.
			switch(anchor)
			{
			case "center":
			case "CENTER":
				vertices[0] = new Vector3(-n_width, -n_height, 0);
				vertices[1] = new Vector3(n_width, -n_height, 0);
				vertices[2] = new Vector3(-n_width, n_height, 0);
				vertices[3] = new Vector3(n_width, n_height, 0);
				break;
			case "bottom":
			case "BOTTOM":
				vertices[0] = new Vector3(-n_width, -n_height*2, 0);
				vertices[1] = new Vector3(n_width, -n_height * 2, 0);
				vertices[2] = new Vector3(-n_width, 0, 0);
				vertices[3] = new Vector3(n_width, 0, 0);
				break;
			}
			
			Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
			mesh.vertices = vertices;
			// Bounds are recalculated so that the new BoxCollider sizes itself to the rewritten
			// quad.
			mesh.RecalculateBounds();
			
			// Removed at once: a deferred Destroy would leave the old collider in place for the rest
			// of the frame, so a second anchor change in the same frame would keep a stale one.
			BoxCollider collider = obj.GetComponent<BoxCollider>();
			UnityEngine.Object.DestroyImmediate(collider);
			
			// Same 20% enlargement as in CreateDynamic.
			collider = obj.AddComponent<BoxCollider>();
			Vector3 _v = collider.size;
			float _k = 0.2f;
			collider.size = new Vector3(_v.x * _k + _v.x, _v.y * _k + _v.y, 1);
		}
	}

    public void SetShow(GameObject obj, bool bShow)
    {
        if (obj == null) return;

        // Deactivating a label root also hides its text child, because the child is inactive in
        // the hierarchy.
        obj.SetActive(bShow);
    }

    public void setPositionDynamicPoi(string id, float pos_x, float pos_y, float pos_z)
    {
        if (DictObject.ContainsKey(id))
        {
            GameObject oObject = DictObject[id];
            oObject.transform.position = new Vector3(pos_x, pos_y, pos_z);
        }
        if (DictObjectText.ContainsKey(id))
        {
            GameObject oObject = DictObjectText[id];
            oObject.transform.position = new Vector3(pos_x, pos_y, pos_z);
        }
    }

    /// <summary>
    /// The layer goes on the icon object and on the label's child, not on the label root, matching
    /// addDynamicPoi.
    /// </summary>
    public void setTypeDynamicPoi(string id, string type)
    {
        KSUtilAPI.Log("KSDynamicPOI setTypeDynamicPoi 01: " + type);
        if (DictObject.ContainsKey(id)) 
        {
            GameObject oObject = DictObject[id];
            switch (type)
            {
                case "2D":
                case "2d":
                    oObject.layer = LayerMask.NameToLayer("2DUX");
                    KSUtilAPI.Log("KSDynamicPOI setTypeDynamicPoi 2d layer");
                    break;
                case "3D":
                case "3d":
                    oObject.layer = 0;
                    KSUtilAPI.Log("KSDynamicPOI setTypeDynamicPoi 3d layer");
                    break;
            }
        }
        if (DictObjectText.ContainsKey(id))
        {
            GameObject oObject = DictObjectText[id];
            GameObject oChild = oObject.transform.GetChild(0).gameObject;
            switch (type)
            {
                case "2D":
                case "2d":
                    oChild.layer = LayerMask.NameToLayer("2DUX");
                    break;
                case "3D":
                case "3d":
                    oChild.layer = 0;
                    break;
            }
        }
    }

	public void releaseDynamicPoi(string id)
	{
		if (DictObject.ContainsKey(id))
		{
			GameObject oObject = DictObject[id];
			// The icon's own mesh is destroyed before its object. The shared material registered
			// with KSTextureSystem stays alive.
			UnityEngine.Object.DestroyImmediate(oObject.GetComponent<MeshFilter>().sharedMesh);
			UnityEngine.GameObject.DestroyImmediate(oObject);
			DictObject.Remove(id);
		}
		
		if (DictObjectText.ContainsKey(id))
		{
			GameObject oObject = DictObjectText[id];
			// Frees the label's own material instance before destroying its root together with the
			// text child.
			UnityEngine.Object.DestroyImmediate(oObject.transform.GetChild(0).GetComponent<Renderer>().material);
			UnityEngine.GameObject.DestroyImmediate(oObject);
			DictObjectText.Remove(id);
		}
	}

    /// <summary>
    /// Returns null when the file is missing or its bytes do not decode. LoadImage resizes the 1x1
    /// texture to the image's size.
    /// </summary>
    public Texture2D CreateTexture(string fileName)
    {
        // The file name is appended directly to s_Path_Resource, so any separator must already be
        // part of one of them.
        string full_path = KSMain.Instance.s_Path_Resource + fileName;
        byte[] arr_bytes = KSFileUtilAPI.readByteFromFile(full_path);
        if (arr_bytes == null)
        {
            return null;
        }
        Texture2D texture2D = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        bool decoded = texture2D.LoadImage(arr_bytes);
        if (!decoded)
        {
            return null;
        }

        return texture2D;
    }
}
