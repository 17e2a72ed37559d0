/*
 * Camera component that keeps two lists of arrow paths, shadow and normal, and draws them with
 * immediate-mode GL after the camera renders. Add and AddShadow build a KSCurveArrowPath from the
 * points and append it to the matching list. Clear releases each path's section unit and empties
 * both lists, and SetShow forwards visibility to every path.
 */
using System.Collections.Generic;
using UnityEngine;

public class KSPassArrow : MonoBehaviour
{
	private List<KSCurveArrowPath> m_ListPathArrow = new List<KSCurveArrowPath>();
    private List<KSCurveArrowPath> m_ListPathArrowShadow = new List<KSCurveArrowPath>();

	private static KSPassArrow m_Instance = null;
    public void SetShow(bool bShow)
    {
        foreach (KSCurveArrowPath path in m_ListPathArrow)
        {
            path.SetShow(bShow);
        }

        foreach (KSCurveArrowPath path in m_ListPathArrowShadow)
        {
            path.SetShow(bShow);
        }
    }

    public void Clear()
    {
        foreach (KSCurveArrowPath path in m_ListPathArrow)
        {
            path.Clear();
        }
        m_ListPathArrow.Clear();

        foreach (KSCurveArrowPath path in m_ListPathArrowShadow)
        {
            path.Clear();
        }
        m_ListPathArrowShadow.Clear();
    }

    void Update()
    {
        // Per-frame path updates run only when the platform is the Windows editor; elsewhere only
        // OnPostRender touches the paths.
        if(Application.platform == RuntimePlatform.WindowsEditor)
        {
            foreach (KSCurveArrowPath path in m_ListPathArrow)
            {
                path.Update();
            }

            foreach (KSCurveArrowPath path in m_ListPathArrowShadow)
            {
                path.Update();
            }
        }
    }

    /// <summary>
    /// Found lazily on the GameObject named Main Camera and cached. It stays null, and is searched
    /// again on the next access, until that object with this component exists.
    /// </summary>
    public static KSPassArrow Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = GameObject.Find("Main Camera");
                if (go != null)
                {
                    m_Instance = go.GetComponent<KSPassArrow>();
                }
            }
            return m_Instance;
        }
    }

    public void OnPostRender()
    {
        GL.PushMatrix();

        GL.Begin(GL.TRIANGLES);
        // Shadows are drawn first, all inside one triangle batch, so normal arrows are drawn after
        // them.
        foreach (KSCurveArrowPath path in m_ListPathArrowShadow)
        {
            path.OnPostRender();
        }
        GL.End();

        // Each normal path gets its own GL.Begin/End pair around its draw.
        foreach (KSCurveArrowPath path in m_ListPathArrow)
        {
            GL.Begin(GL.TRIANGLES);
            path.OnPostRender();
            GL.End();
        }

        GL.PopMatrix();
    }

    public void Add(List<Vector3> ListVector, Color color, float LineWidth, float arrowsize_width, float arrowsize_height)
    {
        KSCurveArrowPath ePath = new KSCurveArrowPath();
        ePath.Build(false, ListVector, color, LineWidth, arrowsize_width, arrowsize_height);
        m_ListPathArrow.Add(ePath);
    }

    public void AddShadow(List<Vector3> ListVector, Color color, float LineWidth, float arrowsize_width, float arrowsize_height)
    {
        KSCurveArrowPath ePath = new KSCurveArrowPath();
        ePath.Build(true, ListVector, color, LineWidth, arrowsize_width, arrowsize_height);
        m_ListPathArrowShadow.Add(ePath);
    }
}
