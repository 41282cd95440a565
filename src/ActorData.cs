/*
 * A ScriptableObject asset whose main content is an ActorDefinition, returned by GetDefinition. It
 * also serializes its own name, action set, starting weapon, prefab options, stats, behavior
 * threshold curves, idle clip and gun modifiers. Those fields are hidden from the inspector with
 * HideInInspector, but they remain serialized and publicly writable from code. Nothing in this
 * file reads them.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class ActorData : ScriptableObject
{
    /// <summary>
    /// The only field this asset shows in the inspector. Because ActorDefinition is a class,
    /// GetDefinition hands out a reference to this one instance, so edits made through it change
    /// the asset's data.
    /// </summary>
    [SerializeField]
    private ActorDefinition m_ActorDefinition;

    [SerializeField]
    [HideInInspector]
    public string m_DisplayName;

    [SerializeField]
    [HideInInspector]
    public ActionData m_ActionData;
    [SerializeField]
    [HideInInspector]
    public WeaponData m_StartingWeapon;
    [SerializeField]
    [HideInInspector]
    public Color m_Color1;
    [SerializeField]
    [HideInInspector]
    public GameObject[] m_PrefabOptions;
    [SerializeField]
    [HideInInspector]
    public List<string> m_ActionExclusionList;

    [SerializeField]
    [Header("Stats")]
    [HideInInspector]
    public int m_MaxHealth;
    [SerializeField]
    [HideInInspector]
    public int m_MaxFocus;
    [SerializeField]
    [HideInInspector]
    public int m_AwareVisualDistance;
    [SerializeField]
    [HideInInspector]
    public int m_MaxPursueDistance;

    [SerializeField]
    [Header("Behavior Thresholds")]
    [HideInInspector]
    public AnimationCurve m_FocusThresholdWeightCurve;
    [SerializeField]
    [HideInInspector]
    public AnimationCurve m_HealthThresholdWeightCurve;
    [SerializeField]
    [HideInInspector]
    public int m_AttackActionToMoveThreshold;

    [SerializeField]
    [Header("Animation")]
    [HideInInspector]
    [AnimationCache]
    public string m_ClipIdle;

    /// <summary>
    /// The 1.0 initializer applies only to newly created assets. Assets that were already saved
    /// keep whatever value they serialized.
    /// </summary>
    [SerializeField]
    [Header("Comp Adjusts")]
    [HideInInspector]
    public float m_GunHitChanceModifier = 1.0f;
    [SerializeField]
    [HideInInspector]
    public float m_GunActionDurationModifier = 1.0f;

    public ActorDefinition GetDefinition()
    {
        return m_ActorDefinition;
    }
}
