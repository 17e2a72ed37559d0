using UnityEngine;

/// <summary>
/// Touch data passed to the host through OnTouchInfo.
/// </summary>
public class TochInfo {	
	public int mode;
	public Vector3 vPos;
	public string id;
}
