/*
 * A grid point marking where a level is entered or exited, holding the camera's starting zoom and
 * rotation for that point. Initialize makes it a destination and spawns an exit floater prefab on
 * the UI target container. The floater tracks this transform and receives the exit's enabled state
 * from this point.
 */
using UnityEngine;

public class LevelEntryExitPoint : GridObject
{
    // Exposed Variables
    [Header("Entry Exit Variables")]
    [SerializeField]
    private string m_PointID;
    [SerializeField]
    [Tooltip("0 is zoomed in, 0.5 is midpoint, 1 is zoomed out.")]
    private float m_CameraZoomStart;
    [SerializeField]
    [Tooltip("Input a degree (not radian) value.")]
    private float m_CameraRotateStart;

    public Vector3 PanOffset;

    // Local Variables
    private bool m_IsDestination = false;
    private LevelExitFloater m_ExitFloater = null;
    

    // Functions
    //  Unity Functions

    public override void Start()
    {
        base.Start();
        // Runs after base setup so the point's facing snaps to the grid.
        AlignRotationToGrid();
    }

    //  Custom Functions

    public void Initialize()
    {
        m_IsDestination = true;

        GameObject g = Instantiate(Resources.Load("Level/Prefabs/ExitFloater", typeof(GameObject))) as GameObject;
        m_ExitFloater = g.GetComponent<LevelExitFloater>();
        m_ExitFloater.Initialize(transform, PlayerActor.Instance.GetCamera(), LevelHandler.Instance.GetTargetContainer());
    }

    public void SetIndicatorVisibility(bool value)
    {
    }

    public void SetIndicatorActive(bool value, bool show_description)
    {
        // Requires Initialize first, since the floater exists only after it.
        m_ExitFloater.SetExitEnabled(value, show_description);
    }

    public float GetCameraZoom()
    {
        return m_CameraZoomStart;
    }

    public float GetCameraRotate()
    {
        return m_CameraRotateStart;
    }

    public bool IsDestination()
    {
        return m_IsDestination;
    }
}
