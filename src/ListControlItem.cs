/*
 * Holds a list row's background frame and two buttons and sets the row's box collider size, with
 * depth fixed at 1.
 */
using UnityEngine;

public class ListControlItem : MonoBehaviour {

	public KJFrame m_Background;
	public KJButton m_ImageButton;
	public KJButton m_LabelButton;

	private BoxCollider m_Collier;

	void Awake()
	{
		m_Collier = GetComponent<BoxCollider>();
	}

	public void SetCollierSize(float x, float y)
	{
		m_Collier.size = new Vector3( x, y, 1 );
	}
}
