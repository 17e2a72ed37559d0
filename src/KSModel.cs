/*
 * Component tagging a scene object with its model kind, object ID and category ID.
 */
using UnityEngine;


public class KSModel : MonoBehaviour {
	public eModelType eType;
	public string     ObjectID;
	public string     CategoryID;

	public enum eModelType{
		none = 0,
		building,
		poi,
		beacon,
		myPositionIcon,
	}
}
