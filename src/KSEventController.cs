using UnityEngine;

/// <summary>
/// Its only job is to create the Android plugin manager when the scene starts.
/// </summary>
public class KSEventController : MonoBehaviour {


	#region Unity Methods
	// Use this for initialization
	void Start () 
	{
		KSAndroidPluginManager.GetInstance();
	}
	
	void Awake()
	{
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	#endregion
	
}
