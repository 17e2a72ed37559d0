using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Holds the file lists and data file names for the current map workspace. Scene and UX entries are
/// matched by their bare file name, so two entries with the same name in different folders resolve
/// to whichever was added first.
/// </summary>
public class PathWorkSpace
{
	public string POIPath;
	public string CategoryPath;
	public string BeaconPath;

	public List<string> ListScenePath = new List<string>();
	public List<string> ListUXPath = new List<string>();

	/// <summary>
	/// Returns the first scene path whose file name without extension equals map_id, for example
	/// "Scenes/1F/1F.nsf" matches "1F". The match is exact and case-sensitive. When nothing
	/// matches, it returns an empty string, not null.
	/// </summary>
	public string FindPathScene( string map_id)
	{
		foreach(string it in ListScenePath)
		{
			// The path is split on '/' only, so a path that uses '\' separators is compared with
			// its folders still attached and will not match.
			var split = it.Split('/');
			string filename = split[split.Length-1];
			var bare_name = System.IO.Path.GetFileNameWithoutExtension(filename);

			if( map_id == bare_name )
			{
				return it;
			}
		}
		return string.Empty;
	}
	/// <summary>
	/// Same lookup as FindPathScene but over the UX list, for example "UX/UX_LanvoRix_720.uxf"
	/// matches "UX_LanvoRix_720". It returns an empty string when nothing matches.
	/// </summary>
	public string FindUX( string ux_id)
	{
		foreach(string it in ListUXPath)
		{
			var split = it.Split('/');
			string filename = split[split.Length-1];
			var bare_name = System.IO.Path.GetFileNameWithoutExtension(filename);
			
			if( ux_id == bare_name )
			{
				return it;
			}
		}
		return string.Empty;
	}
}

/// <summary>
/// Entry point the host app calls into. Most methods forward straight to KSMain, KSTouchControl,
/// KSPassRouteSystem or UXEditorManager, and the callbacks report back through
/// KSAndroidPluginManager.
/// </summary>
public class KSCommonAPI : MonoBehaviour
{

	public PathWorkSpace mPathWorkSpace = new PathWorkSpace();

	#region  INSTANCE

	private static KSCommonAPI m_Instance = null;
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static KSCommonAPI Instance
	{
		get
		{				
			// The instance is resolved lazily from the object named "MainSystem" and then cached.
			// If that object is missing, go is null and GetComponent throws. If it has no
			// KSCommonAPI, this returns null and looks the object up again on every call.
			if (m_Instance == null)
			{
				GameObject go = GameObject.Find("MainSystem");
				m_Instance = go.GetComponent<KSCommonAPI>();
			}			
			return m_Instance;
		}
	}
	#endregion	

	// Use this for initialization
	void Start ()
	{
		// In the Windows editor there is no host to supply paths, so this fills the workspace with
		// a sample floor and UX and loads them. The lists must be filled before LoadMap and
		// LoadUX, since those are looked up by id.
		if( Application.platform == RuntimePlatform.WindowsEditor )
		{
			Instance.mPathWorkSpace.ListScenePath.Add( "Scenes/1F/1F.nsf");
			Instance.mPathWorkSpace.ListUXPath.Add( "UX/UX_LanvoRix_720.uxf");
			Instance.mPathWorkSpace.POIPath = "P0043.pof";
			Instance.mPathWorkSpace.CategoryPath = "P0043.cif";
			Instance.mPathWorkSpace.BeaconPath = "P0043.bbf";
			
			Instance.LoadMap("1F", false);
			Instance.LoadUX("UX_LanvoRix_720");
			Instance.showUXByID( true, "pririro_pad_left,pririro_pad_down,pririro_pad_right,pririro_pad_up");

			// Begin on the dynamic POI singleton runs before the first addDynamicPoi call. The
			// sample marker uses id "0", and the same id string is then used to show it and set
			// its anchor.
			KSSingleton<KSDynamicPOI>.Instance.Begin();
			Instance.addDynamicPoi( "0", 0.0f, 1.4f, 0.0f, 21, 11 , 77, 90, "MyIconAtlas.png", "3d", "0_init");
			string poi_ids = "0";
			Instance.showDynamicPoi( true, poi_ids );
			KSSingleton<KSDynamicPOI>.Instance.setDynamicPoiAnchor( poi_ids, "bottom");
		}
	}

	
	/// <summary>
	/// OnLoadStart : notifies the host that map loading has started.
	/// </summary>
	public void OnLoadStart()
	{
		// The editor has no Android plugin, so host notifications are skipped there.
		if (Application.platform == RuntimePlatform.WindowsEditor )
		{
			return;
		}
		KSAndroidPluginManager.GetInstance().OnLoadStart();
	}


#region KSCommonAPI
	/// <summary>
	/// SetMapDataPath : set Map data path.
	/// </summary>
	/// <param name="data_path">(String) Path where Map data exists.</param>
	public void SetMapDataPath(string data_path)
	{
		// In standalone test mode the path passed in is ignored and a fixed device path is used.
		if(KSUtilAPI.s_bStandalonetest)
		{
			data_path = "/storage/emulated/0/MapData/P0043/";
		}
		
		// The path is stored before the flag is raised, so anything that checks the flag will find
		// the path already set.
		KSMain.Instance.s_Path_MapDataPath = data_path;
		KSMain.Instance.SetIsMapDataPath(true);
	}
	/// <summary>
	/// Loads the map. : load Map. 
	/// </summary>
	/// <param name="map_id">(String) An Id for Map to load.</param>
	/// <param name="bUse_Current_Cam">(boolean) It determines whether to use the currently running camera to load a Map or be newly created. <br>
	/// False : Creation <br>
	/// True: using the currently running camera </br></param>
	public void LoadMap(string map_id, bool bUse_Current_Cam)
	{
		KSMain.Instance.LoadMap(map_id , bUse_Current_Cam );

	}


	public void LoadUX( string ux_id)
	{
		KSMain.Instance.LoadUX(ux_id);
	}
	/// <summary>
	/// loadMapWithPOIID : A method to load a Map.
	/// Load a map including the specified Id converted from POI. 
	/// </summary>
	/// <param name="poi_id"> (String) An Id for POI to load a Map</param>
	public void LoadMapWithPOIID(string poi_id)
	{
		KSMain.Instance.LoadMapWithPOIID(poi_id);
	}
	/// <summary>
	/// loadMapWithCoordinate : A method to load a Map.
	/// Load a Map including the specified coordinates(x, y, z).
	/// </summary>
	/// <param name="map_id">(String) An Id (floor) for Map to load</param>
	/// <param name="x">(float) An x coordinate to load a Map.</param>
	/// <param name="y">(float) A y coordinate to load a Map.</param>
	/// <param name="z">(float) A z coordinate to load a Map.</param>
	/// <param name="bUse_Current_Cam">(boolean) If a Map is loaded using the current camera, this value is true.
	/// If not, value of this will be false.</param>
	public void LoadMapWithCoordinate(string map_id, float x, float y, float z, bool bUse_Current_Cam)
	{
		KSMain.Instance.LoadMapWithCoordinate(map_id, x, y, z, bUse_Current_Cam);
	}
	/// <summary>
	/// getCurrentMapId:(Android) A method to report the current Map ID to the host.
	/// </summary>
	public void GetCurrentMapID()
	{
		// The result goes only to the host event and is not returned, so the editor and other
		// callers get nothing back from this method.
		string mapId_result = KSMain.Instance.GetCurrentMapID();
		
		KSAndroidPluginManager.GetInstance().getCurrentMapId_Event(mapId_result);
	}
	/// <summary>
	/// InitializeMap : A method to initialize a Map.
	/// </summary>
	public void InitializeMap()
	{
		// The map is reset before the camera, and the host is told afterwards. The two values sent
		// to the host are always "1".
		KSMain.Instance.InitializeMap();
		
		// 맵을 다른 걸로 변경하면, 맵 초기화해주어야 함.
		KSTouchControl.Instance.SetInitCamera();
		
		KSAndroidPluginManager.GetInstance().initializeMap_Event( 1.ToString(), 1.ToString() );
		
	}
	/// <summary>
	/// SetPanningDelta : A method to configure Panning area.
	/// </summary>
	/// <param name="x">(float) left : The field configured to shows a Map from this near. Numbers bigger than existing data means unlimited data.</param>
	/// <param name="y">(float) up : The field configured to shows a Map from this near. Numbers bigger than existing data means unlimited data.</param>
	/// <param name="z">(float) right : The field configured to shows a Map from this near. Numbers bigger than existing data means unlimited data.</param>
	public void SetPanningDelta(float x, float y, float z)
	{
		KSMain.Instance.SetPanningDelta(x, y, z);
	}
	/// <summary>
	/// SetBackgroundColor : A method to configure a background color.
	/// </summary>
	/// <param name="bg_color">(string)  0xAARRGGBB (string format). A value for AA, RR, GG, or BB is a hexadecimal number range 00 to FF</param>
	public void SetBackgroundColor(string bg_color)
	{
		KSMain.Instance.SetBackgroundColor(bg_color);
	}
	/// <summary>
	/// SetCameraMode : A method to configure Camera Mode.
	/// </summary>
	/// <param name="camera_mode">(int)  There are three types of camera mods available.. <br>
	/// 0 : 2D mode <br>
	/// 1 : 3D mode <br>
	/// 2 : Perspective Mode</br></param>
	public void SetCameraMode(int camera_mode)
	{
		KSTouchControl.Instance.SetCameraMode(camera_mode);
	}
	/// <summary>
	/// SetCameraAngle : A method to configure an Angle of the camera pitch axis.
	/// </summary>
	/// <param name="camera_angle">(float)  (value range) : -89.9 ~ 0.0</param>

	public void SetCameraAngle(float camera_angle)
	{
		KSUtilAPI.Log("KSCommonAPI SetCameraAngle " + camera_angle);
		
		// The false argument is passed the same way by the angle, rotation and zoom setters.
		KSTouchControl.Instance.SetCameraAngle(camera_angle,false);
	}
	/// <summary>
	/// SetCameraRotation : A method to configure an Angle of the Camera Yaw axis.
	/// </summary>
	/// <param name="camera_rotation">(float) range (value range) : minimum  0 ~ 360 (long-term) </param>
	public void SetCameraRotation(float camera_rotation)
	{
		KSUtilAPI.Log("KSCommonAPI SetCameraRotation " + camera_rotation);
		KSTouchControl.Instance.SetCameraRotation(camera_rotation,false);
	}
	/// <summary>
	/// SetCameraZoom : A method to configure a current camera zoom.
	/// </summary>
	/// <param name="camera_zoom">(float) A value of a current camera Zoom.</param>
	public void SetCameraZoom(float camera_zoom) 
	{
		KSUtilAPI.Log("KSCommonAPI SetCameraZoom " + camera_zoom);
		
		KSTouchControl.Instance.SetCameraZoom(camera_zoom, false);
		
	}
	/// <summary>
	/// SetZoomRange : A method to configure the range of a camera Zoom.
	/// </summary>
	/// <param name="zoom_min">(float) A minimum value of a camera Zoom</param>
	/// <param name="zoom_max">(float) A maximum value of a camera Zoom</param>
	public void SetZoomRange(float zoom_min, float zoom_max)
	{
		// Only zoom_max is logged. The final argument true differs from the false used by the
		// other camera setters.
		KSUtilAPI.Log("KSCommonAPI SetZoomRange " + zoom_max);
		
		KSTouchControl.Instance.SetZoomRange(zoom_min, zoom_max, true);
	}
	/// <summary>
	/// SetSpeedZoom : A method to configure the speed of zooming a map in or out.
	/// </summary>
	/// <param name="speed">(float) Speed</param>
	public void SetSpeedZoom(float speed)
	{
		KSTouchControl.Instance.SetSpeedZoom(speed);
	}
	/// <summary>
	/// SetSpeedPitchYaw : A method to configure the speed of Camera Pitch Yaw.
	/// </summary>
	/// <param name="speed">(float) Speed</param>
	public void SetSpeedPitchYaw(float speed)
	{
		KSTouchControl.Instance.SetSpeedPitchYaw(speed);
		
	}
	/// <summary>
	/// MapShiftMove : A method to translate the Map by the specified coordinate.
	/// </summary>
	/// <param name="x">(float) An x coordinate to move</param>
	/// <param name="y">(float) A y coordinate to move</param>
	/// <param name="z">(float) A z coordinate to move</param>
	public void MoveMap(float x, float y, float z)
	{
		KSMain.Instance.MoveMap(x,y,z);
	}
	/// <summary>
	/// ShowMyPosition : A method to show or hide my position marker.
	/// </summary>
	/// <param name="visibility">(boolean)<br>
	/// <b> True </b> : Everytime it's called, the marker is selectively displayed. </br>
	/// <b> False </b> : Everytime it's called, the marker is hided </br></param>
	public void ShowMyPosition(bool visibility)
	{
		KSMain.Instance.ShowMyPosition(visibility);
	}
	/// <summary>
	/// ShowMyPositionBallon : A method to show a message or hide in the marker of my current position.
	/// </summary>
	/// <param name="visibility">(boolean)<br>
	/// <b> True </b> : Everytime it's called, the message is selectively displayed. </br>
	/// <b> False </b> : Everytime it's called, the message is hided </br></param>
	/// <param name="message">(String) Message text</param>
	public void ShowMyPositionBallon(bool visibility, string message)
	{
		KSMain.Instance.ShowMyPositionBallon(visibility, message);
	}
	/// <summary>
	/// SetMyPosition : A method to move a marker of my current position by specified coordinate.
	/// </summary>
	/// <param name="x">(float) An x coordinate to move</param>
	/// <param name="y">(float) A y coordinate to move</param>
	/// <param name="z">(float) A z coordinate to move</param>
	public void SetMyPosition(float x, float y, float z)
	{
		KSMain.Instance.SetMyPosition(x, y, z);

	}
	public void setMyPositionAnchor( string anchor )
	{
		KSMain.Instance.setMyPositionAnchor( anchor );
	}
	public void setMyPositionType( string type )
	{
		KSMain.Instance.setMyPositionType( type );
	}
	/// <summary>
	/// ShowMapUI : A method to hide a zoom in/out button list on the screen.
	/// </summary>
	/// <param name="visibility">(boolean)<br>
	/// <b> True </b> : Everytime it's called, the list is selectively displayed. </br>
	/// <b> False </b> : Everytime it's called, the list is hided </br></param>
	public void ShowMapUI(bool visibility)
	{
		KSMain.Instance.ShowMapUI(visibility);
	}
	public void SetShowUX(string ux_id, bool visibility)
	{
		KSMain.Instance.SetShowUX(ux_id,visibility );
	}
	/// <summary>
	/// GetPoiInfo : A method to acquire POI information.
	/// </summary>
	/// <param name="filter_category">(String) <br>POI visibility filtering by Category ID. </br>
	/// <li> If A value of this is "" ， it means for all.</li></param>
	/// <param name="filter_map_id">(String) POI visibility filtering by map ID. <br>
	/// <li> If a value is an empty text ("") ， all Ids are selected.</li>
	/// <li> This value cannot be a string (OID) that is 'array'..</li></br></param>
	public void GetPoiInfo(string filter_category, string filter_map_id)
	{
		KSMain.Instance.GetPoiInfo(filter_category, filter_map_id); 
	}
	/// <summary>
	/// GetCategoryInfo : A method to acquire Category information.
	/// </summary>
	public void GetCategoryInfo()
	{
		KSMain.Instance.GetCategoryInfo();
	}
	/// <summary>
	/// SetMyPositionIcon: A method to configure icon for current POI.
	/// </summary>
	/// <param name="icon_type">(int)<b>Icon type</b> for current POI. <br>
	/// <li> 0: user invisible / 1: user</li></br></param>
	public void SetMyPositionIcon(int icon_type)
	{
		KSMain.Instance.SetMyPositionIcon(icon_type);
	}
	/// <summary>
	/// AddUserObject : A method to add a user-defined image object (GameMap3D.OBJ_USER).
	/// </summary>
	public void AddUserObject()
	{
		KSMain.Instance.AddUserObject();
	}
	/// <summary>
	/// SetPoiInfo : A method to add an specific events on POI.
	/// </summary>
	public void SetPoiInfo()
	{
		KSMain.Instance.SetPoiInfo();
	}
	/// <summary>
	/// showPoiByCategory : A method to show POI by category and floor
	/// </summary>
	/// <param name="visibility">(boolean) <br>
	/// <li>True : To show POI.</li>
	/// <li>False : To hide POI.</li></br></param>
	/// <param name="filter_category">(String) <br>Filtering POI by category ID. </br>
	/// <li>If this is "" , it means for all.</li>
	/// <li>This value can be ":'106'", ":'105'" and others.</li>
	/// <li>If you want to add two or more, you can use “:’633’, ’221’”.</li></param>
	/// <param name="filter_map_id">(String) <br>Filtering POI by Map ID. </br>
	/// <li>If this is "" , it means for all.</li>
	/// <li>This value cannot be a string (OID) that is 'array'..</li></param>
	public void showPoiByCategory(bool visibility, string filter_category, string filter_map_id)
	{
		KSMain.Instance.ShowPoi(visibility, filter_category, filter_map_id);
	}
	/// <summary>
	/// showPoiById : A method to show POI by POI Id.
	/// </summary>
	/// <param name="visibility">(boolean) <br>
	/// <li>True : To show POI.</li>
	/// <li>False : To hide POI.</li></br></param>
	/// <param name="filter_poi_id">(String) <br>Filtering POI by POI ID. </br>
	/// <li>If this is "" , it means for all.</li>
	/// <li> This value can be ":'10'", ":'12'", and others.</li>
	/// <li> If you want to add two or more, you can use “:'633',  '221'”.</li></param>
	public void showPoiById(bool visibility, string filter_poi_id)
	{
		KSMain.Instance.ShowPoi(visibility, filter_poi_id);
	}
	/// <summary>
	/// ShowAllPoi : A method to show all information on POI.
	/// </summary>
	/// <param name="visibility">(boolean)<br>
	/// <li> True : To show all information.</li>
	/// <li> False : To show POI only.</li></br></param>
	public void ShowAllPoi(bool visibility)
	{
		KSMain.Instance.ShowAllPoi(visibility);
	}
	/// <summary>
	/// ShowCategory : A method to show POI by Category Id.
	/// </summary>
	/// <param name="visibility">(boolean) <br>
	/// <li>True : To show POI.</li>
	/// <li>False : To hide POI.</li></br></param>
	/// <param name="filter_category">(String) <br>Filtering POI by category ID. </br>
	/// <li>If this is "" , it means for all.</li>
	/// <li>This value can be ":'106'", ":'105'", and others.</li>
	/// <li>If you want to add two or more, you can use “:’633’, ’221’”.</li></param>
	public void ShowCategory(bool visibility, string filter_category)
	{
		KSMain.Instance.ShowPoi_Category(visibility, filter_category);
	}
	/// <summary>
	/// SetPoiEffect : A method to set Motion Effect for POI.
	/// </summary>
	/// <param name="effect_type">(int)<b>Icon type</b> for current POI. <br>
	/// <li>0: Glow /  1: Jump</li></br></param>
	public void SetPoiEffect(int effect_type)
	{
		KSMain.Instance.SetPoiEffect(effect_type);
	}
	/// <summary>
	/// ShowPoiProperty : A method to show information on POI.
	/// </summary>
	
	public void ShowPoiProperty()
	{
		KSMain.Instance.ShowPoiProperty();
	}
	/// <summary>
	/// ShowBeacon : A method to show Beacon in POI information.
	/// </summary>
	/// <param name="visibility">(boolean) The status of showing or hiding Beacon. <br>
	/// <br>True :  POI information includes Beacon information.</br>
	/// <br>False : POI information doesn't include Beacon information.</br></param>
	public void ShowBeacon(bool visibility)
	{
		KSMain.Instance.ShowBeacon(visibility);
	}
	/// <summary>
	/// AddDynamicPOI : A method to add a user-defined POI.
	/// </summary>
	public void AddDynamicPOI()
	{
		KSMain.Instance.AddDynamicPOI();
	}
	/// <summary>
	/// setColorTextPOI : A method to configure the color of a user-defined POI letter.
	/// </summary>
	/// <param name="text_color">(string) 0xAARRGGBB (string format). <br>
	/// <li>A value for AA, RR, GG, or BB is a hexadecimal number range 00 to FF</li></br></param>
	public void setColorTextPOI(string text_color)
	{
		KSMain.Instance.setColorTextPOI(text_color);
	}
	/// <summary>
	/// SetRouteinfo : A method to configure path information based on a Route.
	/// </summary>
	/// <param name="route_info">(array) <br>One information on Route that you designated. - width, height, x, y</br></param>
	public void SetRouteinfo(string route_info)
	{
	
		KSMain.Instance.SetRouteinfo(route_info);
	}
	/// <summary>
	/// SetRouteStyle : A method to configure the type of path on Route.
	/// </summary>
	/// <param name="route_style">(int) <br>0 : solid, 1:dash.</br></param>
	public void SetRouteStyle(int route_style)
	{
		KSMain.Instance.SetRouteStyle(route_style);
	}
	/// <summary>
	/// onPoiSelectCallback:(Android) A method inspect if we can get POI information by clicking it or not. <br>This method is a delegateMethod. It means we cannot use ths method as we want.</br>
	/// </summary>
	/// <param name="info">Information for POI <br>
	/// category, poi_id, map_id, world_x, world_y, world_z, title, icon, extended_Attributes</br></param>
	public void OnSelectPoi(KSPOIInfo info)
	{
		KSAndroidPluginManager.GetInstance().OnSelectPoi_Event(info);
	}
	/// <summary>
	/// createMyIconImage : A method to create an image to use for an icon.
	/// </summary>
	/// <param name="uvStartPosX">(int)</param>
	/// <param name="uvStartPosY">(int)</param>
	/// <param name="uvEndPosX">(int)</param>
	/// <param name="uvEndPosY">(int)</param>
	/// <param name="texName">(String)</param>
	public void CreateMyIconImage(int uvStartPosX, int uvStartPosY, int uvEndPosX, int uvEndPosY, string texName)
	{
		KSMain.Instance.CreateMyIconImage( uvStartPosX, uvStartPosY, uvEndPosX, uvEndPosY, texName);
	}
	/// <summary>
	/// onMyPositionMarkerCallback:(Android) A method inspect if we can get an information of the current POI by clicking the marker or not. <br>This method is a delegateMethod. It means we cannot use ths method as we want.</br>
	/// </summary>
	public void OnSelectMyPosition_Event()
	{
		// Skipped in the editor for the same reason as OnLoadStart. OnSelectPoi, OnTouchInfo and
		// getCameraState have no such check and call the plugin on every platform.
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			return;
		}
		
		KSAndroidPluginManager.GetInstance().OnSelectMyPosition_Event();
	}
	/// <summary>
	/// onTouchInfoCallback:(Android) A method inspect if we can check that a user touches & moves the map or touches a POI on the map or not. <br>This method is a delegateMethod. It means we cannot use ths method as we want.</br>
	/// </summary>
	public void OnTouchInfo(int iUp, TochInfo info)
	{
		KSAndroidPluginManager.GetInstance().OnTouchInfo(iUp, info);
	}
	/// <summary>
	/// CleanRoutingPath : A method to remove the current Route path and icons related to it.
	/// </summary>
	public void CleanRoutingPath()
	{
		KSPassRouteSystem.Instance.Clear();
	}
	/// <summary>
	/// ShowRoute : A method to show or hide the current Route path.
	/// </summary>
	/// <param name="visibility">(boolean)<br>
	/// <li>True : To show  Route</li>
	/// <li>False : To hide Route</li></br></param>
	public void ShowRoute(bool visibility)
	{
		KSPassRouteSystem.Instance.SetShow(visibility);
	}
	/// <summary>
	/// getCameraState:(Android) A method to get camera status(Pitch, Yaw, Zoom value)
	/// </summary>
	public void getCameraState()
	{
		// Reads pitch, yaw and zoom at one moment and sends them to the host together in a single
		// event.
		float pitchValue = KSTouchControl.Instance.GetPitchValue();
		float yawValue = KSTouchControl.Instance.GetYawValue();
		float zoomValue = KSTouchControl.Instance.GetCameraZoom();
		KSAndroidPluginManager.GetInstance().getCameraState_Event(pitchValue, yawValue, zoomValue);
	}

	/// <summary>
	/// Forwards a user-defined POI. The four uv values are pixel bounds within texname; the editor
	/// sample uses 21, 11 to 77, 90 in "MyIconAtlas.png".
	/// </summary>
	public void addDynamicPoi(string id, float pos_x, float pos_y, float pos_z, int uvStartPosX, int uvStartPosY, int uvEndPosX, int uvEndPosY, string texname, string type, string text)
	{
		KSMain.Instance.addDynamicPoi(id, pos_x, pos_y, pos_z, uvStartPosX, uvStartPosY, uvEndPosX, uvEndPosY, texname, type, text);
	}
	
	public void setTextDynamicPOI(string id, string text)
	{
		KSMain.Instance.setTextDynamicPOI(id, text);
	}
	
	public void setColorTextDynamicPOI(string id, string txcolor)
	{
		KSMain.Instance.setColorTextDynamicPOI(id, txcolor);
	}
	
	public void showDynamicPoi(bool show, string poi_id)
	{
		KSMain.Instance.showDynamicPoi(show, poi_id);		
	}
	
	/// <summary>
	/// Takes a POI id string. The editor sample passes a single id, "0", with the anchor "bottom".
	/// </summary>
	public void setDynamicPoiAnchor(string poi_ids, string anchor)
	{
		KSMain.Instance.setDynamicPoiAnchor(poi_ids, anchor);
	}
	
	public void setPositionDynamicPoi(string id, float pos_x, float pos_y, float pos_z)
	{
		KSMain.Instance.setPositionDynamicPoi(id, pos_x, pos_y, pos_z);
	}
	
	public void setTypeDynamicPoi(string id, string type)
	{
		KSMain.Instance.setTypeDynamicPoi(id, type);
	}
	public void releaseDynamicPoi(string id)
	{
		KSMain.Instance.releaseDynamicPoi(id);
	}

	public void setTypePoi(string id, string type)
	{
		KSMain.Instance.setTypePoi(id, type);
	}
	/// <summary>
	/// Forwards the initial camera values to KSTouchControl in one call.
	/// </summary>
	public void setInitCameraParam( float angle, float rot, float zoom, float zoom_min, float zoom_max)
	{
		KSTouchControl.Instance.setInitCameraParam( angle, rot, zoom, zoom_min, zoom_max);
	}

	public void setUXText(string ux_id, string ux_text)
	{
		UXEditorManager.Instance.setUXText(ux_id, ux_text );
	}

	/// <summary>
	/// ux_id may hold several ids separated by commas, as the editor sample passes four pad ids in
	/// one string.
	/// </summary>
	public void showUXByID(bool visibility, string ux_id)
	{
		UXEditorManager.Instance.showUXByID(visibility, ux_id);
	}

	#endregion

}
