/*
 * Drives an orbit camera around an invisible pivot object. Each frame, Update reads touch input on
 * Android and iPhone, mouse input in the Windows editor and the Escape key, then UpdateRot places
 * the camera. The input handlers change shared targets (pitch, yaw, distance and pivot position),
 * and UpdateRot eases the real rotation and distance toward them. One finger drags the pivot
 * across the ground within KSMain's world bounds and reports taps as pick events; two fingers
 * pinch to change distance and twist to change yaw. Public setters let other code apply, remember
 * and later restore an initial angle, rotation, zoom and zoom range.
 */
using UnityEngine;

public class KSTouchControl : MonoBehaviour {
	/// <summary>
	/// Set by TouchMode's T, Z and R keys; only KeyProcessPanning_KeyDown acts on it, and only in
	/// the panning case.
	/// </summary>
	public enum eTouchMode {
		panning = 0,
		zoom = 1,
		rot = 2,
		zoomrot = 3,
	};
		
    /// <summary>
    /// UpdateZoom moves the distance by this times zoom_speed on each stepping frame: 0.1 × 50 = 5
    /// units.
    /// </summary>
    public float		mouseSensitivity_zoom		= 0.1f;	
    /// <summary>
    /// Scales both the pinch zoom in TouchProcess and the step in UpdateZoom; SetSpeedZoom replaces
    /// it.
    /// </summary>
    float				zoom_speed					= 50f;

	/// <summary>
	/// Pitch limits in degrees: rotationYAxis is clamped to 5..80, and the pan gain in Panning_Move
	/// is derived from them.
	/// </summary>
	float				yMinLimit					= 5f;
	float				yMaxLimit					= 80;

	/// <summary>
	/// Screen point where the current drag started; moves are measured from it, not from the
	/// previous frame.
	/// </summary>
	Vector3 			hit_position				= Vector3.zero;
	Vector3 			current_position			= Vector3.zero;
	/// <summary>
	/// Camera position saved by Panning_Begin; its height is the depth used for ScreenToWorldPoint
	/// during the drag.
	/// </summary>
	Vector3 			camera_position				= Vector3.zero;

	/// <summary>
	/// Target distance to the pivot; m_distance_Cur trails it each frame in UpdateRot.
	/// </summary>
	float				m_distance					= 1000f;
	float				m_distance_Cur				= 1000f;
	
	/// <summary>
	/// Zoom range and also the endpoints of the ease curve, so they must differ or the
	/// normalization divides by zero.
	/// </summary>
	float				m_MinDistance				= 60f;
	float				m_MaxDistance				= 1000f;

	Vector2				m_vCashVector2				= Vector2.zero;
	Vector3				m_vCashVector3				= Vector3.zero;

	Vector3				m_vPrevTouchPos_0			= Vector3.zero;
	Vector3				m_vPrevTouchPos_1			= Vector3.zero;

	/// <summary>
	/// Lerp and Slerp factor per second; at 60 fps each frame closes 22.5 / 60 = 37.5% of the
	/// remaining gap.
	/// </summary>
	float				m_smoothSpeed				= 22.5f;
	
	eTouchMode 			m_eTouchMode				= eTouchMode.rot;
	
	/// <summary>
	/// SetPosTouchPoint does nothing while this is null.
	/// </summary>
	GameObject 			oCurSelTouchPoint;
	public Camera		hUICamera;
	
	/// <summary>
	/// True during a one-finger drag; a second finger, the angle and rotation setters and the
	/// pitch-yaw setters clear it.
	/// </summary>
	bool 				m_bPanning					= false;
	/// <summary>
	/// Counters that UpdateZoom steps toward each other; touch gestures reset both to zero.
	/// </summary>
	float 				m_TargetAmount_MiddleDistance = 0.0f;
	float 				m_CurAmount_MiddleDistance	= 0.0f;

	/// <summary>
	/// Pivot the camera orbits; it is created in Start, so every method that reads it needs Start
	/// to have run.
	/// </summary>
	GameObject 			orbitVector;

	/// <summary>
	/// Holds the pitch: it is passed to Quaternion.Euler as the x angle and clamped to
	/// yMinLimit..yMaxLimit.
	/// </summary>
	float 				rotationYAxis				= 30f;
	/// <summary>
	/// Holds the target yaw (Euler y), with no clamp or wrap; rotationXAxis_Cur eases toward it.
	/// </summary>
	float 				rotationXAxis				= 0f;
	float				rotationXAxis_Cur			= 0f;

	bool				m_IsInitCameraParam			= false;
	
	/// <summary>
	/// Tap tolerance square around the first touch; leaving it turns the touch into a drag instead
	/// of a tap.
	/// </summary>
	Rect				m_rtPickBound				= new Rect ();
	
	/// <summary>
	/// True while a two-finger gesture is tracked; a new one starts only when this is false and a
	/// second finger begins.
	/// </summary>
	bool				m_bZoomTouch				= false;

	/// <summary>
	/// When true, TouchProcess returns at once, so touches neither pan, zoom nor pick.
	/// </summary>
	bool				m_bTouchBallControl			= false;
	/// <summary>
	/// Stays true until the finger leaves m_rtPickBound; on release it chooses between
	/// PickTouchEvent and PickTouchEventUp.
	/// </summary>
	bool				m_bPickUp					= false;
	
	bool				bMouseDown					= false;
	
	Ray					m_RayDist					= new Ray();
	/// <summary>
	/// Screen-plane normal that AngleDir uses to tell clockwise from counterclockwise finger
	/// twists.
	/// </summary>
	Vector3				vAxisZ						= new Vector3( 0,0,1 );
	
	static KSTouchControl m_Singleton				= null;
	/// <summary>
	/// Looked up once from the GameObject named Camera_Root and cached; the first access fails if
	/// that object is missing.
	/// </summary>
	public static KSTouchControl Instance {
		get {
			if ( m_Singleton == null ) {
				GameObject cameraRootObject = GameObject.Find ( "Camera_Root" );
				m_Singleton = cameraRootObject.GetComponent( typeof ( KSTouchControl ) ) as KSTouchControl;
			}
			return m_Singleton;
		}
	}
	
	public void SetSpeedZoom( float speed ) {
		zoom_speed					= speed;
	}
	
	/// <summary>
	/// Pivot position saved by Panning_Begin; each move frame adds the whole drag offset to this,
	/// so offsets do not pile up.
	/// </summary>
	Vector3 vOrig_OrbitVector = new Vector3();

	/// <summary>
	/// Start ground point and start pivot recorded by Panning_DownEX for Update_Axis_Plane.
	/// </summary>
	Vector3				m_vOffset					= Vector3.zero;
	Vector3				m_vStartOrbitVector			= Vector3.zero;
	
	/// <summary>
	/// The pivot starts at the world origin, with renderer and collider disabled so it is neither
	/// drawn nor hit by Physics raycasts such as IsCollide_Camera's.
	/// </summary>
	void Start () {
		orbitVector = GameObject.CreatePrimitive (PrimitiveType.Capsule);
		orbitVector.transform.position = Vector3.zero;
		orbitVector.GetComponent<Renderer>().enabled = false;
		orbitVector.GetComponent<CapsuleCollider>().enabled = false;
		
		UICamera.hoveredObject = null;
	}
	
	public void SetIsInitCameraParam ( bool bInit ) {
		// True makes later setInitCameraParam calls return at once; false lets the next one run.
		m_IsInitCameraParam = bInit;
	}
	
	public bool GetIsInitCameraParam () {
		return m_IsInitCameraParam;
	}
	
	/// <summary>
	/// Applies the values both as current and as remembered initial values, then places the camera
	/// at once: copying the targets into the _Cur fields skips the easing UpdateRot would do.
	/// </summary>
	public void setInitCameraParam ( float angle, float rot, float zoom, float zoom_min, float zoom_max ) {
		if ( m_IsInitCameraParam == true ) {
			return;
		}
		
		SetCameraAngle 		( angle		, true		);
		SetCameraRotation 	( rot		, true		);
		SetCameraZoom		( zoom		, true		);
        // The range is set before the clamp below, so the new zoom is clamped to the new range.
        SetZoomRange		( zoom_min	, zoom_max,  true );
		
		rotationYAxis 		= Mathf.Clamp ( rotationYAxis, yMinLimit, yMaxLimit );
		rotationXAxis_Cur	= rotationXAxis;
		
		Quaternion rotation 	= Quaternion.Euler ( rotationYAxis, rotationXAxis_Cur, 0f );
		
		m_distance 				= Mathf.Clamp 		( m_distance, m_MinDistance, m_MaxDistance );
		m_distance_Cur			= m_distance;

		// Example: range 60..1000 and distance 530 give norm 0.5 and an eased distance of 60 + 940
		// × 0.5^4 = 118.75.
		float norm 				= ( m_distance_Cur - m_MinDistance )/( m_MaxDistance - m_MinDistance );
		float eased_distance 	= easeInCubic ( m_MinDistance, m_MaxDistance, norm );

		Vector3 negDistance 	= new Vector3 ( 0.0f, 0.0f, -eased_distance );
		Vector3 position 		= rotation * negDistance + orbitVector.transform.position;	

		// Keeps the camera at least 2 units high, whatever the pitch and pivot.
		if ( position.y < 2.0f ) {
			position.y = 2f;
		}
		
		transform.rotation 		= rotation;
		transform.position 		= position;	

		m_IsInitCameraParam 	= true;
	}
	
	/// <summary>
	/// Input runs before UpdateRot, so this frame's input reaches the camera in the same frame.
	/// </summary>
	void Update () {
		TouchProcess ();

		if (Application.platform == RuntimePlatform.WindowsEditor) {
			MouseProcess ();
		}

		keyProcess ();

		UpdateRot ();
	}

	/// <summary>
	/// Keyboard switch of m_eTouchMode; Update does not call it.
	/// </summary>
	void TouchMode()
	{
		if ( Input.GetKeyDown ( KeyCode.T ) ) {
			m_eTouchMode	= eTouchMode.panning;
		}

		if ( Input.GetKeyDown ( KeyCode.Z ) ) {
			m_eTouchMode	= eTouchMode.zoom;
		}
		
		if ( Input.GetKeyDown ( KeyCode.R ) ) {
			m_eTouchMode	= eTouchMode.rot;
		}
	}
	
	public void SetControlTouchBall ( bool bTouchBallControl ) {
		m_bTouchBallControl	= bTouchBallControl;
	}

	/// <summary>
	/// Casts from one unit in front of the camera along its view; a hit under 2.5 beyond that
	/// start, so within 3.5 units of the camera, counts as a collision.
	/// </summary>
	public bool IsCollide_Camera ()
	{
		m_RayDist.origin 	= this.transform.forward + this.transform.position;
		m_RayDist.direction	= this.transform.forward;
		
		RaycastHit hitInfo;
		if (Physics.Raycast ( m_RayDist, out hitInfo, 10000.0f )) {
			if ( hitInfo.distance < 2.5f ) {
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Runs only on Android and iPhone. A touch over any UXEditorManager bound rect makes the whole
	/// method return, so neither panning, zooming nor pick events happen for it.
	/// </summary>
	void TouchProcess ()
	{
		if (m_bTouchBallControl) {
			return;
		}
		
		switch ( Application.platform ) {
			case RuntimePlatform.Android:
			case RuntimePlatform.IPhonePlayer:
				if (Input.touches.Length <= 0) {
					break;
				}

				if ( Input.touchCount == 1 ) {
					Vector2 pos = Input.GetTouch ( 0 ).position;
					m_vCashVector2.x = pos.x;
					// The touch y is flipped to a top-down screen coordinate before it is tested
					// against the bound rects.
					m_vCashVector2.y = Screen.height - pos.y;
				
					foreach (var pair in UXEditorManager.Instance.m_DictBoundRect) {
						if (pair.Value.Contains(m_vCashVector2)) {
							return;
						}
					}
				
					// Start of a drag: snapshot the camera and pivot, open the tap square and send
					// a down event.
					if (Input.GetTouch ( 0 ).phase == TouchPhase.Began && m_bPanning == false) {
						hit_position 	= Input.GetTouch ( 0 ).position;

						Panning_Begin 	( hit_position );
						m_bPanning		= true;
						
						m_bZoomTouch 	= false;	

						// The tap tolerance square scales with screen width: 30 px at 720 px wide,
						// 60 px at 1440 px wide. Its size is set first, so the center lands on the touch.
						float size			= ( Screen.width / 720.0f ) * 30.0f;
						m_rtPickBound.width	= size;
						m_rtPickBound.height= size;

						m_rtPickBound.center	= Input.GetTouch ( 0 ).position;
						
						m_bPickUp			= true;

						KSMain.Instance.PickTouchEventDown ( Input.GetTouch ( 0 ).position );
					
					} else if ( m_bPanning == true ) {
						// Stationary frames also move the pivot, so it keeps tracking the
						// start-to-current offset.
						if ( Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch ( 0 ).phase == TouchPhase.Stationary ) {
							
							current_position 		= Input.GetTouch ( 0 ).position;
							
							// Panning_Move_New reads current_position in its steep-pitch branch,
							// so the assignment above must come first.
							Panning_Move_New		( hit_position, current_position );

							// Once the finger leaves the square the touch can no longer become a
							// tap, even if it comes back.
							if ( m_rtPickBound.Contains ( Input.GetTouch ( 0 ).position ) == false ) {
								m_bPickUp			= false;
							}
							
						} else if ( Input.GetTouch ( 0 ).phase == TouchPhase.Ended ) {
							hit_position 		= Input.GetTouch ( 0 ).position;
							
							Panning_End 		( hit_position );
							
							m_bPanning 			= false;
							
							m_bZoomTouch 		= false;
							
							// A release inside the square that never left it is a tap; anything
							// else is reported as a plain up.
							if ( m_rtPickBound.Contains ( Input.GetTouch ( 0 ).position ) == true && m_bPickUp == true ) {
								KSMain.Instance.PickTouchEvent ( Input.GetTouch ( 0 ).position );
							} else {
								KSMain.Instance.PickTouchEventUp ( Input.GetTouch ( 0 ).position );
							}

							// Leaves the switch, so the up event below is not sent a second time
							// for this release.
							break;
						}
					}
					
					// Reached when a finger ends with no active pan, for example after a
					// two-finger gesture cleared m_bPanning.
					if (Input.GetTouch ( 0 ).phase == TouchPhase.Ended) {
						KSMain.Instance.PickTouchEventUp ( Input.GetTouch ( 0 ).position );
					}
				}

				if ( Input.touchCount == 2 ) {
					// Only the second finger is tested against the UI rects here.
					Vector2 pos = Input.GetTouch ( 1 ).position;
					m_vCashVector2.x = pos.x;
					m_vCashVector2.y = Screen.height - pos.y;
					
					foreach (var pair in UXEditorManager.Instance.m_DictBoundRect) {
						if (pair.Value.Contains(m_vCashVector2)) {
							return;
						}
					}
					
					// Down and up events are sent only when both fingers change phase in the same
					// frame.
					if (Input.GetTouch ( 0 ).phase == TouchPhase.Began) {
						if (Input.GetTouch ( 1 ).phase == TouchPhase.Began) {
							KSMain.Instance.PickTouchEventDown ( Input.GetTouch ( 0 ).position );
						}
					}

					if (Input.GetTouch ( 0 ).phase == TouchPhase.Ended) {
						if (Input.GetTouch ( 1 ).phase == TouchPhase.Ended) {	
							KSMain.Instance.PickTouchEventUp ( Input.GetTouch ( 0 ).position );
						}
					}
					
					// A second finger landing starts the gesture and ends any one-finger pan.
					if ( Input.GetTouch ( 1 ).phase == TouchPhase.Began && m_bZoomTouch == false ) {
						m_vPrevTouchPos_0				= Input.GetTouch ( 0 ).position;
						m_vPrevTouchPos_1				= Input.GetTouch ( 1 ).position;
						
						m_vPrevTouchPos_0.z				= 0.0f;
						m_vPrevTouchPos_1.z				= 0.0f;
						
						m_TargetAmount_MiddleDistance 	= 0.0f;
						m_CurAmount_MiddleDistance 		= 0.0f;

						m_bZoomTouch 					= true;
						m_bPanning 						= false;
					
					} else if ( m_bZoomTouch == true ) {
						// At least one finger must be moving; two stationary fingers change
						// nothing.
						if (( Input.GetTouch ( 0 ).phase == TouchPhase.Moved && Input.GetTouch ( 1 ).phase == TouchPhase.Moved )
							|| ( Input.GetTouch ( 0 ).phase == TouchPhase.Stationary && Input.GetTouch ( 1 ).phase == TouchPhase.Moved )
							|| ( Input.GetTouch ( 0 ).phase == TouchPhase.Moved && Input.GetTouch ( 1 ).phase == TouchPhase.Stationary )) {
								
								Vector2 touch0 = Input.GetTouch ( 0 ).position;
								Vector2 touch1 = Input.GetTouch ( 1 ).position;

								// Widths under 600 px count as 600, so the gain stays bounded:
								// 1080 px gives 1920 / 1080 × 1.3 ≈ 2.31, and 480 px gives 4.16.
								float screen_factor 	= Screen.width;
								if ( screen_factor < 600.0f ) {
									screen_factor = 600.0f;
								}
							
								float acce_factor 	= ( 1920.0f / screen_factor ) * 1.3f;
							
								Vector2 vPrePos0	= touch0 - Input.GetTouch ( 0 ).deltaPosition;
								Vector2 vPrePos1	= touch1 - Input.GetTouch ( 1 ).deltaPosition;
								
								float fPreDis		= (vPrePos0 - vPrePos1).magnitude;
								float fDis			= ( touch0 - touch1 ).magnitude;
								
								// Pinching in makes this positive and moves the camera away.
								// Example at 1920 px: fingers spreading by 10 px give −13, which
								// with zoom_speed 50 at 60 fps cuts the distance by about 10.8.
								float zoom_delta	= ( fPreDis - fDis ) * acce_factor;
								
								//< Rot	
								Vector2		vCenterPos			= touch1;
								// Each finger's motion is measured as a rotation around the other
								// finger, finger 0 around finger 1 here and the reverse below, and
								// both add to yaw.
								Vector2 	vFromPos			= touch0 - Input.GetTouch ( 0 ).deltaPosition - vCenterPos;
								Vector2 	vToPos				= touch0 - vCenterPos;

								// The Vector2 values become Vector3 with z = 0, so ContAngle's up
								// test gives 0 and it returns the plain unsigned angle. The sign
								// comes from AngleDir about z: counterclockwise twists raise yaw,
								// amplified × 3.4.
								float 		fAngle				= ContAngle( vFromPos, vToPos ) * 3.4f;
									
								if(AngleDir( vFromPos, vToPos, vAxisZ ) == -1) {
									rotationXAxis	-= fAngle;
								}
								else if(AngleDir( vFromPos, vToPos, vAxisZ ) == 1){
									rotationXAxis	+= fAngle;
								}
								//>

								//< Rot	
								Vector2		vCenterPos1			= touch0;
								Vector2 	vFromPos1			= touch1 - Input.GetTouch ( 1 ).deltaPosition - vCenterPos1;
								Vector2 	vToPos1				= touch1 - vCenterPos1;

								float 		fAngle1				= ContAngle( vFromPos1, vToPos1 ) * 3.4f;
									
								if(AngleDir( vFromPos1, vToPos1, vAxisZ ) == -1) {
									rotationXAxis	-= fAngle1;
								}
								else if(AngleDir( vFromPos1, vToPos1, vAxisZ ) == 1){
									rotationXAxis	+= fAngle1;
								}
								//>
		
								m_distance			+= 1.0f * zoom_delta * zoom_speed *Time.deltaTime;
							
						} else if (Input.GetTouch ( 0 ).phase == TouchPhase.Ended || Input.GetTouch ( 1 ).phase == TouchPhase.Ended) {
							// Lifting either finger ends the gesture; the remaining finger does
							// not pan until it is lifted and pressed again.
							m_TargetAmount_MiddleDistance 	= 0.0f;
							m_CurAmount_MiddleDistance 		= 0.0f;
							
							m_bPanning	 					= false;
							
							m_bZoomTouch 					= false;
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Computes start + (end − start) × value^4, so the distance changes slowly near the minimum
	/// and fast near the maximum.
	/// </summary>
	float easeInCubic ( float start, float end, float value )
	{
		end -= start;	
		
		return end * value * value * value * value + start;
	}
	
	/// <summary>
	/// Sets bMouseDown on press; while the button is held, Panning_Move gets the press point as its
	/// start and reads current_position as the live point.
	/// </summary>
	void MouseProcess ()
	{
		if ( Application.platform == RuntimePlatform.WindowsEditor ) {
			
			if (Input.GetMouseButtonDown (0)) {
				bMouseDown = true;
				
				hit_position 			= Input.mousePosition;
				Panning_Begin ( hit_position );
			}

			if (bMouseDown && Input.GetMouseButton (0)) {
				current_position		= Input.mousePosition;
				Panning_Move ( hit_position );
			}
		}
	}

	/// <summary>
	/// Steps the current counter toward the target at 80 per second and moves m_distance by a fixed
	/// 5 units (0.1 × 50) each stepping frame. Example: target 10 from 0 at 60 fps takes seven
	/// steps of 1.33, then the last 0.67 snaps, so the distance grows by 35. Update does not call
	/// it.
	/// </summary>
	void UpdateZoom ()
	{
		if (m_CurAmount_MiddleDistance < m_TargetAmount_MiddleDistance) {
			float diff_distance = m_TargetAmount_MiddleDistance - m_CurAmount_MiddleDistance;
		
			if (diff_distance < 1.0f) {
				m_CurAmount_MiddleDistance = m_TargetAmount_MiddleDistance;
			} else {
				m_distance += 1.0f * mouseSensitivity_zoom * zoom_speed;
				m_CurAmount_MiddleDistance += Time.deltaTime * 80f;
			
				if (m_CurAmount_MiddleDistance > m_TargetAmount_MiddleDistance) {
					m_CurAmount_MiddleDistance = m_TargetAmount_MiddleDistance;
				}
			}
		}

		if (m_CurAmount_MiddleDistance > m_TargetAmount_MiddleDistance) {
			float diff_distance = m_CurAmount_MiddleDistance - m_TargetAmount_MiddleDistance;
		
			if (diff_distance < 1.0f) {
				m_CurAmount_MiddleDistance = m_TargetAmount_MiddleDistance;
			} else {
				m_distance -= 1.0f * mouseSensitivity_zoom * zoom_speed;
				m_CurAmount_MiddleDistance -= Time.deltaTime * 80f;
			
				if (m_CurAmount_MiddleDistance < m_TargetAmount_MiddleDistance) {
					m_CurAmount_MiddleDistance = m_TargetAmount_MiddleDistance;
				}
			}
		}
	}
	
	/// <summary>
	/// In panning mode, begins a drag from the center of the object's bound rect on the UI layer;
	/// the other modes do nothing.
	/// </summary>
	private void KeyProcessPanning_KeyDown ( GameObject oTouchPoint ) {
		switch ( m_eTouchMode ) {
			
			case eTouchMode.panning:
				int layer 			= LayerMask.NameToLayer("UI");
				Rect rBoundRect 	= KSUtilAPI.GetBoundRect ( oTouchPoint, layer );
				hit_position		= new Vector3 ( rBoundRect.center.x, rBoundRect.center.y, 0.0f );

				Panning_Begin 		( hit_position );
				break;

			case eTouchMode.zoomrot:
				break;
		}
	}

	private void KeyProcessPanning_KeyMove ( GameObject oTouchPoint ) {
	}
	
	private void KeyProcessPanning_KeyUp ( GameObject oTouchPoint ) {
		switch ( m_eTouchMode ) {
			
			case eTouchMode.panning:
				break;

			case eTouchMode.zoomrot:
				break;
		}
	}

	/// <summary>
	/// Unity reports the Android back button as Escape, so this forwards back presses to the plugin
	/// manager.
	/// </summary>
	private void keyProcess () {
		if ( Input.GetKeyDown ( KeyCode.Escape ) ) {
			KSAndroidPluginManager.GetInstance().OnGoBackPressed();
		}
	}

	public void SetPosTouchPoint ( Vector3 vPos ) {
		if ( oCurSelTouchPoint == null ) {
			return;
		}
		
		// Converts the screen position into the local space of the touch point's parent through
		// hUICamera.
		oCurSelTouchPoint.transform.localPosition = KSUtilAPI.GetScreenToNGuiSpace ( vPos, oCurSelTouchPoint.transform.parent, hUICamera );
	}
	
	/// <summary>
	/// Only x and y of the offset are applied and local z is left as it is; a null object is
	/// ignored.
	/// </summary>
	public void SetPosTouchPointDirect ( GameObject obj , Vector3 vOffset ) {
		if ( obj == null ) {
			return;
		}

		Vector3 vPos = obj.transform.localPosition;
		vPos.x += vOffset.x;
		vPos.y += vOffset.y;

		obj.transform.localPosition = vPos;
	}

	/// <summary>
	/// Yaw is eased twice: the Euler angle through Lerp, then the whole rotation through Slerp from
	/// the current transform. Distance is clamped before easing, so any out-of-range target is
	/// pulled in here. Below 22.5 fps the factor exceeds 1, Unity clamps it, and the camera snaps.
	/// </summary>
	void UpdateRot ()
	{
		rotationYAxis 		= Mathf.Clamp ( rotationYAxis, yMinLimit, yMaxLimit );
		rotationXAxis_Cur 	= Mathf.Lerp ( rotationXAxis_Cur, rotationXAxis, Time.deltaTime * m_smoothSpeed );
		Quaternion target_rot 			= Quaternion.Euler ( rotationYAxis, rotationXAxis_Cur, 0f );

		Quaternion rotation = Quaternion.Slerp(transform.rotation, target_rot, Time.deltaTime * m_smoothSpeed);

		m_distance 			= Mathf.Clamp 	( m_distance, m_MinDistance, m_MaxDistance );
		m_distance_Cur 		= Mathf.Lerp 	( m_distance_Cur, m_distance, Time.deltaTime * m_smoothSpeed );

		float norm 			= ( m_distance_Cur - m_MinDistance )/( m_MaxDistance - m_MinDistance);

		// The eased value, not m_distance_Cur, is the actual gap between camera and pivot.
		float eased_distance = easeInCubic ( m_MinDistance, m_MaxDistance, norm );
		Vector3 negDistance = new Vector3 ( 0.0f, 0.0f, -eased_distance );
		Vector3 position 	= rotation * negDistance + orbitVector.transform.position;	

		if ( position.y < 2.0f )
			position.y = 2.0f;
		
		transform.rotation 	= rotation;
		transform.position 	= position;	
	}

	void UpdateRot_old ()
	{
	
	}

	/// <summary>
	/// Snapshots the camera and pivot; the move methods add their offsets to this snapshot.
	/// </summary>
	void Panning_Begin ( Vector3 vPos ) {
		m_bPanning					= true;
		camera_position 			= transform.position;
		vOrig_OrbitVector 			= orbitVector.transform.position;
	}

	/// <summary>
	/// Needs an active touch and an earlier Panning_DownEX. It intersects the touch ray with the
	/// horizontal plane through the start pivot and sets the pivot to the recorded start point
	/// minus the current hit.
	/// </summary>
	public void Update_Axis_Plane()
	{
		Plane plane;
		float distance = 0;
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.GetTouch(0).position);
		plane = new Plane(Vector3.up, m_vStartOrbitVector);
		if( plane.Raycast( ray, out distance) )
		{
			orbitVector.transform.position = m_vOffset - ray.GetPoint(distance);
		}
	}

	/// <summary>
	/// Records where touch 0 meets the horizontal plane through the pivot, and the pivot itself; if
	/// the ray misses the plane, m_vOffset keeps its old value.
	/// </summary>
	private void Panning_DownEX()
	{
		Plane plane;
		float distance = 0;
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.GetTouch(0).position);
		plane = new Plane(Vector3.up, orbitVector.transform.position);
		if (plane.Raycast(ray, out distance))
		{
			m_vOffset = ray.GetPoint(distance);

		}
		m_vStartOrbitVector = orbitVector.transform.position;
	}
	
	void Panning_Move ( Vector3 vPos ) {
		Vector3 vTempPos		= vPos;
		
		// Both points get the camera height at drag start as depth, so their difference is a world
		// offset at that depth.
		current_position.z		= vTempPos.z = camera_position.y;
		Vector3 deltaWorldPos	= UnityEngine.Camera.main.ScreenToWorldPoint(current_position) - UnityEngine.Camera.main.ScreenToWorldPoint(vTempPos);

		// The gain 1 + 2 × (1 − (pitch − 5) / 80) is 3 at 5° and 1.125 at 80°. The sign flip moves
		// the pivot against the finger, so the scene follows it.
		float acce_factor		= 1.0f - ( ( rotationYAxis - yMinLimit )/( yMaxLimit ) );
		deltaWorldPos			*= -( 1.0f  + ( 2 * acce_factor ) );
		deltaWorldPos.y			= 0.0f;

		Vector3 vNewPos			= vOrig_OrbitVector + deltaWorldPos;

		Bounds b 				= KSMain.Instance.GetWorldBound(); 
		// Center plus and minus the half extents equals b.min and b.max, so the pivot is clamped
		// to the bounds' x and z range.
		float width 			= (b.max.x - b.min.x)/2;
		float length 			= (b.max.z - b.min.z)/2;

		float minX				= b.center.x - width;
		float maxX				= b.center.x + width;

		float minZ				= b.center.z - length;
		float maxZ				= b.center.z + length;

		if(vNewPos.x < minX)
			vNewPos.x = minX;
		if(vNewPos.x > maxX)
			vNewPos.x = maxX;
		if(vNewPos.z < minZ)
			vNewPos.z = minZ;
		if(vNewPos.z > maxZ)
			vNewPos.z = maxZ;

		orbitVector.transform.position	= vNewPos;

	}
	
	/// <summary>
	/// Below 30° pitch the drag becomes screen fractions applied along the camera's
	/// ground-projected forward and right, 120 units per full screen. Example: dragging half the
	/// screen width to the right moves the pivot 60 units to the camera's left.
	/// </summary>
	void Panning_Move_New ( Vector3 vPos , Vector3 vTouchPos ){
		Vector3 vNewPos	= Vector3.zero;
		if(rotationYAxis<30)
		{
			float drag_scale = 120;
			Vector3 offset = UnityEngine.Camera.main.ScreenToViewportPoint(vTouchPos-vPos);
			Vector3 forward_flat = UnityEngine.Camera.main.transform.TransformDirection(Vector3.forward);
			forward_flat.y = 0;
			forward_flat.Normalize();
			Vector3 right_flat = UnityEngine.Camera.main.transform.TransformDirection(Vector3.right);
			right_flat.y = 0;
			right_flat.Normalize();
			Vector3 vTemp = forward_flat*-offset.y + right_flat*-offset.x;
			vTemp *= drag_scale;
			vNewPos			= vOrig_OrbitVector + vTemp;
		}
		else
		{
			// From 30° up, this branch computes the same as Panning_Move.
			Vector3 vTempPos		= vPos;
			current_position.z		= vTempPos.z = camera_position.y;
			Vector3 deltaWorldPos	= UnityEngine.Camera.main.ScreenToWorldPoint(current_position) - UnityEngine.Camera.main.ScreenToWorldPoint(vTempPos);

			float acce_factor		= 1.0f - ( ( rotationYAxis - yMinLimit )/( yMaxLimit ) );
			deltaWorldPos			*= -( 1.0f  + ( 2 * acce_factor ) );
			deltaWorldPos.y			= 0.0f;

			vNewPos			= vOrig_OrbitVector + deltaWorldPos;
		}

		Bounds b 				= KSMain.Instance.GetWorldBound(); 
		float width 			= (b.max.x - b.min.x)/2;
		float length 			= (b.max.z - b.min.z)/2;
		
		float minX				= b.center.x - width;
		float maxX				= b.center.x + width;
		
		float minZ				= b.center.z - length;
		float maxZ				= b.center.z + length;
		
		if(vNewPos.x < minX)
			vNewPos.x = minX;
		if(vNewPos.x > maxX)
			vNewPos.x = maxX;
		if(vNewPos.z < minZ)
			vNewPos.z = minZ;
		if(vNewPos.z > maxZ)
			vNewPos.z = maxZ;
		
		orbitVector.transform.position	= vNewPos;
		
	}

	/// <summary>
	/// Like Panning_Move, but with full extents, so the pivot may go up to one whole bound size
	/// from the center on each side.
	/// </summary>
	void Panning_Move_old ( Vector3 vPos ) {
		Vector3 vTempPos		= vPos;
		
		current_position.z		= vTempPos.z = camera_position.y;
		Vector3 deltaWorldPos	= UnityEngine.Camera.main.ScreenToWorldPoint(current_position) - UnityEngine.Camera.main.ScreenToWorldPoint(vTempPos);

		float acce_factor		= 1.0f - ( ( rotationYAxis - yMinLimit )/( yMaxLimit ) );
		deltaWorldPos			*= -( 1.0f  + ( 2 * acce_factor ) );
		deltaWorldPos.y			= 0.0f;

		Vector3 vNewPos			= vOrig_OrbitVector + deltaWorldPos;

		Bounds b 				= KSMain.Instance.GetWorldBound(); 
		float width 			= (b.max.x - b.min.x)/1;
		float length 			= (b.max.z - b.min.z)/1;

		float minX				= b.center.x - width;
		float maxX				= b.center.x + width;

		float minZ				= b.center.z - length;
		float maxZ				= b.center.z + length;

		if(vNewPos.x < minX)
			vNewPos.x = minX;
		if(vNewPos.x > maxX)
			vNewPos.x = maxX;
		if(vNewPos.z < minZ)
			vNewPos.z = minZ;
		if(vNewPos.z > maxZ)
			vNewPos.z = maxZ;
		


		orbitVector.transform.position	= vNewPos;
		
	}

	void Panning_End ( Vector3 vPos ) {		
		m_bPanning = false;
	}

	/// <summary>
	/// Wraps at most one turn before clamping to min..max.
	/// </summary>
	public float ClampAngle(float angle, float min, float max) {
		if (angle < -360.0F)
			angle += 360.0F;
		if (angle > 360.0F)
			angle -= 360.0F;
		return Mathf.Clamp(angle, min, max);
	}

	/// <summary>
	/// Returns 0..360: 90° clockwise about up gives 270, and results within 0.0001 of 360 wrap to
	/// near 0. For vectors in the xy plane the up test gives 0, and the plain angle comes back.
	/// </summary>
	public float ContAngle(Vector3 fwd, Vector3 targetDir) {
		float angle =  Vector3.Angle(fwd, targetDir);
		if (AngleDir(fwd, targetDir, Vector3.up) == -1) {
			angle = 360.0f - angle;
			if (angle > 360.0f - 0.0001f)
				angle -= 360.0f;
			return angle;
		}
		else
			return angle;
	}

	/// <summary>
	/// Sign of (fwd × targetDir) · up; 0 when the vectors are parallel or their cross product is
	/// perpendicular to up.
	/// </summary>
	public int AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up) {
		Vector3 perp = Vector3.Cross(fwd, targetDir);
		float dir = Vector3.Dot(perp, up);
		
		if (dir > 0.0) {
			return 1;
		} else if (dir < 0.0) {
			return -1;
		} else {
			return 0;
		}
	}

	float m_fSpeedPitchYaw = 50f;

	/// <summary>
	/// Rate input: x turns yaw and y turns pitch at m_fSpeedPitchYaw degrees per second per unit,
	/// so x = 1 at speed 50 adds 50° each second. Pitch is clamped in the next UpdateRot, and
	/// clearing m_bPanning stops a running one-finger drag.
	/// </summary>
	public void SetPitchYaw ( float x, float y ) {
		m_bZoomTouch 		= true;
		m_bPanning			= false;

		rotationXAxis		+= x * Time.deltaTime * m_fSpeedPitchYaw;
		rotationYAxis		+= y * Time.deltaTime * m_fSpeedPitchYaw;
	}

	public void SetStaticPitchYaw ( float x, float y ) {
		m_bZoomTouch 		= true;
		m_bPanning			= false;

		rotationXAxis		+= x * Time.deltaTime * m_fSpeedPitchYaw;
		rotationYAxis		+= y * Time.deltaTime * m_fSpeedPitchYaw;
	}

	public void SetSpeedPitchYaw ( float speed ) {
		m_fSpeedPitchYaw = speed;
	}

	public float 		m_fInit_Angle;
	bool m_bLockInit_Angle = false;
	/// <summary>
	/// The first call ever stores its value as the initial angle; later calls keep that value
	/// unless bInit is true. The rotation, zoom and range setters below follow the same pattern,
	/// and SetInitCamera restores the stored values.
	/// </summary>
	public void SetCameraAngle( float camera_angle , bool bInit = false ) {
		if ( m_bLockInit_Angle == false ) {
			m_fInit_Angle = camera_angle;
			m_bLockInit_Angle = true;
		}
		
		m_bZoomTouch 		= true;
		m_bPanning			= false;

		rotationYAxis		= camera_angle;
		
		if ( bInit == true ) {
			m_fInit_Angle = camera_angle;
			m_bLockInit_Angle = true;
		}
	}
	
	public float 		m_fInit_Rotation;
	bool m_bLockInit_Rotation = false;
	public void SetCameraRotation ( float camera_rotation, bool bInit = false ) {
		if ( m_bLockInit_Rotation == false ) {
			m_fInit_Rotation = camera_rotation;
			m_bLockInit_Rotation = true;
		}
		
		m_bZoomTouch 		= true;
		m_bPanning			= false;

		rotationXAxis		= camera_rotation;
		
		if ( bInit == true ) {
			m_fInit_Rotation = camera_rotation;
			m_bLockInit_Rotation = true;
		}
	}
	
	public float 		m_fInit_Zoom;
	bool 				m_bLockInit_Zoom = false;
	/// <summary>
	/// Unlike the angle and rotation setters it leaves m_bPanning and m_bZoomTouch alone; the value
	/// is clamped only in UpdateRot or setInitCameraParam.
	/// </summary>
	public void SetCameraZoom ( float camera_zoom, bool bInit = false ) {
		if ( m_bLockInit_Zoom == false ) {
			m_fInit_Zoom = camera_zoom;
			m_bLockInit_Zoom = true;
		}
		
		m_distance 			= camera_zoom;
		
		if ( bInit == true ) {
			m_fInit_Zoom = camera_zoom;
			m_bLockInit_Zoom = true;
		}
	}
	
	public float 		m_fInit_ZoomRangeMin;
	public float 		m_fInit_ZoomRangeMax;
	bool 				m_bLockInit_ZoomRange = false;
	/// <summary>
	/// bInit defaults to true here, so a plain call also replaces the stored initial range.
	/// </summary>
	public void SetZoomRange ( float zoom_min, float zoom_max, bool bInit = true ) {
		if ( m_bLockInit_ZoomRange == false ) {
			m_fInit_ZoomRangeMin = zoom_min;
			m_fInit_ZoomRangeMax = zoom_max;
			m_bLockInit_ZoomRange = true;
		}

		m_MinDistance		= zoom_min;
		m_MaxDistance		= zoom_max;
		
		if ( bInit == true ) {
			m_fInit_ZoomRangeMin = zoom_min;
			m_fInit_ZoomRangeMax = zoom_max;
			m_bLockInit_ZoomRange = true;
		}
	}

	/// <summary>
	/// Re-applies the stored values with bInit false, so they stay unchanged; the else branches
	/// reapply current values when nothing was stored. The pivot position is not reset.
	/// </summary>
	public void SetInitCamera() {
		if (m_bLockInit_Angle == true) {
			SetCameraAngle (m_fInit_Angle, false);
		} else {
			SetCameraAngle (rotationYAxis, false);
		}
		
		if (m_bLockInit_Rotation == true) {
			SetCameraRotation (m_fInit_Rotation, false);
		} else {
			SetCameraRotation (rotationXAxis, false);
		}
		
		if (m_bLockInit_Zoom == true) {
			SetCameraZoom (m_fInit_Zoom, false);
		} else {
			SetCameraZoom (m_distance, false);
		}
		
		if (m_bLockInit_ZoomRange == true) {
			SetZoomRange (m_fInit_ZoomRangeMin, m_fInit_ZoomRangeMax, false);
		} else {
			SetZoomRange (m_MinDistance, m_MaxDistance, false);
		}
	}

	public void SetCameraMode ( int camera_mode ) {

	}

	public float GetPitchValue () {
		return rotationYAxis;
	}
	
	public float GetYawValue () {
		return rotationXAxis;
	}
	
	public float GetCameraZoom () {
		return m_distance;
	}

	/// <summary>
	/// Moves the pivot without the world-bound clamp; only angle and distance are eased, so the
	/// camera jumps with it on the next UpdateRot.
	/// </summary>
	public void SetCameraPos ( Vector3 vPos ) {
		orbitVector.transform.position	= vPos;

	}
	
	public Vector3 GetTargetCameraPos () {
		return orbitVector.transform.position;	
	}
	
	public Vector3 GetRealCameraPos () {
		return transform.position;
	}
	
	/// <summary>
	/// Shifts the pivot and keeps it on y = 0. If the shift would go below ground, the camera's ray
	/// toward the old pivot is cut by the ground plane, and m_distance shrinks by the gap between
	/// that ground point and the old pivot; if the ray misses the plane, the distance is kept.
	/// </summary>
	public void SetPanningDelta ( float x, float y, float z ) {
		m_vCashVector3.x 	= orbitVector.transform.position.x + x;
		m_vCashVector3.y 	= orbitVector.transform.position.y + y;
		m_vCashVector3.z 	= orbitVector.transform.position.z + z;

		if ( m_vCashVector3.y < 0.0f ) {
			Plane plane 	= new Plane ( Vector3.up, Vector3.zero );
			float distance;

			Ray ray;
			ray 			= new Ray ();
			ray.origin 		= transform.position;
			Vector3 to_pivot= orbitVector.transform.position - transform.position;
			to_pivot.Normalize ();
			ray.direction 	= to_pivot;
			if( plane.Raycast( ray, out distance) )
			{
				Vector3 ground_point = ray.GetPoint(distance);
				float slant_distance = Vector3.Distance ( ground_point, orbitVector.transform.position );
				
				m_distance -= slant_distance;
			
			}
		}
		
		m_vCashVector3.y 	= 0.0f;

		orbitVector.transform.position = m_vCashVector3;
	}
	
	public void SetCameraPos_Smooth ( Vector3 vPos ) {

	}
}
