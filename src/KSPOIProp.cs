/*
 * Per-POI data that KSPOIIcon.CreatePOI attaches to each icon and text object and reads back each
 * frame.
 */
using UnityEngine;

public class KSPOIProp : MonoBehaviour
{
    public string ID;
    public float m_width;
    public float m_height;
    public Vector3 vInitScale { get; set; }
    public KSPOIInfo m_PoiInfo;
    public KSCategory m_Category;
    public Color m_color = Color.black; // ->text color

    public KSPOIProp()
    { 
    }
}
