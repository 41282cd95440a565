using UnityEngine;

/// <summary>
/// Active true shows the normal renderers; false leaves only the shadows of _hide and enables
/// _reveal.
/// </summary>
public class CameraOcclusionObjects : MonoBehaviour
{
    [SerializeField] private Renderer[] _hide;
    [SerializeField] private Renderer[] _reveal;

    private bool _active = true;
    public bool Active
    {
        set
        {
            // Renderers change only when the value flips.
            if( _active != value ) {
                _active = value;

                SetRenderers( _active );
            }
        }

        get {
            return _active;
        }
    }

    void SetRenderers(bool value)
    {
        foreach( Renderer renderer in _hide ) {
            renderer.shadowCastingMode = ( value ) ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
        }

        foreach( Renderer renderer in _reveal ) {
            renderer.enabled = !value;
        }
    }

    /// <summary>
    /// Starts in the active state to match _active defaulting to true; the camera's ray hides what
    /// it passes through.
    /// </summary>
    void Start()
    {
        SetRenderers( true );
    }
}
