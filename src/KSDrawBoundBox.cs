/*
 * Draws red wireframe boxes around the BoxCollider bounds of registered objects once the camera
 * has rendered. KSDrawBoundBox keeps a list of KSDrawBoxUnit entries that all share one material;
 * AddObject appends to it and Clear empties it. In OnPostRender, which Unity calls for a component
 * on a camera, each unit recomputes its eight corners from the collider's current bounds and emits
 * twelve GL line edges. Instance finds the component on the object named Main Camera.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Holds one object and the shared material, and turns the object's collider bounds into the
/// corners of a wire box each time it is drawn.
/// </summary>
public class KSDrawBoxUnit
{
	Vector3 v3FrontTopLeft;
	Vector3 v3FrontTopRight;
	Vector3 v3FrontBottomLeft;
	Vector3 v3FrontBottomRight;
	Vector3 v3BackTopLeft;
	Vector3 v3BackTopRight;
	Vector3 v3BackBottomLeft;
	Vector3 v3BackBottomRight;
	Material material = null;
	GameObject oModel = null;

	public KSDrawBoxUnit()
	{
	}
	/// <summary>
	/// Must be called before DrawBoundBox; the object needs a BoxCollider, which is read again on
	/// every draw.
	/// </summary>
	public void SetModel(GameObject obj, Material mat)
	{
		oModel = obj;
		material = mat;
	}
	public void DrawBoundBox(Color color)
	{
		Bounds bound = oModel.GetComponent<BoxCollider>().bounds;
		Vector3 center = bound.center;
		Vector3 extents = bound.extents;

		// Front means the -z face and back the +z face of the world-space bounds; with center
		// (0,0,0) and extents (1,2,3), front top left is (-1,2,-3).
		v3FrontTopLeft = new Vector3(center.x - extents.x, center.y + extents.y, center.z - extents.z);
		v3FrontTopRight = new Vector3(center.x + extents.x, center.y + extents.y, center.z - extents.z);
		v3FrontBottomLeft = new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z);
		v3FrontBottomRight = new Vector3(center.x + extents.x, center.y - extents.y, center.z - extents.z);
		v3BackTopLeft = new Vector3(center.x - extents.x, center.y + extents.y, center.z + extents.z);
		v3BackTopRight = new Vector3(center.x + extents.x, center.y + extents.y, center.z + extents.z);
		v3BackBottomLeft = new Vector3(center.x - extents.x, center.y - extents.y, center.z + extents.z);
		v3BackBottomRight = new Vector3(center.x + extents.x, center.y - extents.y, center.z + extents.z);

		DrawBox(color, material);
	}
	void DrawBox(Color color, Material material)
	{

		
		// Vertices go in pairs, one pair per edge: four front, four back, then four joining the
		// two faces.
		// The colour is set before SetPass, which applies it, and both before GL.Begin opens the
		// batch.
		material.SetColor("_Color", color);
		material.SetPass(0);
		GL.Begin(GL.LINES);
		
		GL.Vertex3(v3FrontTopLeft.x, v3FrontTopLeft.y, v3FrontTopLeft.z);
		GL.Vertex3(v3FrontTopRight.x, v3FrontTopRight.y, v3FrontTopRight.z);
		
		GL.Vertex3(v3FrontTopRight.x, v3FrontTopRight.y, v3FrontTopRight.z);
		GL.Vertex3(v3FrontBottomRight.x, v3FrontBottomRight.y, v3FrontBottomRight.z);
		
		GL.Vertex3(v3FrontBottomRight.x, v3FrontBottomRight.y, v3FrontBottomRight.z);
		GL.Vertex3(v3FrontBottomLeft.x, v3FrontBottomLeft.y, v3FrontBottomLeft.z);
		
		
		GL.Vertex3(v3FrontBottomLeft.x, v3FrontBottomLeft.y, v3FrontBottomLeft.z);
		GL.Vertex3(v3FrontTopLeft.x, v3FrontTopLeft.y, v3FrontTopLeft.z);
		
		GL.Vertex3(v3BackTopLeft.x, v3BackTopLeft.y, v3BackTopLeft.z);
		GL.Vertex3(v3BackTopRight.x, v3BackTopRight.y, v3BackTopRight.z);
		
		GL.Vertex3(v3BackTopRight.x, v3BackTopRight.y, v3BackTopRight.z);
		GL.Vertex3(v3BackBottomRight.x, v3BackBottomRight.y, v3BackBottomRight.z);
		
		GL.Vertex3(v3BackBottomRight.x, v3BackBottomRight.y, v3BackBottomRight.z);
		GL.Vertex3(v3BackBottomLeft.x, v3BackBottomLeft.y, v3BackBottomLeft.z);
		
		
		GL.Vertex3(v3BackBottomLeft.x, v3BackBottomLeft.y, v3BackBottomLeft.z);
		GL.Vertex3(v3BackTopLeft.x, v3BackTopLeft.y, v3BackTopLeft.z);
		
		GL.Vertex3(v3FrontTopLeft.x, v3FrontTopLeft.y, v3FrontTopLeft.z);
		GL.Vertex3(v3BackTopLeft.x, v3BackTopLeft.y, v3BackTopLeft.z);
		
		GL.Vertex3(v3FrontTopRight.x, v3FrontTopRight.y, v3FrontTopRight.z);
		GL.Vertex3(v3BackTopRight.x, v3BackTopRight.y, v3BackTopRight.z);
		
		GL.Vertex3(v3FrontBottomRight.x, v3FrontBottomRight.y, v3FrontBottomRight.z);
		GL.Vertex3(v3BackBottomRight.x, v3BackBottomRight.y, v3BackBottomRight.z);
		
		GL.Vertex3(v3FrontBottomLeft.x, v3FrontBottomLeft.y, v3FrontBottomLeft.z);
		GL.Vertex3(v3BackBottomLeft.x, v3BackBottomLeft.y, v3BackBottomLeft.z);

		GL.End();
	}
}

public class KSDrawBoundBox : MonoBehaviour {

	List<KSDrawBoxUnit> m_List = new List<KSDrawBoxUnit>();

	Material material ;

	

	static KSDrawBoundBox m_Singleton;

	

	public static KSDrawBoundBox Instance
	{
		get
		{
			// The component is looked up once on the object named Main Camera and cached; later
			// calls return the cached value.
			if(m_Singleton == null)
			{
				GameObject obj = GameObject.Find("Main Camera");
				
				m_Singleton = obj.GetComponent(typeof(KSDrawBoundBox)) as KSDrawBoundBox;		
			}
			return m_Singleton;
		}
	}

	void Start () {
	
	}
	public void AddObject(GameObject obj)
	{
		// One material is created on first use and shared by every unit, so each box sets its
		// colour on it just before its own pass.
		if(material == null)
		{
			material = new Material(Shader.Find("Custom/LineBox"));
		}
		
		
		KSDrawBoxUnit unit = new KSDrawBoxUnit();

		unit.SetModel(obj, material);

		m_List.Add(unit);
	}
	public void Clear()
	{
		m_List.Clear();
	}
	void OnPostRender()
	{
		if(m_List.Count ==0) return;
		// The GL matrix state is saved and restored around all boxes so rendering after this is
		// unaffected; an empty list returns before touching it.
		GL.PushMatrix() ;

		foreach(KSDrawBoxUnit box in m_List)
		{
			box.DrawBoundBox(Color.red) ;
		}

		GL.PopMatrix();


	}
	

}
