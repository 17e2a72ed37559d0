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
	/// <summary>
	/// MAX is the count of anchor values, not an anchor.
	/// </summary>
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
