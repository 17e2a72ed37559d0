/*
 * Draws lines, circle outlines and rectangle outlines with the immediate-mode GUI by stretching
 * one shared 1x1 texture along a rotated GUI matrix; the circle and rectangle are built from
 * one-pixel DrawLineEX segments.
 */
using UnityEngine;

public class CRDrawLine : MonoBehaviour {
	public static Texture2D lineTex;
	
	
	public static void DrawLineEX(Vector2 start, Vector2 end, Color color, int width) {
		Color savedColor = GUI.color;
		GUI.color = color;
		
		// The texture is created on the first call and reused afterwards; only its tint, taken
		// from GUI.color, changes between calls.
		if(!lineTex) { lineTex = new Texture2D(1, 1); }
		Vector2 d = end - start;
		// Turns the slope into degrees. A vertical line divides by zero, and Atan of infinity
		// still gives 90 degrees. A line of zero length has no slope and is not turned.
		float angle = d == Vector2.zero ? 0F : 57.29578F * Mathf.Atan(d.y / d.x);
		// Atan only yields -90 to 90 degrees, so lines pointing left are turned another half
		// circle.
		if(d.x < 0F) { angle += 180F; }
		
		// width / 2 is integer division before Ceil, so width 3 gives a half width of 1 and the
		// strip runs from start.y - 1 to start.y + 2.
		int halfWidth = (int)Mathf.Ceil((float)(width / 2));
		GUIUtility.RotateAroundPivot(angle, start);
		GUI.DrawTexture(new Rect(start.x, start.y - halfWidth, d.magnitude, width), lineTex);
		GUIUtility.RotateAroundPivot(-angle, start);
		
		GUI.color = savedColor;
	}
	
	public static void DrawCircle(Vector3 vCenter, float radius, Color color) {
		
		// Flips y from bottom-up screen coordinates to the top-down GUI space that DrawLineEX
		// draws in.
		vCenter.y = Screen.height - vCenter.y;
		
		float x;
		float y;
		for(float ang = 0.0f; ang < 2 * Mathf.PI; ang += 0.1f)
		{
			
			x = radius * Mathf.Cos(ang);
			y = radius * Mathf.Sin(ang);
			Vector3 v1 = new Vector3(x, y, 0);
			x = radius * Mathf.Cos(ang + 0.1f);
			y = radius * Mathf.Sin(ang + 0.1f);
			Vector3 v2 = new Vector3(x, y, 0);
			
			
			CRDrawLine.DrawLineEX(vCenter+v1, vCenter+v2, color , 1);
		}
		
		
		
		
	}
	
	
	public static void DrawRect2D(Rect rect , Color col)
	{
		Vector2 pos = new Vector2(rect.x + rect.width / 2f , rect.y + rect.height / 2f);
		Vector2 scal = new Vector2(rect.width , rect.height) ;
		
		DrawRect(pos , col , scal);
	}
	public static void DrawRect(Vector2 pos, Color col, Vector2 scale)
	{
		Vector2 s=scale*0.5f;
		Vector2[] v={
			pos+new Vector2(s.x, s.y),
			pos+new Vector2(-s.x, s.y),
			pos+new Vector2(-s.x,-s.y),
			pos+new Vector2( s.x,-s.y)
		};
		CRDrawLine.DrawLineEX(v[0],v[1],col , 1);
		CRDrawLine.DrawLineEX(v[1],v[2],col , 1);
		CRDrawLine.DrawLineEX(v[2],v[3],col , 1);
		CRDrawLine.DrawLineEX(v[3],v[0],col , 1);
	}
}
