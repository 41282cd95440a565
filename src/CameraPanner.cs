using UnityEngine;

public class CameraPanner : MonoBehaviour
{
    [SerializeField]
    private CameraPerspectiveEditor m_PerspectiveEditor;

    [SerializeField]
    private Vector2 m_PanPower = Vector2.one;

    [SerializeField]
    private Vector2 m_PanMagnitude = Vector2.one;

    [SerializeField]
    private float m_PanStrength = 8.0f;

    [SerializeField]
    private AnimationCurve m_PanSmoothCurve;

    void Start()
    {

    }

    void Update()
    {
        // Lerp the perspective shift position
        m_PerspectiveEditor.positionShift = LerpPositionShift();
    }

    /// <summary>
    /// Moves a fraction m_PanStrength * deltaTime of the way to the target each frame. At 8 and 60
    /// fps that is about 0.13 of the remaining distance. Any fraction of 1 or more snaps straight
    /// to the target, because Lerp clamps.
    /// </summary>
    private Vector2 LerpPositionShift()
    {
        return Vector2.Lerp(m_PerspectiveEditor.positionShift, GetCameraShiftPosition(), m_PanStrength * Time.deltaTime);
    }

    /// <summary>
    /// A mouse at the screen centre gives a zero vector, and its normalized form is zero, so the
    /// result is zero. The curve is sampled on the magnitude after pan power; at unit power a
    /// corner gives about 0.707.
    /// </summary>
    private Vector2 GetCameraShiftPosition()
    {
        // A vector of the current mouse position, scaled between -0.5 and 0.5 in both axes
        Vector2 TempVector = new Vector2((Input.mousePosition.x / Screen.width) - 0.5f, (Input.mousePosition.y / Screen.height) - 0.5f);

        // Flip the value around to act more accuratly (clamp between -0.5 and 0.5 again)
        TempVector.x = Mathf.Clamp(-TempVector.x, -0.5f, 0.5f);
        // The negation makes the shift oppose the mouse, so the right edge gives x = -0.5. The
        // clamp matters when the mouse is outside the window.
        TempVector.y = Mathf.Clamp(-TempVector.y, -0.5f, 0.5f);

        // Adjust Pan Power
        TempVector = new Vector2(TempVector.x * m_PanPower.x, TempVector.y * m_PanPower.y);

        // Smooth it out a bit using and animation curve (looks coolder)
        return TempVector.normalized * m_PanSmoothCurve.Evaluate(TempVector.magnitude) * m_PanMagnitude;
    }
}
