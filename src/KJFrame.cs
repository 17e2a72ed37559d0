/*
 * Picks and lays out a frame's background texture from its UXFrame description. Awake caches the
 * UITexture and optional BoxCollider, and Start calls UpdateFrame, which builds the texture once:
 * a solid m_bgColor fill for PLAINCOLOR, otherwise the texture registered under m_strNormalAtlas,
 * falling back to loading that file. It then maps the pixel rect m_rectNormal onto a UV rect,
 * sizes the widget by m_Info.stretchType and fits the collider to m_Info.size. m_Info must be
 * assigned before Start, since the stretch switch reads it whenever a texture exists.
 */
using UnityEngine;

public class KJFrame : MonoBehaviour {

	[HideInInspector]
	public UXFrame m_Info;

	public UXFrameType m_Type;

	[HideInInspector]
	public UITexture m_Texture;

	BoxCollider m_Collider;

	[HideInInspector]
	public Texture2D m_NormalAtlas;
	public string m_strNormalAtlas;
	public Rect m_rectNormal;

	public Color m_bgColor = Color.white;

	public static Texture2D CreateTexture( string fileName )
	{
		// The cache is shared with KJButton, so a name loaded by either class is read from disk
		// once.
		if( KJButton.m_dicTexture.ContainsKey( fileName ) )
		{
            return KJButton.m_dicTexture[fileName];
		}

		string filepath = KSMain.Instance.s_Path_UX + fileName;
		byte[] bytes = KSFileUtilAPI.readByteFromFile(filepath);

		// The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image.
		Texture2D tex = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
		bool validLoad = tex.LoadImage( bytes );
		// A failed decode caches nothing, so a later call with the same name reads the file again.
		if( false == validLoad )
		{
			Destroy( tex );
			return null;
		}

        KJButton.m_dicTexture[fileName] = tex;

		return tex;
	}

	/// <summary>
	/// Not cached, so each call makes a new 128x128 texture.
	/// </summary>
	public static Texture2D CreateTexture( Color color )
	{
		Texture2D tex = new Texture2D( 128, 128 );
		for( int y = 0; y < tex.height; ++y )
		{
			for( int x = 0; x < tex.width; ++x )
			{
                tex.SetPixel( x, y, color );
			}
		}
		tex.Apply();
		return tex;
	}
	
	// Use this for initialization
	void Awake () {

		m_Texture = GetComponent<UITexture>();
		m_Collider = GetComponent<BoxCollider>();

		// Depth -1 draws the frame below widgets at depth 0 or higher.
		m_Texture.depth = -1;
	}

	// Use this for initialization
	void Start () {

		UpdateFrame();
	}

	public void UpdateFrame()
	{
		//	Normal Frame //
		if( UXFrameType.PLAINCOLOR == m_Type )
		{
			if( null == m_NormalAtlas )
			{
					m_NormalAtlas = CreateTexture( m_bgColor );
			}
		}
		else
		{
			if( null == m_NormalAtlas )
			{
				// If neither the registry nor the file yields a texture, m_NormalAtlas stays null
				// and the next UpdateFrame tries again.
				Texture2D tex = KSTextureSystem.Instance.GetTexture(m_strNormalAtlas);
				if( null == tex )
				{
					tex = CreateTexture( m_strNormalAtlas );
					if( null != tex )
						KSTextureSystem.Instance.RegMaterial(m_strNormalAtlas, tex, null);
				}
				m_NormalAtlas = tex;
			}
		}

		if( null != m_NormalAtlas && null != m_Texture )
		{
			m_Texture.mainTexture = m_NormalAtlas;
			// The y term flips from top-left pixel rows to bottom-left UVs: atlas 256x256, rect
			// (64, 32, 128, 64) gives (0.25, 1 - (0.125 + 0.25) = 0.625, 0.5, 0.25).
			m_Texture.uvRect = new Rect( m_rectNormal.x 	  / m_NormalAtlas.width
				, 1.0f - (m_rectNormal.y  / m_NormalAtlas.height + m_rectNormal.height / m_NormalAtlas.height)
				, m_rectNormal.width / m_NormalAtlas.width, m_rectNormal.height / m_NormalAtlas.height );

			switch( m_Info.stretchType )
			{
			case UXStretchType.NONE:
				m_Texture.width = m_Info.size.width;
				m_Texture.height = m_Info.size.height;
				break;
			case UXStretchType.HORIZONTAL:
				{
					// Stretch modes write the screen size back into m_Info.size, so the collider
					// below and later readers of m_Info see the stretched size.
					m_Info.size.width = Screen.width;
					m_Texture.width = m_Info.size.width;

					m_Texture.height = m_Info.size.height;

					transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
				}
				break;
			case UXStretchType.VERTICAL:
				{
					m_Texture.width = m_Info.size.width;

					m_Info.size.height = Screen.height;

					m_Texture.height = m_Info.size.height;
				}
				break;
			case UXStretchType.BOTH:
				{
					m_Info.size.width = Screen.width;
					m_Texture.width = m_Info.size.width;
					m_Info.size.height = Screen.height;
					m_Texture.height = m_Info.size.height;
				}
				break;
			}

			// The collider follows m_Info.size, with depth 0.5.
			if( null != m_Collider )
				m_Collider.size = new Vector3( m_Info.size.width, m_Info.size.height, 0.5f );
		}
	}
}
