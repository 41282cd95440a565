/*
 * Holds the shared UI canvas and switches its groups on and off: the pause blocker, the gameplay
 * screens and the replay screen. Awake registers the instance and hides the blocker and replay
 * screen, and other code reaches it through the lazy Instance lookup to toggle screens or find the
 * stat display.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CanvasRoot : MonoBehaviour
{

    private static CanvasRoot instance;
    [SerializeField]
    private GameObject m_PauseBlocker;

    private Canvas m_Canvas;
    private CanvasScaler m_CanvasScaler;

    [SerializeField]
    private List<GameObject> m_GameplayScreens = new List<GameObject>();
    [SerializeField]
    private GameObject m_ReplayScreen;

    public HelpDisplay HelpDisplay;
    public ChessClock ChessClock;


    private int m_CachedHeight;
    private int m_CachedWidth;

    public static CanvasRoot Instance
    {
        get
        {
            // Falls back to a scene search when Awake has not yet run or the instance was
            // destroyed, and returns null if no CanvasRoot exists.
            if (instance == null)
            {
                instance = FindObjectOfType<CanvasRoot>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        m_PauseBlocker.SetActive(false);
        m_ReplayScreen.SetActive(false);

        m_Canvas = GetComponent<Canvas>();
        m_CanvasScaler = GetComponent<CanvasScaler>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public GameObject GetPauseBlocker()
    {
        return m_PauseBlocker;
    }
    public void SetGameplayScreenActive(bool value)
    {
        foreach(GameObject gameplay_object in m_GameplayScreens)
        {
            // Null or destroyed entries in the list are skipped, so stale inspector slots do not
            // throw.
            if (gameplay_object)
            {
                gameplay_object.SetActive(value);
            }
        }
    }

    public void SetReplayScreenActive(bool value)
    {
        if (m_ReplayScreen)
        {
            m_ReplayScreen.SetActive(value);
        }
    }

    /// <summary>
    /// Returns the PlayerStatDisplay of the first gameplay screen that has one, or null when no
    /// screen has it.
    /// </summary>
    public PlayerStatDisplay GetPlayerStatDisplay()
    {
        foreach (GameObject gameplay_object in m_GameplayScreens)
        {
            if (gameplay_object.GetComponent<PlayerStatDisplay>())
            {
                return gameplay_object.GetComponent<PlayerStatDisplay>();
            }
        }

        return null;
    }
}
