/*
 * Connects an Android host activity to the Unity map viewer in both directions. Inbound, the host
 * sets a command type and then sends a JSON payload, and the pair is queued as one cMessage. Each
 * frame, Update takes the oldest queued command, asks CheckMessage whether the subsystems it needs
 * are ready, and if so runs it through DoMessage together with every other queued command of the
 * same type. DoMessage parses the payload and forwards the values to KSCommonAPI and other
 * singletons. Outbound, the *_Event methods package results or UI events and call named Java
 * methods on the current activity; in the Windows editor they skip that call.
 */
using System;

using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
/// <summary>
/// As a MonoBehaviour, Unity calls Awake first, then Start, then Update once per frame. Command
/// execution therefore happens only on the frame loop, never inside the Send methods.
/// </summary>
public class KSAndroidPluginManager : MonoBehaviour
{	
	/// <summary>
	/// One queued host command. timeid comes from a counter that rises on every enqueue, so it
	/// records send order. Update sorts each batch by timeid before running it.
	/// </summary>
	public class cMessage
	{
		public string messageType;
		public string message;
		public int timeid;
	}
	
	/// <summary>
	/// These hold the most recently parsed payload. Each command that uses one overwrites it, so
	/// they reflect only the last message of that kind.
	/// </summary>
	public KSCommandRouteInfo m_routeInfo = null;
	public KSCommandLoadAppFiles m_loadAppFiles = null;
	
	/// <summary>
	/// Holds the type given to SendMapViewerMessageType and is reused for every later
	/// SendMapViewerMessage until changed. It is null until the first type call, and CheckMessage
	/// calls Equals on the type, so the type call must come first.
	/// </summary>
	public	string							m_messageType;
	public  KSCommandMessage				m_message = null;
	public  KSCommandMessageExt				m_messageExt = null;
	/// <summary>
	/// One buffer is shared by getPoiInfo_Event and OnSelectPoi_Event. Each clears it before
	/// filling, so only one result is in it at a time.
	/// </summary>
	public  KSJSONPOIList     				jsonPOIListVal = new KSJSONPOIList();
    public	KSCommonCategoryList			jsonCategoryVal = new KSCommonCategoryList();
	public	string							strLog = "Westwood Forever Unity3D Android Plugin Sample";
	/// <summary>
	/// Assigned only in GetInstance. Awake does not set it.
	/// </summary>
	static	private KSAndroidPluginManager	_instance;
	/// <summary>
	/// Set in Awake from UnityPlayer.currentActivity when not running in the Windows editor. All
	/// callbacks call Java methods on this object.
	/// </summary>
	AndroidJavaObject 						curActivity;
	AndroidJavaClass 						firstPluginJc;
	
	/// <summary>
	/// Holds one batch during Update: a ready message plus the queued messages of the same type. It
	/// is cleared after each batch runs.
	/// </summary>
	private List<cMessage>					m_ListActionMsg = new List<cMessage>();
	/// <summary>
	/// These hold the payloads of commands that use their own JSON shape instead of the generic
	/// Param1..Param4 message.
	/// </summary>
	public	KSLoadingMapByPositionInfo 		m_KSLoadingMapByPositionInfo ;
	public	KSLoadMyPositionInfo  			m_KSLoadMyPositionInfo;
	public	KSDynamicPoiInfo  				m_KSDynamicPoiInfo;
	
	public	KSInitCameraParamInfo  			m_KSInitCameraParamInfo;

	/// <summary>
	/// Lazily creates a new GameObject carrying this component the first time it is called while
	/// _instance is null. Later calls return the same component.
	/// </summary>
	public static KSAndroidPluginManager GetInstance()
	{
		if(_instance == null)
        {
			KSUtilAPI.Log("KSAndroidPluginManager 01");
			_instance = new GameObject("KSAndroidPluginManager").AddComponent<KSAndroidPluginManager>();
			KSUtilAPI.Log("KSAndroidPluginManager 02");
        }

		return _instance;
	}
	
	/// <summary>
	/// In the Windows editor no Java bridge exists. Awake seeds the static queue with three no-op
	/// test commands and returns before touching AndroidJavaClass.
	/// </summary>
	void Awake()
	{
		// The three inserts take timeids 0, 1 and 2 from m_timeid_count, whose initializer has
		// already run. All are type testfunc, so Update runs them as one batch in the first frame.
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			cMessage Msg = new cMessage();
			Msg.messageType = "testfunc";
			Msg.message = "0";
			Msg.timeid = m_timeid_count++;
			m_MsgQueue.Insert(0, Msg);
			Msg = new cMessage();
			Msg.messageType = "testfunc";
			Msg.message = "0";
			Msg.timeid = m_timeid_count++;
			m_MsgQueue.Insert(0, Msg);
			Msg = new cMessage();
			Msg.messageType = "testfunc";
			Msg.message = "0";
			Msg.timeid = m_timeid_count++;
			m_MsgQueue.Insert(0, Msg);
		}
		KSUtilAPI.Log("KSAndroidPluginManager Awake 01");
		// Everything below needs the Android runtime, so the editor stops here.
		if(Application.platform == RuntimePlatform.WindowsEditor)
			return;

		// curActivity is the target of every outbound call, so callbacks depend on this line
		// having run.
		AndroidJavaClass unityPlayerJc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		curActivity = unityPlayerJc.GetStatic<AndroidJavaObject>("currentActivity");
		KSUtilAPI.Log("KSAndroidPluginManager Awake 02");
    }
	/// <summary>
	/// Only stores the type. Nothing is queued until SendMapViewerMessage supplies the payload.
	/// </summary>
	public	void	SendMapViewerMessageType( string messageType )
	{
		m_messageType = messageType;

	}
	
	/// <summary>
	/// Both queues are static, so they are shared by every instance and outlive any one component.
	/// m_MsgQueue keeps the newest message at index 0. m_MsgQueueProcess is the per-frame snapshot
	/// that Update walks.
	/// </summary>
	private static List<cMessage> m_MsgQueue = new List<cMessage>();
	private static List<cMessage> m_MsgQueueProcess = new List<cMessage>();
	/// <summary>
	/// Pairs the payload with the type stored by the last SendMapViewerMessageType call and queues
	/// it. Nothing runs here; execution waits for Update on a later frame.
	/// </summary>
	public  void	SendMapViewerMessage( string message )
	{
		KSUtilAPI.Log("Send MessageType : " + m_messageType);
		KSUtilAPI.Log("Send Message : " + message);
		cMessage Msg = new cMessage();
		Msg.messageType = m_messageType;
		Msg.message = message;
		Msg.timeid = m_timeid_count++;
		// Inserting at index 0 keeps the newest first and the oldest last. Update walks from the
		// end so the oldest is considered first.
		m_MsgQueue.Insert(0,Msg);
		
	}
	
	/// <summary>
	/// Readiness gate for one message: false leaves it queued for a later frame, true lets Update
	/// run it now. It does not parse the payload, so bad JSON still passes here. Types with an
	/// empty branch, and types not listed at all, reach the final return true.
	/// </summary>
	public bool		CheckMessage(cMessage Msg)
	{
		KSUtilAPI.Log("Check MessageType : " + Msg.messageType);
		KSUtilAPI.Log("Check Message : " + Msg.message);
		
		// Empty branches mark types with no precondition. They, and unlisted types, are always
		// ready.
		if (Msg.messageType.Equals("setMapDataPath"))
		{
		}else
		if(Msg.messageType.Equals("testfunc"))
		{
		}else
		if(Msg.messageType.Equals("setProjectId"))
		{
		}else
		if(Msg.messageType.Equals("setZoomRange"))
		{
			// Camera and route commands wait until KSMain reports the scene has finished loading.
			if (KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setZoomRange false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("loadMap"))
		{
			// Map loading needs both the map data path and the app file lists. loadAppFiles sets
			// the latter in DoMessage, so a loadMap sent before loadAppFiles waits in the queue.
			if(KSMain.Instance.IsMapDataPath() == false)
			{
				KSUtilAPI.Log("DoMessage : loadMap false");
				return false;
			}
			if(KSMain.Instance.IsLoadAppFiles() == false)
			{
				KSUtilAPI.Log("DoMessage : loadMap false");
				return false;
			}
			// If initial camera parameters are not set yet, a queued setInitCameraParam is run
			// directly so it takes effect before this load. If none is found, the method still
			// falls through to return true and the load proceeds.
			if(KSTouchControl.Instance.GetIsInitCameraParam()==false)
			{
				// The bound Count - 1 leaves out the last entry, which is the oldest queued
				// message. For a queue of 3, indices 0 and 1 are scanned.
				for(int i=0;i<(m_MsgQueue.Count -1);i++)
				{
					cMessage ElemMsg = m_MsgQueue[i];
					if (ElemMsg.messageType.Equals("setInitCameraParam"))
					{
						// This runs the setInitCameraParam message but does not remove it from
						// m_MsgQueue. It stays queued and is handled again in its own turn.
						DoMessage(ElemMsg);
						return true;
					}				
				}
			}
		}else
		if(Msg.messageType.Equals("loadMapWithPoiId"))
		{
			// Unlike loadMap and loadMapByPosition, this load only checks the path and app files
			// and does not look for a queued camera setup.
			if(KSMain.Instance.IsMapDataPath() == false)
			{
				KSUtilAPI.Log("DoMessage : loadMapWithPoiId false");
				return false;
			}
			if(KSMain.Instance.IsLoadAppFiles() == false)
			{
				KSUtilAPI.Log("DoMessage : loadMapByPosition false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("loadMapByPosition"))
		{
			if(KSMain.Instance.IsMapDataPath() == false)
			{
				KSUtilAPI.Log("DoMessage : loadMapByPosition false");
				return false;
			}
			if(KSMain.Instance.IsLoadAppFiles() == false)
			{
				KSUtilAPI.Log("DoMessage : loadMapByPosition false");
				return false;
			}
			if(KSTouchControl.Instance.GetIsInitCameraParam()==false)
			{
				for(int i=0;i<(m_MsgQueue.Count -1);i++)
				{
					cMessage ElemMsg = m_MsgQueue[i];
					if (ElemMsg.messageType.Equals("setInitCameraParam"))
					{
						DoMessage(ElemMsg);
						return true;
					}				
				}
			}
		}else
		if(Msg.messageType.Equals("getCurrentMapId"))
		{
			// Waits only for the scene; no log line is written when it is not ready.
			if (KSMain.Instance.IsCompleteLoadScene() == false)
				return false;
		}else
		if(Msg.messageType.Equals("initializeMap"))
		{
			if(KSMain.Instance.IsMapDataPath() == false)
			{
				KSUtilAPI.Log("DoMessage : initializeMap false");
				return false;
			}
			if(KSMain.Instance.IsLoadAppFiles() == false)
			{
				KSUtilAPI.Log("DoMessage : initializeMap false");
				return false;
			}
			
		}else
		if(Msg.messageType.Equals("setBackgroundColor"))
		{
		}else
		if(Msg.messageType.Equals("setCameraMode"))
		{
		}else
		if(Msg.messageType.Equals("setCameraAngle"))
		{
			if (KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setCameraAngle false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setCameraRotation"))
		{
			if (KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setCameraRotation false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setCameraZoom"))
		{
			if (KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setCameraZoom false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("moveMap"))
		{
			if (KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : moveMap false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("showMyPosition"))
		{
			// Position commands wait until the my-position icon has been built, not merely the
			// scene.
			if (KSMyIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : showMyPosition false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("showMyPositionBalloon"))
		{
		}else
		if(Msg.messageType.Equals("setMyPosition"))
		{
			if (KSMyIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setMyPosition false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setMyPositionAnchor"))
		{
			if (KSMyIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setMyPositionAnchor false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("showMapUI"))
		{
		}else
		if(Msg.messageType.Equals("setShowUX"))
		{
		}else
		if(Msg.messageType.Equals("getPoiInfo"))
		{
			// POI queries and display commands wait until the POI icon set reports it is built.
			if (KSPOIIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : getPoiInfo false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("getCategoryInfo"))
		{
			// Category queries wait on the category table being built, not on the POI icons.
			if (KSTableCategory.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : getCategoryInfo false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setMyPositionIcon"))
		{
		}else
		if(Msg.messageType.Equals("addUserObject"))
		{
		}else
		if(Msg.messageType.Equals("setPoiInfo"))
		{
			if (KSPOIIcon.Instance.IsBuild() == false)
			{
				return false;
			}
		}else
		if(Msg.messageType.Equals("showPoiByCategory"))
		{
			if (KSPOIIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : showPoiByCategory false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("showPoiById"))
		{
			if (KSPOIIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : showPoiById false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("showAllPoi"))
		{
			if (KSPOIIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : showAllPoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setPoiEffect"))
		{
		}else
		if(Msg.messageType.Equals("showPoiProperty"))
		{
		}else
		if(Msg.messageType.Equals("addDynamicPOI"))
		{
		}else
		if(Msg.messageType.Equals("showRoute"))
		{
			if (KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : showRoute false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("cleanRoutingPath"))
		{
			if (KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : cleanRoutingPath false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("addRoutingPath"))
		{
			if (KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : addRoutingPath false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("showBeacon"))
		{
			if (KSBeaconIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : showBeacon false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setRouteStyle"))
		{
		}else
		if(Msg.messageType.Equals("showCategory"))
		{
		}else
		if(Msg.messageType.Equals("loadAppFiles"))
		{
		}else
		if(Msg.messageType.Equals("showAllPOI"))
		{
			if (KSPOIIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : showAllPOI false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("speedzoom"))
		{
		}else
		if(Msg.messageType.Equals("speedpitchyaw"))
		{
		}else
		if(Msg.messageType.Equals("setDebugMode"))
		{
			// Debug mode has no precondition, so it can switch logging at any point in the startup
			// order.
			KSUtilAPI.Log("DoMessage : setDebugMode true");
		}else
		if(Msg.messageType.Equals("loadUX"))
		{
			KSUtilAPI.Log("DoMessage loadUX");
			// loadUX needs the same two setup steps as map loading.
			if(KSMain.Instance.IsMapDataPath() == false)
			{
				KSUtilAPI.Log("DoMessage : loadUX false");
				return false;
			}
			if(KSMain.Instance.IsLoadAppFiles() == false)
			{
				KSUtilAPI.Log("DoMessage : loadUX false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setUXText"))
		{
			KSUtilAPI.Log("DoMessage setUXText");
			// UX text and visibility commands wait until KSMain reports the UX has been loaded.
			if(KSMain.Instance.IsLoadUX() == false)
			{
				KSUtilAPI.Log("DoMessage : setUXText false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("showUXById"))
		{
			KSUtilAPI.Log("DoMessage showUXById");
			if(KSMain.Instance.IsLoadUX() == false)
			{
				KSUtilAPI.Log("DoMessage : showUXById false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("loadMyPosition"))
		{
			KSUtilAPI.Log("DoMessage loadMyPosition");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : loadMyPosition false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("addDynamicPoi"))
		{
			KSUtilAPI.Log("DoMessage addDynamicPoi");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : addDynamicPoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("showDynamicPoi"))
		{
			KSUtilAPI.Log("DoMessage showDynamicPoi");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : showDynamicPoi false");
				return false;
			}
			// Dynamic POI commands, except addDynamicPoi, need both a loaded scene and a built
			// dynamic POI set. addDynamicPoi needs only the scene.
			if(KSDynamicPOI.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : showDynamicPoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setDynamicPoiAnchor"))
		{
			KSUtilAPI.Log("DoMessage setDynamicPoiAnchor");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setDynamicPoiAnchor false");
				return false;
			}
			if(KSDynamicPOI.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setDynamicPoiAnchor false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setPositionDynamicPoi"))
		{
			KSUtilAPI.Log("DoMessage setPositionDynamicPoi");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setPositionDynamicPoi false");
				return false;
			}
			if(KSDynamicPOI.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setPositionDynamicPoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setTypeDynamicPoi"))
		{
			KSUtilAPI.Log("DoMessage setTypeDynamicPoi");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setTextDynamicPoi false");
				return false;
			}
			if(KSDynamicPOI.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setTypeDynamicPoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setTextDynamicPoi"))
		{
			KSUtilAPI.Log("DoMessage setTextDynamicPoi");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setTextDynamicPoi false");
				return false;
			}
			if(KSDynamicPOI.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setTextDynamicPoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setColorTextDynamicPoi"))
		{
			KSUtilAPI.Log("DoMessage setColorTextDynamicPoi");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : setColorTextDynamicPoi false");
				return false;
			}
			if(KSDynamicPOI.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setColorTextDynamicPoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("releaseDynamicPoi"))
		{
			KSUtilAPI.Log("DoMessage releaseDynamicPoi");
			if(KSMain.Instance.IsCompleteLoadScene() == false)
			{
				KSUtilAPI.Log("DoMessage : releaseDynamicPoi false");
				return false;
			}
			if(KSDynamicPOI.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : releaseDynamicPoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setTypePoi"))
		{
			KSUtilAPI.Log("DoMessage setTypePoi");
			if(KSPOIIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setTypePoi false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("getCameraState"))
		{
			KSUtilAPI.Log("DoMessage getCameraState");
		}
		else
		if(Msg.messageType.Equals("setColorTextPoi"))
		{
			KSUtilAPI.Log("DoMessage setTypePoi");
			if(KSPOIIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setTypePoi false");
				return false;
			}
		}
		else
		if(Msg.messageType.Equals("setMyPositionType"))
		{
			if (KSMyIcon.Instance.IsBuild() == false)
			{
				KSUtilAPI.Log("DoMessage : setMyPositionType false");
				return false;
			}
		}else
		if(Msg.messageType.Equals("setInitCameraParam"))
		{
			KSUtilAPI.Log("DoMessage setInitCameraParam");
		}
		
		
		// Any type not matched above counts as ready. DoMessage also has no branch for it, so it
		// is removed without effect.
		return true;
	}
	/// <summary>
	/// Runs one command. It picks the branch by exact, case-sensitive type string, so showAllPoi
	/// and showAllPOI are separate branches. It parses the payload, converts fields, and calls into
	/// KSCommonAPI. Most branches wrap conversion and the call in try/catch and only log failures.
	/// JsonReader.Deserialize sits outside those try blocks, so a parse error leaves this method.
	/// Update ignores the return value; the message is removed from the queue either way.
	/// </summary>
	public	bool	DoMessage(cMessage Msg)
	{
		KSUtilAPI.Log("Do MessageType : " + Msg.messageType);
		KSUtilAPI.Log("Do Message : " + Msg.message);

		if(Msg.messageType.Equals("setMapDataPath"))
		{
			string remsg1 = Msg.message.Replace("\\", "/");
			KSUtilAPI.Log("ReMessage : " + remsg1);
			
			string remsg2 = remsg1.Replace("//", "/");
			KSUtilAPI.Log("ReMessage2 : " + remsg2);
			// Param1 carries the path. The same object is reused by every later generic command.
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(remsg2);
			KSUtilAPI.Log("ReMessage m_messageExt : " + m_messageExt);
			KSCommonAPI.Instance.SetMapDataPath( m_messageExt.Param1 );
		}else
		if(Msg.messageType.Equals("setProjectId"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("project_id : " + m_messageExt.Param1);
		}else
		if(Msg.messageType.Equals("setZoomRange"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				float zoom_min = (float)System.Convert.ToDouble(m_messageExt.Param1);
				float zoom_max = (float)System.Convert.ToDouble(m_messageExt.Param2);
				
				KSCommonAPI.Instance.SetZoomRange( zoom_min, zoom_max);
			}
			catch
			{
				KSUtilAPI.LogError("error setZoomRange : " + Msg.message);
			}
			
			// These logs run whether or not the conversion succeeded, since they sit after the
			// try/catch.
			KSUtilAPI.Log("zoom_min : " + m_messageExt.Param1);
			KSUtilAPI.Log("zoom_max : " + m_messageExt.Param2);
		}else
		if(Msg.messageType.Equals("loadMap"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			
			KSUtilAPI.Log("loadMap : " + m_messageExt.Param1);
			try
			{
				// Param2 is a 0/1 flag. Only the value 1 means true; for example 0 or 2 gives
				// false, and non-numeric text throws.
				int nIsUseCur = System.Convert.ToInt32(m_messageExt.Param2);
				
				bool IsUseCur = nIsUseCur == 1?true:false;
				KSCommonAPI.Instance.LoadMap( m_messageExt.Param1, IsUseCur );
			}
			catch
			{
				KSUtilAPI.LogError("error loadMap : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("loadMapWithPoiId"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSCommonAPI.Instance.LoadMapWithPOIID( m_messageExt.Param1 );

		}else
		if(Msg.messageType.Equals("loadMapByPosition"))
		{
			// This command uses its own payload type with named fields instead of Param1..Param4.
			m_KSLoadingMapByPositionInfo = JsonReader.Deserialize<KSLoadingMapByPositionInfo>(Msg.message);
			KSUtilAPI.Log("loadMap :01 " + m_KSLoadingMapByPositionInfo.map_id);
			try
			{
				float pos_x = (float)System.Convert.ToDouble(m_KSLoadingMapByPositionInfo.pos_x);
				float pos_y = (float)System.Convert.ToDouble(m_KSLoadingMapByPositionInfo.pos_y);
				float pos_z = (float)System.Convert.ToDouble(m_KSLoadingMapByPositionInfo.pos_z);
				// use_current_cam follows the same rule as the other flags: only 1 selects the
				// current camera.
				int nIsUseCur = System.Convert.ToInt32(m_KSLoadingMapByPositionInfo.use_current_cam);
				
				bool IsUseCur = nIsUseCur == 1?true:false;
				
				KSCommonAPI.Instance.LoadMapWithCoordinate( m_KSLoadingMapByPositionInfo.map_id,
															pos_x,pos_y,pos_z,IsUseCur);
			}
			catch
			{
				KSUtilAPI.LogError("error loadMapByPosition : " + Msg.message);
			}
			KSUtilAPI.Log("loadMap :02 ");
		}else
		if(Msg.messageType.Equals("getCurrentMapId"))
		{
			// The map id is not returned here. KSCommonAPI is expected to answer, and
			// getCurrentMapId_Event is the method that passes an id to the host.
			KSUtilAPI.Log("DoMessage getCurrentMapId : " + KSMain.Instance.IsCompleteLoadScene());
			KSCommonAPI.Instance.GetCurrentMapID();
		}else
		if(Msg.messageType.Equals("initializeMap"))
		{
			// No payload is read; the command carries no parameters.
			KSCommonAPI.Instance.InitializeMap();

		}else
		if(Msg.messageType.Equals("setBackgroundColor"))
		{
			// Param1 is handed over unconverted, so its format is whatever SetBackgroundColor
			// accepts.
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				KSCommonAPI.Instance.SetBackgroundColor( m_messageExt.Param1 );
			}
			catch
			{
				KSUtilAPI.LogError("error setBackgroundColor : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setCameraMode"))
		{
		}else
		if(Msg.messageType.Equals("setCameraAngle"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				// ToSingle converts straight to float, while most other branches convert to double
				// and cast. Both honour the current culture.
				float camera_angle = System.Convert.ToSingle(m_messageExt.Param1);
				
				KSCommonAPI.Instance.SetCameraAngle( camera_angle );
			}
			catch
			{
				KSUtilAPI.LogError("error setCameraAngle : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setCameraRotation"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				float camera_rotation = System.Convert.ToSingle(m_messageExt.Param1);
				
				KSCommonAPI.Instance.SetCameraRotation( camera_rotation );
			}
			catch
			{
				KSUtilAPI.LogError("error setCameraRotation : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setCameraZoom"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				float camera_zoom = (float)System.Convert.ToDouble(m_messageExt.Param1);
				
				KSCommonAPI.Instance.SetCameraZoom( camera_zoom );
			}
			catch
			{
				KSUtilAPI.LogError("error setCameraZoom : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("moveMap"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				// Param1..Param3 are the x, y and z coordinates in that order.
				float pos_x = (float)System.Convert.ToDouble(m_messageExt.Param1);
				float pos_y = (float)System.Convert.ToDouble(m_messageExt.Param2);
				float pos_z = (float)System.Convert.ToDouble(m_messageExt.Param3);
				
				KSCommonAPI.Instance.MoveMap( pos_x, pos_y, pos_z );
			}
			catch
			{
				KSUtilAPI.LogError("error moveMap : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("showMyPosition"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				KSUtilAPI.Log("TT showMyPosition : " + m_messageExt.Param1);
				// Param1 is the 0/1 visibility flag; its raw and converted values are both logged.
				int nshow = System.Convert.ToInt32(m_messageExt.Param1);
				bool bshow = nshow == 1?true:false;
				KSUtilAPI.Log("TT showMyPosition 02: " + bshow);
				
				KSCommonAPI.Instance.ShowMyPosition( bshow );
			}
			catch
			{
				KSUtilAPI.LogError("error showMyPosition : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("showMyPositionBalloon"))
		{
			// The payload is parsed into m_messageExt but not used further in this branch.
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
		}else
		if(Msg.messageType.Equals("setMyPosition"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				float pos_x = (float)System.Convert.ToDouble(m_messageExt.Param1);
				float pos_y = (float)System.Convert.ToDouble(m_messageExt.Param2);
				float pos_z = (float)System.Convert.ToDouble(m_messageExt.Param3);
				
				KSCommonAPI.Instance.SetMyPosition( pos_x, pos_y, pos_z );
			}
			catch
			{
				KSUtilAPI.LogError("error setMyPosition : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setMyPositionAnchor"))
		{
			// The anchor value in Param1 is passed through as given.
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setMyPositionAnchor msg : " + Msg.message);

			try
			{
				KSCommonAPI.Instance.setMyPositionAnchor(m_messageExt.Param1);
			}
			catch
			{
				KSUtilAPI.LogError("error setMyPositionAnchor : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("showMapUI"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				int nshow = System.Convert.ToInt32(m_messageExt.Param1);
				bool bshow = nshow == 1?true:false;
				
				KSCommonAPI.Instance.ShowMapUI( bshow );
			}
			catch
			{
				KSUtilAPI.LogError("error showMapUI : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setShowUX"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			// Param1 names the UX element and Param2 is its 0/1 visibility flag.
			string name = m_messageExt.Param1;
			try
			{
				int nshow = System.Convert.ToInt32(m_messageExt.Param2);
			
				bool bshow = nshow == 1?true:false;
			
				KSCommonAPI.Instance.SetShowUX( name, bshow );
			}
			catch
			{
				KSUtilAPI.LogError("error setShowUX : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("getPoiInfo"))
		{
			KSUtilAPI.Log("DoMessage getPoiInfo ");
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);

			// Param1 and Param2 are forwarded unchanged as the two filters. getPoiInfo_Event takes
			// a category and a map id filter in that order.
			KSCommonAPI.Instance.GetPoiInfo( m_messageExt.Param1, m_messageExt.Param2 );
		}else
		if(Msg.messageType.Equals("getCategoryInfo"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);

			// The payload is parsed but the call takes no arguments.
			KSCommonAPI.Instance.GetCategoryInfo();
		}else
		if(Msg.messageType.Equals("setMyPositionIcon"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
		}else
		if(Msg.messageType.Equals("addUserObject"))
		{
		}else
		if(Msg.messageType.Equals("setPoiInfo"))
		{
			// Returns false without doing anything when POI icons are not built. The message has
			// already passed CheckMessage, and Update removes it regardless of this result.
			if (KSPOIIcon.Instance.IsBuild() == false)
			{
				return false;
			}
		}else
		if(Msg.messageType.Equals("showPoiByCategory"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				// Param1 is the visibility flag, Param2 the category id and Param3 the map id, as
				// the logs below record.
				int nview = System.Convert.ToInt32(m_messageExt.Param1);
				bool bview = nview == 1?true:false;
			
				KSUtilAPI.Log("showPoi category id : " + m_messageExt.Param2);
				KSUtilAPI.Log("showPoi map id : " + m_messageExt.Param3);
				KSCommonAPI.Instance.showPoiByCategory( bview, m_messageExt.Param2, m_messageExt.Param3 );
			}
			catch
			{
				KSUtilAPI.LogError("error showPoiByCategory : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("showPoiById"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				// Param1 is the visibility flag and Param2 the POI id.
				int nview = System.Convert.ToInt32(m_messageExt.Param1);
				bool bview = nview == 1?true:false;
			
				KSUtilAPI.Log("showPoi category ById  : " + m_messageExt.Param2);
				KSCommonAPI.Instance.showPoiById( bview, m_messageExt.Param2 );
			}
			catch
			{
				KSUtilAPI.LogError("error showPoiById : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("showAllPoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				int nview = System.Convert.ToInt32(m_messageExt.Param1);
				bool bview = nview == 1?true:false;
			
				KSCommonAPI.Instance.ShowAllPoi( bview );
			}
			catch
			{
				KSUtilAPI.LogError("error showAllPoi : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setPoiEffect"))
		{
		}else
		if(Msg.messageType.Equals("showPoiProperty"))
		{
		}else
		if(Msg.messageType.Equals("addDynamicPOI"))
		{
		}else
		if(Msg.messageType.Equals("showRoute"))
		{
			KSUtilAPI.Log("DoMessage showRoute 001");
			// Param1 is the only field read: 1 shows the route, anything else hides it.
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				int  nview = System.Convert.ToInt32(m_messageExt.Param1);
				bool bview = nview == 1?true:false;
				KSCommonAPI.Instance.ShowRoute( bview );
				KSUtilAPI.Log("DoMessage showRoute 002");
			}
			catch
			{
				KSUtilAPI.LogError("error showRoute : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("cleanRoutingPath"))
		{
			// Takes no payload and clears the path KSPassRouteSystem has built from earlier
			// addRoutingPath commands.
			KSCommonAPI.Instance.CleanRoutingPath();
		}else
		if(Msg.messageType.Equals("addRoutingPath"))
		{	
			KSUtilAPI.Log("DoMessage addRoutingPath 001");
			
			KSUtilAPI.Log("DoMessage addRoutingPath 002");
			// Route payloads carry a body with styling values and a NodeList of positions.
			m_routeInfo = JsonReader.Deserialize<KSCommandRouteInfo>(Msg.message);
			KSUtilAPI.Log("DoMessage addRoutingPath 003");
			
			try
			{
				KSRouteBodyInfo bodyInfo = m_routeInfo.body;
				// Shadow offsets and arrow sizes are converted once and reused for every node.
				float shadow_off_x =(float)System.Convert.ToDouble(bodyInfo.shadowoffx);
				float shadow_off_y =(float)System.Convert.ToDouble(bodyInfo.shadowoffy);
				float shadow_off_z =(float)System.Convert.ToDouble(bodyInfo.shadowoffz);
				
				
				
				float arrow_size_width  =(float)System.Convert.ToDouble(bodyInfo.arrowsizewidth);
				float arrow_size_height =(float)System.Convert.ToDouble(bodyInfo.arrowsizeheight);
				
				KSUtilAPI.Log("DoMessage addRoutingPath shadow_off_x = " + shadow_off_x + 
						" y = " + shadow_off_y +
						" z = " + shadow_off_z );
				KSUtilAPI.Log("DoMessage addRoutingPath shadow color" + bodyInfo.shadowColor);  
				KSUtilAPI.Log("DoMessage addRoutingPath 003");
				
				KSUtilAPI.Log("DoMessage addRoutingPath 004");
				 
				// i counts nodes so only the first one is flagged, marking the start of a new path
				// in KSPassRouteSystem.
				int i=0;
				bool IsFirst=false;
				foreach( KSRouteNodeInfo elem in bodyInfo.NodeList )
				{
					IsFirst = false;
					float pos_x = (float)System.Convert.ToDouble(elem.PosX);
					float pos_y = (float)System.Convert.ToDouble(elem.PosY);
					float pos_z = (float)System.Convert.ToDouble(elem.PosZ);

					if(i==0)
					{
						IsFirst = true;
					}
					
					// Each node is added immediately. If a later node fails conversion, the catch
					// logs the error but nodes already added stay in the route system. LineWidth
					// is converted again on every iteration.
					KSPassRouteSystem.Instance.Add( IsFirst,
										  new Vector3( pos_x,pos_y,pos_z), 
										  (float)System.Convert.ToDouble(bodyInfo.LineWidth), 
										  bodyInfo.LinkColor,
											shadow_off_x,shadow_off_y,shadow_off_z,bodyInfo.shadowColor,
											arrow_size_width,arrow_size_height
										  );
					
					 
					i++;
					 
				}
				KSUtilAPI.Log("DoMessage addRoutingPath 003");
			}
			catch
			{
				KSUtilAPI.LogError("error addRoutingPath : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("showBeacon"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				int ndata = System.Convert.ToInt32(m_messageExt.Param1);
				KSUtilAPI.Log("showBeacon 01: " + ndata);
				bool bshow = ndata == 1?true:false;
				KSUtilAPI.Log("showBeacon 02: " + bshow);
				
				KSCommonAPI.Instance.ShowBeacon( bshow );
			}
			catch
			{
				KSUtilAPI.LogError("error showBeacon : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setRouteStyle"))
		{
		}else
		if(Msg.messageType.Equals("showCategory"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			
			try
			{
				int nview = System.Convert.ToInt32(m_messageExt.Param1);
				bool bview = nview == 1?true:false;
				KSCommonAPI.Instance.ShowCategory( bview, m_messageExt.Param2 );
			}
			catch
			{
				KSUtilAPI.LogError("error showCategory : " + Msg.message);
			}
		}
		else
		if(Msg.messageType.Equals("loadAppFiles"))
		{
			KSUtilAPI.Log("loadAppFiles msg : " + Msg.message);

			// Same slash normalization as setMapDataPath, applied to the raw text before parsing.
			string remsg1 = Msg.message.Replace("\\", "/");
			KSUtilAPI.Log("loadAppFiles Remsg2 : " + remsg1);
			
			string remsg2 = remsg1.Replace("//", "/");
			KSUtilAPI.Log("loadAppFiles Remsg3 : " + remsg2);

			m_loadAppFiles = JsonReader.Deserialize<KSCommandLoadAppFiles>(remsg2);
			KSUtilAPI.Log("ReMessage : " + remsg2);

			// Any scene path containing the substring null is skipped. That includes a real path
			// with null inside a longer name. Entries are appended to the existing workspace
			// lists; nothing clears those lists here.
			foreach(string elem in m_loadAppFiles.scenes)
			{
				if(elem.Contains("null"))
					continue;
				KSUtilAPI.Log("scenes Files : " + elem);
				KSCommonAPI.Instance.mPathWorkSpace.ListScenePath.Add(elem);
			}
			// UX paths follow the same filter and append rule as scene paths.
			foreach(string elem in m_loadAppFiles.ux)
			{
				if(elem.Contains("null"))
					continue;
				KSUtilAPI.Log("ux Files : " + elem);
				KSCommonAPI.Instance.mPathWorkSpace.ListUXPath.Add(elem);
			}
			KSUtilAPI.Log("poi msg : " + m_loadAppFiles.poi);
			KSUtilAPI.Log("ctg msg : " + m_loadAppFiles.ctg);
			KSUtilAPI.Log("beacon msg : " + m_loadAppFiles.beacon);			
			// The POI, category and beacon paths are plain assignments, so a later loadAppFiles
			// replaces them.
			KSCommonAPI.Instance.mPathWorkSpace.POIPath		= m_loadAppFiles.poi;
			KSCommonAPI.Instance.mPathWorkSpace.CategoryPath= m_loadAppFiles.ctg;
			KSCommonAPI.Instance.mPathWorkSpace.BeaconPath	= m_loadAppFiles.beacon;
			
			KSUtilAPI.Log("ReMessage Load 01");
			KSUtilAPI.Log("ReMessage Load 02");
			
			// OK이후에 활성화
			KSMain.Instance.SetIsLoadAppFiles(true);
		}else
		if(Msg.messageType.Equals("showAllPOI"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				int nview = System.Convert.ToInt32(m_messageExt.Param1);
				bool bview = nview == 1?true:false;
		
				KSCommonAPI.Instance.ShowAllPoi( bview );
			}
			catch
			{
				KSUtilAPI.LogError("error showAllPOI : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("speedzoom"))
		{
			// Param1 is the zoom speed as a float.
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				float Data = (float)System.Convert.ToDouble(m_messageExt.Param1);
				KSCommonAPI.Instance.SetSpeedZoom( Data );
			}
			catch
			{
				KSUtilAPI.LogError("error speedzoom : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("speedpitchyaw"))
		{
			// Param1 is the pitch/yaw speed as a float.
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				float Data = (float)System.Convert.ToDouble(m_messageExt.Param1);
				KSCommonAPI.Instance.SetSpeedPitchYaw( Data );
			}
			catch
			{
				KSUtilAPI.LogError("error speedpitchyaw : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setDebugMode"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setDebugMode msg : " + Msg.message);
			try
			{
				int nData = System.Convert.ToInt32(m_messageExt.Param1);
				bool bDebug = nData == 1?true:false;
		
				// The flag is static on KSUtilAPI, so it affects logging everywhere once this
				// runs.
				KSUtilAPI.s_bShowDebugMode = bDebug;
			}
			catch
			{
				KSUtilAPI.LogError("error setDebugMode : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("loadUX"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("loadUX msg : " + Msg.message);
		
			// No conversion or try block: Param1 is passed straight to LoadUX.
			KSCommonAPI.Instance.LoadUX( m_messageExt.Param1 );
					
		}else
		if(Msg.messageType.Equals("setUXText"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setUXText msg : " + Msg.message);
		
			// Param1 and Param2 are passed unchanged as the two arguments of setUXText.
			KSCommonAPI.Instance.setUXText( m_messageExt.Param1, m_messageExt.Param2 );
					
		}else
		if(Msg.messageType.Equals("showUXById"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("showUXById msg : " + Msg.message);
			try
			{
				// Param1 is the 0/1 visibility flag and Param2 the UX element id.
				int nView = System.Convert.ToInt32(m_messageExt.Param1);
				bool bView = nView == 1?true:false;
				KSCommonAPI.Instance.showUXByID( bView, m_messageExt.Param2 );
			}
			catch
			{
				KSUtilAPI.LogError("error showUXById : " + Msg.message);
			}
		}
		else
		if(Msg.messageType.Equals("loadMyPosition"))
		{
			m_KSLoadMyPositionInfo = JsonReader.Deserialize<KSLoadMyPositionInfo>(Msg.message);
			KSUtilAPI.Log("loadMyPosition :01");
			try
			{
				// Texture region corners are integers. A fractional string such as 1.5 makes
				// ToInt32 throw and is logged below.
				int uvStartPosX = System.Convert.ToInt32(m_KSLoadMyPositionInfo.uvStartPosX);
				int uvStartPosY = System.Convert.ToInt32(m_KSLoadMyPositionInfo.uvStartPosY);
				int uvEndPosX = System.Convert.ToInt32(m_KSLoadMyPositionInfo.uvEndPosX);
				int uvEndPosY = System.Convert.ToInt32(m_KSLoadMyPositionInfo.uvEndPosY);
				string texName = m_KSLoadMyPositionInfo.texName;
				KSCommonAPI.Instance.CreateMyIconImage(uvStartPosX,uvStartPosY,
														uvEndPosX,uvEndPosY,texName);
			
				KSUtilAPI.Log("loadMyPosition :02 ");
			}
			catch
			{
				KSUtilAPI.LogError("error loadMyPosition : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("addDynamicPoi"))
		{
			// addDynamicPoi has its own payload type combining id, position, texture region, a
			// type string and label text.
			m_KSDynamicPoiInfo = JsonReader.Deserialize<KSDynamicPoiInfo>(Msg.message);
			KSUtilAPI.Log("addDynamicPoi :01");
			try
			{
				string id = m_KSDynamicPoiInfo.ID;
				float pos_x = (float)System.Convert.ToDouble(m_KSDynamicPoiInfo.pos_x);
				float pos_y = (float)System.Convert.ToDouble(m_KSDynamicPoiInfo.pos_y);
				float pos_z = (float)System.Convert.ToDouble(m_KSDynamicPoiInfo.pos_z);
				int uvStartPosX = System.Convert.ToInt32(m_KSDynamicPoiInfo.uvStartPosX);
				int uvStartPosY = System.Convert.ToInt32(m_KSDynamicPoiInfo.uvStartPosY);
				int uvEndPosX = System.Convert.ToInt32(m_KSDynamicPoiInfo.uvEndPosX);
				int uvEndPosY = System.Convert.ToInt32(m_KSDynamicPoiInfo.uvEndPosY);
				string texName = m_KSDynamicPoiInfo.texName;
				// The type field is passed on under the local name emotion.
				string emotion = m_KSDynamicPoiInfo.type;
				string text = m_KSDynamicPoiInfo.text;
				
				KSUtilAPI.Log("addDynamicPoi :text =  " + text);
				
				KSCommonAPI.Instance.addDynamicPoi( id,
													pos_x, pos_y, pos_z,
													uvStartPosX,uvStartPosY,
													uvEndPosX,uvEndPosY,
													texName,emotion,text );
			
				KSUtilAPI.Log("addDynamicPoi :02 ");
			}
			catch
			{
				KSUtilAPI.LogError("error addDynamicPoi : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setDynamicPoiAnchor"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setDynamicPoiAnchor msg : " + Msg.message);
			
			try
			{
				// Param1 and Param2 are handed to setDynamicPoiAnchor unchanged.
				KSCommonAPI.Instance.setDynamicPoiAnchor(m_messageExt.Param1, m_messageExt.Param2);
			}
			catch
			{
				KSUtilAPI.LogError("error setDynamicPoiAnchor : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setTextDynamicPoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setTextDynamicPOI msg : " + Msg.message);
			
			// There is no try block here, so an exception from this call leaves DoMessage.
			KSCommonAPI.Instance.setTextDynamicPOI(m_messageExt.Param1, m_messageExt.Param2);
		}else
		if(Msg.messageType.Equals("setColorTextDynamicPoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setColorTextDynamicPOI msg : " + Msg.message);
			try
			{
				KSCommonAPI.Instance.setColorTextDynamicPOI(m_messageExt.Param1, m_messageExt.Param2);
			}
			catch
			{
				KSUtilAPI.LogError("error setColorTextDynamicPoi : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("showDynamicPoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("showDynamicPoi msg : " + Msg.message);
			try
			{
				// Param1 is the 0/1 visibility flag and Param2 the dynamic POI id.
				int nView = System.Convert.ToInt32(m_messageExt.Param1);
				bool bView = nView == 1?true:false;
				KSCommonAPI.Instance.showDynamicPoi( bView, m_messageExt.Param2 );
			}
			catch
			{
				KSUtilAPI.LogError("error showDynamicPoi : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setPositionDynamicPoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("showUXById msg : " + Msg.message);
			try
			{
				// Here Param1 is the POI id and the coordinates shift to Param2..Param4, unlike
				// moveMap and setMyPosition, which start at Param1.
				float pos_x = (float)System.Convert.ToDouble(m_messageExt.Param2);
				float pos_y = (float)System.Convert.ToDouble(m_messageExt.Param3);
				float pos_z = (float)System.Convert.ToDouble(m_messageExt.Param4);
				
				KSCommonAPI.Instance.setPositionDynamicPoi( m_messageExt.Param1, pos_x, pos_y, pos_z );
			}
			catch
			{
				KSUtilAPI.LogError("error setPositionDynamicPoi : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setTypeDynamicPoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setTypeDynamicPoi msg : " + Msg.message);
			
			// Param1 and Param2 are passed to setTypeDynamicPoi unchanged.
			KSCommonAPI.Instance.setTypeDynamicPoi(m_messageExt.Param1, m_messageExt.Param2);

		}else
		if(Msg.messageType.Equals("releaseDynamicPoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("releaseDynamicPoi msg : " + Msg.message);
			
			// Param1 alone identifies the dynamic POI to release.
			KSCommonAPI.Instance.releaseDynamicPoi(m_messageExt.Param1);

		}else
		if(Msg.messageType.Equals("setTypePoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setTypePoi msg : " + Msg.message);
			
			// Param1 and Param2 are passed to setTypePoi unchanged.
			KSCommonAPI.Instance.setTypePoi( m_messageExt.Param1, m_messageExt.Param2 );
		}else
		if(Msg.messageType.Equals("getCameraState"))
		{
			KSUtilAPI.Log("getCameraState : ");
			
			// The values come back through getCameraState_Event rather than from this call.
			KSCommonAPI.Instance.getCameraState();
		}
		else
		if(Msg.messageType.Equals("setColorTextPoi"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			try
			{
				// Only Param1 is used.
				KSCommonAPI.Instance.setColorTextPOI(m_messageExt.Param1);
			}
			catch
			{
				KSUtilAPI.LogError("error setColorTextPoi : " + Msg.message);
			}
		}else
		if(Msg.messageType.Equals("setMyPositionType"))
		{
			m_messageExt = JsonReader.Deserialize<KSCommandMessageExt>(Msg.message);
			KSUtilAPI.Log("setMyPositionType msg : " + Msg.message);
			
			// Param1 is passed to setMyPositionType without conversion.
			KSCommonAPI.Instance.setMyPositionType( m_messageExt.Param1 );
		}else
		if(Msg.messageType.Equals("setInitCameraParam"))
		{
			// Five camera values arrive as named fields: angle, rotation, zoom and the zoom
			// limits. CheckMessage may run this branch early on behalf of a pending map load.
			m_KSInitCameraParamInfo = JsonReader.Deserialize<KSInitCameraParamInfo>(Msg.message);
			KSUtilAPI.Log("setInitCameraParam :01");
			try
			{
				 float angle =	(float)System.Convert.ToDouble(m_KSInitCameraParamInfo.angle);
				 float rot =	(float)System.Convert.ToDouble(m_KSInitCameraParamInfo.rotation);
				 float zoom =	(float)System.Convert.ToDouble(m_KSInitCameraParamInfo.zoom);
				 float min =	(float)System.Convert.ToDouble(m_KSInitCameraParamInfo.zoom_min);
				 float max =	(float)System.Convert.ToDouble(m_KSInitCameraParamInfo.zoom_max);
				
				KSCommonAPI.Instance.setInitCameraParam( angle, rot, zoom, min, max );
			
				KSUtilAPI.Log("setMyPositionType : angle = " + angle + " rot = " + rot + " zoom = " + zoom + " min = " + min + " max = " + max );
			}
			catch
			{
				KSUtilAPI.LogError("error setInitCameraParam : " + Msg.message);
			}
		}
		
		// Returns true for every path except the setPoiInfo early exit, including types with no
		// branch.
		return true;
	}
	
	// Use this for initialization
	void Start()
	{
		// Start does not register this component. If _instance is still null here, GetInstance
		// creates a separate GameObject.
		GetInstance();
	}
	/// <summary>
	/// Per-instance counter behind timeid. It is bumped by Awake's test messages and by every
	/// SendMapViewerMessage.
	/// </summary>
	int m_timeid_count = 0;
	/// <summary>
	/// Processes the queue once per frame. It works on a snapshot so that removing messages does
	/// not disturb the walk.
	/// </summary>
	void Update()
	{
		// Anything added to m_MsgQueue while a batch runs is not in this snapshot and waits for
		// the next frame.
		m_MsgQueueProcess.Clear();
		foreach( cMessage elem in m_MsgQueue )
		{
			m_MsgQueueProcess.Add(elem);
		}
		
		// Walking from the end starts with the oldest message. A message that is not ready is
		// skipped, and the walk moves on to newer ones.
		for (int i = m_MsgQueueProcess.Count - 1; i >= 0; i--)
		{
			cMessage Msg = null;
			// Batches remove entries, so i can exceed the shrunken list. Example: the snapshot is
			// [X3 loadMap t3, X2 setZoomRange t2, X1 loadMap t1]. Running X1 also takes X3,
			// leaving [X2]. At i = 1 the count is 1, Msg stays null and the loop continues; at i =
			// 0 X2 is handled.
			if (m_MsgQueueProcess.Count>i)
			{
				Msg = m_MsgQueueProcess[i];
			}
			
			if (Msg == null)
			{
				continue;
			}
			
			// Once one message of a type is ready, every queued message of that type runs now.
			// This happens even before older messages of other types that are still waiting.
			if (CheckMessage(Msg))
			{
				m_ListActionMsg.Add(Msg);
				m_MsgQueueProcess.Remove(Msg);
				// Collects the remaining snapshot entries of the same type, walking backwards so
				// removal does not shift unvisited indices.
				for (int k = m_MsgQueueProcess.Count - 1; k >= 0; k--)
				{
					cMessage ElemMsg = m_MsgQueueProcess[k];
					if (Msg.messageType.Equals(ElemMsg.messageType))
					{
						m_ListActionMsg.Add(ElemMsg);
						m_MsgQueueProcess.Remove(ElemMsg);
					}
				}
				// 실행순서를 재정렬한다.
				m_ListActionMsg.Sort(delegate (cMessage m0 , cMessage m1) {
				if (m0.timeid < m1.timeid) return -1;
				if (m0.timeid > m1.timeid) return 1;
				return 0;
				});
				// After sorting by timeid, same-type messages run in the order they were sent. For
				// example, X1 (t1) runs before X3 (t3).
				foreach( cMessage elem in m_ListActionMsg )
				{
					DoMessage(elem);
				}
				// Executed messages leave the shared queue only after the whole batch has run.
				foreach( cMessage elem in m_ListActionMsg )
				{
					m_MsgQueue.Remove(elem);
				}
				// The batch list is emptied so the next ready message in this frame starts a fresh
				// batch.
				m_ListActionMsg.Clear();
			}
		}
	}
	
	/// <summary>
	/// Reports a loadMap result code and message to the host. It does nothing in the editor, where
	/// curActivity is never set.
	/// </summary>
	public void loadMap_Event(string result_code, string result_msg)
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		// The Java method name and argument order form the contract with the host activity.
		curActivity.Call("callback_loadMap", new object[] { result_code, result_msg });
	}	
	
	public void loadMapByPoiID_Event(string result_code, string result_msg)
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		curActivity.Call("callback_loadMapPoiID", new object[] { result_code, result_msg });
	}	
	
	/// <summary>
	/// Coordinate-based loads report through callback_loadMap, the same Java method as
	/// loadMap_Event, so the host cannot tell the two apart by method.
	/// </summary>
	public void loadMapByCoordinate_Event(string result_code, string result_msg)
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		curActivity.Call("callback_loadMap", new object[] { result_code, result_msg });
	}	
	
	/// <summary>
	/// Passes the current map id to the host as a single string argument.
	/// </summary>
	public void getCurrentMapId_Event( string map_id )
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		KSUtilAPI.Log("getCurrentMapId_Event callback " + map_id);
		
		curActivity.Call("callback_getCurrentMapId", new object[] { map_id });
	}
	
	public void initializeMap_Event( string result_code, string result_msg )
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		KSUtilAPI.Log("initializeMap_Event callback " + result_code);
		
		curActivity.Call("callback_initializeMap", new object[] { result_code, result_msg });
	}
	/// <summary>
	/// After the standalone-test and editor checks there is no further code, so no Java call is
	/// made.
	/// </summary>
	public void	OnSelectMap_Event( string map_id )
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
	}
	
	/// <summary>
	/// Builds a JSON list of POIs matching the two filters and sends it as one string to
	/// callback_getPoiInfo. It returns early in standalone test mode and in the editor.
	/// </summary>
	public void	getPoiInfo_Event( string filter_category, string filter_map_id )
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		KSUtilAPI.Log("getCurrentMapId_Event start 01 ");
		
		// Clearing first keeps results from earlier queries or selections out of this list.
		jsonPOIListVal.Clear();
		
		List<KSPOIInfo> list = KSSingleton<KSPOIIcon>.Instance.GetPoiInfoList(filter_category,filter_map_id);

		KSUtilAPI.Log("getCurrentMapId_Event start 02 ");
		
		foreach (KSPOIInfo elem in list)
		{
			KSJSONPOIInfo newInfo = new KSJSONPOIInfo();
	      	newInfo.POIID = elem.POIID;
	      	newInfo.SceneID = elem.SceneID;
	      	newInfo.NameKO = elem.NameKO;
	      	newInfo.NameEN = elem.NameEN;
	      	newInfo.CategoryID = elem.CategoryID;
	        newInfo.CategorySubID = elem.CategorySubID;
	      	// Positions are turned into strings with ToString, which follows the current culture.
	      	newInfo.PosX = elem.PosX.ToString();
	      	newInfo.PosY = elem.PosY.ToString();
	      	newInfo.PosZ = elem.PosZ.ToString();
	      	newInfo.Tag = elem.Tag;
	      	newInfo.Desc = elem.Desc;
	      	jsonPOIListVal.body.PoiList.Add(newInfo);
		}
		
		KSUtilAPI.Log("getCurrentMapId_Event start 03 ");
		
		// Serializing the whole wrapper sends the host the same JSON shape that OnSelectPoi_Event
		// uses.
		string sendMsg = JsonWriter.Serialize(jsonPOIListVal);
		
		KSUtilAPI.Log("getCurrentMapId_Event start 04 ");
		
		curActivity.Call("callback_getPoiInfo", new object[] { sendMsg });
	}
	
	/// <summary>
	/// Converts each category into a KSCommonCategoryInfo and sends the serialized list to
	/// callback_getCategoryInfo.
	/// </summary>
	public void	getCategoryInfo_Event( KSCategory[] info )
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		

		// This buffer is separate from the POI one and is cleared before each reply.
		jsonCategoryVal.Clear();
		int nCount = info.Length;
		for(int i=0;i<nCount;i++)
		{
			KSCommonCategoryInfo newInfo = new KSCommonCategoryInfo();
	      	newInfo.CategoryID = info[i].CategoryID;
	      	newInfo.IsSubCategory = info[i].IsSubCategory.ToString();
	      	newInfo.NameEN = info[i].NameEN;
	      	newInfo.NameKO = info[i].NameKO;
	      	newInfo.ParentID = info[i].ParentID;
	      	jsonCategoryVal.body.CategoryList.Add(newInfo);
		}	
				
		string sendMsg = JsonWriter.Serialize(jsonCategoryVal);
		
		KSUtilAPI.Log("callback_getCategoryInfo callback ");
		
		curActivity.Call("callback_getCategoryInfo", new object[] { sendMsg });
	}
	
	/// <summary>
	/// Sends the selected POI as a one-element list through the shared POI buffer, in the same JSON
	/// shape as getPoiInfo_Event.
	/// </summary>
	public void	OnSelectPoi_Event( KSPOIInfo info )
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		// Clearing replaces any list left by an earlier getPoiInfo_Event.
		jsonPOIListVal.Clear();
		KSJSONPOIInfo newInfo = new KSJSONPOIInfo();
      	newInfo.POIID = info.POIID;
      	newInfo.SceneID = info.SceneID;
      	newInfo.NameKO = info.NameKO;
      	newInfo.NameEN = info.NameEN;
      	newInfo.CategoryID = info.CategoryID;
        newInfo.CategorySubID = info.CategorySubID;
      	newInfo.PosX = info.PosX.ToString();
      	newInfo.PosY = info.PosY.ToString();
      	newInfo.PosZ = info.PosZ.ToString();
      	newInfo.Tag = info.Tag;
      	newInfo.Desc = info.Desc;
      	jsonPOIListVal.body.PoiList.Add(newInfo);
	
		string sendMsg = JsonWriter.Serialize(jsonPOIListVal);
		KSUtilAPI.Log("OnSelectPoi_Event callback begin");
		curActivity.Call("callback_onSelectPoi", new object[] { sendMsg });
		KSUtilAPI.Log("OnSelectPoi_Event callback end");
	}
	
	/// <summary>
	/// Notifies the host with an empty argument array; there is no payload.
	/// </summary>
	public void	OnSelectMyPosition_Event()
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		KSUtilAPI.Log("OnSelectMyPosition_Event callback begin");
		curActivity.Call("callback_onSelectMyPosition", new object[] { });
		KSUtilAPI.Log("OnSelectMyPosition_Event callback end");
	}
	
	/// <summary>
	/// Sends ten values in a fixed order: iUp, then pitch, yaw and zoom, then the target camera
	/// position x, y, z and the real camera position x, y, z.
	/// </summary>
	public void	OnTouchInfo( int iUp, TochInfo info )
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		float fpitch = KSTouchControl.Instance.GetPitchValue();	
		float fyaw   = KSTouchControl.Instance.GetYawValue();
		float fzoom  = KSTouchControl.Instance.GetCameraZoom();	
		
		Vector3 targetPos = KSTouchControl.Instance.GetTargetCameraPos();
		Vector3 realPos = KSTouchControl.Instance.GetRealCameraPos();
		
		curActivity.Call("callback_onTouch", new object[] { iUp, 
															fpitch,fyaw,fzoom,
															targetPos.x,targetPos.y,targetPos.z,
															realPos.x,realPos.y,realPos.z });
	}
	
	/// <summary>
	/// The first log is written before the editor check, so it also appears in the editor.
	/// </summary>
	public void	OnGoBackPressed()
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		KSUtilAPI.Log("OnGoBackPressed");
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
			
		KSUtilAPI.Log("OnGoBackPressed 1");
		// Calls onBackExitButton with no arguments.
		curActivity.Call("onBackExitButton");
		KSUtilAPI.Log("OnGoBackPressed 2");
	}
	
	/// <summary>
	/// Tells the host a load has begun; the argument carries no data.
	/// </summary>
	public void	OnLoadStart()
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		KSUtilAPI.Log("OnLoadStart 1");
		curActivity.Call("callback_OnLoadStart", new object[] { string.Empty });
		KSUtilAPI.Log("OnLoadStart 2");
	}
	
	/// <summary>
	/// Forwards a UX press by element id to onPressButton.
	/// </summary>
	public void	onPressEvent(string UxID)
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		curActivity.Call("onPressButton", new object[] { UxID });
	}
	
	/// <summary>
	/// Forwards a UX release by element id to onReleaseButton.
	/// </summary>
	public void	onReleaseEvent(string UxID)
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		curActivity.Call("onReleaseButton", new object[] { UxID });
	}
	
	/// <summary>
	/// Empty body, so item changes are not forwarded to the host.
	/// </summary>
	public void onItemChanged(string UxID, int curIdx)
	{
	}
	
	/// <summary>
	/// Unlike most callbacks, this one checks only the editor and not the standalone test flag.
	/// </summary>
	public void	loadUX_Event(string result_code, string result_msg)
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		curActivity.Call("callback_loadUX", new object[] { result_code, result_msg });
	}
	
	/// <summary>
	/// Returns the three camera values in the order angle, rotation, zoom, answering a
	/// getCameraState command.
	/// </summary>
	public void	getCameraState_Event( float angle, float rotation, float zoom)
	{
		if (KSUtilAPI.s_bStandalonetest)
			return;
		
		if (Application.platform == RuntimePlatform.WindowsEditor)
			return;
		
		KSUtilAPI.Log("getCameraState_Event 1");
		curActivity.Call("callback_getCameraState", new object[] { angle, rotation, zoom });
		KSUtilAPI.Log("getCameraState_Event 2");
	}

}
