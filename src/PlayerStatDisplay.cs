/*
 * Drives the player's HUD panel for health, focus and ammo on top of ActorStatDisplay. The base
 * class's stat calls land in these overrides, which add forced layout rebuilds, a row of gun pips
 * and warning effects. Each stat has a small danger gradient that Update pulses from one shared
 * looping timer while its warning flag is set. Each also has a big gradient that a Pulse call
 * fades once, by coroutine, from 0.8 to 0. The panel also forwards enable and visibility changes
 * to the player's action buttons by action name, and sets the gamepad entry selection.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatDisplay : ActorStatDisplay
{
    /// <summary>
    /// Looks up Rewired player 0 again on every read rather than caching it.
    /// </summary>
    private Rewired.Player PlayerInput { get { return Rewired.ReInput.players.GetPlayer(0); } }

    private RectTransform thisRect;
    /// <summary>
    /// Seconds a big-gradient flash takes to fade from 0.8 to 0.
    /// </summary>
    private float m_PulseDuration = 0.5f;

    [Header("Player Stat Display")]
    public RectTransform MainContainer;
    [SerializeField] private List<ActionButton> m_PlayerActionButtons;
    /// <summary>
    /// Sampled over 0 to 1 by Update through the shared m_DangerTimer, so the curve's first second
    /// is one pulse cycle.
    /// </summary>
    [SerializeField] private AnimationCurve m_DangerPulseCurve;

    [Space(10)]

    [SerializeField] Image m_HealthButtonImage;
    [SerializeField] Image m_HealthButtonImageFrame;
    [SerializeField] CanvasGroup m_HealthDangerGradient;
    [SerializeField] CanvasGroup m_HealthDangerGradientBig;
    [SerializeField] TextMeshProUGUI m_HealthButtonText;
    /// <summary>
    /// m_HealthWarning turns on the looping small-gradient pulse in Update. m_HealthPulsing is true
    /// only while FlashHealthWarning runs, so that SetHealthWarning(false) leaves the small
    /// gradient alone during a flash.
    /// </summary>
    bool m_HealthWarning;
    bool m_HealthPulsing;

    [Space(10)]

    [SerializeField] Image m_FocusButtonImage;
    [SerializeField] Image m_FocusButtonImageFrame;
    [SerializeField] CanvasGroup m_FocusDangerGradient;
    [SerializeField] CanvasGroup m_FocusDangerGradientBig;
    [SerializeField] TextMeshProUGUI m_FocusButtonText;
    bool m_FocusWarning;
    bool m_FocusPulsing;

    [Space(10)]

    [SerializeField] Image m_GunButtonImage;
    [SerializeField] Image m_GunButtonImageFrame;
    [SerializeField] CanvasGroup m_GunDangerGradient;
    [SerializeField] CanvasGroup m_GunDangerGradientBig;
    [SerializeField] TextMeshProUGUI m_GunButtonText;
    /// <summary>
    /// Indexed by shot slot. SetGunStats shows only the first m_ShotsPerClip entries and colours
    /// each as full or empty.
    /// </summary>
    [SerializeField] Image[] m_GunPipList;
    bool m_GunWarning;
    bool m_GunPulsing;

    public GameObject GunSpacer;

    [Header("Gamepad Navigation")]
    [SerializeField] private Selectable m_EntryGamepadObject;
    [SerializeField] private Selectable m_FirstGamepadObject;
    [SerializeField] private Selectable m_LastGamepadObject;

    public void RebuildLayout()
    {
        // A coroutine cannot run on an inactive object, so while this object is inactive nothing
        // is rebuilt.
        if (gameObject.activeSelf)
            StartCoroutine(DelayRebuildLayout());
    }

    IEnumerator DelayRebuildLayout()
    {
        yield return null; //have to wait a frame for group enable changes to register with layout rebuilder.

        // Only direct children that carry a LayoutGroup are rebuilt, and before MainContainer, so
        // inner sizes are current when the outer container lays them out.
        for (int i = 0; i < transform.childCount; i++)
        {
            var child_group = transform.GetChild(i);

            if (child_group.GetComponent<LayoutGroup>())
                LayoutRebuilder.ForceRebuildLayoutImmediate(child_group.transform as RectTransform);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(MainContainer);
    }

    /// <summary>
    /// Shared phase for all three small-gradient pulses, kept in the range 0 to 1 by Update so the
    /// warnings pulse in step.
    /// </summary>
    private float m_DangerTimer;

    private void Start()
    {
        thisRect = GetComponent<RectTransform>();
        // Caches the global UI colours into fields inherited from the base class.
        m_UiDefaultPink = DataLoader.m_GlobalData.m_UiDefaultPink;
        m_UiBright = DataLoader.m_GlobalData.m_UiBright;

        // Big gradients start hidden; they become visible only during a Pulse flash.
        m_HealthDangerGradientBig.alpha = 0;
        m_FocusDangerGradientBig.alpha = 0;
        m_GunDangerGradientBig.alpha = 0;
    }

    /// <summary>
    /// All four parameters are ignored. The call only rebuilds this panel's own layout through
    /// thisRect, which is assigned in Start.
    /// </summary>
    public override void Initialize(Transform target, Camera camera, RectTransform container, string actor_name)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(thisRect);
    }

    public override void UpdatePosition() { /*we don't do death or dialogue postiiton tracking. better to hit performance where necessary*/ }

    public void LoadFirstGamepadObject()
    {
        // Selects m_EntryGamepadObject; m_FirstGamepadObject and m_LastGamepadObject are not used
        // here.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(m_EntryGamepadObject.gameObject);
    }

    protected override void Update()
    {
        base.Update();

        // The timer advances only while at least one warning is on, and it stays wherever it
        // stopped otherwise. Example: 0.98 plus a 0.05 frame gives 1.03, which wraps to 0.03.
        if(m_GunWarning || m_HealthWarning || m_FocusWarning)
        {
            m_DangerTimer += Time.deltaTime;
            if (m_DangerTimer >= 1)
                m_DangerTimer -= 1;
        }

        if (m_GunWarning)
            m_GunDangerGradient.alpha = m_DangerPulseCurve.Evaluate(m_DangerTimer);

        if (m_HealthWarning)
            m_HealthDangerGradient.alpha = m_DangerPulseCurve.Evaluate(m_DangerTimer);

        if (m_FocusWarning)
            m_FocusDangerGradient.alpha = m_DangerPulseCurve.Evaluate(m_DangerTimer);
    }

    public override void SetHealth(int current, int max, int health_resource)
    {
        base.SetHealth(current, max, health_resource);

        LayoutRebuilder.ForceRebuildLayoutImmediate(thisRect);    //devault methods taht don't push this up can cause hud issues when layout groups are nested inside a vertical layout
    }
    protected override void SetHealthWarning(bool value, bool dead)
    {
        // The tutorial is shown only when the warning turns on, the player is not dead and the
        // player is in the STANDING state. The focus and gun versions have no dead check.
        m_HealthWarning = value;

        // While a flash is running the small gradient keeps its current alpha instead of dropping
        // to 0.
        if(!value && !m_HealthPulsing)
            m_HealthDangerGradient.alpha = 0;

        if(value && !dead &&  PlayerActor.Instance.StateCheck((int)ActorState.STANDING))
        {
            TutorialHandler.Instance.DisplayTutorial(TutorialHandler.m_TutorialHealth);
        }
    }

    public override void PulseHealthWarning()
    {
        StartCoroutine(FlashHealthWarning());
    }
    private IEnumerator FlashHealthWarning()
    {
        // Fades linearly over m_PulseDuration. Example: after 0.25 s of a 0.5 s pulse, the alpha
        // is Lerp(0.8, 0, 0.5) = 0.4. Mathf.Lerp clamps its t, so an overshooting last frame still
        // gives 0.
        m_HealthDangerGradientBig.alpha = .8f;
        m_HealthPulsing = true;
        float timer = 0;

        while (timer < m_PulseDuration)
        {
            timer += Time.deltaTime;
            m_HealthDangerGradientBig.alpha = Mathf.Lerp(.8f, 0, timer / m_PulseDuration);
            yield return null;
        }

        m_HealthPulsing = false;
        // Forces an exact 0 at the end, since the loop exits right after its last lerp step.
        m_HealthDangerGradientBig.alpha = 0f;
    }

    public override void SetFocus(int current, int max)
    {
        base.SetFocus(current, max);

        LayoutRebuilder.ForceRebuildLayoutImmediate(thisRect);
    }
    /// <summary>
    /// Same pattern as SetHealthWarning, with the focus gradient and the focus tutorial.
    /// </summary>
    protected override void SetFocusWarning(bool value)
    {
        m_FocusWarning = value;

        if (!value && !m_FocusPulsing)
            m_FocusDangerGradient.alpha = 0;

        if (value && PlayerActor.Instance.StateCheck((int)ActorState.STANDING))
        {
            TutorialHandler.Instance.DisplayTutorial(TutorialHandler.m_TutorialFocus);
        }
    }

    public override void PulseFocusWarning()
    {
        StartCoroutine(FlashFocusWarning());
    }
    /// <summary>
    /// Same fade as FlashHealthWarning, applied to the big focus gradient.
    /// </summary>
    private IEnumerator FlashFocusWarning()
    {
        m_FocusDangerGradientBig.alpha = .8f;
        m_FocusPulsing = true;
        float timer = 0;

        while (timer < m_PulseDuration)
        {
            timer += Time.deltaTime;
            m_FocusDangerGradientBig.alpha = Mathf.Lerp(.8f, 0, timer / m_PulseDuration);
            yield return null;
        }

        m_FocusDangerGradientBig.alpha = 0;
        m_FocusPulsing = false;
    }

    public override void SetGunStats(Weapon weapon)
    {
        base.SetGunStats(weapon);

        // The base class has already run for a null or unnamed weapon; only the pip update and the
        // layout rebuilds below are skipped.
        if (weapon == null || string.IsNullOrEmpty(weapon.m_Name))
            return;

        //turn off unecessary pip elements
        var shots_per_clip = weapon.GetWeaponData().m_ShotsPerClip;
        for(int i = 0; i < m_GunPipList.Length; i++)
            m_GunPipList[i].gameObject.SetActive(i < shots_per_clip);


        //for full clips this loop is fine, but for empty ones its a waste of operations. 
        for (int i = weapon.GetWeaponData().m_ShotsPerClip - 1; i >= 0; i--)
        {
            // Slots below the current ammunition count are full. Example: 6 shots per clip with 4
            // in the clip gives solid bright pips 0 to 3 and empty pink pips 4 and 5.
            if (i >= weapon.m_Ammunition) //empty pips
            {
                m_GunPipList[i].color = DataLoader.m_GlobalData.m_UiDefaultPink;
                m_GunPipList[i].sprite = m_EmptySprite;
            }
            else
            {
                m_GunPipList[i].color = DataLoader.m_GlobalData.m_UiBright;
                m_GunPipList[i].sprite = m_SolidSprite;
            }
        }

        bool low_ammo = weapon.m_Ammunition != weapon.GetWeaponData().m_ShotsPerClip && weapon.m_Clips > 0;
        bool no_ammo = weapon.m_Ammunition == weapon.GetWeaponData().m_ShotsPerClip;

        if (no_ammo) LocalizationManager.GetTranslation("Game/HUD_label_54");
        if (weapon.m_Clips == 0) LocalizationManager.GetTranslation("Game/HUD_label_51");

        // Both the panel and MainContainer are rebuilt because pips turned on or off change their
        // widths.
        LayoutRebuilder.ForceRebuildLayoutImmediate(thisRect);
        LayoutRebuilder.ForceRebuildLayoutImmediate(MainContainer);
    }

    /// <summary>
    /// Same pattern as SetHealthWarning, with the gun gradient and the ammo tutorial.
    /// </summary>
    protected override void SetGunWarning(bool value)
    {
        m_GunWarning = value;

        if (!value && !m_GunPulsing)
            m_GunDangerGradient.alpha = 0;

        if (value && PlayerActor.Instance.StateCheck((int)ActorState.STANDING))
        {
            TutorialHandler.Instance.DisplayTutorial(TutorialHandler.m_TutorialAmmo);
        }
    }

    public override void PulseGunWarning()
    {
        StartCoroutine(FlashGunWarning());
    }
    /// <summary>
    /// Same fade as FlashHealthWarning, applied to the big gun gradient.
    /// </summary>
    private IEnumerator FlashGunWarning()
    {
        m_GunDangerGradientBig.alpha = .8f;
        m_GunPulsing = true;
        float timer = 0;

        while (timer < m_PulseDuration)
        {
            timer += Time.deltaTime;
            m_GunDangerGradientBig.alpha = Mathf.Lerp(.8f, 0, timer / m_PulseDuration);
            yield return null;
        }

        m_GunDangerGradientBig.alpha = 0;
        m_GunPulsing = false;
    }

    public override void SetState(bool show_container, string value)
    {
        // show_container is ignored. value is used as an I2 Localize term, so it must be a
        // localization key rather than display text.
        m_StateText.GetComponent<Localize>().Term = value;
    }

    public override void SetGunVisibility(bool value)
    {
        base.SetGunVisibility(value);

        //need to do this or actors appear crammed when mech has no gun and actors do, because of where its children are
        GunSpacer.SetActive(!value);
    }

    public void SetActionButtonInteractible(string action_name, bool value, int flag, string description = "")
    {
        // Looks up the first button whose action name matches; the value, flag and description go
        // to that button unchanged.
        GetActionButtonByName(action_name).SetButtonInteractable(value, flag, description);
    }
    public void SetActionButtonVisible(string action_name, bool value)
    {
        GetActionButtonByName(action_name).SetButtonVisible(value);
    }
    private ActionButton GetActionButtonByName(string name)
    {
        foreach (var button in m_PlayerActionButtons)
        {
            if (button.GetActionName() == name)
                return button;
        }

        // Returns null when no button has the name.
        return null;
    }

    public void SetAllActionButtonsInteractible(bool value, int flag)
    {
        foreach (var button in m_PlayerActionButtons)
        {
            // Passes a null description, whereas the single-button version defaults to an empty
            // string.
            button.SetButtonInteractable(value, flag, null);
        }
    }

    public void UnPauseWarnings()
    {
        // Hides only the big flash gradients; the small pulsing gradients, the warning flags and
        // any running flash coroutines are left as they are.
        m_HealthDangerGradientBig.alpha = 0;
        m_FocusDangerGradientBig.alpha = 0;
        m_GunDangerGradientBig.alpha = 0;
    }
}
