using UnityEngine;

/// <summary>
/// Pulses the group's alpha between 0 and 1 while it is on.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class InterfacePulse : MonoBehaviour
{
    private bool m_IsPulsing;
    private CanvasGroup m_CanvasGroup;
    float m_PulseSpeed = 5f;

    // Start is called before the first frame update
    void Start()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();

    }

    // Update is called once per frame
    void Update()
    {
        if(m_IsPulsing)
        {
            // A sine wave mapped to 0..1. At a speed of 5, one cycle takes about 1.26 seconds.
            float alpha = Mathf.Sin(Time.time * m_PulseSpeed) * 0.5f + 0.5f;
            m_CanvasGroup.alpha = alpha;
        }
    }

    public void SetPulse(bool value)
    {
        m_IsPulsing = value;
        // Alpha is reset to fully opaque on both on and off, so stopping never leaves it faded.
        m_CanvasGroup.alpha = 1f;
    }
}
