/*
 * Drives a camera rig made of several transforms: a root that can glide to a target, a height
 * offset that follows the floor, a pan offset, a yaw pivot, and this object's camera, whose
 * position and pitch follow a Bezier through three preset transforms picked by a zoom value in
 * [0,1]. Each Update first caches player 0's axes and buttons, then does nothing until Initialize
 * has run or while paused. Otherwise it samples the floor height, records the mouse-pan start,
 * moves the pan destination, then rotates, zooms and eases each part toward its destination. Stick
 * or key pan, mouse drag on the y = 0 plane, snap rotation and a reset button all write the same
 * destination fields, and the pan destination is clamped to the bounds given to SetBounds.
 */
using UnityEngine;

public class CameraHandler : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Falls back to searching the scene if read before Awake assigns it.
    /// </summary>
    static CameraHandler instance;
    public static CameraHandler Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CameraHandler>();
            }
            return instance;
        }
    }
    #endregion

    #region Public Members
    [SerializeField]
    private Transform m_RigPosition;
    [SerializeField]
    private Transform m_RigHeightOffset;
    [SerializeField]
    private Transform m_RigPanOffset;
    [SerializeField]
    private Transform m_RigYaw;
    [SerializeField]
    private Transform m_Target;

    [Header("Strength")]
    [SerializeField]
    private float m_RotateStr = 2;
    [SerializeField]
    private float m_PanMagnitude = 5;
    [SerializeField]
    private float m_MousePanMagnitude = 1;
    [SerializeField]
    private float m_LerpPosition = 10;
    [Header("Lerp")]
    [SerializeField]
    private float m_LerpRotate;
    [SerializeField]
    private float m_LerpPan = 10;
    [SerializeField]
    private float m_LerpZoom = 10;
    [SerializeField]
    private float m_LerpHeight = 5;
    [SerializeField]
    private float m_ResetLerpStr = 5;

    /// <summary>
    /// Needs three transforms; their positions and Euler x angles are blended by zoom.
    /// </summary>
    [Header("Points")]
    [SerializeField]
    private Transform[] m_CamPositions;
    [SerializeField]
    private float m_ZoomStr;
    /// <summary>
    /// Needs at least three entries: x of entries 0–2 scales sideways pan and y scales forward pan,
    /// blended by zoom.
    /// </summary>
    [SerializeField]
    private Vector2[] m_PanStrengths;
    #endregion

    #region Private Members
    /// <summary>
    /// Current yaw in degrees, moved directly by the rotate axis; m_DestIncrement is the resting
    /// yaw it eases toward when the axis is idle.
    /// </summary>
    private float m_DestAngle = 30;
    private float m_DestIncrement = 30;
    /// <summary>
    /// Zoom parameter in [0,1] that feeds both the camera curve and the pan strengths.
    /// </summary>
    private float m_ZoomPositionT = 0.5f;
    private float m_ZoomStartT = 0.5f;
    private float m_ZoomIncrementT = 0.5f;
    private bool m_FirstReset = true;

    private Vector3 m_DestPanPosition
    {
        get { return dest_pan_pos; }
        set
        {
            dest_pan_pos = value;
        }
    }
    private Vector3 m_GridPanDestPos ;
    private float m_StickRotateLock = 1f;
    private float m_StickZoomLock = 1f;

    private float m_StartAngle;

    public float MouseMagnitudeClamp;
    private Vector3 m_MouseDownStart;
    private Vector3 m_MouseDownStart3D;
    private Vector3 m_MouseVector;
    private float m_MouseMagnitude;

    private bool m_PrevMouseDown;

    private Vector2 m_BoundsMin;
    private Vector2 m_BoundsMax;
    private Vector3 dest_pan_pos;
    private bool m_IsResetting;
    private float m_FloorHeight;

    /// <summary>
    /// Mask 2048 is 1 &lt;&lt; 11, so the floor raycast hits only layer 11.
    /// </summary>
    private const int m_FloorLayerMask = 2048;
    private float m_FloorTimer;
    private bool m_Initialized;
    private PlayerActor _player;
    private bool m_Paused;
    #endregion

    #region Public Events
    public System.Action m_OnCameraMoved;
    #endregion

    #region Private Members : Inputs
    private float m_PreviousRotateAxis;
    private float m_RotateAxis;
    private float m_PreviousZoomAxis;
    private float m_ZoomAxis;

    private Vector3 m_PreviousMousePos;
    private Vector3 m_MousePosition;
    private Vector3 m_MousePanStartPos;
    private bool m_PrevMousePan;
    private bool m_MousePan;
    #endregion

    #region Monobehaviours
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _player = PlayerActor.Instance;
        Cursor.lockState = CursorLockMode.Confined;
    }

    void Update()
    {
        // Inputs are cached even when uninitialized or paused, so the previous-frame values behind
        // RotateRelease, ZoomRelease and the mouse-pan edge stay current.
        CacheInputs();

        if (!m_Initialized)
            return;

        if (m_Paused)
            return;

        UpdateFloorCheck();
        UpdateMouse();
        UpdatePanDestination();
        
        Rotate();
        Zoom();
        UpdateHeight();

        if (PlayerInput.GetButtonDown("CameraReset"))
            SmoothReset();
                
        // Each frame the pan offset covers the fraction m_LerpPan * deltaTime of the remaining
        // distance.
        m_RigPanOffset.transform.localPosition = Vector3.Lerp(m_RigPanOffset.transform.localPosition, m_DestPanPosition, m_LerpPan * Time.deltaTime);

        m_PrevMouseDown = Input.GetMouseButtonDown(1);

        // Whichever of rotate or zoom has the larger magnitude sets its own lock to 1 and the
        // other's to 0, which then scales or blocks that input.
        if(StickRotateMag() > 0 && StickRotateMag() > StickZoomMag())
        {
            m_StickRotateLock = 1;
            m_StickZoomLock = 0;
        }
        if (StickZoomMag() > 0 && StickZoomMag() > StickRotateMag())
        {
            m_StickZoomLock = 1;
            m_StickRotateLock = 0;
        }

        // The root eases toward the target and stops once within 0.1 units; any pan input in
        // UpdatePanDestination cancels the glide.
        if (m_IsResetting)
        {
            m_RigPosition.position = Vector3.Lerp(m_RigPosition.position, m_Target.position, m_LerpPosition * Time.deltaTime);
            if (Vector3.Distance(m_RigPosition.position, m_Target.position) < 0.1)
                m_IsResetting = false;
        }

        if (m_FirstReset)
            m_FirstReset = false;

    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Snaps instead of easing: zoom and yaw start and rest at the given values, the root jumps to
    /// the target (the player if none is assigned), and the pan offset is placed at pan_dest right
    /// after Reset clears it.
    /// </summary>
    public void Initialize(float zoom_value, float rotation_value, Vector3 pan_dest)
    {
        if (m_Target == null)
        {
            m_Target = PlayerActor.Instance.transform;
        }

        m_ZoomPositionT = zoom_value;
        m_ZoomIncrementT = zoom_value;
        m_DestIncrement = rotation_value;
        m_DestAngle = rotation_value;

        m_RigPosition.transform.position = m_Target.position;
        Reset();
        m_Initialized = true;
        m_DestPanPosition = pan_dest;
        m_RigPanOffset.transform.localPosition = pan_dest;

        

    }
    public void SetBounds(Vector2 min, Vector2 max)
    {
        m_BoundsMin = min;
        m_BoundsMax = max;
    }
    /// <summary>
    /// Clears only the pan, instantly; SmoothReset lets the offset ease back and also glides the
    /// root to the target.
    /// </summary>
    public void Reset()
    {
        m_RigPanOffset.localPosition = Vector3.zero;
        m_DestPanPosition = Vector3.zero;
    }

    public void SmoothReset()
    {
        m_DestPanPosition = Vector3.zero;

        m_IsResetting = true;
    }

    /// <summary>
    /// Converts a world point into the root's local frame; the next UpdatePanDestination still
    /// clamps it to the bounds.
    /// </summary>
    public void SetPanDestination(Vector3 dest)
    {
        m_DestPanPosition = m_RigPosition.InverseTransformPoint(dest);
    }

    public Vector3 GetPanPosition()
    {
        return m_RigPanOffset.position;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Builds the new pan destination in the root's local frame from axis input, scaled by the
    /// zoom-dependent strengths and deltaTime; forward is flattened onto the XZ plane.
    /// </summary>
    private void UpdatePanDestination()
    {
        Vector3 forward = m_RigYaw.forward;
        forward = new Vector3(forward.x, 0f, forward.z).normalized;
        
        Vector3 right = m_RigYaw.transform.right;


        float forward_direction = 0;
        float right_direction = 0;
        float panMag = Bezier.GetFloat(m_PanStrengths[0].x, m_PanStrengths[1].x, m_PanStrengths[2].x, m_ZoomPositionT);
        float panMag2 = Bezier.GetFloat(m_PanStrengths[0].y, m_PanStrengths[1].y, m_PanStrengths[2].y, m_ZoomPositionT);

        forward_direction = PlayerInput.GetAxis("CameraForward");
        right_direction = PlayerInput.GetAxis("CameraRight");

        if (right_direction != 0 || forward_direction != 0)
            m_IsResetting = false;


        Vector3 dest_pos = m_DestPanPosition
                            + right * right_direction * m_PanMagnitude * panMag * Time.deltaTime
                            + forward * forward_direction * m_PanMagnitude * panMag2 * Time.deltaTime;

        // On the frame the pan button goes down, stores the current destination; while it is held,
        // the destination is that start minus how far the cursor's hit point on the y = 0 plane
        // has moved. If the ray misses the plane, mp stays at the origin.
        if (m_MousePan && !m_PrevMousePan)
        {
            m_MousePanStartPos = m_DestPanPosition;
        }
        if (m_MousePan) //mouse pan
        {
            //convert our mouse movement (z = 0) to a 3D movement
            Vector3 mp = Vector3.zero;
            Ray mouseRay2 = Camera.main.ScreenPointToRay(Input.mousePosition);
            Plane p = new Plane(Vector3.up, Vector3.zero);
            float dis = 0;
            if (p.Raycast(mouseRay2, out dis))
            {
                mp = mouseRay2.GetPoint(dis);
            }
            Vector3 mouseDelta3D = mp - m_MouseDownStart3D;
            mouseDelta3D.y = 0;

            dest_pos = m_MousePanStartPos - mouseDelta3D;
        }

        // Clamping is done in world x and z, with the bounds' y holding the z limits, then
        // converted back to local with y zeroed. Until SetBounds is called both bounds are zero,
        // which pins the destination to the world origin.
        Vector3 WorldPos = m_RigPosition.TransformPoint(dest_pos );

        Vector3 ClampedWorldPos = new Vector3(Mathf.Clamp(WorldPos.x, m_BoundsMin.x, m_BoundsMax.x), 0f, Mathf.Clamp(WorldPos.z, m_BoundsMin.y, m_BoundsMax.y));

        m_DestPanPosition = m_RigPosition.InverseTransformPoint(ClampedWorldPos);

        m_DestPanPosition = new Vector3(m_DestPanPosition.x, 0f, m_DestPanPosition.z);

        
    }

    /// <summary>
    /// While the axis is held, yaw moves directly and is wrapped into -180..180; on release the
    /// resting yaw takes that value and m_OnCameraMoved fires. Otherwise yaw eases toward the
    /// resting yaw, which the gamepad snap buttons shift by 60 degrees.
    /// </summary>
    private void Rotate()
    {
        if (m_RotateAxis != 0)
        {
            m_DestAngle += -m_RotateAxis * 5 * m_RotateStr * m_StickRotateLock * Time.deltaTime;
            m_DestAngle = Mathf.DeltaAngle(0, m_DestAngle);
        }

        if (_player.GetInputMode() != PlayerActor.InputMode.None)
        {
            if (_player.GetInputMode() == PlayerActor.InputMode.Gamepad)
            {
                if (PlayerInput.GetButtonDown("CameraRotateSnapLeft"))
                {
                    m_DestIncrement += 60;
                }
                if (PlayerInput.GetButtonDown("CameraRotateSnapRight"))
                {
                    m_DestIncrement -= 60;
                }
            }
        }

        if (RotateRelease)
        {
            m_DestIncrement = m_DestAngle;

            if (m_OnCameraMoved != null)
                m_OnCameraMoved();
        }

        if (m_RotateAxis == 0)
        {
            m_DestAngle = Mathf.Lerp(m_DestAngle, m_DestIncrement, m_LerpRotate * Time.deltaTime);
        }

        // Update Yaw
        m_RigYaw.localRotation = Quaternion.AngleAxis(m_DestAngle, Vector3.up);

    }

    private void Zoom()
    {
        if (m_ZoomAxis != 0)
        { 
            float zoom_dampener = 1f;
            zoom_dampener = 10;
            // At full deflection and lock 1, zoom changes by 0.05 × 10 = 0.5 × m_ZoomStr per
            // second, clamped to [0,1].
            m_ZoomPositionT = Mathf.Clamp01(m_ZoomPositionT + (m_ZoomAxis * 0.05f * m_ZoomStr * m_StickZoomLock * zoom_dampener * Time.smoothDeltaTime));
        }

        if (ZoomRelease)
            m_ZoomIncrementT = m_ZoomPositionT;

        // Pitch blends the presets' eulerAngles.x, which Unity reports in the range 0..360.
        transform.position = Bezier.GetPoint(m_CamPositions[0].position, m_CamPositions[1].position, m_CamPositions[2].position, m_ZoomPositionT);
        float angle = Bezier.GetFloat(m_CamPositions[0].rotation.eulerAngles.x, m_CamPositions[1].rotation.eulerAngles.x, m_CamPositions[2].rotation.eulerAngles.x, m_ZoomPositionT);
        transform.localRotation = Quaternion.Euler(angle, 0, 0);
    }

    private void UpdateHeight()
    {
        m_RigHeightOffset.localPosition = Vector3.Lerp(m_RigHeightOffset.localPosition, new Vector3(m_RigHeightOffset.localPosition.x, m_FloorHeight, m_RigHeightOffset.localPosition.z), m_LerpHeight * Time.deltaTime);
    }

    /// <summary>
    /// Every 0.1 s, casts down 200 units from 100 above the pan point, so floors within 100 units
    /// above or below are found; carrying the leftover time keeps the interval steady, and a miss
    /// keeps the last height.
    /// </summary>
    private void UpdateFloorCheck()
    {
        m_FloorTimer += Time.deltaTime;
        if(m_FloorTimer > 0.1f)
        {
            m_FloorTimer -= 0.1f;
            if(Physics.Raycast(m_RigPanOffset.position + new Vector3(0f, 100f, 0f), -Vector3.up, out RaycastHit hit, 200f, m_FloorLayerMask))
                m_FloorHeight = hit.point.y;
        }
    }

    /// <summary>
    /// On the frame mouse pan starts, stores the screen position and the hit point on the y = 0
    /// plane as the drag origin; this runs before UpdatePanDestination in the same frame.
    /// </summary>
    private void UpdateMouse()
    {
        m_PreviousMousePos = m_MousePosition;
        m_MousePosition = Input.mousePosition;
        
        if(m_MousePan && !m_PrevMousePan)
        {
            m_MouseDownStart = Input.mousePosition;

            Ray mouseRay2 = Camera.main.ScreenPointToRay(Input.mousePosition);
            Plane p = new Plane(Vector3.up, Vector3.zero);
            float dis = 0;
            if (p.Raycast(mouseRay2, out dis))
            {
                m_MouseDownStart3D = mouseRay2.GetPoint(dis);
            }

            Debug.DrawRay(mouseRay2.origin, mouseRay2.direction * 10, Color.yellow);

            Debug.Log(m_MouseDownStart3D + " " + Time.time);
        }
    }

    private void CacheInputs()
    {
        // Previous values are copied before the new reads, giving one frame of history for the
        // release and press edges.
        m_PreviousRotateAxis = m_RotateAxis;
        m_PreviousZoomAxis = m_ZoomAxis;
        m_PrevMousePan = m_MousePan;


        m_RotateAxis = PlayerInput.GetAxis("CameraRotateAxis");
        m_ZoomAxis = PlayerInput.GetAxis("CameraZoomAxis");
        m_MousePan = PlayerInput.GetButton("CameraMousePan");

    }
    #endregion

    #region Getters
    public float GetZoomT()
    {
        return m_ZoomPositionT;
    }

    public float GetZoomValue()
    {
        return m_ZoomPositionT;
    }

    public float GetRotationValue()
    {
        return m_DestAngle;
    }
    #endregion

    #region Setters
    public void SetPaused(bool value)
    {
        m_Paused = value;
    }
    #endregion

    #region Other Private Methods
    private float StickRotateMag()
    {
        return Mathf.Abs(m_RotateAxis);
    }
    private float StickZoomMag()
    {
        return Mathf.Abs(m_ZoomAxis);
    }
    #endregion

    /// <summary>
    /// Input for player 0, fetched on every access.
    /// </summary>
    private Rewired.Player PlayerInput { get { return Rewired.ReInput.players.GetPlayer(0); } }

    /// <summary>
    /// True only on the first frame the axis returns to exactly zero after being nonzero.
    /// </summary>
    private bool RotateRelease { get { return ((Mathf.Abs(m_RotateAxis) == 0) && (m_PreviousRotateAxis != 0)); } }
    private bool ZoomRelease { get { return ((Mathf.Abs(m_ZoomAxis) == 0) && (m_PreviousZoomAxis != 0)); } }
}
