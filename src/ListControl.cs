/*
 * Lays out list rows under a grid over a KJFrame background. ClearListItems destroys the tracked
 * rows and sets isReposition; LateUpdate then moves the grid to half the background's size along
 * its arrangement axis and calls Reposition.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListControl : MonoBehaviour {

	public GameObject m_ListControlItemPrefab;

	public UIGrid m_RootGrid;
	public KJFrame m_BackGround;

	private List<GameObject> m_ListItems = new List<GameObject>();

	public bool isReposition = false;

	private void ClearListItems()
	{
		int nSize = m_ListItems.Count;
		for(int i = 0; i < nSize ; ++i )
		{
			DestroyImmediate(m_ListItems[i]);
		}
		m_ListItems.Clear();
		isReposition = true;
	}
	
	void LateUpdate()
	{
		if( isReposition )
		{
			if( UIGrid.Arrangement.Vertical == m_RootGrid.arrangement)
			{
				m_RootGrid.transform.SetLocalPositionY( m_BackGround.m_Texture.height / 2 );
			}
			else if( UIGrid.Arrangement.Horizontal == m_RootGrid.arrangement )
			{
				m_RootGrid.transform.SetLocalPositionX( m_BackGround.m_Texture.width / 2 );
			}
			m_RootGrid.Reposition();
			// Reset after one pass so the layout runs once per change.
			isReposition = false;
		}
	}

	public UIPanel m_ScrollView;

	void OnDestroy()
	{

	}

}
