/*
 * Builds editor UI objects (buttons, labels, lists, frames and list items) either with defaults,
 * when the description argument is null, or from a stored UXObject description. CreateItem
 * dispatches on the description's type; each Create method asks SearchParent for the transform to
 * attach under and the parent editor object, instantiates a prefab or adds an NGUI label, attaches
 * UXInfo, and then either records the parent id or copies the stored fields through SetButton and
 * SetFrame. Children of a list are placed under its root grid.
 */
using UnityEngine;

public class UXItem : MonoBehaviour {

	public UXType m_Type;
	[HideInInspector]
	public UXObject m_Object;
	/// <summary>
	/// Creates the item.
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="info">Info.</param>
	public static GameObject CreateItem(UXObject info)
	{
		// Each case casts info to the subclass matching its type, so type must agree with the
		// runtime class; any other type returns null.
		switch(info.type)
		{
		case UXType.BUTTON:
			return CreateButton((UXButton)info);
		case UXType.LABEL:
			return CreateLabel((UXLabel)info);
		case UXType.LIST:
			return CreateList((UXList)info);
		case UXType.FRAME:
			return CreateFrame((UXFrame)info);
		case UXType.LISTITEM:
			return CreateListItem((UXListItem)info);
		default:
			break;
		}
		return null;
	}
	/// <summary>
	/// Searchs the parent.
	/// </summary>
	/// <returns>The parent.</returns>
	/// <param name="ux">Ux.</param>
	public static Transform SearchParent(UXObject ux,ref GameObject objParent)
	{
		// The CENTER anchor is the default parent, used for CENTER, for a null ux, and when a parent id
		// finds nothing.
		Transform parent = UXEditorManager.Instance.m_Anchor[(int)UXAnchorType.CENTER].transform;
		
		if (ux != null) 
		{
			// Other anchors index m_Anchor by the enum's integer value.
			if(ux.anchor != UXAnchorType.CENTER)
				parent = UXEditorManager.Instance.m_Anchor[(int)ux.anchor].transform;
		}

		//버튼 다이얼로그에서 추가 경우
		if( ux == null)
		{

			// With no description the parent comes from the editor's current selection; with
			// nothing selected objParent stays null and the CENTER anchor is returned.
			GameObject objParentCheck = UXEditorManager.Instance.m_SelectedUXGameObject;

			if(objParentCheck != null)
			{

				objParent = objParentCheck;
				
				// 리스트 컨트롤 있는지 검사
				if(objParent.GetComponent<UXInfo>().GetInfo().type == UXType.LIST)
				{
					
					
					// A list's children go under its root grid rather than the list object itself,
					// so they are placed in the grid.
					parent = objParent.GetComponent<ListControl>().m_RootGrid.transform ;
				}
				else
					parent = objParent.transform ;
			}

			// The dialog path returns here, skipping the parentId lookup below.
			return parent;
		}

		if(string.IsNullOrEmpty(ux.parentId) == false )
		{		
			
			
			if(ux.parentId.Length >0)
			{
				// objParent receives the lookup result even when it is null, in which case the
				// anchor transform is kept.
				objParent = UXEditorManager.Instance.GetUXGameObject(ux.parentId);
				
				if(objParent != null)
				{
					// 리스트 컨트롤 있는지 검사
					if(objParent.GetComponent<UXInfo>().GetInfo().type == UXType.LIST)
					{

						
						parent = objParent.GetComponent<ListControl>().m_RootGrid.transform ;
					}
					else
						parent = objParent.transform ;
					
					
				}
				
			}
			
		}
		return parent;
	
	}
	/// <summary>
	/// Creates the list item.
	/// </summary>
	/// <returns>The list item.</returns>
	/// <param name="ux">Ux.</param>
	public static GameObject CreateListItem(UXListItem ux = null)
	{

		GameObject objParent = null;		

		Transform parent = SearchParent(ux,ref objParent);

		// A list item needs a list to live in; with no parent, or a parent that is not a list, it is
		// not created at all.
		if(objParent == null || objParent.GetComponent<ListControl>() == null)
			return null;

		GameObject obj = KJUtils.CreateBasicGameObject( Resources.Load("Prefabs/ListControlItem") as GameObject , parent) ;

		obj.name = "ListItem";

		ListControlItem item = obj.GetComponent<ListControlItem>() ;

		// List Control Update ...

		ListControl list = objParent.GetComponent<ListControl>() ; 


		// Flags the list so it rearranges its items after this one is added.
		list.isReposition = true ;


		UXInfo info = obj.AddComponent<UXInfo>();
		if(ux == null)
		{
			info.SetInfo(UXType.LISTITEM);

			UXInfo infoParent = objParent.GetComponent<UXInfo>();
			// A new item records its list's id as its parent id.
			info.SetParent(infoParent.GetInfo().id);

			// A vertical list gives each new item the list background's width, a horizontal one
			// its height, and copies that value into the item's UXInfo size.
			if(list.m_RootGrid.arrangement == UIGrid.Arrangement.Vertical)
			{

				item.m_Background.m_Info.size.width = list.m_BackGround.m_Info.size.width;
				info.GetInfo().size.width = item.m_Background.m_Info.size.width; // 등록 시 몰라도 됨

			}
			else if (list.m_RootGrid.arrangement == UIGrid.Arrangement.Horizontal)
			{

				item.m_Background.m_Info.size.height = list.m_BackGround.m_Info.size.height;
				info.GetInfo().size.height = item.m_Background.m_Info.size.height; // 등록 시 몰라도 됨
			}

		}
		else
		{
			// A stored item gets its name, position and its three parts from the description;
			// SetInfo then stores the description itself on this object's UXInfo.
			obj.name = ux.name;
			obj.transform.localPosition = new Vector3(ux.pos.posX, ux.pos.posY , 0);

			KJFrame frame = item.m_Background;
			KJButton labelButton = item.m_LabelButton ;
			KJButton imageButton = item.m_ImageButton ;
			SetFrame(frame, ux.background);
			SetButton(labelButton, ux.labelButton);
			SetButton(imageButton, ux.imageButton);
		
			
			info.SetInfo(ux);
		}

		// The collider is sized from the UXInfo size, which both branches fill before this line.
		item.SetCollierSize(info.GetInfo().size.width ,info.GetInfo().size.height);

		return obj;
	}
	/// <summary>
	/// Creates the button.
	/// </summary>
	/// <returns>The button.</returns>
	/// <param name="ux">Ux.</param>
	public static GameObject CreateButton(UXButton ux = null)
	{
		GameObject objParent = null;

		Transform parent = SearchParent(ux,ref objParent);

		GameObject obj = KJUtils.CreateBasicGameObject( Resources.Load("Prefabs/Button2D") as GameObject , parent);
		UXInfo info = obj.AddComponent<UXInfo>();
		if(ux == null)
		{
			obj.name = "Button";
			// New buttons are placed 100 units left of their parent's origin.
			Extensions.SetLocalPositionX(obj.transform, -100);
			info.SetInfo(UXType.BUTTON);

			// The parent id is recorded only when SearchParent found an editor object.
			if(objParent != null )
			{
				UXInfo infoParent = objParent.GetComponent<UXInfo>();
				info.SetParent(infoParent.GetInfo().id);
			}
		}
		else
		{
			obj.name = ux.name;
			// Position is set here and again, from the same values, inside SetButton.
			obj.transform.localPosition = new Vector3(ux.pos.posX, ux.pos.posY , 0);
			KJButton button = obj.GetComponent<KJButton>();
			SetButton(button, ux);
		}

		return obj;
	}
	/// <summary>
	/// Creates the label.
	/// </summary>
	/// <returns>The label.</returns>
	/// <param name="ux">Ux.</param>
	public static GameObject CreateLabel(UXLabel ux = null)
	{
		
		GameObject objParent = null;
		
		Transform parent = SearchParent(ux,ref objParent);

		// Labels are NGUI components added to a new child object rather than a prefab instance.
		UILabel label = NGUITools.AddChild<UILabel>(parent.gameObject);

		label.depth = 10 ;
		
		UXInfo info = label.gameObject.AddComponent<UXInfo>();
		if(ux == null)
		{
			label.gameObject.name = "Label";
			Extensions.SetLocalPositionX(label.transform, -100);
			label.bitmapFont = UXEditorManager.Instance.m_FontDefault;
			label.text = "New Label";
			info.SetInfo(UXType.LABEL);
			
			if(objParent != null )
			{
				UXInfo infoParent = objParent.GetComponent<UXInfo>();
				info.SetParent(infoParent.GetInfo().id);
			}
		}
		else
		{
			label.gameObject.name = ux.name;
			label.transform.localPosition = new Vector3(ux.pos.posX, ux.pos.posY , 0);
			label.width = ux.size.width ;
			label.height = ux.size.height;
			label.bitmapFont = UXEditorManager.Instance.m_FontDefault ;

			label.color = ux.fontColor ;
			label.fontSize = ux.fontSize;
			// Alignment is shifted by one, so a stored textAlign of 0 maps to the
			// NGUIText.Alignment member with value 1.
			label.alignment = (NGUIText.Alignment)((int)ux.textAlign + 1) ;

			
			label.text = ux.text ;
			info.SetInfo(ux);
		}
		
		return label.gameObject;
	}
	/// <summary>
	/// Creates the list.
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="ux">Ux.</param>
	public static GameObject CreateList(UXList ux = null)
	{
		
		GameObject objParent = null;
		Transform parent = SearchParent(ux,ref objParent);
		
		GameObject obj = KJUtils.CreateBasicGameObject( Resources.Load("Prefabs/ListControl") as GameObject ,parent);
		UXInfo info = obj.AddComponent<UXInfo>();
		if(ux == null)
		{
			obj.name = "List";
			Extensions.SetLocalPositionX(obj.transform, -100);
			info.SetInfo(UXType.LIST);

			if(objParent != null )
			{
				UXInfo infoParent = objParent.GetComponent<UXInfo>();
				info.SetParent(infoParent.GetInfo().id);
			}
		}
		else
		{
			obj.name = ux.name;
			obj.transform.localPosition = new Vector3(ux.pos.posX, ux.pos.posY , 0);

			ListControl list = obj.GetComponent<ListControl>();
			KJFrame frame = list.m_BackGround ;
			SetFrame(frame, ux.background);

			// The clip region is centred at the list's origin and sized from the description, so a
			// 200 by 300 list clips to a 200x300 area.
			list.m_ScrollView.baseClipRegion = new Vector4(0 , 0 , ux.size.width , ux.size.height );
			list.m_RootGrid.cellHeight = ux.cellHeight ;
			info.SetInfo(ux);
		}
		
		return obj;
	}
	/// <summary>
	/// Creates the frame.
	/// </summary>
	/// <returns>The frame.</returns>
	/// <param name="ux">Ux.</param>
	static GameObject CreateFrame(UXFrame ux = null)
	{
		
		GameObject objParent = null;
		Transform parent = SearchParent(ux,ref objParent);
		
		GameObject obj = KJUtils.CreateBasicGameObject( Resources.Load("Prefabs/Frame2D") as GameObject , parent);
		UXInfo info = obj.AddComponent<UXInfo>();
		if(ux == null)
		{
			obj.name = "Frame";
			Extensions.SetLocalPositionX(obj.transform, -100);
			info.SetInfo(UXType.FRAME);
			
			if(objParent != null )
			{
				UXInfo infoParent = objParent.GetComponent<UXInfo>();
				info.SetParent(infoParent.GetInfo().id);
			}
		}
		else
		{
			// SetFrame sets the name and position itself, so this branch needs no separate
			// assignments.
			KJFrame frame = obj.GetComponent<KJFrame>();
			SetFrame(frame, ux);
		}
		
		return obj;
	}
	/// <summary>
	/// Sets the button.
	/// </summary>
	/// <param name="button">Button.</param>
	/// <param name="buttonInfo">Button info.</param>
	static void SetButton(KJButton button , UXButton buttonInfo)
	{
		Extensions.SetLocalPositionX(button.transform , buttonInfo.pos.posX);
		Extensions.SetLocalPositionY(button.transform , buttonInfo.pos.posY);

		button.m_Label.text = buttonInfo.label.text;

		button.m_strNormalAtlas = buttonInfo.spriteAtlasNormal;
		// uv1 becomes the rect's x and y and uv2 its width and height; the same holds for the
		// press and select rects.
		button.m_rectNormal = new Rect(buttonInfo.uv1Normal.x , buttonInfo.uv1Normal.y , buttonInfo.uv2Normal.x , buttonInfo.uv2Normal.y);
		
		button.m_strPressAtlas = buttonInfo.spriteAtlasPress;
		button.m_rectPress = new Rect(buttonInfo.uv1Press.x , buttonInfo.uv1Press.y , buttonInfo.uv2Press.x , buttonInfo.uv2Press.y);
		
		button.m_strSelectAtlas = buttonInfo.spriteAtlasSelected;
		button.m_rectSelect = new Rect(buttonInfo.uv1Selected.x , buttonInfo.uv1Selected.y , buttonInfo.uv2Selected.x , buttonInfo.uv2Selected.y);
		
		// Only Down and UP events are copied; when one is absent the matching method name on the
		// button is left as it was.
		UXEvent eventDown = buttonInfo.GetEvent(UXEventType.Down);
		if(eventDown != null)
		{
			button.m_strOnPress = eventDown.eventMethod;
		}
		UXEvent eventUP = buttonInfo.GetEvent(UXEventType.UP);
		if(eventUP!= null)
		{
			button.m_strOnRelease = eventUP.eventMethod;
		}
		
		//KJButton != UIButton 속성이 외부에 노출되지 않음..일괄적으로 설정되길 원하는 방식이라 UXEvent 만 보고 생성함.
		
		
		
		
		if(buttonInfo.buttonType == UXButtonType.CHECK)
		{
			UIToggle toggle = button.GetComponent<UIToggle>();
			toggle.enabled = true;
			toggle.group = buttonInfo.group;
			toggle.value = true;
		}
		
		

		// An existing UXInfo, such as the one CreateButton adds, is reused rather than doubled.
		UXInfo info = button.gameObject.GetComponent<UXInfo>();
		if(info == null)
		{
			info = button.gameObject.AddComponent<UXInfo>();
		}
		info.SetInfo(buttonInfo);

		button.m_Info = buttonInfo ;
		
		
		// UpdateButton runs last so it sees every field set above.
		button.UpdateButton();
	}
	
	static void SetFrame(KJFrame frame , UXFrame frameInfo)
	{
		frame.name = frameInfo.name;
		frame.m_Type = frameInfo.frameType;
		Extensions.SetLocalPositionX(frame.transform , frameInfo.pos.posX);
		Extensions.SetLocalPositionY(frame.transform , frameInfo.pos.posY);
		frame.m_Texture.width = frameInfo.size.width;
		frame.m_Texture.height = frameInfo.size.height;
		frame.m_bgColor = frameInfo.bgColor;
		
		
		frame.m_strNormalAtlas = frameInfo.spriteAtlas;
		frame.m_rectNormal = new Rect( frameInfo.uv1.x , frameInfo.uv1.y , frameInfo.uv2.x  , frameInfo.uv2.y );
		

		
		frame.m_Info = frameInfo ;



		// Same reuse as in SetButton: the frame's UXInfo is taken if present, otherwise added.
		UXInfo info = frame.gameObject.GetComponent<UXInfo>();
		if(info == null)
		{
			info = frame.gameObject.AddComponent<UXInfo>();
		}
		info.SetInfo(frameInfo);
		
		// UpdateFrame runs after all frame fields and m_Info are assigned.
		frame.UpdateFrame();
	}
	
}
