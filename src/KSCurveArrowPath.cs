/*
 * Holds one arrow path. Build gets a material for the colour, registering one with KSPassMaterial
 * when none exists, and passes the points and sizes to a PathSectionUnit. OnPostRender binds that
 * material, so Build must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class KSCurveArrowPath
{
    Material m_Material;
    Color m_Color;
    PathSectionUnit SectUnit = new PathSectionUnit();

	public KSCurveArrowPath()
	{
	}

    public void Build(bool bShadow, List<Vector3> ListVector, Color color, float LineWidth, float arrowsize_width, float arrowsize_height)
	{
        m_Material = KSPassMaterial.Instance.GetMaterial(color);
        if(m_Material == null)
        {
            m_Material = KSPassMaterial.Instance.RegMaterial(color);
        }
        
        m_Color = color;
        SectUnit.Build(ListVector, m_Color, LineWidth, arrowsize_width, arrowsize_height);
    }

    public void Clear()
    {
        SectUnit.Clear();
    }

    public void OnPostRender()
    {
        // The pass is set before the colour, and the unit's triangles follow inside the GL batch
        // that KSPassArrow opens.
        m_Material.SetPass(0);
        m_Material.SetColor("_Color", m_Color);
        SectUnit.RenderPath();
    }

	public void SetShow(bool bShow)
	{
		SectUnit.SetShow(bShow);
	}

	public void Update()
	{
		SectUnit.Render();
	}
}
