/*
 * Screen-space floater that follows a world target through FloaterBase and carries an action
 * button, an icon and a description panel. NewFloatingActionButton loads the prefab, sets up
 * tracking and the button, then hides the button and the description until callers show them.
 * LateUpdate repositions the floater every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FloatingActionButton : FloaterBase
{
    [SerializeField] private RectTransform m_Leader;

    [SerializeField] private GameObject m_ButtonContainer;
    [SerializeField] private ActionButton m_ActionButton;
    
    

    [SerializeField] private GameObject m_IconContainer;
    [SerializeField] private Image m_Icon;
    [SerializeField] private GameObject m_DescriptionContainer;
    [SerializeField] private TextMeshProUGUI m_DescriptionText;

    /// <summary>
    /// Not read: positioning uses FloaterBase's world offset, which SetVerticalOffset sets.
    /// </summary>
    private Vector3 m_Offset = new Vector3(0.0f, 0.5f, 0.0f);

    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Replaces the world offset that FloaterBase applies when placing the floater against its
    /// target.
    /// </summary>
    public void SetVerticalOffset(Vector3 offset)
    {
        m_WorldOffset = offset;
    }
    
    /// <summary>
    /// Runs after the frame's Update calls, so the target has already moved by the time the floater
    /// is placed.
    /// </summary>
    private void LateUpdate()
    {
        UpdatePosition();
    }


    /// <summary>
    /// Passes the definition's name, display name and localization term to the button.
    /// </summary>
    public void UpdateButton(ActionDefinition action_def)
    {
        m_ActionButton.Initialize(action_def.m_Name, action_def.m_DisplayName, action_def.m_NameTerm.mTerm);

    }

    public static FloatingActionButton NewFloatingActionButton(ActionDefinition action_def, Sprite icon,string description, Transform target, Camera camera, RectTransform container)
    {
        // The prefab loaded from this resource path must carry a FloatingActionButton component on
        // its root.
        FloatingActionButton fab = (Instantiate(Resources.Load("Action/Prefabs/ActionButtonFloater", typeof(GameObject))) as GameObject).GetComponent<FloatingActionButton>();
        fab.Initialize(target, camera, container);

        fab.UpdateButton(action_def);
        fab.m_ActionButton.SetFloating(true);

        fab.m_Icon.sprite = icon;

        fab.SetButtonVisibility(false);

        fab.UpdateDescription(description);
        fab.SetDescriptionVisibility(false);
        
        return fab;
    }

    public void HoveringOverIcon(bool value)
    {
    }

    public void SetDescriptionVisibility(bool value)
    {
        m_DescriptionContainer.SetActive(value);
    }

    public void UpdateDescription(string value)
    {
        m_DescriptionText.text = value;
    }

    /// <summary>
    /// Showing the button makes the floater the last sibling, so it draws above its sibling
    /// floaters in the container.
    /// </summary>
    public void SetButtonVisibility(bool value)
    {
        m_ButtonContainer.SetActive(value);

        if(value)
        {
            transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Hiding also hides the button container, so after the floater is shown again the button stays
    /// hidden until SetButtonVisibility(true) is called.
    /// </summary>
    public void SetOverallVisibility(bool value)
    {
        if(!value)
        {
            SetButtonVisibility(value);
        }
        gameObject.SetActive(value);
    }
}
