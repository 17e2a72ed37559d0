/*
 * Describes UI objects for XML storage. The XmlInclude attributes let an XmlSerializer over
 * List<UXObject> write and read each subclass, marked by its xsi:type. Each subclass sets type in
 * its constructor, but type is also a serialized field, so a value in the file overrides it after
 * construction. Code branches on type rather than the runtime class.
 */
using System.Xml.Serialization;
using UnityEngine;

[XmlInclude(typeof(UXCanvas))]
[XmlInclude(typeof(UXLabel))]
[XmlInclude(typeof(UXButton))]
[XmlInclude(typeof(UXDialog))]
[XmlInclude(typeof(UXFrame))]
[XmlInclude(typeof(UXListItem))]
[XmlInclude(typeof(UXList))]
[System.Serializable]
public class UXObject
{
    /// <summary>
    /// setUXText casts to UXButton when this is BUTTON, so type and class must agree.
    /// </summary>
    public UXType type;
    public string id;
    public string name;
    public string tag;

    public UXAnchorType anchor;
    /// <summary>
    /// Created up front so readers and writers never meet a null position or size.
    /// </summary>
    public UXPosition pos = new UXPosition();
    public UXSize size = new UXSize();
    public bool isVisible = true;
    public bool isEnable = true;

    /// <summary>
    /// Empty for top-level objects; nested frames and buttons carry their owner's id.
    /// </summary>
    public string parentId = string.Empty;
}

public class UXPosition
{
    public int posX; // 부모 위치로부터
    public int posY;
}

public class UXSize
{
    public int width;
    public int height;
}



public class UXCanvas : UXObject
{
    public UXCanvas()
    {
        type = UXType.CANVAS;
    }
}
public class UXButton : UXObject
{
    public UXButton()
    {
        type = UXType.BUTTON;
    }

    public UXButtonType buttonType;

    /// <summary>
    /// Per state: an atlas name, uv1 for the rect's pixel x and y, uv2 for its width and height.
    /// </summary>
    public string spriteAtlasNormal;
    public Vector2 uv1Normal;
    public Vector2 uv2Normal;

    public string spriteAtlasPress;
    public Vector2 uv1Press;
    public Vector2 uv2Press;

    public string spriteAtlasSelected;
    public Vector2 uv1Selected;
    public Vector2 uv2Selected;

    public UXLabel label = new UXLabel();
    public System.Collections.Generic.List<UXEvent> events = new System.Collections.Generic.List<UXEvent>();

    public int group = -1;


    /// <summary>
    /// Returns the first event of that type, or null; later duplicates are not reached.
    /// </summary>
    public UXEvent GetEvent(UXEventType type)
    {
        int nSize = events.Count;
        for (int i = 0; i < nSize; ++i)
        {
            if (events[i].eventType == type)
            {
                return events[i];
            }
        }

        return null;
    }
}

public class UXLabel : UXObject
{
    public UXLabel()
    {
        type = UXType.LABEL;
    }

    public string text;
    public string fontName;
    public int fontSize;
    public Color fontColor = Color.black;
    public TextAlign textAlign;

}

public class UXEvent
{
    public UXEventType eventType;
    public string eventMethod;
    public string eventHandler;
    public string fxName;
}

public class UXList : UXObject
{
    public UXList()
    {
        type = UXType.LIST;
    }

    public UXFrame background = new UXFrame();
    public int cellHeight;
}

public class UXListItem : UXObject
{
    public UXListItem()
    {
        type = UXType.LISTITEM;
    }

    public UXFrame background = new UXFrame();

    public UXButton imageButton = new UXButton();

    public UXButton labelButton = new UXButton();
}

public class UXDialog : UXObject
{
    public UXDialog()
    {
        type = UXType.DIALOG;
    }

    public System.Collections.Generic.List<UXEvent> EventList = new System.Collections.Generic.List<UXEvent>();
}

public class UXFrame : UXObject
{
    public UXFrame()
    {
        type = UXType.FRAME;
    }

    public UXFrameType frameType;
    public string spriteAtlas;
    public Vector2 uv1;
    public Vector2 uv2;
    public UXStretchType stretchType;

    /// <summary>
    /// White by default, like KJFrame.m_bgColor, and used as the fill for PLAINCOLOR frames.
    /// </summary>
    public Color bgColor = Color.white;
}
