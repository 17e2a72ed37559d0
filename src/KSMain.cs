/*
 * Loads indoor-map scenes and forwards map, POI, beacon, dynamic POI, UX and touch calls to the
 * singletons that handle them. LoadMap resolves a map id to a scene path and starts Enum_LoadMap.
 * That coroutine clears the previous objects, builds the resource folder path, loads the POI,
 * beacon and category tables on its first run only, and then loads each scene object's FBX and
 * hidden state meshes. It poses each object and fits its bounds and collider. It then builds the
 * POI and beacon icons, which is skipped once they are built, raises m_IsCompleteLoadScene and
 * notifies the Android plugin. The pick methods raycast from a screen point, take the nearest hit
 * and report it through KSCommonAPI, while Update ticks the icon singletons every frame.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class KSMain : MonoBehaviour {
    /// <summary>
    /// Cached after the first lookup through Instance.
    /// </summary>
    private static KSMain m_Instance = null;
    public static KSMain Instance
    {
        // Lazily finds the GameObject named "MainSystem" and takes its KSMain. That object must
        // exist the first time Instance is read, because GetComponent is called on the Find result
        // without a check.
        get{
            if( m_Instance == null )
            {
                GameObject obj = GameObject.Find("MainSystem");
                m_Instance = obj.GetComponent<KSMain>();
            }
            return m_Instance;
        }
    }
    /// <summary>
    /// The background sprite and UI root are looked up in Awake and hidden only once, on the first
    /// LoadUX, with m_bInitSpriteBG recording that it happened.
    /// </summary>
    private GameObject m_oSpriteBG;
    private bool m_bInitSpriteBG;

    private GameObject m_oUIRootBG;

    /// <summary>
    /// Set only through SetIsMapDataPath and reset to false in Awake.
    /// </summary>
    private bool m_IsMapDataPath = false;
    private bool m_IsLoadAppFiles = false;
    /// <summary>
    /// False while a map is loading. ClearScene clears it, and Enum_LoadMap or BuildScene sets it
    /// when every object has been placed, so callers poll IsCompleteLoadScene after LoadMap
    /// returns.
    /// </summary>
    private bool m_IsCompleteLoadScene = false;

    /// <summary>
    /// Makes LoadProject run for the first map only. Later maps reuse the POI, beacon and category
    /// tables loaded then.
    /// </summary>
    private bool m_bBuildPath = false;

    private bool m_IsLoadUX = false;

    /// <summary>
    /// One alternative mesh for a map object. It is loaded at the owner's pose and left inactive,
    /// keyed by StataID.
    /// </summary>
    public class ObjStateNode
    {  
        public int StataID;      
        public string StateResMeshName = string.Empty;
        public string StateResTexName = string.Empty;
        public bool bIsVisible;  
        
        public GameObject obj = null;  
    }  
    
    /// <summary>
    /// One loaded scene object with its GameObject, its ids from the scene table and its list of
    /// state meshes.
    /// </summary>
    public class ObjNode
    {
        public string id;
        public string name;      
        public int IsStatic;      

        public GameObject obj = null;        
        public List<ObjStateNode> ListObjStateNode = new List<ObjStateNode>();        
        
        /// <summary>
        /// Linear search that returns the first state with a matching StataID, or null when none
        /// matches.
        /// </summary>
        public ObjStateNode FindStateNode( int id )
        {
            for (int i = 0; i < ListObjStateNode.Count; i++)
            {
                ObjStateNode hNode = ListObjStateNode[i];
                if( hNode.StataID == id ){
                    return hNode;
                }
            }
            return null;
        }

        public void AddStateNode( ObjStateNode state_node)
        {
            ListObjStateNode.Add( state_node );
        }

        /// <summary>
        /// Removes the state entries only. List.Clear destroys none of their GameObjects.
        /// </summary>
        public void Clear()
        {
            ListObjStateNode.Clear();
        }
    }
    private List<ObjNode> ListObj = new List<ObjNode>();

    /// <summary>
    /// Scratch vector that MoveMap fills before passing it to the camera control.
    /// </summary>
    private Vector3 m_vCashVector3 = Vector3.zero;

    public void SetIsMapDataPath( bool IsMapDataPath ){
        m_IsMapDataPath = IsMapDataPath;
    }    
    public bool IsMapDataPath(){
        return m_IsMapDataPath;
    }
    public void SetIsLoadAppFiles( bool IsLoadAppFiles ){
        m_IsLoadAppFiles = IsLoadAppFiles;
    }    
    public bool IsLoadAppFiles(){
        return m_IsLoadAppFiles;
    }    
    public bool IsCompleteLoadScene(){
        return m_IsCompleteLoadScene;
    }

    /// <summary>
    /// s_Path_Scene_Resource is rebuilt by BuildPath for every map, e.g. "/Scenes/M01/Resource/".
    /// Start sets s_Path_Resource and s_Path_UX.
    /// </summary>
    public string s_Path_MapDataPath = string.Empty;
    public string s_Path_Resource = string.Empty;
    public string s_Path_Scene_Resource = string.Empty;
    public string s_Path_UX = string.Empty;    
    /// <summary>
    /// Camera target used by InitializeMap. It stays at zero unless set from outside.
    /// </summary>
    public Vector3 m_vInitCameraPos = Vector3.zero;    
    public string s_CurrentSceneID = string.Empty;
    /// <summary>
    /// 720/1280f is evaluated in float because 1280f is a float, giving 0.5625.
    /// </summary>
    public float camera_aspect = (720/1280f);//default size. 720  1280
    public float camera_width = 720f;//default size. 720  1280
    /// <summary>
    /// Grows only through BuildBound and is never reset by ClearScene, so it spans every map loaded
    /// since startup. Its zero-size start is replaced by the first object's box.
    /// </summary>
    private Bounds m_BoundWorld = new Bounds();


    /// <summary>
    /// Awake runs before Start, so the background colour, the cached UI objects and the camera
    /// sizes are set before Start calls KSCommonAPI.OnLoadStart.
    /// </summary>
    void Awake()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            Camera.main.backgroundColor = Color.white;
        } else {
            Camera.main.backgroundColor = Color.black;
        }
        m_oUIRootBG = GameObject.Find ("UI Root_bg");
        m_oSpriteBG = GameObject.Find ("Sprite_BG");
        
        m_IsMapDataPath = false;
        m_IsCompleteLoadScene = false;
        
        // FindObjectsOfType returns only active objects. Every active object named "Camera" gets
        // orthographic size 1, and each one is assumed to carry a Camera component.
        GameObject[] oAllChilds = (GameObject[])FindObjectsOfType(typeof(GameObject));
        foreach (var oChild in oAllChilds)
        {
            if (oChild.name == "Camera") {
                Camera cam = oChild.GetComponent<Camera> ();
                cam.orthographicSize = 1.0f;
            }
        }
        KSUtilAPI.Log ("KSMain Awake  : " );
        if (Application.platform == RuntimePlatform.WindowsEditor) {
        }   
        
    }   

    /// <summary>
    /// Takes the second-to-last '/' segment of the scene path as the map folder. For example,
    /// "maps/M01/scene.xml" splits into [maps, M01, scene.xml], which gives
    /// "/Scenes/M01/Resource/". The path needs at least one '/', or the index becomes -1.
    /// </summary>
    void BuildPath( string scene_path )
    {
        string[] parse_path = scene_path.Split ('/');
        string map_id = parse_path [parse_path.Length - 2];
        
        // The resource path is rebuilt before the guard, so every map gets its own folder while
        // LoadProject still runs once.
        s_Path_Scene_Resource = "/Scenes/";
        s_Path_Scene_Resource +=  map_id;
        s_Path_Scene_Resource += "/Resource/";        
                
        
        if (m_bBuildPath)
            return;
        m_bBuildPath = true; 
        LoadProject( scene_path );
    }

    /// <summary>
    /// Resolves the UX id to a path through the workspace, loads it and raises m_IsLoadUX. The
    /// backgrounds are hidden only on the first call, and the Android plugin is notified each time.
    /// </summary>
    public void LoadUX( string ux_id )
    {    
        KSUtilAPI.Log ("LoadUX 1 : " + ux_id + "listcoount" + KSCommonAPI.Instance.mPathWorkSpace.ListUXPath.Count );
        string ux_path = KSCommonAPI.Instance.mPathWorkSpace.FindUX ( ux_id );        
        KSUtilAPI.Log ("LoadUX 2 : " + ux_id );
        UXEditorManager.Instance.LoadUXObject (ux_path);        
        KSUtilAPI.Log ("LoadUX 3 : " + ux_id );
        m_IsLoadUX = true;
        if (m_bInitSpriteBG == false) {
            m_oSpriteBG.SetActive (false);
            m_bInitSpriteBG = true;
            m_oUIRootBG.SetActive(false);
        }        
        
        KSAndroidPluginManager.GetInstance().loadUX_Event("1", "1");
    }    
    public bool IsLoadUX()
    {
        return m_IsLoadUX;
    }
    /// <summary>
    /// Returns as soon as the coroutine starts, so the map is not loaded yet when this returns.
    /// bUse_Current_Cam is not read here.
    /// </summary>
    public void LoadMap( string map_id, bool bUse_Current_Cam )
    {
        KSUtilAPI.Log ("LoadMap 1 : " + map_id );
        string scene_path = KSCommonAPI.Instance.mPathWorkSpace.FindPathScene ( map_id );
        // A map id that is not registered is only logged, and the current map stays.
        if (scene_path.Length == 0) {
            foreach( string path in KSCommonAPI.Instance.mPathWorkSpace.ListScenePath ){
                KSUtilAPI.LogError ("reg map path:" + path);
            }
            KSUtilAPI.LogError ("not add map :" + map_id);
            return;
        }
        // The current id changes before the load finishes, so GetCurrentMapID already gives the
        // new id while IsCompleteLoadScene is still false.
        s_CurrentSceneID = map_id;
        KSUtilAPI.Log ("LoadMap 2");
        KSUtilAPI.Log ("LoadMap scene_path :" + scene_path);
        LoadScene_Coroutine( scene_path );
        KSUtilAPI.Log ("LoadMap 3");
    }
    /// <summary>
    /// vSyncCount 0 is set so that Unity honours the 60 fps targetFrameRate. The resource paths are
    /// set before loading is handed to KSCommonAPI.
    /// </summary>
    void Start()
    {
        Screen.fullScreen = false;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        
        s_Path_Resource = "/Resource/";
        s_Path_UX = "/UX/Resource/";
        KSUtilAPI.Log ("KSMain Start!!");
        KSCommonAPI.Instance.OnLoadStart();
        KSUtilAPI.Log ("KSMain End!!");
    }

    /// <summary>
    /// Loads the three tables from paths held by the workspace. BuildPath's guard lets this run
    /// only once.
    /// </summary>
    public void LoadProject( string scene_path ){
        KSSingleton<KSTablePOI>.Instance.Load( KSCommonAPI.Instance.mPathWorkSpace.POIPath );
        KSSingleton<KSTableBeacon>.Instance.Load( KSCommonAPI.Instance.mPathWorkSpace.BeaconPath );
        KSSingleton<KSTableCategory>.Instance.Load( KSCommonAPI.Instance.mPathWorkSpace.CategoryPath );
    }

    public void LoadScene_Coroutine( string scene_path )
    {        
        StartCoroutine (Enum_LoadMap (scene_path));
    }
    /// <summary>
    /// The steps run in a fixed order. ClearScene drops the old nodes and resets the complete flag.
    /// BuildPath must run before any object path is built, because every path starts with
    /// s_Path_Scene_Resource.
    /// </summary>
    IEnumerator Enum_LoadMap( string scene_path )
    {
        KSUtilAPI.Log ("Enum_LoadMap1 scene_path :" + scene_path);
        ClearScene ();
        KSUtilAPI.Log ("Enum_LoadMap2 scene_path :" + scene_path);
        BuildPath (scene_path); 
        
        KSUtilAPI.Log ("Enum_LoadMap3");
        KSSingleton<KSTableSceneInfo>.Instance.Load(scene_path);
        KSUtilAPI.Log ("Enum_LoadMap3-1");
        KSSceneInfo SceneInfo = KSSingleton<KSTableSceneInfo>.Instance.SceneInfo;
        for (int i = 0; i < SceneInfo.GetCount () ; i++)
        {           
            KSObjectInfo ObjectInfo = SceneInfo.GetChild(i);
            // For example, "/Scenes/M01/Resource/" + "wall" + ".fbx" gives
            // "/Scenes/M01/Resource/wall.fbx".
            string pathobj = KSMain.Instance.s_Path_Scene_Resource;
            pathobj += ObjectInfo.ObjName;
            pathobj += ".fbx";
            
            bool bExist = false;
            GameObject obj = KSSingleton<KSFBXLoader>.Instance.Load( pathobj, ObjectInfo.IsStatic, out bExist);
            KSSingleton<KSFBXLoader>.Instance.SetActive( pathobj, true);
            obj.name = ObjectInfo.ObjName;
            ObjNode node = new ObjNode ();
            node.obj = obj;
            node.id = ObjectInfo.ObjectID;
            node.name = obj.name;
            node.IsStatic = ObjectInfo.IsStatic;
            
            ListObj.Add (node);
             
            // An existing KSModel is reused, so an object the loader hands back twice does not
            // gain a second one. eType building marks it for PickTouchEvent.
            KSModel hModel = obj.GetComponent<KSModel>();
            if( hModel == null ){
                hModel = obj.AddComponent<KSModel>();
            }
            hModel.ObjectID = ObjectInfo.ObjectID;
            hModel.eType = KSModel.eModelType.building;
            // The pose is applied before BuildBound, so the bounds and collider come from renderer
            // bounds where the object ends up.
            obj.transform.position = new Vector3 (ObjectInfo.PosX, ObjectInfo.PosY, ObjectInfo.PosZ);
            obj.transform.rotation = new Quaternion (ObjectInfo.RotX, ObjectInfo.RotY, ObjectInfo.RotZ, ObjectInfo.RotW);
            obj.transform.localScale = new Vector3 (ObjectInfo.ScaleX, ObjectInfo.ScaleY, ObjectInfo.ScaleZ);                
            // IsStatic 1 gives bounds only. Any other value also fits a BoxCollider, so only those
            // objects get the collider that lets the touch raycasts hit them.
            if(node.IsStatic == 1){
                BuildBound( obj, false );
            }else{
                BuildBound( obj, true );
            }
            
            // StateResMeshName already carries its extension. It is appended to the folder as
            // given, and the file name without extension becomes the GameObject name.
            for (int j = 0; j < ObjectInfo.GetCount () ; j++)
            {
                KSObjectStateInfo hStateInfo = ObjectInfo.GetChild(j);
                
                ObjStateNode   StateNode = new ObjStateNode ();
                StateNode.StataID = hStateInfo.StataID;
                StateNode.StateResMeshName = hStateInfo.StateResMeshName;                
                    
                string name_state_obj = Path.GetFileNameWithoutExtension(StateNode.StateResMeshName);                         
                string pathobj_statenode = KSMain.Instance.s_Path_Scene_Resource;
                pathobj_statenode += StateNode.StateResMeshName;
                    
                bool bExistState = false;
                GameObject obj_state = KSSingleton<KSFBXLoader>.Instance.Load( pathobj_statenode, ObjectInfo.IsStatic, out bExistState);
                // The loader activates the object, and then SetActive(false) below hides it. Only
                // the base object stays visible after loading.
                KSSingleton<KSFBXLoader>.Instance.SetActive( pathobj_statenode, true);
                obj_state.name = name_state_obj;
                    
                obj_state.transform.position = new Vector3 (ObjectInfo.PosX, ObjectInfo.PosY, ObjectInfo.PosZ);
                obj_state.transform.rotation = new Quaternion (ObjectInfo.RotX, ObjectInfo.RotY, ObjectInfo.RotZ, ObjectInfo.RotW);
                obj_state.transform.localScale = new Vector3 (ObjectInfo.ScaleX, ObjectInfo.ScaleY, ObjectInfo.ScaleZ);                
                obj_state.SetActive( false );
                StateNode.obj = obj_state;
                    
                node.AddStateNode( StateNode );                    
            }    
            // Waits one frame only when the loader reports bExist false. Objects it already had
            // are placed without a frame break.
            if (bExist == false)
            {
                yield return new WaitForEndOfFrame ();
            }
        }
        KSUtilAPI.Log ("Enum_LoadMap4");
        // POIs are built only after every object is placed. The frame yields between steps spread
        // the work over frames.
        BuildPOI();
        yield return new WaitForEndOfFrame ();
        BuildDynamicPOI ();
        yield return new WaitForEndOfFrame ();
        KSUtilAPI.Log ("Enum_LoadMap5");
        BuildBeacon();
        KSUtilAPI.Log ("Enum_LoadMap6");
        BuildCategory();
        // The flag is raised before the plugin is told, so a handler of loadMap_Event sees
        // IsCompleteLoadScene true.
        m_IsCompleteLoadScene = true;
        KSUtilAPI.Log ("Enum_LoadMap7");
        KSAndroidPluginManager.GetInstance().loadMap_Event("1", "1");
        KSUtilAPI.Log ("Enum_LoadMap8");
        
        if (Application.platform == RuntimePlatform.WindowsEditor) {
        }
    }
    
    /// <summary>
    /// Moves the camera to the POI's position with y forced to 0. No map is loaded here.
    /// </summary>
    public void LoadMapWithPOIID( string poi_id )
    {
        Vector3 curr_pos = KSSingleton<KSPOIIcon>.Instance.GetPosFromID (poi_id);
        curr_pos.y = 0;
        KSTouchControl.Instance.SetCameraPos (curr_pos);
        
        KSAndroidPluginManager.GetInstance().loadMapByPoiID_Event("1", "1");
    }
    
    public void LoadMapWithCoordinate( string map_id, float x, float y, float z, bool bUse_Current_Cam)
    {
        // LoadMap only starts the coroutine, so MoveMap sets the camera position before the
        // objects are placed. Enum_LoadMap does not move the camera.
        LoadMap( map_id, bUse_Current_Cam );
        MoveMap (x, y, z);
        KSUtilAPI.Log ("KSMain - LoadMapWithCoordinate map_id" + map_id + " x = " + x + " y = " + y + " z = " + z);
    }
    
    public void MoveMap( float x, float y, float z)
    {
        KSUtilAPI.Log ("KSMain - MoveMap x = " + x + " y = " + y + " z = " + z);
        m_vCashVector3.x = x;
        m_vCashVector3.y = y;
        m_vCashVector3.z = z;
        KSTouchControl.Instance.SetCameraPos( m_vCashVector3 );       
    }
    
    public string GetCurrentMapID()
    {
        return s_CurrentSceneID;
    }
    
    public void InitializeMap()
    {
        KSUtilAPI.Log ("KSMain - InitializeMap");
        KSTouchControl.Instance.SetCameraPos( m_vInitCameraPos ); 
    }

    public void SetPanningDelta( float x, float y, float z)
    {
        KSTouchControl.Instance.SetPanningDelta (x, y, z);
    }
    /// <summary>
    /// The colour comes from a hex string through KSUtilAPI.HexToColor and replaces the colour
    /// Awake chose.
    /// </summary>
    public void SetBackgroundColor(string bg_color)
    {
        Color bg_color_rgb = KSUtilAPI.HexToColor(bg_color);
        Camera.main.backgroundColor = bg_color_rgb;
    }

    #region MyPosition

    public void CreateMyIconImage(int uvStartPosX, int uvStartPosY, int uvEndPosX, int uvEndPosY, string texName)
    {
        KSMyIcon.Instance.CreateMyIconImage (uvStartPosX,uvStartPosY,uvEndPosX, uvEndPosY, texName);
    }
    
    public void ShowMyPosition(bool visibility)
    {
        KSMyIcon.Instance.ShowMyPosition (visibility);
    }

    public void SetMyPosition( float x, float y, float z)
    {    
        KSMyIcon.Instance.SetMyPosition (x, y, z);
    }

    public void setMyPositionAnchor( string anchor)
    {    
        KSMyIcon.Instance.setMyPositionAnchor (anchor);
    }
    public void SetMyPositionIcon(int icon_type)
    {}
    public void setMyPositionType(string type)
    {    
        KSMyIcon.Instance.setMyPositionType( type );
    }
    
    public void ShowMyPositionBallon( bool visibility, string message )
    {}

    public void AddUserObject()
    {
    }
    #endregion

    #region POIElement

    public void GetPoiInfo(string filter_category, string filter_map_id)
    {
        KSUtilAPI.Log ("KSMain GetPoiInfo filter_category " + filter_category);
        KSUtilAPI.Log ("KSMain GetPoiInfo filter_map_id " + filter_map_id);
        KSAndroidPluginManager.GetInstance().getPoiInfo_Event(filter_category, filter_map_id );
    }

    public void GetCategoryInfo()
    {      
        KSAndroidPluginManager.GetInstance().getCategoryInfo_Event(KSSingleton<KSTableCategory>.Instance.TableCategoryInfo.KSCategorys);
    }
    public void SetPoiInfo()
    {
    }

    /// <summary>
    /// Applies visibility to each POI returned for the category and map filters, one id at a time.
    /// </summary>
    public void ShowPoi(bool visibility, string filter_category, string filter_map_id)
    {    
        List<KSPOIInfo> arr_poi = KSSingleton<KSPOIIcon>.Instance.GetPoiInfoList (filter_category, filter_map_id);
        foreach (KSPOIInfo poi_info in arr_poi) {
            KSUtilAPI.Log ("KSMain ShowPoi 0000 " + poi_info.POIID);
            KSSingleton<KSPOIIcon>.Instance.ShowPoi (poi_info.POIID, visibility);
        }
    }
    

    /// <summary>
    /// Any id string that contains "-1" anywhere, e.g. "P1,-1", switches every POI. Otherwise the
    /// string is split on ',' with no trimming, so "a, b" yields " b" with its leading space.
    /// </summary>
    public void ShowPoi( bool visibility, string filter_poi_id)//poi id
    {
        if(filter_poi_id.Contains("-1"))
        {
            KSSingleton<KSPOIIcon>.Instance.AllShowEx( visibility);
        }else{        
            string[] filter_ids = filter_poi_id.Split(',');
            foreach( string id in filter_ids)
            {
                KSSingleton<KSPOIIcon>.Instance.ShowPoi( id, visibility);
            }        
        }
    }
    
    public void ShowAllPoi( bool visibility)
    {
        KSSingleton<KSPOIIcon>.Instance.AllShowEx( visibility );
    }
    public void ShowPoi_Category(bool visibility, string filter_category)
    {
        KSSingleton<KSPOIIcon>.Instance.ShowPoi_Category (visibility, filter_category);
    }
    public void SetPoiEffect(int effect_type)
    {}  
    public void ShowPoiProperty()
    {}  
    #endregion

    #region BeaconElement
    public void ShowBeacon( bool visibility)
    {
        KSSingleton<KSBeaconIcon>.Instance.Show (visibility);
    }
    #endregion

    #region Dynamic POI
    public void AddDynamicPOI()
    {}  
    #endregion

    #region Routing
    public void SetRouteinfo(string route_info)
    {}  
    public void SetRouteStyle(int route_style)
    {}  
    #endregion

    #region MapUI
    public void ShowMapUI(bool visibility)
    {}
    #endregion
    #region UX

    public void SetShowUX ( string ux_id, bool visibility)
    {
        UXEditorManager.Instance.SetShow (ux_id, visibility);
    }

    #endregion

    #region PickInfo
    public KSPOIInfo OnSelectPoi()
    { 
        return null;
    }    
    #endregion

    public void addDynamicPoi(string id, float pos_x, float pos_y, float pos_z ,int uvStartPosX ,int uvStartPosY ,int uvEndPosX , int uvEndPosY, string texname, string type, string text ) 
    {
        KSSingleton<KSDynamicPOI>.Instance.addDynamicPoi (id, pos_x, pos_y, pos_z ,uvStartPosX ,uvStartPosY ,uvEndPosX , uvEndPosY, texname, type, text);
    }
    
    public void setTextDynamicPOI(string id, string text)
    {
        KSSingleton<KSDynamicPOI>.Instance.setTextDynamicPOI ( id, text);
    }
    
    public void setColorTextDynamicPOI( string id, string txcolor)
    {
        Color txcolor_rgb = KSUtilAPI.HexToColor (txcolor);
        KSSingleton<KSDynamicPOI>.Instance.setColorTextDynamicPOI ( id, txcolor_rgb);
    }

    public void showDynamicPoi(bool show, string poi_id)
    {
        KSSingleton<KSDynamicPOI>.Instance.showDynamicPoi (show, poi_id);
    }
    
    public void setDynamicPoiAnchor(string poi_ids, string anchor)
    {
        KSSingleton<KSDynamicPOI>.Instance.setDynamicPoiAnchor (poi_ids, anchor);
    }
    
    public void setPositionDynamicPoi(string id, float pos_x, float pos_y, float pos_z )
    {
        KSSingleton<KSDynamicPOI>.Instance.setPositionDynamicPoi ( id, pos_x, pos_y, pos_z );
    }
    
    /// <summary>
    /// Accepts a comma-separated id list and applies the same type to each id.
    /// </summary>
    public void setTypeDynamicPoi(string id, string type )
    {
        string[] ids = id.Split (',');
        foreach (string each_id in ids) {
            KSSingleton<KSDynamicPOI>.Instance.setTypeDynamicPoi (each_id, type);
        }
    }
    
    public void releaseDynamicPoi(string id )
    {
        KSSingleton<KSDynamicPOI>.Instance.releaseDynamicPoi (id);
    }
    
    /// <summary>
    /// Same comma splitting as setTypeDynamicPoi, applied to static POIs.
    /// </summary>
    public void setTypePoi(string id, string type)
    {
        string[] ids = id.Split (',');
        foreach (string each_id in ids) {
            KSSingleton<KSPOIIcon>.Instance.setTypePoi (each_id,type);
        }
    }
    
    /// <summary>
    /// Sets one text colour for all POIs, parsed from a hex string.
    /// </summary>
    public void setColorTextPOI( string text_color )
    {
        Color text_color_rgb = KSUtilAPI.HexToColor (text_color);
        KSSingleton<KSPOIIcon>.Instance.setColorTextPOI (text_color_rgb);
    }

    /// <summary>
    /// Empties each node's state list and then the node list, clears the FBX loader and lowers the
    /// complete flag, so a reload starts with no registered objects.
    /// </summary>
    private void ClearScene()
    {
        foreach (var oObj in ListObj)
        {
            oObj.Clear();            
        }
        ListObj.Clear();
        
        KSSingleton<KSFBXLoader>.Instance.Clear();
        m_IsCompleteLoadScene = false;
    }
    /// <summary>
    /// The scene is cleared first, then the icon singletons are ended, and the loader's objects are
    /// destroyed last.
    /// </summary>
    void OnDestroy()
    {                
        ClearScene();                
        KSSingleton<KSPOIIcon>.Instance.End();
        KSSingleton<KSDynamicPOI>.Instance.End();        
        KSSingleton<KSBeaconIcon>.Instance.End();
        KSSingleton<KSFBXLoader>.Instance.DestroyObject();
    }
    
    /// <summary>
    /// Drives the POI, beacon and dynamic POI singletons once per frame from this component.
    /// </summary>
    void Update()
    {
        KSSingleton<KSPOIIcon>.Instance.Update ();
        KSSingleton<KSBeaconIcon>.Instance.Update ();
        KSSingleton<KSDynamicPOI>.Instance.Update ();
    }

    /// <summary>
    /// Synchronous form of the object loop in Enum_LoadMap. It needs the scene table already loaded
    /// and s_Path_Scene_Resource already set. It does not call ClearScene, so nodes from earlier
    /// calls stay in ListObj, and it builds no POIs or beacons.
    /// </summary>
    public void BuildScene()
    {
        KSSceneInfo SceneInfo = KSSingleton<KSTableSceneInfo>.Instance.SceneInfo;
        for (int i = 0; i < SceneInfo.GetCount () ; i++)
        {           
            KSObjectInfo ObjectInfo = SceneInfo.GetChild(i);
            string pathobj = KSMain.Instance.s_Path_Scene_Resource;
            pathobj += ObjectInfo.ObjName;
            pathobj += ".fbx";
            
            bool bExist = false;
            GameObject obj = KSSingleton<KSFBXLoader>.Instance.Load( pathobj, ObjectInfo.IsStatic, out bExist);
            KSSingleton<KSFBXLoader>.Instance.SetActive( pathobj, true);
            obj.name = ObjectInfo.ObjName;
            ObjNode node = new ObjNode ();
            node.obj = obj;
            node.id = ObjectInfo.ObjectID;
            node.name = obj.name;
            node.IsStatic = ObjectInfo.IsStatic;

            ListObj.Add (node);
            
            // Here KSModel is always added, with no check for an existing one.
            KSModel hModel = obj.AddComponent<KSModel>();
            hModel.ObjectID = ObjectInfo.ObjectID;
            hModel.eType = KSModel.eModelType.building;
            obj.transform.position = new Vector3 (ObjectInfo.PosX, ObjectInfo.PosY, ObjectInfo.PosZ);
            obj.transform.rotation = new Quaternion (ObjectInfo.RotX, ObjectInfo.RotY, ObjectInfo.RotZ, ObjectInfo.RotW);
            obj.transform.localScale = new Vector3 (ObjectInfo.ScaleX, ObjectInfo.ScaleY, ObjectInfo.ScaleZ);                
            if(node.IsStatic == 1){
                BuildBound( obj, false );
            }else{
                BuildBound( obj, true );
            }

            for (int j = 0; j < ObjectInfo.GetCount () ; j++)
            {
                KSObjectStateInfo hStateInfo = ObjectInfo.GetChild(j);
                
                ObjStateNode   StateNode = new ObjStateNode ();
                StateNode.StataID = hStateInfo.StataID;
                StateNode.StateResMeshName = hStateInfo.StateResMeshName;                
                    
                string name_state_obj = Path.GetFileNameWithoutExtension(StateNode.StateResMeshName);                         
                string pathobj_statenode = KSMain.Instance.s_Path_Scene_Resource;
                pathobj_statenode += StateNode.StateResMeshName;
                    
                bool bExistState = false;
                GameObject obj_state = KSSingleton<KSFBXLoader>.Instance.Load( pathobj_statenode, ObjectInfo.IsStatic, out bExistState);
                KSSingleton<KSFBXLoader>.Instance.SetActive( pathobj_statenode, true);
                obj_state.name = name_state_obj;
                    
                obj_state.transform.position = new Vector3 (ObjectInfo.PosX, ObjectInfo.PosY, ObjectInfo.PosZ);
                obj_state.transform.rotation = new Quaternion (ObjectInfo.RotX, ObjectInfo.RotY, ObjectInfo.RotZ, ObjectInfo.RotW);
                obj_state.transform.localScale = new Vector3 (ObjectInfo.ScaleX, ObjectInfo.ScaleY, ObjectInfo.ScaleZ);                
                obj_state.SetActive( false );
                StateNode.obj = obj_state;
                    
                node.AddStateNode( StateNode );                    
            }        
        }
        m_IsCompleteLoadScene = true;
    }
    /// <summary>
    /// Looks up a loaded map object by file name, e.g. "a/b/wall.fbx" gives "wall". A match is
    /// cloned at this component's pose. Otherwise the path is loaded through the FBX loader.
    /// </summary>
    public GameObject CreateObject(string path, int IsStatic)
    {
        string name = Path.GetFileNameWithoutExtension (path);
        KSMain.ObjNode obj_node = FindObjNodeFromName (name);
        if ( obj_node == null) {
            bool bExist = false;       
            return KSSingleton<KSFBXLoader>.Instance.Load( path, IsStatic, out bExist);
        }        
        // The first node whose name matches is cloned. The clone is not added to ListObj, so later
        // name or id lookups do not find it.
        return Instantiate (obj_node.obj, this.transform.position, this.transform.rotation) as GameObject;
    }
    /// <summary>
    /// The bounds start from the first renderer's box, so they hold only the renderers. A
    /// renderer spanning (9,-1,9)–(11,1,11) gives a box with center (10,0,10) and size (2,2,2).
    /// </summary>
    public void BuildBound( GameObject root, bool bActive )
    {
        // GetComponentsInChildren returns only active renderers, so renderers on inactive children
        // add nothing to the box.
        Renderer[] arrRenderer = root.GetComponentsInChildren<Renderer>();
        // An object with no renderers gives a zero-size box at the root's position.
        Bounds cur_bound = EncloseRenderers( arrRenderer, root.transform.position );
            
            // The collider is set in the root's local space, so the renderers are measured again
            // with the root's pose taken off for a moment.
            if (bActive == true) {
                BoxCollider hBoxCollider =  root.GetComponent<BoxCollider>();
                if(hBoxCollider == null){
                    hBoxCollider = root.AddComponent<BoxCollider>();
                }                
                Vector3 vPos = root.transform.position;
                Quaternion qRot = root.transform.rotation;
                Vector3 vScale = root.transform.localScale;
                root.transform.position = Vector3.zero;
                root.transform.rotation = Quaternion.identity;
                root.transform.localScale = Vector3.one;
                Bounds local_bound = EncloseRenderers( arrRenderer, Vector3.zero );
                root.transform.position = vPos;
                root.transform.rotation = qRot;
                root.transform.localScale = vScale;
                // The collider center and size are in local units. For a unit cube mesh at scale
                // (2,2,2), the collider size is (1,1,1), and scaling it with the object brings it
                // back to 2.
                hBoxCollider.center = local_bound.center;
                hBoxCollider.size = local_bound.size;
            }
            
            // The world bounds start as the first object's box, not as a box at the origin.
            if (m_BoundWorld.size == Vector3.zero) {
                m_BoundWorld = cur_bound;
            }
            m_BoundWorld.Encapsulate(cur_bound );                                 
    }
    /// <summary>
    /// The box around the renderers as they stand now; with none, an empty box at vEmpty.
    /// </summary>
    static Bounds EncloseRenderers( Renderer[] arrRenderer, Vector3 vEmpty )
    {
        Bounds bound = arrRenderer.Length > 0 ? arrRenderer[0].bounds : new Bounds (vEmpty, Vector3.zero);
        foreach (Renderer hRenderer in arrRenderer)
        {
            bound.Encapsulate(hRenderer.bounds);
        }
        return bound;
    }
    /// <summary>
    /// Returns the box built up by BuildBound over every object placed so far.
    /// </summary>
    public Bounds GetWorldBound()
    {
        return m_BoundWorld;
    }
    /// <summary>
    /// Linear search on the node name, which is the ObjName set at load. It returns the first
    /// match, or null when none matches.
    /// </summary>
    public ObjNode FindObjNodeFromName( string name )
    {
        foreach (var hObjNode in ListObj) {
            if( hObjNode.name == name ){
                return hObjNode;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search on ObjectID.
    /// </summary>
    public ObjNode FindObjNode( string id )
    {
        foreach (var hObjNode in ListObj) {
            if( hObjNode.id == id ){
                return hObjNode;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs only while KSPOIIcon reports no build. After SetIsBuild(true), later map loads keep the
    /// icons built from the table.
    /// </summary>
    private void BuildPOI()
    {
        if (KSSingleton<KSPOIIcon>.Instance.IsBuild ()) {
            return;
        }
        KSSingleton<KSPOIIcon>.Instance.Begin();

        KSTablePOIInfo TablePOIInfo = KSSingleton<KSTablePOI>.Instance.TablePOIInfo;

        Vector3 vCashVector3 = Vector3.zero;
        KSUtilAPI.Log ("KSPOIIcon BuildPOI start " + TablePOIInfo.GetCount () );
        for (int i = 0; i < TablePOIInfo.GetCount () ; i++)
        {
            KSPOIInfo POIInfo = TablePOIInfo.GetChild(i);     
            // Entries with Positioned 0 get no icon. Names use the table index i, so skipped
            // entries leave gaps, e.g. "poi_0" then "poi_2".
            if( POIInfo.Positioned == 0){
                continue;
            }
            string obj_name = "poi_" + i;   
            vCashVector3.x = POIInfo.PosX;
            vCashVector3.y = POIInfo.PosY;
            vCashVector3.z = POIInfo.PosZ;
            float[] _uvList1 = POIInfo._uvList1;
            float[] _uvList2 = POIInfo._uvList2;
            
            // _uvList1 and _uvList2 each need at least two values, u then v, for two opposite
            // corners. With (0,0) and (0.5,0.25) the corners are (0,0), (0.5,0), (0,0.25) and
            // (0.5,0.25), in the same order as the beacon UVs.
            Vector2[] vUVArr = new Vector2[4];
            vUVArr[0] = new Vector2(_uvList1[0], _uvList1[1]);
            vUVArr[1] = new Vector2(_uvList2[0], _uvList1[1]);
            vUVArr[2] = new Vector2(_uvList1[0], _uvList2[1]);
            vUVArr[3] = new Vector2(_uvList2[0], _uvList2[1]);
                       
            KSSingleton<KSPOIIcon>.Instance.CreatePOI(POIInfo, obj_name, vCashVector3, Vector3.one, vUVArr);
        }
        KSSingleton<KSPOIIcon>.Instance.SetIsBuild (true);    
        KSUtilAPI.Log ("KSPOIIcon BuildPOI end" );

        // In the editor only, this shows all POIs, sets the POI text colour and shows a fixed list
        // of POI ids after the build.
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            KSCommonAPI.Instance.showPoiByCategory (true, "-1", "-1");
            setColorTextPOI ("FF0000");
            KSCommonAPI.Instance.showPoiById (true, "P120000003,P120000004,P120000005");
        }
    }

    /// <summary>
    /// Unlike BuildPOI and BuildBeacon, this has no build guard, so Begin runs on every map load.
    /// </summary>
    private void BuildDynamicPOI()
    {
        KSSingleton<KSDynamicPOI>.Instance.Begin ();  
        if (Application.platform == RuntimePlatform.WindowsEditor) {

        }
    }

    /// <summary>
    /// Uses the same build-once guard as BuildPOI. Each beacon gets the full 0–1 texture, with the
    /// corners in the same order as the POI UVs.
    /// </summary>
    private void BuildBeacon()
    {
        if (KSSingleton<KSBeaconIcon>.Instance.IsBuild ()) {
            return;
        }
        KSUtilAPI.Log ("KSMain BuildBeacon Start");
        KSSingleton<KSBeaconIcon>.Instance.Begin();

        KSTableBeaconInfo TableBeaconInfo = KSSingleton<KSTableBeacon>.Instance.TableBeanconInfo;
        KSUtilAPI.Log ("KSMain BuildBeacon Count " + TableBeaconInfo.GetCount ());
        
        Vector3 vCashVector3 = Vector3.zero;
        for (int i = 0; i < TableBeaconInfo.GetCount (); i++) {
            KSBeacon Beacon = TableBeaconInfo.GetChild(i);
            
            string obj_name = "beacon_" + i;            
            vCashVector3.x = Beacon.PosX;
            vCashVector3.y = Beacon.PosY;
            vCashVector3.z = Beacon.PosZ;
            
            Vector2[] vUVArr = new Vector2[4];
            vUVArr[0] = new Vector2(0, 0);
            vUVArr[1] = new Vector2(1, 0);
            vUVArr[2] = new Vector2(0, 1);
            vUVArr[3] = new Vector2(1, 1);
            
            KSSingleton<KSBeaconIcon>.Instance.CreateBeacon(Beacon.Index, obj_name, vCashVector3, Vector3.one, vUVArr);   
            KSUtilAPI.Log ("KSMain BuildBeacon Create ");
        }
        KSSingleton<KSBeaconIcon>.Instance.SetIsBuild (true);
        KSUtilAPI.Log ("KSMain BuildBeacon End");
    }
    private void BuildCategory()
    {
        
    }   
    
    public void SetFPSNumber( int fps )
    {}


    /// <summary>
    /// RaycastAll does not order its hits, so the loop picks the nearest one. Distances [5, 2, 8]
    /// give index 1. Touch_MapDown is sent with null when nothing is hit or the nearest hit has no
    /// KSModel, and nothing is sent when it has one. The method always returns true.
    /// </summary>
    public bool PickTouchEventDown( Vector3 vPickPos )
    {
        Ray ray = Camera.main.ScreenPointToRay(vPickPos);
        RaycastHit[] hits = Physics.RaycastAll(ray,float.PositiveInfinity);          

        
        int iMinIndex = -1;
        if (hits.Length > 0) {
            float fDist = hits[0].distance;
            iMinIndex = 0;
            for (int i = 1; i < hits.Length; i++) {
                if (hits [i].distance < fDist) {
                    fDist = hits[i].distance;
                    iMinIndex = i;
                }
            }
        }
        if (hits.Length > 0) {
            GameObject oObject = hits [iMinIndex].transform.gameObject;
            KSModel hModel = oObject.GetComponent<KSModel>();
            if( hModel == null ){                
                KSCommonAPI.Instance.OnTouchInfo( Touch_Info.Touch_MapDown, null);
            }
        }else{
            KSCommonAPI.Instance.OnTouchInfo( Touch_Info.Touch_MapDown, null);
        }
        return true;        
    }
    
    
    /// <summary>
    /// Same nearest-hit search as PickTouchEventDown, but it reports Touch_MapUp. It also always
    /// returns true.
    /// </summary>
    public bool PickTouchEventUp( Vector3 vPickPos )
    {
        Ray ray = Camera.main.ScreenPointToRay(vPickPos);
        RaycastHit[] hits = Physics.RaycastAll(ray,float.PositiveInfinity);          
        
        
        int iMinIndex = -1;
        if (hits.Length > 0) {
            float fDist = hits[0].distance;
            iMinIndex = 0;
            for (int i = 1; i < hits.Length; i++) {
                if (hits [i].distance < fDist) {
                    fDist = hits[i].distance;
                    iMinIndex = i;
                }
            }
        }
        if (hits.Length > 0) {
            GameObject oObject = hits [iMinIndex].transform.gameObject;
            KSModel hModel = oObject.GetComponent<KSModel>();
            if( hModel == null ){
                KSCommonAPI.Instance.OnTouchInfo( Touch_Info.Touch_MapUp, null);
            }
        }else{
            KSCommonAPI.Instance.OnTouchInfo( Touch_Info.Touch_MapUp, null);
        }
        return true;            
    }
    /// <summary>
    /// Returns true only when a POI or the position icon was hit. A miss passes no touch info,
    /// as PickTouchEventUp does.
    /// </summary>
    public bool PickTouchEvent( Vector3 vPickPos )
    {
        KSUtilAPI.Log ("KSMain OnPickTouchEvent Begin");     
        bool bResultEvent = false;
        Ray ray = Camera.main.ScreenPointToRay(vPickPos);
        RaycastHit[] hits = Physics.RaycastAll(ray,float.PositiveInfinity);          
             
        
        int iMinIndex = -1;
        if (hits.Length > 0) {
            float fDist = hits[0].distance;
            iMinIndex = 0;
            for (int i = 1; i < hits.Length; i++) {
                if (hits [i].distance < fDist) {
                    fDist = hits[i].distance;
                    iMinIndex = i;
                }
            }
        }
        // A nearest hit without KSModel sends m_hTouchInfo with mode 0, an empty id and the hit
        // point. For a building, or any other type not handled here, the message is sent with
        // null.
        if (hits.Length > 0) {
            GameObject oObject = hits [iMinIndex].transform.gameObject;
            KSModel hModel = oObject.GetComponent<KSModel>();
            if( hModel == null ){
                m_hTouchInfo.id = string.Empty;
                m_hTouchInfo.mode = 0;
                m_hTouchInfo.vPos = hits [iMinIndex].point;
                KSCommonAPI.Instance.OnTouchInfo( Touch_Info.Touch_MapUp, m_hTouchInfo);
            }
            else{
                switch(hModel.eType){
                    case KSModel.eModelType.building:
                        KSCommonAPI.Instance.OnTouchInfo( Touch_Info.Touch_MapUp, null);
                        break;
                    // A POI hit looks up its info by category and object id and hands it to
                    // OnSelectPoi. m_hTouchInfo is filled with mode 2, but it is not sent through
                    // OnTouchInfo in this branch.
                    case KSModel.eModelType.poi:
                        {
                            KSUtilAPI.Log("KSMain OnPickTouchEvent poi - Begin");
                            KSPOIInfo PoiInfo = KSSingleton<KSPOIIcon>.Instance.GetPOIInfo( hModel.CategoryID, hModel.ObjectID);
                            KSCommonAPI.Instance.OnSelectPoi(PoiInfo);
                            m_hTouchInfo.mode = 2;
                            m_hTouchInfo.id = hModel.ObjectID;  
                            KSUtilAPI.Log("KSMain OnPickTouchEvent poi - id " + hModel.ObjectID);
                            m_hTouchInfo.vPos = hits [iMinIndex].point;
                            KSUtilAPI.Log("KSMain OnPickTouchEvent poi - End");
                            bResultEvent = true; 
                        }
                        break;
                    // A position icon hit sets mode 4 and raises OnSelectMyPosition_Event. No
                    // OnTouchInfo call is made here either.
                    case KSModel.eModelType.myPositionIcon:
                        {
                            KSUtilAPI.Log("KSMain OnPickTouchEvent myPositionIcon - Begin");
                            m_hTouchInfo.mode = 4;
                            m_hTouchInfo.id = hModel.ObjectID;  
                            m_hTouchInfo.vPos = hits [iMinIndex].point;
                            KSUtilAPI.Log("KSMain OnPickTouchEvent myPositionIcon - End");
                            KSCommonAPI.Instance.OnSelectMyPosition_Event();
                            KSUtilAPI.Log("KSMain OnPickTouchEvent OnSelectMyPosition_Event");
                            bResultEvent = true;
                        }
                        break;
                    default:
                        KSCommonAPI.Instance.OnTouchInfo( Touch_Info.Touch_MapUp, null);
                        break;
                }
            }

        }else{
            KSCommonAPI.Instance.OnTouchInfo( Touch_Info.Touch_MapUp, null);
        }
        return bResultEvent;        
    }
    void OnEnable()
    {
    }
    void OnDisable()
    {
    }
    /// <summary>
    /// Depth-first, pre-order search: current is checked before its children, and children are
    /// visited in index order, so the first match in that order is returned. It returns null when
    /// no object in the subtree has the name.
    /// </summary>
    public GameObject SearchHierarchy( GameObject current, string name)
    {
        if (current.name == name) return current;
        for (int i = 0; i < current.transform.childCount; i++)
        {
            GameObject found = SearchHierarchy( current.transform.GetChild(i).gameObject, name );
            if (found != null) return found;
        }
        return null;
    }
    /// <summary>
    /// A single shared instance that only PickTouchEvent writes. Its fields are overwritten on
    /// every pick, so a holder of the reference sees later values.
    /// </summary>
    public TochInfo m_hTouchInfo = new TochInfo();       
}
