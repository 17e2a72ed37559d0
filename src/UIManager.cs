/*
 * Scene UI controller found on the MainSystem object. Start hides the POI root, finds the FPS
 * label by name under the ETC panel and records the screen bounds of five named buttons in the UI
 * layer. OnEvent_POI toggles the POI root, and HidePOI forces it off.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIManager : MonoBehaviour
{
    public GameObject m_oRootPOI;
    private bool m_bShowPOI;
    public GameObject m_oPanel_ETC_UI;
    private UILabel m_LBFPS;

    public List<Rect> m_uiBoundRect = new List<Rect>();

    void Start()
    {
        m_oRootPOI.SetActive(false);
        m_bShowPOI = false;
        // SearchHierarchy returns null when no LB_FPS exists under the panel, and GetComponent is
        // called on the result directly, so that object must be present.
        m_LBFPS = this.SearchHierarchy(m_oPanel_ETC_UI, "LB_FPS").GetComponent<UILabel>();

        int layer = LayerMask.NameToLayer("UI");
        // Bounds are taken once at Start and kept in this order: POI, up, down, left, right.
        m_uiBoundRect.Add(KSUtilAPI.GetBoundRect(GameObject.Find("Button_POI"), layer));
        m_uiBoundRect.Add(KSUtilAPI.GetBoundRect(GameObject.Find("Button_UP"), layer));
        m_uiBoundRect.Add(KSUtilAPI.GetBoundRect(GameObject.Find("Button_Down"), layer));
        m_uiBoundRect.Add(KSUtilAPI.GetBoundRect(GameObject.Find("Button_Left"), layer));
        m_uiBoundRect.Add(KSUtilAPI.GetBoundRect(GameObject.Find("Button_Right"), layer));
    }

    public void SetFPSNumber(int fps)
    {
        m_LBFPS.text = fps.ToString();
    }

    private static UIManager m_Singleton;

    public static UIManager Instance
    {
        get
        {
            if (m_Singleton == null)
            {
                GameObject go = GameObject.Find("MainSystem");
                m_Singleton = go.GetComponent(typeof(UIManager)) as UIManager;
            }

            return m_Singleton;
        }
    }

    public void HidePOI()
    {
        m_bShowPOI = false;
        this.ShowPOI(false);
    }


    public void ShowPOI(bool bShow)
    {
        m_oRootPOI.SetActive(bShow);
    }


    // Update is called frame
    void Update()
    {

    }


    public void OnEvent_POI()
    {
        // The flag follows the root's state only when it is changed here or by HidePOI; ShowPOI on
        // its own leaves the flag unchanged.
        m_bShowPOI = !m_bShowPOI;
        ShowPOI(m_bShowPOI);
    }

    /// <summary>
    /// Depth-first, checking a node before its children, so the first match in hierarchy order
    /// wins; returns null when nothing matches.
    /// </summary>
    public GameObject SearchHierarchy(GameObject current, string name)
    {
        if (current.name == name)
        {
            return current;
        }

        for (int i = 0; i < current.transform.childCount; i++)
        {
            GameObject found = SearchHierarchy(current.transform.GetChild(i).gameObject, name);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
