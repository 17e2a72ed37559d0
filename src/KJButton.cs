/*
 * Drives a texture-based UI button. It shows a pixel rectangle of a normal, press or select atlas
 * on its UITexture, sizes that texture and its BoxCollider from m_Info, and raises m_onPress and
 * m_onRelease with its GameObject and a stored string. Awake fetches the UITexture, BoxCollider
 * and UIToggle on the same object, and the other methods use them. UpdateButton turns atlas names
 * into textures, first through KSTextureSystem and then by loading the file through CreateTexture,
 * and keeps each in a field until a Set method clears it. OnPress swaps between the press and
 * normal images, or on toggle buttons flips the toggle and redraws.
 */
using UnityEngine;
using System.Collections.Generic;

public class KJButton : MonoBehaviour {

    /// <summary>
    /// Handlers receive the button's GameObject and the string held in m_strOnPress or
    /// m_strOnRelease, depending on which event fires.
    /// </summary>
    public delegate void VoidEventFunc(GameObject go, string strMethod);
    public event VoidEventFunc m_onPress;
    public event VoidEventFunc m_onRelease;


    public string m_strNormalAtlas;
    /// <summary>
    /// Each rect is in atlas pixels with y counted from the top. For example, (0, 0, 64, 32) on a
    /// 256x256 atlas becomes uvRect (0, 0.875, 0.25, 0.125).
    /// </summary>
    public Rect m_rectNormal;
    public string m_strPressAtlas;
    public Rect m_rectPress;
    public string m_strSelectAtlas;
    public Rect m_rectSelect;



    [HideInInspector]
    public UITexture m_Texture;

    private BoxCollider m_Collider;



    /// <summary>
    /// null means not yet resolved. A failed lookup also leaves null, so the next UpdateButton
    /// tries again.
    /// </summary>
    private Texture2D m_NormalAtlas;
    private Texture2D m_PressAtlas;
    private Texture2D m_SelectAtlas;

    public UILabel m_Label;

    /// <summary>
    /// A static cache keyed by file name and shared by every KJButton; CreateTexture adds entries,
    /// nothing here removes them, and failed loads are not stored.
    /// </summary>
    [HideInInspector]
    public static Dictionary<string, Texture2D> m_dicTexture = new Dictionary<string, Texture2D>();

    [HideInInspector]
    public string m_strOnPress;
    [HideInInspector]
    public string m_strOnRelease;

	[HideInInspector] 
	public UXButton m_Info;

    [HideInInspector]
    public UIToggle m_Toggle;

    public bool bShow;

    public static Texture2D CreateTexture(string fileName)
    {
        if (true == m_dicTexture.ContainsKey(fileName))
        {
            return m_dicTexture[fileName];
        }

        // The path is s_Path_UX followed directly by the name, with no separator added.
        string _FullName = KSMain.Instance.s_Path_UX + fileName;

        byte[] _bytes = KSFileUtilAPI.readByteFromFile(_FullName);
        // The 1x1 size is only a starting point; a successful LoadImage replaces it with the
        // decoded image's size.
        Texture2D _texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        bool bLoad = _texture.LoadImage(_bytes);
        if (false == bLoad)
        {
            Debug.LogError("CreateTexture " + fileName + " Error !!!");
            // The unusable texture is destroyed and nothing is cached, so the next call with this
            // name reads the file again.
            Destroy(_texture);
            return null;
        }

        m_dicTexture[fileName] = _texture;

        return _texture;
    }

    /// <summary>
    /// Any of these may be null if the component is missing, but OnPress and UpdateButton read
    /// m_Toggle.enabled without a check, so the GameObject needs a UIToggle.
    /// </summary>
    void Awake()
    {
        m_Texture = GetComponent<UITexture>();
        m_Collider = GetComponent<BoxCollider>();
        m_Toggle = GetComponent<UIToggle>();
    }

	// Use this for initialization
	void Start () {
	}


    /// <summary>
    /// Only a change to true raises m_onPress; a change to false raises nothing. Both redraw
    /// through UpdateButton, which picks the select image while the value is true.
    /// </summary>
    public void OnValueChange(UIToggle toggle)
    {
        if (toggle.value)
        {

            if (m_onPress != null)
            {
                KSUtilAPI.Log("KJButton OnValueChange");
                m_onPress(gameObject, m_strOnPress);
            }
        }
        else
        {

        }

        UpdateButton();
    }
    /// <summary>
    /// No code in this class calls this from Awake or Start. Until a Set method, OnValueChange or a
    /// toggle press runs it, no atlas is resolved and OnPress has no image to swap. The press atlas
    /// is only resolved here; OnPress is what draws it.
    /// </summary>
    public void UpdateButton()
    {

        // normalatlas 시작
        if ((m_strNormalAtlas != null) && (!m_strNormalAtlas.Equals(string.Empty)))
        {
            // cash
            if (m_NormalAtlas == null)
            {
                // KSTextureSystem is asked first. Only when it has nothing under this name is the
                // file loaded, and then it is registered there under the same name for later
                // lookups.
                Texture2D _atlas = KSTextureSystem.Instance.GetTexture(m_strNormalAtlas);
                if (_atlas == null)
                {
                    _atlas = CreateTexture(m_strNormalAtlas);
                    if (_atlas != null)
                        KSTextureSystem.Instance.RegMaterial(m_strNormalAtlas, _atlas, null);
                }
                m_NormalAtlas = _atlas;
            }

            if (m_NormalAtlas != null)
            {
                if (m_Texture != null)
                {
                    // The normal image shows when the toggle is disabled or off. Otherwise the
                    // select image is used if a select atlas name is set, and if none is set the
                    // image stays as it was.
                    if (!m_Toggle.enabled || !m_Toggle.value)
                    {
                        m_Texture.mainTexture                                   = m_NormalAtlas;
                        // Divides the pixel rect by the atlas size and flips y, because the rect
                        // counts from the top while texture coordinates count from the bottom.
                        m_Texture.uvRect = new Rect(m_rectNormal.x / m_NormalAtlas.width,
                                                    1 - (m_rectNormal.y / m_NormalAtlas.height + m_rectNormal.height / m_NormalAtlas.height),
                                                    m_rectNormal.width / m_NormalAtlas.width,
                                                    m_rectNormal.height / m_NormalAtlas.height);

						if (null == m_Info) {
							Debug.LogError (gameObject.name + " m_Info is null");
						}
						else
						{
							m_Texture.width = m_Info.size.width;
							m_Texture.height = m_Info.size.height;
						}
                    }
                    else if (!string.IsNullOrEmpty(m_strSelectAtlas) && m_strSelectAtlas.Length > 0)
                    {
                        // cash
                        if (m_SelectAtlas == null)
                        {
                            Texture2D _atlas = KSTextureSystem.Instance.GetTexture(m_strSelectAtlas);
                            if (_atlas == null)
                            {
                                _atlas = CreateTexture(m_strSelectAtlas);
                                if (_atlas != null)
                                    KSTextureSystem.Instance.RegMaterial(m_strSelectAtlas, _atlas, null);
                            }
                            m_SelectAtlas = _atlas;
                        }

                        // A select atlas that failed to load leaves the image as it was.
                        if (m_SelectAtlas != null)
                        {
                            m_Texture.mainTexture                              = m_SelectAtlas;
                            m_Texture.uvRect = new Rect(m_rectSelect.x / m_SelectAtlas.width,
                                                        1 - (m_rectSelect.y / m_SelectAtlas.height + m_rectSelect.height / m_SelectAtlas.height),
                                                        m_rectSelect.width / m_SelectAtlas.width,
                                                        m_rectSelect.height / m_SelectAtlas.height);

                            m_Texture.width = m_Info.size.width;
                            m_Texture.height = m_Info.size.height;
                        }
                    }
					// The collider follows m_Info's size whenever the normal atlas and texture
					// exist, even if no image changed, so SetWidth and SetHeight also resize the
					// clickable area.
					if (m_Collider != null && null != m_Info)
					{
						m_Collider.size = new Vector3(m_Info.size.width, m_Info.size.height, 1);
                    }
                }
            }
        }
        // normalatlas 끝


        // pressatlas 시작
        if ((null != m_strPressAtlas) && (!m_strPressAtlas.Equals(string.Empty)))
        {
            // cash
            if (m_PressAtlas == null)
            {
                Texture2D _atlas = KSTextureSystem.Instance.GetTexture(m_strPressAtlas);
                if (_atlas == null)
                {
                    _atlas = CreateTexture(m_strPressAtlas);
                    if (_atlas != null)
                        KSTextureSystem.Instance.RegMaterial(m_strPressAtlas, _atlas, null);
                }
                m_PressAtlas = _atlas;
            }
        }
        // pressatlas 끝
    }

    /// <summary>
    /// Set once the press image is applied, so repeated down events do not apply it again; only a
    /// release that restores the normal image sets it back to false.
    /// </summary>
    bool isChangePressTexture = false;

    void OnPress(bool isDown)
    {
        // Toggle buttons flip their value on the press down only, so one tap toggles once. Press
        // and release handlers are not raised on this path.
        if (m_Toggle.enabled)
        {
            if (!isDown)
            {
                return;
            }
            if (m_Toggle.value)
            {
                m_Toggle.value = false;
            }
            else
            {
                m_Toggle.value = true;
            }

            UpdateButton();
            return;
        }

        if (isDown)
        {
            KSUtilAPI.Log("OnPress");

            if (m_PressAtlas != null)
            {
                if (false == isChangePressTexture)
                {
                    m_Texture.mainTexture = m_PressAtlas;
                    m_Texture.uvRect = new Rect(m_rectPress.x / m_PressAtlas.width,
                                                1 - (m_rectPress.y / m_PressAtlas.height + m_rectPress.height / m_PressAtlas.height),
                                                m_rectPress.width / m_PressAtlas.width,
                                                m_rectPress.height / m_PressAtlas.height);

                    m_Texture.width = m_Info.size.width;
                    m_Texture.height = m_Info.size.height;

                    m_Collider.size = new Vector3(m_Info.size.width, m_Info.size.height, 1);
                    isChangePressTexture = true;
                }
            }
            // m_onPress fires on every down event, whether or not a press atlas exists.
            if (m_onPress != null)
            {
                KSUtilAPI.Log("KJButton m_onPress 00001");
                m_onPress(gameObject, m_strOnPress);
            }
        }
        else
        {
            KSUtilAPI.Log("OnRelease");

            // With no normal atlas, the image and isChangePressTexture stay as they are, so the
            // press image remains after release.
            if (m_NormalAtlas != null)
            {
                m_Texture.mainTexture = m_NormalAtlas;
                m_Texture.uvRect = new Rect(m_rectNormal.x / m_NormalAtlas.width,
                                            1 - (m_rectNormal.y / m_NormalAtlas.height + m_rectNormal.height / m_NormalAtlas.height),
                                            m_rectNormal.width / m_NormalAtlas.width,
                                            m_rectNormal.height / m_NormalAtlas.height);

                m_Texture.width = m_Info.size.width;
                m_Texture.height = m_Info.size.height;

                m_Collider.size = new Vector3(m_Info.size.width, m_Info.size.height, 1);
                isChangePressTexture = false;
            }

            if (m_onRelease != null)
            {
                m_onRelease(gameObject, m_strOnRelease);
            }
        }
    }

    public void SetWidth(int width)
    {
        // m_Info is updated first because UpdateButton takes the texture and collider sizes from
        // m_Info.size, not from the argument; SetHeight works the same way.
        m_Info.size.width = width;
        m_Texture.width = width;
        UpdateButton();
    }

    public void SetHeight(int height)
    {
        m_Info.size.height = height;
        m_Texture.height = height;
        UpdateButton();
    }

    public void SetNormalAtlas(string strAtlas)
    {
        m_Info.spriteAtlasNormal = strAtlas;
        m_strNormalAtlas = strAtlas;
        // Clearing the cached texture makes UpdateButton resolve the new name instead of keeping
        // the old one; a null or empty name skips the normal section, so the current image stays.
        m_NormalAtlas = null;
        UpdateButton();
    }

    
    public void SetPressAtlas(string strAtlas)
    {
        m_Info.spriteAtlasPress = strAtlas;
        m_strPressAtlas = strAtlas;
        // The new press image appears only on the next press, because UpdateButton only resolves
        // it.
        m_PressAtlas = null;
        UpdateButton();
    }
    
    public void SetSelectAtlas(string strAtlas)
    {
        m_Info.spriteAtlasSelected = strAtlas;
        m_strSelectAtlas = strAtlas;
        m_SelectAtlas = null;
        UpdateButton();
    }
}
