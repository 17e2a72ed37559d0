/*
 * Loads UI descriptions from XML, builds one GameObject per new id through UXItem.CreateItem, and
 * indexes them by id in m_Dict. SetShow toggles an object, subscribes OnPress and OnRelease to a
 * button only while it is shown, and caches the bounds of shown objects in m_DictBoundRect.
 * Presses on the four pad ids set direction flags that Update turns into pitch and yaw each frame;
 * away from the Windows editor every press and release id also goes to the Android plugin manager.
 * Instance resolves lazily from the scene object named MainSystem.
 */
using System;
using System.Collections.Generic;
using JsonFx;
using JsonFx.Json;
using UnityEngine;

public class UXEditorManager : MonoBehaviour
{
    public GameObject m_UIRoot;
    public UIFont m_FontDefault;


    [HideInInspector]
    public GameObject m_SelectedUXGameObject;

    private List<GameObject> m_UXList = new List<GameObject>();

    /// <summary>
    /// Builds one object per id; ids already in m_Dict are skipped, so loading a file again adds
    /// nothing, and so are objects CreateItem builds nothing for (a canvas or dialog). Every new
    /// object starts hidden until SetShow shows it.
    /// </summary>
    public void LoadUXObject(string filename)
    {
        KSUtilAPI.Log("UXEditorManager LoadUXObject : " + filename);

        if (string.IsNullOrEmpty(filename))
        {
            return;
        }
        // If the file is absent from the documents path, Deserialize leaves the list empty and the
        // loop does nothing.
        XmlSerializationContainer<UXObject> container = new XmlSerializationContainer<UXObject>();
        container.Deserialize(filename);

        List<UXObject> list = container.GetList();

        int nSize = list.Count;
        for (int i = 0; i < nSize; ++i)
        {
            UXObject ux = list[i];

            if (m_Dict.ContainsKey(ux.id)) continue;
            GameObject uxGameObject = UXItem.CreateItem(ux);
            if (uxGameObject == null) continue;
            m_Dict.Add(list[i].id, uxGameObject);

            KSUtilAPI.Log("UXEditorManager LoadUXObject ux id = : " + list[i].id );
            
            m_UXList.Add(uxGameObject);

            if ( Application.platform == RuntimePlatform.WindowsEditor )
            {
                // SetShow(false) detaches button handlers only if the button's bShow flag was set,
                // and drops any bound rect cached under this id.
                uxGameObject.SetActive(false);
                SetShow( list[i].id, false );
			}
			else
			{
                uxGameObject.SetActive(false);
                SetShow( list[i].id, false );
			}
        }
    }

    /// <summary>
    /// Destroys the objects in m_UXList and empties it; m_Dict and m_DictBoundRect keep their
    /// entries.
    /// </summary>
    private void ClearUXObject()
    {
        int nSize = m_UXList.Count;
        for (int i = 0; i < nSize; ++i)
        {
            DestroyImmediate(m_UXList[i]);
        }
        m_UXList.Clear();
    }

    /// <summary>
    /// Linear search of m_UXList matching the id stored in each object's UXInfo; objects without a
    /// UXInfo or description are skipped, and null comes back when nothing matches.
    /// </summary>
    public GameObject GetUXGameObject(string id)
    {
        GameObject retObject = m_UXList.Find(go =>
        {
            UXInfo info = go.GetComponent<UXInfo>();

            if (info != null)
            {
                UXObject obj = info.GetInfo();
                if (obj != null)
                {
                    if (obj.id.Equals(id))
                    {
                        return true;
                    }
                }
            }
            return false;
        });

        return retObject;
    }

    public static UXEditorManager Instance
    {
        get
        {
            // Looked up once and cached in the static field for later calls.
            if (m_Singleton == null)
            {
                GameObject go = GameObject.Find("MainSystem");
                m_Singleton = go.GetComponent(typeof(UXEditorManager)) as UXEditorManager;
            }
            return m_Singleton;
        }
    }

    /// <summary>
    /// Matches the signature of a button's press handler. A non-pad id sets no flag.
    /// </summary>
    public void OnPress(GameObject obj, string strMethod)
    {
        KSUtilAPI.Log("OnPress KKK");
        UXInfo info = obj.GetComponent<UXInfo>();
        UXObject uxInfo = info.GetInfo();
        KSUtilAPI.Log("OnPress id = " + uxInfo.id);

        if (Application.platform == RuntimePlatform.WindowsEditor )
        {
            if ("wizcarto_pad_left" == uxInfo.id)
            {
                m_bPressDir_Left = true;
            }

            if ("wizcarto_pad_right" == uxInfo.id)
            {
                m_bPressDir_Right = true;
            }

            if ("wizcarto_pad_up" == uxInfo.id)
            {
                m_bPressDir_Up = true;
            }

            if ("wizcarto_pad_down" == uxInfo.id)
            {
                m_bPressDir_Down = true;
            }
        }
        else
        {
            // On any platform but the Windows editor, including other editors, every pressed id,
            // pad or not, is also forwarded.
            if ("wizcarto_pad_left" == uxInfo.id)
            {
                m_bPressDir_Left = true;
            }

            if ("wizcarto_pad_right" == uxInfo.id)
            {
                m_bPressDir_Right = true;
            }

            if ("wizcarto_pad_up" == uxInfo.id)
            {
                m_bPressDir_Up = true;
            }

            if ("wizcarto_pad_down" == uxInfo.id)
            {
                m_bPressDir_Down = true;
            }
			
			KSAndroidPluginManager.GetInstance().onPressEvent(uxInfo.id);
		}
    }

    /// <summary>
    /// Mirrors OnPress by clearing flags; releasing one direction while another is held leaves the
    /// other set, so Update switches to it.
    /// </summary>
    public void OnRelease(GameObject obj, string strMethod)
    {
        KSUtilAPI.Log("OnRelease KKK");
        UXInfo info = obj.GetComponent<UXInfo>();
        UXObject uxInfo = info.GetInfo();
        
        if (Application.platform == RuntimePlatform.WindowsEditor )
        {
            if ("wizcarto_pad_left" == uxInfo.id)
            {
                m_bPressDir_Left = false;
            }

            if ("wizcarto_pad_right" == uxInfo.id)
            {
                m_bPressDir_Right = false;
            }

            if ("wizcarto_pad_up" == uxInfo.id)
            {
                m_bPressDir_Up = false;
            }

            if ("wizcarto_pad_down" == uxInfo.id)
            {
                m_bPressDir_Down = false;
            }
        }
        else
        {
            if ("wizcarto_pad_left" == uxInfo.id)
            {
                m_bPressDir_Left = false;
            }

            if ("wizcarto_pad_right" == uxInfo.id)
            {
                m_bPressDir_Right = false;
            }

            if ("wizcarto_pad_up" == uxInfo.id)
            {
                m_bPressDir_Up = false;
            }

            if ("wizcarto_pad_down" == uxInfo.id)
            {
                m_bPressDir_Down = false;
            }
			KSAndroidPluginManager.GetInstance().onReleaseEvent(uxInfo.id);
		}
    }

    /// <summary>
    /// An unknown uid does nothing. The button's bShow flag keeps subscription to one per state, so
    /// showing twice adds the handlers once.
    /// </summary>
    public void SetShow(string uid, bool bShow)
    {
        if (m_Dict.ContainsKey(uid))
        {
            GameObject go = m_Dict[uid].gameObject;

            UXInfo info = go.GetComponent<UXInfo>();
            UXObject uxInfo = info.GetInfo();

            if (uxInfo.type == UXType.BUTTON)
            {
                KJButton button = go.gameObject.GetComponent<KJButton>();
                if( bShow )
                {
                    if( false == button.bShow )
                    {
                        button.m_onPress += OnPress;
                        button.m_onRelease += OnRelease;
                        button.bShow = true;
                    }
                }
                else
                {
                    if( true == button.bShow )
                    {
                        button.m_onPress -= OnPress;
                        button.m_onRelease -= OnRelease;
                        button.bShow = false;
                    }
                }
                
            }

            m_Dict[uid].gameObject.SetActive(bShow);

            if (bShow)
            {
                // The rect is measured on the first show and removed on hide, so hiding and
                // showing again measures it anew.
                if (!m_DictBoundRect.ContainsKey(uid))
                {
                    Rect rect = KSUtilAPI.GetBoundRect(go, 5);
                    m_DictBoundRect.Add(uid, rect);
                }
			}
			else
			{
                if (m_DictBoundRect.ContainsKey(uid))
                {
					m_DictBoundRect.Remove( uid );
                }
			}
		}
	}

    /// <summary>
    /// Bounds of currently shown objects, keyed by id.
    /// </summary>
    public Dictionary<string, Rect> m_DictBoundRect = new Dictionary<string, Rect>();

    /// <summary>
    /// Id to built object, filled by LoadUXObject.
    /// </summary>
    public Dictionary<string, GameObject> m_Dict = new Dictionary<string, GameObject>();
    private static UXEditorManager m_Singleton = null;
    public GameObject[] m_Anchor;

    /// <summary>
    /// Set by OnPress, cleared by OnRelease, read by Update each frame.
    /// </summary>
    bool m_bPressDir_Left;
    bool m_bPressDir_Right;
    bool m_bPressDir_Up;
    bool m_bPressDir_Down;

    /// <summary>
    /// The else-if chain applies one direction per frame in the order left, right, up, down: left
    /// and up held together give (1, 0).
    /// </summary>
    public void Update()
    {
		if(m_bPressDir_Left)
		{
			KSTouchControl.Instance.SetStaticPitchYaw(1.0f, 0);
		}
		else if(m_bPressDir_Right)
		{
			KSTouchControl.Instance.SetStaticPitchYaw(-1.0f, 0);
		}
		else if(m_bPressDir_Up)
		{
			KSTouchControl.Instance.SetStaticPitchYaw(0, 1.0f);
		}
		else if(m_bPressDir_Down)
		{
			KSTouchControl.Instance.SetStaticPitchYaw(0, -1.0f);
		}
    }

	public void setUXText( string ux_id, string ux_text )
	{
		if (m_Dict.ContainsKey(ux_id))
		{
			GameObject go = m_Dict[ux_id].gameObject;
			
			UXInfo info = go.GetComponent<UXInfo>();
			UXObject uxInfo = info.GetInfo();
			
			// A BUTTON description is a UXButton, so the cast below holds; both the shown label
			// and the stored description get the text so they stay equal. Other types are ignored.
			if (uxInfo.type == UXType.BUTTON)
			{
				KJButton button = go.gameObject.GetComponent<KJButton>();
				button.m_Label.text = ux_text;
				((UXButton)uxInfo).label.text = ux_text;
			}
			if( uxInfo.type == UXType.LABEL )
			{
				UILabel label = go.gameObject.GetComponent<UILabel>();
				label.text = ux_text;
			}
		}
	}

	public void showUXByID( bool visiblity, string ux_id )
	{
		// Pieces are not trimmed: "a, b" looks up " b", which is not found and so is skipped.
		string[] strArr = ux_id.Split(',');

		foreach(string str in strArr)
		{
			SetShow( str, visiblity );
		}
	}
}
