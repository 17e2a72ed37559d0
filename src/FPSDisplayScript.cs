/*
 * Counts Update calls in windows of about one second since level load and publishes each finished
 * window's count in lastFPS.
 */
using UnityEngine;

public class FPSDisplayScript : MonoBehaviour {
	private float windowStart;
	public int fps = 0;
	public int lastFPS = 0;
	
	public GUIStyle textStyle ;
	
	void Start () {
		windowStart = Time.timeSinceLevelLoad ;
	}
	
	void Update () {
		if(Time.timeSinceLevelLoad - windowStart <= 1) {
			fps++;
		}
		else
		{
			lastFPS = fps + 1;
			windowStart = Time.timeSinceLevelLoad;
			fps = 0;
		}
	}


}
