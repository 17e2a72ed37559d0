/*
 * Holds a beacon icon's ID and creation scale; KSBeaconIcon.CreateBeacon sets both fields.
 */
using UnityEngine;

//------------------------------------------------------------------------------------------------------------
public class KSBeaconProp : MonoBehaviour
{
    public string ID;
    public Vector3 vInitScale { get; set; } // 初始化放大倍数

    void Start()
    {

    }
    void Update()
    {
    }
}
