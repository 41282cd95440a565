/*
 * Adds hover and selection feedback to a UI button. It swaps sprites between a resting, hover and
 * disabled look, and posts Wwise sound events on pointer hover, controller selection, submit and
 * click. Pointer events and SetInteractable set the hover and disabled flags, and UpdateVisual
 * turns them into a sprite. Helper methods set explicit up and down navigation links for
 * controller movement between buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class HoverButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, ISubmitHandler, ICancelHandler, IPointerClickHandler
{
    [Header("Hover Button")]

    [SerializeField]
    protected Image m_Image;
    [SerializeField]
    protected UnityEngine.UI.Text m_Text;



    // SPRITE STATES

    [SerializeField]
    protected Sprite m_HoverSprite;
    [SerializeField]
    protected Sprite m_DisableSprite;
    [SerializeField]
    protected GameObject m_DisableCover;
    [SerializeField]
    protected AK.Wwise.Event m_HoverEvent;
    [SerializeField]
    protected AK.Wwise.Event m_SelectEvent;

    protected Button m_Button;

    /// <summary>
    /// The resting sprite is whatever the image showed in Awake.
    /// </summary>
    private Sprite m_StartSprite;

    protected bool m_PointerHovering;
    protected bool m_Disabled;

    void Awake()
    {
        m_Button = GetComponent<Button>();

        if (m_Image)
        {
            m_StartSprite = m_Image.sprite;
        }


        UpdateVisual();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnEnable()
    {
        UpdateVisual();
    }

    void OnDisable()
    {
        UpdateVisual();
    }

    public Button GetButton()
    {
        return m_Button;
    }

    public bool GetDisabled()
    {
        return m_Disabled;
    }

    /// <summary>
    /// With a disable cover assigned, the cover blocks input and Button.interactable is left
    /// unchanged; otherwise the Button itself is made non-interactable. In both cases the disabled
    /// sprite applies.
    /// </summary>
    public void SetInteractable(bool value)
    {
        m_Disabled = !value;

        if(m_DisableCover)
        {
            m_DisableCover.SetActive(!value);
        }
        else
        {
            m_Button.interactable = value;
        }


        UpdateVisual();
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        m_PointerHovering = true;

        if (m_HoverEvent != null)
        {
            m_HoverEvent.Post(gameObject);
        }


        UpdateVisual();
    }
    public virtual void OnPointerExit(PointerEventData eventData)
    {
        m_PointerHovering = false;
        UpdateVisual();
    }

    /// <summary>
    /// Disabled wins over hover, and hover wins over the resting sprite. A null choice leaves the
    /// image unchanged: with no hover sprite assigned, hovering keeps the current sprite.
    /// </summary>
    void UpdateVisual()
    {
        Sprite to_sprite = null;

        if (m_Disabled)
        {
            to_sprite = m_DisableSprite;
        } 
        else if (m_PointerHovering)
        {
            to_sprite = m_HoverSprite;
        }
        else
        {
            to_sprite = m_StartSprite;
        }


        if (to_sprite != null)
        {
            m_Image.sprite = to_sprite;
        }



    }

    public bool GetPointerHovering()
    {
        return m_PointerHovering;
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
    }

    //Do this when the selectable UI object is selected.
    public virtual void OnSelect(BaseEventData eventData)
    {
        if (m_HoverEvent != null)
        {
            m_HoverEvent.Post(gameObject);
        }
    }
    public virtual void OnCancel(BaseEventData eventData)
    {
    }
    /// <summary>
    /// Submit from keyboard or gamepad and a pointer click both post the same select sound.
    /// </summary>
    public virtual void OnSubmit(BaseEventData eventData)
    {
        if (m_SelectEvent != null)
        {
            m_SelectEvent.Post(gameObject);
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (m_SelectEvent != null)
        {
            m_SelectEvent.Post(gameObject);
        }
    }


    public void SetUpNavigation(Selectable value)
    {
        // Navigation is a struct, so it is copied, changed and assigned back to take effect.
        // Switching to Explicit mode makes Unity use only the set links.
        Navigation tempNav = m_Button.navigation;

        tempNav.selectOnUp = value;
        tempNav.selectOnDown = m_Button.navigation.selectOnDown;
        tempNav.selectOnLeft = m_Button.navigation.selectOnLeft;
        tempNav.selectOnRight = m_Button.navigation.selectOnRight;

        tempNav.mode = Navigation.Mode.Explicit;

        m_Button.navigation = tempNav;
    }

    public void SetDownNavigation(Selectable value)
    {

        // Same pattern as SetUpNavigation, but it replaces only the down link.
        Navigation tempNav = m_Button.navigation;

        tempNav.selectOnDown = value;
        tempNav.selectOnUp = m_Button.navigation.selectOnUp;
        tempNav.selectOnLeft = m_Button.navigation.selectOnLeft;
        tempNav.selectOnRight = m_Button.navigation.selectOnRight;

        tempNav.mode = Navigation.Mode.Explicit;

        m_Button.navigation = tempNav;
    }


}
