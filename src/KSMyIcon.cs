using UnityEngine;

/// <summary>
/// The user's position marker: one icon cut from a texture atlas, placed in the map and facing the
/// camera. It is built like one dynamic POI icon, without id or label, and is tagged
/// myPositionIcon so a tap on it reaches the host as onSelectMyPosition.
/// </summary>
public class KSMyIcon : MonoBehaviour {

    static KSMyIcon m_Singleton = null;
    public static KSMyIcon Instance {
        get {
            if(m_Singleton == null){
                GameObject managerObj = GameObject.Find("MainSystem");
                m_Singleton = managerObj.GetComponent(typeof(KSMyIcon)) as KSMyIcon;
            }
            return m_Singleton;
        }
    }

    private bool m_IsBuild = false;
    private GameObject m_oMyIcon;
    private Plane m_CashPlane = new Plane();

    /// <summary>
    /// The my-position commands wait in the queue until the marker has been built.
    /// </summary>
    public bool IsBuild() {
        return m_IsBuild;
    }

    /// <summary>
    /// (uvStartPosX,uvStartPosY)-(uvEndPosX,uvEndPosY) is a pixel rectangle of the texture, measured
    /// from its top-left corner. The marker is built once; later calls keep it as it is.
    /// </summary>
    public void CreateMyIconImage(int uvStartPosX, int uvStartPosY, int uvEndPosX, int uvEndPosY, string texName)
    {
        if (m_oMyIcon != null) return;

        KSDynamicPOI hDynamicPOI = KSSingleton<KSDynamicPOI>.Instance;
        Material oMaterial = KSTextureSystem.Instance.GetMaterial(texName);
        if (oMaterial == null)
        {
            // A texture that does not load leaves nothing registered or built.
            Texture2D oTexture = hDynamicPOI.CreateTexture(texName);
            if (oTexture == null)
            {
                KSUtilAPI.LogError("error CreateMyIconImage texture : " + texName);
                return;
            }
            oMaterial = new Material(Shader.Find("Unlit/Transparent_Depth1"));
            oMaterial.name = "mat_myicon";
            oMaterial.SetColor("_Color", new Color(1, 1, 1));
            oMaterial.mainTexture = oTexture;
            KSTextureSystem.Instance.RegMaterial(texName, oTexture, oMaterial);
        }
        int tex_width = oMaterial.mainTexture.width;
        int tex_height = oMaterial.mainTexture.height;

        float width = uvEndPosX - uvStartPosX;
        float height = uvEndPosY - uvStartPosY;
        float u = uvStartPosX / (float)tex_width;
        float v = uvStartPosY / (float)tex_height;
        float w = uvEndPosX / (float)tex_width;
        float h = uvEndPosY / (float)tex_height;

        Vector2[] uvTex = new Vector2[4];
        uvTex[0] = new Vector2(u, 1 - v);
        uvTex[1] = new Vector2(w, 1 - v);
        uvTex[2] = new Vector2(u, 1 - h);
        uvTex[3] = new Vector2(w, 1 - h);

        Mesh oMesh = new Mesh();
        oMesh.vertices = new Vector3[4];
        oMesh.triangles = new int[] { 0, 1, 2, 1, 3, 2 };
        oMesh.normals = new Vector3[] { -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward };

        // CreateDynamic adds the KSModel of type myPositionIcon and the touch collider; the
        // "bottom" anchor then sets the quad and refits the collider.
        m_oMyIcon = hDynamicPOI.CreateDynamic("MyPosition", "MyPosition", 0, 0, 0,
            Vector3.one, uvTex, oMesh, oMaterial, (int)width, (int)height);
        hDynamicPOI.setAnchor(m_oMyIcon, "bottom", false);

        // The marker starts hidden. showMyPosition makes it visible.
        m_oMyIcon.SetActive(false);
        m_IsBuild = true;
    }

    public void ShowMyPosition(bool bShow)
    {
        m_oMyIcon.SetActive(bShow);
    }

    public void SetMyPosition(float x, float y, float z)
    {
        m_oMyIcon.transform.position = new Vector3(x, y, z);
    }

    /// <summary>
    /// "center" or "bottom", in lower or upper case, as for dynamic POIs.
    /// </summary>
    public void setMyPositionAnchor(string anchor)
    {
        KSSingleton<KSDynamicPOI>.Instance.setAnchor(m_oMyIcon, anchor, false);
    }

    /// <summary>
    /// "2D"/"2d" puts the marker on the 2DUX layer, "3D"/"3d" on the default layer.
    /// </summary>
    public void setMyPositionType(string type)
    {
        switch (type)
        {
            case "2D":
            case "2d":
                m_oMyIcon.layer = LayerMask.NameToLayer("2DUX");
                break;
            case "3D":
            case "3d":
                m_oMyIcon.layer = 0;
                break;
        }
    }

    /// <summary>
    /// Faces the camera and keeps the marker's size on screen, as dynamic POI icons do.
    /// </summary>
    void Update()
    {
        if (m_oMyIcon == null) return;

        m_CashPlane.SetNormalAndPosition(Camera.main.transform.forward, Camera.main.transform.position);
        float fieldOfViewNum = 2 * Mathf.Tan(Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad);

        m_oMyIcon.transform.LookAt(
            m_oMyIcon.transform.position + Camera.main.transform.rotation * Vector3.back,
            Camera.main.transform.rotation * Vector3.up);

        float planeDistance = m_CashPlane.GetDistanceToPoint(m_oMyIcon.transform.position);
        float widthByTexture = m_oMyIcon.GetComponent<KSPOIProp>().m_width;
        float realWidth = planeDistance * fieldOfViewNum * KSMain.Instance.camera_aspect;
        float viewportWidth = realWidth / KSMain.Instance.camera_width * widthByTexture * 0.5f;

        m_oMyIcon.transform.localScale = new Vector3(-viewportWidth, -viewportWidth, 1);
    }
}
