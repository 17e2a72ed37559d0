/*
 * Subclass of UIButtonMessage that adds only an empty public constructor.
 */
using UnityEngine;

public class OnPress_Button : UIButtonMessage
{
	public OnPress_Button()
	{}
}
