using UnityEngine;
using System;

public static class KSUtilAPI {

    public static bool s_bStandalonetest = false;
    public static bool s_bShowDebugMode = true;

	/// <summary>
	/// Depth-first search that returns the first object with an exactly matching name, checking
	/// current itself first.
	/// </summary>
	public static GameObject SearchHierarchy( GameObject current, string name )
	{
		if (current.name == name)
						return current;
				for ( int i = 0; i < current.transform.childCount; ++i) {

						GameObject found = SearchHierarchy (current.transform.GetChild (i).gameObject, name);

						if (found != null)
								return found;
								 
				}
 
				return null; // not found
		}

    public static Rect GetBoundRect_old(GameObject obj, int layerID) {

        int W = Screen.width;
        int H = Screen.height;

        Bounds ButtonBound = NGUIMath.CalculateRelativeWidgetBounds(UICamera.FindCameraForLayer (layerID).transform, obj.transform);

        GameObject ParentGameObj = obj.transform.parent.gameObject;
        Vector3 vfpos = ParentGameObj.transform.localPosition;

        float w2 = ButtonBound.size.x;
        float h2 = ButtonBound.size.y;

        float X2 = (W/2) + (vfpos.x + obj.transform.localPosition.x - w2/2.0f );
        float Y2 = (H/2) - (vfpos.y + obj.transform.localPosition.y + h2/2.0f );

        return new Rect(X2, Y2, w2, h2);
    }

    /*! @brief Rect boundary GUI 
    */
    public static Rect GetBoundRect(GameObject obj, int layerID) {

        // Scales from a 720x1280 reference layout to the current screen. Height uses scaleW, so
        // the aspect matches the reference at width scale. For example, on a 1440 px wide screen a
        // 100 unit button is 200 px.
        int r720 = 720;
        int r1280 = 1280;
        int W = Screen.width;
        int H = Screen.height;

        float scaleW = W/(float)r720;
        float scaleH = H/(float)r1280;

        GameObject ParentGameObj = obj.transform.parent.gameObject;
        Vector3 vfpos = ParentGameObj.transform.localPosition;

        Bounds ButtonBound = NGUIMath.CalculateRelativeWidgetBounds(UICamera.FindCameraForLayer (layerID).transform, obj.transform);

        float w2 = ButtonBound.size.x*scaleW;
        float h2 = ButtonBound.size.y*scaleW;

        float X2 = (W/2) + ((vfpos.x*scaleW + (obj.transform.localPosition.x*scaleW) - w2/2.0f ));
        // Screen Y is measured from the top, so the centre-relative y is subtracted.
        float Y2 = (H/2) - (vfpos.y*scaleH + obj.transform.localPosition.y*scaleH + h2/2.0f );

        return new Rect(X2, Y2, w2, h2);
    }

    //screen space -> NGUI 로컬 공간으로 변환 해주는 코드
	public static Vector3 GetScreenToNGuiSpace(Vector3 pos, Transform localSpace, Camera cameraNGUI)
	{
		// Make sure the requested coordinates are within the viewport
		pos.x = Mathf.Clamp01( pos.x / cameraNGUI.pixelWidth );
		pos.y = Mathf.Clamp01( pos.y / cameraNGUI.pixelHeight );

		// Convert viewport coordinates to world coordinates based on the camera
		Vector3 worldPos = cameraNGUI.ViewportToWorldPoint( pos );

		// Convert world coordinates back into the local space relative to the content, making it easy to snap
		return localSpace.InverseTransformPoint( worldPos );
	}

    // HexTo Color
    public static Color HexToColor(string hex)
    {
        // Expects at least six hex digits with no '#', such as "FF8000". Alpha is always 255.
        byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r,g,b, 255);
    }

    // Debug.Log Control
    public static void Log(System.Object message) {

        // Prints only in debug mode (setDebugMode). LogError always writes to the console.
        if(!s_bShowDebugMode) {
            return;
        }
        Debug.Log(message);
    }

    // Debug.Log Control
    public static void LogTime(System.Object message) {
    }

    // Debug.Log Control
    public static void LogError(System.Object message) {

        Debug.LogError(message);
    }
}
