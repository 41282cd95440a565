/*
 * A singleton UI component that swaps the replay's pause and resume buttons. ReplayHandler calls
 * ShowPauseButton when a replay starts or resumes, and ShowResumeButton when it pauses.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplayDisplay : MonoBehaviour
{
    static ReplayDisplay instance;

    [SerializeField] ReplayButton m_PauseButton;
    [SerializeField] ReplayButton m_ResumeButton;

    public static ReplayDisplay Instance {
        get {
            // Falls back to a scene search when Awake has not run yet or the stored object has
            // been destroyed.
            if (instance == null) {
                instance = FindObjectOfType<ReplayDisplay>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void ShowResumeButton()
    {
        m_PauseButton.transform.parent.gameObject.SetActive( false );
        m_ResumeButton.transform.parent.gameObject.SetActive( true );

        // Rebuilds the pause button's parent layout straight away, so the swapped button is placed
        // correctly this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate( m_PauseButton.transform.parent as RectTransform );
    }

    public void ShowPauseButton()
    {
        m_PauseButton.transform.parent.gameObject.SetActive( true );
        m_ResumeButton.transform.parent.gameObject.SetActive( false );

        LayoutRebuilder.ForceRebuildLayoutImmediate( m_PauseButton.transform.parent as RectTransform );
    }
}
