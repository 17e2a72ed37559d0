/*
 * Enums for UI layout and behaviour: anchor positions, text alignment, button, element, frame,
 * stretch and event kinds. UXAnchorType.MAX is 9, the number of anchors before it.
 */
using UnityEngine;

public enum UXAnchorType{
	CENTER,
	TOP,
	RIGHTTOP,
	RIGHT,
	RIGHTBOTTOM,
	BOTTOM,
	LEFTBOTTOM,
	LEFT,
	LEFTTOP,
	MAX
};

public enum TextAlign
{
    LEFT,
    CENTER,
    RIGHT,
};

public enum UXButtonType
{
	BUTTON,
	CHECK,
};

public enum UXType
{
	CANVAS,
	BUTTON,
	LABEL,
	LIST,
	LISTITEM,
	DIALOG,
	FRAME,
};

public enum UXFrameType
{
	PLAINCOLOR,
	IMAGE,
};

public enum UXStretchType
{
	NONE,
	HORIZONTAL,
	VERTICAL,
	BOTH,
};

public enum UXEventType
{
	Down,
	UP,
};
