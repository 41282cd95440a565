/*
 * Shows each named tutorial frame at most once. DisplayTutorial, or DisplayTutorialGrid after
 * pulling the name out, starts a tutorial unless no MetagameManager exists or the tutorial is
 * already seen. The coroutine unpauses the level, resets the spinner and hides the confirm button,
 * then waits one frame. It then calls Show, which instantiates the frame into the container,
 * pauses the timeline and marks the tutorial seen. Four seconds later the confirm button appears,
 * and OnClickProceed hides everything and unpauses the timeline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialHandler : MonoBehaviour
{
    public static string m_TutorialHealth = "tutorialhealth";
    public static string m_TutorialFocus = "tutorialfocus";
    public static string m_TutorialAmmo = "tutorialammo";

    private static TutorialHandler instance;

    public static TutorialHandler Instance
    {
        get
        {
            // Lookup order: the cached instance, then a scene search, then a new GameObject with
            // the component added.
            if (instance == null)
            {
                instance = FindObjectOfType<TutorialHandler>();
            }

            if (instance == null)
            {
                instance = new GameObject("TutorialHandler").AddComponent<TutorialHandler>();
            }


            return instance;
        }
    }

    public RectTransform m_Container = null;
    public RectTransform m_BlockingPlate = null;
    [SerializeField] public RectTransform Spinner;
    [SerializeField] public GameObject ConfirmButton;

    private GameObject m_CurrentFrame;

    private bool showingTutorial = false;

    private void Awake()
    {
        // Awake overwrites the cached instance, so the most recently awakened handler is the one
        // returned.
        instance = this;
    }

    private void Start()
    {
        m_Container.gameObject.SetActive(false);
    }

    private void Update()
    {
        if(m_Container.gameObject.activeSelf)
        {
            // Turns -200 degrees per second, so about 3.3 degrees per frame at 60 frames per
            // second, and only while the container is shown.
            Spinner.Rotate(0.0f, 0.0f, -200.0f * Time.deltaTime);
        }
    }

    public void DisplayTutorialGrid(string frame_name)
    {
        string actual_name = "";
        if(frame_name.Contains("tutorial_") )
        {
            // Takes the segment after the first underscore: "tutorial_health" gives "health".
            actual_name = frame_name.Split('_')[1];
        }
        else
        {
            return;
        }


        StartTutorial(actual_name);
    }

    public void DisplayTutorial(string tut_name)
    {
        StartTutorial(tut_name);
    }

    private void StartTutorial(string tut_name)
    {
        MetagameManager meta_manager = GameObject.FindObjectOfType<MetagameManager>();
        if (meta_manager == null)
        {
            return;
        }

        if (meta_manager.IsTutorialSeen(tut_name))
        {
            return;
        }

        // Set before the coroutine starts, so IsTutorialBeingDisplayed is already true during the
        // one-frame delay.
        showingTutorial = true;

        StartCoroutine(DelayTutorialDisplay(tut_name));
    }


    IEnumerator DelayTutorialDisplay(string frame_name)
    {
        LevelHandler.Instance.ExternalUnPause();

        Spinner.rotation = Quaternion.identity;
        ConfirmButton.SetActive(false);

        // Waits one frame after unpausing before the frame is shown.
        yield return null;

        Show(frame_name);

        // The confirm button stays hidden for four seconds after Show.
        yield return new WaitForSeconds(4);

        ConfirmButton.SetActive(true);
    }

    private void Show(string tut_name)
    {
        MetagameManager meta_manager = GameObject.FindObjectOfType<MetagameManager>();
        if(meta_manager == null)
        {
            return;
        }

        // Checked again because a frame has passed since StartTutorial checked it.
        if(meta_manager.IsTutorialSeen(tut_name) )
        {
            return;
        }

        GameObject frame = DataLoader.m_GlobalData.GetTutorialObject(tut_name);

        // Any earlier frame is destroyed first, so the container holds at most one tutorial frame.
        if ((bool)m_CurrentFrame)
        {
            Destroy(m_CurrentFrame);
        }

        if ((bool)frame)
        {
            showingTutorial = true;
            GameObject inst_frame = Instantiate(frame);
            m_CurrentFrame = inst_frame;
            // Passing false keeps the prefab's local layout rather than its world position.
            inst_frame.transform.SetParent(m_Container, false);
            m_Container.gameObject.SetActive(true);
            m_BlockingPlate.gameObject.SetActive(true);
            LayoutRebuilder.MarkLayoutForRebuild(m_Container.GetComponent<RectTransform>());

            TimelineHandler.Instance.MenuSetPause(true, false, false);

            // Marked seen only when a frame was found, so a name with no frame can be tried again.
            meta_manager.SetTutorialSeen(tut_name);
        }
    }

    public bool IsTutorialBeingDisplayed()
    {
        return showingTutorial;
    }

    public void OnClickProceed()
    {
        // The current frame is not destroyed here; it is removed when the next tutorial shows.
        showingTutorial = false;
        m_Container.gameObject.SetActive(false);
        m_BlockingPlate.gameObject.SetActive(false);
        TimelineHandler.Instance.MenuSetPause(false, true, false);
    }
}
