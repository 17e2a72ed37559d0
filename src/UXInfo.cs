/*
 * Keeps the UXObject description of its GameObject. SetInfo(UXObject) stores a loaded description;
 * SetInfo(UXType) builds one from this object's components, copying position, size, text, atlas
 * names and pixel rects. New ids are a type prefix plus the current Unix time in milliseconds.
 * CreateUXFrame and CreateUXButton assign the new description back into the component and redraw
 * it, and the frames and buttons nested in lists and rows take the parent's id as parentId.
 */
using UnityEngine;

public class UXInfo : MonoBehaviour {

    private UXObject m_Info;

    public void SetInfo( UXObject info )
    {
        m_Info = info;
    }

	private UXFrame CreateUXFrame( KJFrame frame, string parendID = "" )
	{
		UXFrame retFrame = new UXFrame();
		retFrame.name = frame.name;
		// Objects created in the same millisecond with the same prefix get equal ids.
		retFrame.id = string.Format("Frame_{0}", KJUtils.ConvertToTimestamp());

		retFrame.frameType = frame.m_Type;
        // Casting truncates toward zero: 12.7 becomes 12, -3.9 becomes -3.
        retFrame.pos.posX = (int)frame.transform.localPosition.x;
        retFrame.pos.posY = (int)frame.transform.localPosition.y;

        // stretchType is left at its default value, which UpdateFrame then applies.
        retFrame.size.width = frame.m_Texture.width;
        retFrame.size.height = frame.m_Texture.height;

        retFrame.bgColor = frame.m_bgColor;

        retFrame.spriteAtlas = frame.m_strNormalAtlas;
        // uv1 and uv2 hold the pixel rect's x, y and width, height, not UV coordinates.
        retFrame.uv1 = new Vector2( frame.m_rectNormal.x, frame.m_rectNormal.y );
        retFrame.uv2 = new Vector2( frame.m_rectNormal.width, frame.m_rectNormal.height );

        retFrame.parentId = parendID ;

        // Must precede UpdateFrame, which reads stretchType and size from m_Info.
        frame.m_Info = retFrame;
        frame.UpdateFrame();

		return retFrame;
	}

	/// <summary>
	/// Same pattern as CreateUXFrame for all three button states; events and group keep their
	/// defaults.
	/// </summary>
	private UXButton CreateUXButton( KJButton button, string parentID = "" )
	{
		UXButton retButton = new UXButton();
		retButton.name = button.name;
		retButton.id = string.Format("Button_{0}", KJUtils.ConvertToTimestamp());
		
		retButton.pos.posX = (int)button.transform.localPosition.x;
		retButton.pos.posY = (int)button.transform.localPosition.y;
		
		retButton.size.width = button.m_Texture.width;
		retButton.size.height = button.m_Texture.height;
		
		retButton.label.text = button.m_Label.text;
		
		retButton.spriteAtlasNormal = button.m_strNormalAtlas;
		retButton.uv1Normal = new Vector2(button.m_rectNormal.x, button.m_rectNormal.y);
		retButton.uv2Normal = new Vector2(button.m_rectNormal.width, button.m_rectNormal.height);
		
		retButton.spriteAtlasPress = button.m_strPressAtlas;
		retButton.uv1Press = new Vector2(button.m_rectPress.x, button.m_rectPress.y);
		retButton.uv2Press = new Vector2(button.m_rectPress.width, button.m_rectPress.height);
		
		retButton.spriteAtlasSelected = button.m_strSelectAtlas;
		retButton.uv1Selected = new Vector2(button.m_rectSelect.x, button.m_rectSelect.y);
		retButton.uv2Selected = new Vector2(button.m_rectSelect.width, button.m_rectSelect.height);

        retButton.parentId = parentID;

        button.m_Info = retButton;
        button.UpdateButton();

		return retButton;
	}

    /// <summary>
    /// Replaces m_Info; CANVAS, DIALOG and other types with no case leave it unchanged.
    /// </summary>
    public void SetInfo(UXType type)
    {
        switch (type)
        {
            case UXType.BUTTON:
            {
                KJButton button = GetComponent<KJButton>();

				UXButton retButton = CreateUXButton( button );
				     
                m_Info = retButton;
            }
            break;

            case UXType.LABEL:
            {
				UILabel label = GetComponent<UILabel>();
				
                UXLabel retLabel = new UXLabel();
                retLabel.name = gameObject.name;
                retLabel.id = string.Format("Label_{0}", KJUtils.ConvertToTimestamp());

                // Without a UILabel only name and id are filled.
                if (label != null)
                {
                    retLabel.size.width = label.width;
                    retLabel.size.height = label.height;
                    retLabel.pos.posX = (int)transform.localPosition.x;
                    retLabel.pos.posY = (int)transform.localPosition.y;

                    retLabel.text = label.text;
                    retLabel.fontColor = label.color;
                    retLabel.fontSize = label.fontSize;
                    retLabel.fontName = label.bitmapFont.name;

                    // TextAlign sits one below NGUI's alignment (Left is 1), as UXItem.CreateLabel
                    // reads it back; zero (Automatic) or less becomes LEFT.
                    int nAlign = (int)label.alignment;
                    if (nAlign > 0)
                    {
                        retLabel.textAlign = (TextAlign)(nAlign - 1);
                    }
                    else
                    {
                        retLabel.textAlign = TextAlign.LEFT;
                    }
				}
                m_Info = retLabel;
            }
            break;
            case UXType.LIST:
            {
                UXList retList = new UXList();
                retList.name = gameObject.name;
                retList.id = string.Format("List_{0}", KJUtils.ConvertToTimestamp());

                // frame
                ListControl list = GetComponent<ListControl>();

                // Without a ListControl the list keeps an empty background and zero size and
                // position.
                if (list != null)
                {
                    retList.pos.posX = (int)transform.localPosition.x;
                    retList.pos.posY = (int)transform.localPosition.y;

                    KJFrame frame = list.m_BackGround;

					// The background's parentId is the list's id.
					UXFrame retFrame = CreateUXFrame( frame, retList.id );
					retList.background = retFrame; 

                    retList.size.width = frame.m_Texture.width;
                    retList.size.height = frame.m_Texture.height;

                    // Truncated to whole pixels.
                    retList.cellHeight = (int)list.m_RootGrid.cellHeight;
                }
                m_Info = retList;
            }
            break;

            case UXType.FRAME:
            {
                KJFrame frame = GetComponent<KJFrame>();

				UXFrame retFrame = CreateUXFrame( frame );

                m_Info = retFrame;
            }
            break;

            case UXType.LISTITEM:
            {
                UXListItem retListItem = new UXListItem();
                retListItem.name = gameObject.name;
                retListItem.id = string.Format("ListItem_{0}", KJUtils.ConvertToTimestamp());

                ListControlItem item = GetComponent<ListControlItem>();

                if (item != null)
                {
                    retListItem.size.width = item.m_Background.m_Texture.width;
                    retListItem.size.height = item.m_Background.m_Texture.height;

                    retListItem.pos.posX = (int)transform.localPosition.x;
                    retListItem.pos.posY = (int)transform.localPosition.y;

                    // The background and both buttons take the row's id as parent.
                    UXFrame retFrame = CreateUXFrame( item.m_Background, retListItem.id );
					retListItem.background = retFrame;

					UXButton retLabelButton = CreateUXButton( item.m_LabelButton , retListItem.id);
					retListItem.labelButton = retLabelButton;

					UXButton retImageButton = CreateUXButton( item.m_ImageButton , retListItem.id);
					retListItem.imageButton = retImageButton;
                }

                m_Info = retListItem;
            }
            break;
        }
    }

    public UXObject GetInfo()
    {
        return m_Info;
    }

    /// <summary>
    /// m_Info must be set first.
    /// </summary>
    public void SetParent(string id)
    {
        m_Info.parentId = id;
    }
}
