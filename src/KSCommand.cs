/*
 * Plain data holders for commands, map and camera settings, touch input, routes, categories and
 * points of interest. Almost every field is a public string, so coordinates, sizes and flags are
 * held as text and callers must parse them. KSCommandTouchInfo is the exception, with typed
 * numbers. Classes that wrap a list create it on declaration, so a new instance starts with an
 * empty, non-null list. Their Clear methods empty that list in place.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class KSCommandMessage
{
    public String Command;
    public String Param1;
    public String Param2;
    public String Param3;
    public String Param4;
}

public class KSCommandMessageExt
{
    public String Param1;
    public String Param2;
    public String Param3;
    public String Param4;
}

public class KSLoadingMapByPositionInfo
{
	public String map_id;
	public String pos_x;
	public String pos_y;
	public String pos_z;
	public String use_current_cam;
}

public class KSLoadMyPositionInfo
{
    public String uvStartPosX;
    public String uvStartPosY;
    public String uvEndPosX;
    public String uvEndPosY;
    public String texName;
}

public class KSDynamicPoiInfo
{
    public String ID;
    public String pos_x;
    public String pos_y;
    public String pos_z;
    public String uvStartPosX;
    public String uvStartPosY;
    public String uvEndPosX;
    public String uvEndPosY;
    public String texName;

    public String type;
    public String text;
}
public class KSInitCameraParamInfo
{
	public String angle;
	public String rotation;
	public String zoom;
	public String zoom_min;
	public String zoom_max;
}
public class KSRouteNodeInfo
{
    public String NodeId;
    public String PosX;
    public String PosY;
    public String PosZ;
}

public class KSRouteBodyInfo
{
    public String LineWidth;
    public String LinkColor;
    public String shadowoffx;
    public String shadowoffy;
    public String shadowoffz;
    public String shadowColor;
    public String arrowsizewidth;
    public String arrowsizeheight;
    /// <summary>
    /// Created with the body so a new instance has an empty node list rather than null.
    /// </summary>
    public List<KSRouteNodeInfo> NodeList = new List<KSRouteNodeInfo>();
}

/// <summary>
/// Unlike the category and POI wrappers, body has no initializer, so Clear throws
/// NullReferenceException unless body was assigned first.
/// </summary>
public class KSCommandRouteInfo
{
    public KSRouteBodyInfo body;
    public void Clear()
    {
        body.NodeList.Clear();
    }
}

public class KSCommonCategoryInfo
{
    public String CategoryID;
    public String IsSubCategory;
    public String NameKO;
    public String NameEN;
    public String ParentID;
}

public class KSCommonCategoryBodyInfo
{
    public List<KSCommonCategoryInfo> CategoryList = new List<KSCommonCategoryInfo>();
}

public class KSCommonCategoryList
{
    /// <summary>
    /// Created with the wrapper so Clear works on a fresh instance without a null check.
    /// </summary>
    public KSCommonCategoryBodyInfo body = new KSCommonCategoryBodyInfo();
    public void Clear()
    {
        body.CategoryList.Clear();
    }
}

public class KSCommandLoadAppFiles
{
	public String poi;
	public String ctg;
	public String beacon;
	public List<String> scenes = new List<string>();
    public List<String> ux = new List<string>();
	public String startScene;
}

public class KSCommandTouchInfo
{
	/// <summary>
	/// mode is the only integer here, and the positions are floats, unlike the string coordinates
	/// used by the other classes.
	/// </summary>
	public int mode;
	public float posX;
	public float posY;
	public float posZ;
	public String id;
}

public class KSJSONPOIInfo
{
    public String POIID;
    public String SceneID;
    public String NameKO;
    public String NameEN;
    public String CategoryID;
    public String CategorySubID;
    public String PosX;
    public String PosY;
    public String PosZ;
    public String Tag;
    public String Desc;
}

public class KSJSONPOIBodyInfo
{
    public List<KSJSONPOIInfo> PoiList = new List<KSJSONPOIInfo>();
}

public class KSJSONPOIList
{
    public KSJSONPOIBodyInfo body = new KSJSONPOIBodyInfo();
    /// <summary>
    /// Empties the existing list rather than replacing it, so any other reference to body.PoiList
    /// sees it emptied too.
    /// </summary>
    public void Clear()
    {
        body.PoiList.Clear();
    }
}
