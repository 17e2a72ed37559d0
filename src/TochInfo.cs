using UnityEngine;

/// <summary>
/// Touch data passed to the host through OnTouchInfo.
/// </summary>
public class TochInfo {	
	public int mode;
	public Vector3 vPos;
	public string id;
}

/// <summary>
/// The up or down flag of a map touch, passed to the host as callback_onTouch's first argument.
/// </summary>
public class Touch_Info {
	public const int Touch_MapDown = 0;
	public const int Touch_MapUp = 1;
}
