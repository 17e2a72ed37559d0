using UnityEngine;

/// <summary>
/// Each frame moves this object to where oTarget appears on screen as seen by the main camera.
/// </summary>
public class POIIcon : MonoBehaviour
{

    public GameObject oTarget;
    public Camera oTargetCamera;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Converting to Vector2 discards depth, so ScreenToWorldPoint places the object on
        // oTargetCamera's near plane.
        Vector2 screenPoint = Camera.main.WorldToScreenPoint(oTarget.transform.position);
        this.transform.position = oTargetCamera.ScreenToWorldPoint(screenPoint);
    }
}
