/*
 * Holds the authored data types for actions and actors, plus the asset that stores an actor's
 * actions. ActionDefinition describes one action: timing, self and target focus limits, required,
 * added and removed ActorState flags, movement, attack values, modifiers and animation clips. Its
 * static factories build the pickup and door actions in code. ActorDefinition holds an actor's
 * stats, behavior chances, ranges and animation names. ActionData stores an array of
 * ActionDefinitions and returns them as copies or looks one up by name.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

/// <summary>
/// A value type. Every read or return copies the fields, but the arrays inside, such as
/// m_ExecutionPoints, m_ModifierArray and m_AnimationClips, stay shared references.
/// </summary>
[System.Serializable]
public struct ActionDefinition
{
    [SerializeField]
    public string m_Name;
    [SerializeField]
    public string m_DisplayName;
    /// <summary>
    /// An I2 localization term for the action name, kept alongside the plain m_DisplayName.
    /// </summary>
    public LocalizedString m_NameTerm;

    [Space(5)]
    [SerializeField]
    public ActionType m_ActionType;
    [SerializeField]
    public float m_Duration;
    [SerializeField]
    public float[] m_ExecutionPoints;
    
    [SerializeField]
    public bool m_HiddenFromActor;
    [SerializeField]
    public bool m_BlockingStun;
    [SerializeField]
    public Actor.SpecificActionType m_SpecificActionType;
    [SerializeField]
    public AK.Wwise.Event m_SoundEvent;

    [SerializeField][Header("Generalized Stats")]
    public int m_HealthSelfAdjust;
    [SerializeField]
    public bool m_UseHealthResource;
    [SerializeField]
    public bool m_ReloadGun;
    [SerializeField]
    public int m_NoiseRange;
    [SerializeField]
    [Tooltip("Comma separated values")]
    public string m_Tags;
    /// <summary>
    /// Unity serializes public fields of a serializable struct even without SerializeField, so
    /// these three are still saved and editable.
    /// </summary>
    public bool m_WeaponPickup;
    public int m_HealthResourcePickup;
    public float m_SpawnOffset;
    
    [SerializeField][Header("Self Focus")]
    public int m_FocusSelfMin;
    [SerializeField]
    public int m_FocusSelfMax;
    [SerializeField]
    public int m_FocusSelfAdjust;
    [SerializeField]
    public bool m_NotAlertOnly;
    /// <summary>
    /// These ActorState fields use BitMaskAttribute with the ActorState type.
    /// </summary>
    [SerializeField]
    [BitMask(typeof(ActorState))]
    public ActorState m_SelfRequireState;
    [SerializeField]
    [BitMask(typeof(ActorState))]
    public ActorState m_SelfAddState;
    [SerializeField]
    [BitMask(typeof(ActorState))]
    public ActorState m_SelfRemoveState;

    [SerializeField][Header("Moving Values")]
    public MovePattern m_MovePattern;
    [SerializeField]
    public int m_MoveRange;

    [SerializeField][Header("Attacking Values")]
    public int m_Damage;
    [SerializeField]
    public float m_StunTarget;
    [SerializeField]
    public int m_MinimumRange;
    [SerializeField]
    public int m_MaximumRange;
    [SerializeField]
    public int m_AmmunitionUsed;
    /// <summary>
    /// Range limits inspector input to 0 through 1. Values set from code are not clamped.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    public float m_BaseToHitChance;
    [SerializeField][HideInInspector]
    public string m_WeaponName;
    [SerializeField]
    public bool m_TakeTargetWeapon;
    [SerializeField]
    public bool m_ThrowHeldWeapon;
    [SerializeField]
    public int m_TargetRotation;
    [SerializeField]
    public int m_TargetPush;
    [SerializeField]
    public bool m_MoveAdjacentToTarget;
    [SerializeField]
    public bool m_RotateSelfAroundTarget;
    [Tooltip("Time per cell for adjacent step actions and push actions that move the target")]
    [SerializeField]
    public float m_ActionStepDuration;
    
    [SerializeField]
    public int m_FocusTargetAdjust;
    [SerializeField]
    public int m_FocusTargetMin;
    [SerializeField]
    public int m_FocusTargetMax;
    [SerializeField]
    [BitMask(typeof(ActorState))]
    public ActorState m_TargetRequireState;
    [SerializeField]
    [BitMask(typeof(ActorState))]
    public ActorState m_TargetAddState;
    [SerializeField]
    [BitMask(typeof(ActorState))]
    public ActorState m_TargetRemoveState;

    [SerializeField][Header("Modifiers")]
    public ActionModifier[] m_ModifierArray;

    [SerializeField][Header("Animation")]
    public StateAnimationPair[] m_AnimationClips;

    /// <summary>
    /// Set to true only by GetOpenDoorAction among the factories here. The door location is left at
    /// its default value.
    /// </summary>
    [SerializeField] [HideInInspector]
    public bool m_OpenDoor;
    [SerializeField] [HideInInspector]
    public HexCoordinates m_DoorLocation;

    /// <summary>
    /// Builds a wait action from a default struct, so every field not set below is zero, false or
    /// null, including m_SpecificActionType. DataLoader.m_GlobalData must be loaded before this is
    /// called.
    /// </summary>
    public static ActionDefinition GetHealthPickupAction(float duration, int num_resource)
    {
        ActionDefinition actionDef = new ActionDefinition();
        // The string converts implicitly to a LocalizedString term key.
        LocalizedString locterm_action_picku_up_bandages = "Game/HUD_label_28";

        actionDef.m_ActionType = ActionType.Wait;
        actionDef.m_HealthResourcePickup = num_resource;
        actionDef.m_Name = "pickup_health";
        actionDef.m_DisplayName = "Pick Up Bandages";
        actionDef.m_NameTerm = locterm_action_picku_up_bandages;
        actionDef.m_Duration = duration;
        actionDef.m_FocusSelfMax = 100;
        actionDef.m_AnimationClips = GetPickupAnims();
        actionDef.m_SoundEvent = DataLoader.m_GlobalData.m_HealthPickupEvent;
        
        return actionDef;
    }

    /// <summary>
    /// Uses the weapon name as both the display name and the localization term. Its PickupWeapon
    /// type is one of those ChallengeHandler matches with a weapon check.
    /// </summary>
    public static ActionDefinition GetWeaponPickupAction(string name, float duration)
    {
        return new ActionDefinition()
        {
            m_ActionType = ActionType.Wait,
            m_WeaponPickup = true,
            m_Name = "pickup_weapon",
            m_DisplayName = name,
            m_NameTerm = name,
            m_Duration = duration,
            m_FocusSelfMax = 100,
            m_SpecificActionType = Actor.SpecificActionType.PickupWeapon,
            m_AnimationClips = GetPickupAnims(),
            m_SoundEvent = DataLoader.m_GlobalData.m_GunPickupEvent
        };
    }

    /// <summary>
    /// Builds a wait action with no animation clips and no sound event. Only the localization term
    /// depends on the elevator flag, and the display name stays "Open Door".
    /// </summary>
    public static ActionDefinition GetOpenDoorAction(float duration, bool elevator)
    {
        ActionDefinition actionDef = new ActionDefinition();
        LocalizedString locterm_action_open_door = "Game/HUD_label_26";

        if (elevator)
            locterm_action_open_door = "Game/HUD_label_55";

        actionDef.m_ActionType = ActionType.Wait;
        actionDef.m_Name = "open door";
        actionDef.m_DisplayName = "Open Door";
        actionDef.m_NameTerm = locterm_action_open_door;
        actionDef.m_Duration = duration;
        actionDef.m_FocusSelfMax = 100;
        actionDef.m_SpecificActionType = Actor.SpecificActionType.OpenDoor;
        actionDef.m_OpenDoor = true;
        return actionDef;
    }

    /// <summary>
    /// Returns a new two-entry array, so callers never share clip data. Entry 0 is picked by the
    /// Free state and entry 1 by the Crouched state. Both disable the weapon hand override.
    /// </summary>
    public static StateAnimationPair[] GetPickupAnims()
    {
        // The fields below are set directly on the array's default elements, with no element
        // constructed first.
        StateAnimationPair[] clipArray = new StateAnimationPair[2];

        clipArray[0].m_StateRequirement = ActorState.Free;
        clipArray[1].m_StateRequirement = ActorState.Crouched;

        clipArray[0].DisableWeaponHandOverride = true;
        clipArray[1].DisableWeaponHandOverride = true;

        clipArray[0].m_MainClip = "JW_Actions_JW_Action_Pickup_Stand";
        clipArray[1].m_MainClip = "JW_Actions_JW_Action_Pickup_Crouch";

        return clipArray;
    }
};



/// <summary>
/// A reference type, unlike ActionDefinition, so an actor's definition is shared by everyone
/// holding it.
/// </summary>
[System.Serializable]
public class ActorDefinition
{
    [SerializeField]
    public string m_Name;
    [SerializeField]
    public string m_DisplayName;
    public I2.Loc.LocalizedString m_NameTerm;

    [SerializeField]
    public ActionData m_ActionData;
    [SerializeField]
    public WeaponData m_StartingWeapon;
    [SerializeField]
    public GameObject[] m_PrefabOptions;
    [SerializeField]
    public List<string> m_ActionExclusionList;
    [SerializeField]
    public List<string> m_TraitList;
    [SerializeField]
    public CompActor.Behavior m_CompBehavior;

    [SerializeField][Header("Stats")]
    public int m_MaxHealth;
    [SerializeField]
    public int m_MaxFocus;
    /// <summary>
    /// Public and without SerializeField, yet still serialized because the class is marked
    /// Serializable.
    /// </summary>
    public int m_Rank;

    [SerializeField][Header("Behaviors")]
    [Tooltip("Higher value means more chance they will not shoot twice.")]
    public float m_ChanceOfNoDoubleShoot;
    [SerializeField]
    public float m_MeleeDodgeChance;
    [SerializeField]
    public int m_OuterEngageRange;
    [SerializeField]
    public float m_OuterWaitMoveChance;
    [SerializeField]
    public int m_InnerEngageRange;
    [SerializeField]
    public float m_IgnoreInnerEngageChance;
    [SerializeField]
    public int m_RetreatDistanceThreshold;
    [SerializeField] [HideInInspector]
    public int m_MaxPursueDistance;
    [SerializeField]
    public bool m_ShootActionInterruptible;
    [SerializeField]
    public bool m_IgnoreHealthMeleeDamage;
    [SerializeField]
    public int m_AwareVisualDistance;
    [SerializeField]
    public int m_MaxInteractDistance;

    [SerializeField] [Header("Animation")]
    [AnimationCache]
    public string m_ClipIdle;
    [SerializeField][AnimationCache]
    public string m_CrouchClipIdle;
    /// <summary>
    /// These two have no SerializeField but are serialized because they are public.
    /// </summary>
    [AnimationCache]
    public string m_DefaultNoHandAdditive;
    [AnimationCache]
    public string m_DefaultStandingNoHandAdditive;
    public List<ReactionAnimData> m_ReactionAnimList;
};


/// <summary>
/// An asset that stores one actor's action definitions.
/// </summary>
public class ActionData : ScriptableObject
{
    [SerializeField]
    private ActionDefinition[] m_ActionDefinitions;

    /// <summary>
    /// Copies each struct into a new list, so adding or removing list entries never changes the
    /// asset. Array fields inside each copy are still shared.
    /// </summary>
    public List<ActionDefinition> GetActionDefinitionArray()
    {
        List<ActionDefinition> actionList = new List<ActionDefinition>();

        for (int i = 0; i < m_ActionDefinitions.Length; ++i)
        {
            ActionDefinition actionDef = m_ActionDefinitions[i];
            actionList.Add(actionDef);
        }

        return actionList;
    }

    /// <summary>
    /// A linear scan where the first exact name match wins, so duplicate names hide later entries.
    /// </summary>
    public ActionDefinition GetActionDefinitionByName(string name)
    {
        for( int i = 0; i < m_ActionDefinitions.Length; ++i )
        {
            ActionDefinition actionDef = m_ActionDefinitions[i];
            if( actionDef.m_Name == name )
            {
                return actionDef;
            }
        }

        // On a miss it logs an error and returns a default struct with a null name, zero duration
        // and null arrays, rather than throwing.
        Debug.LogError("Action definition not found: " + name);
        return new ActionDefinition();
    }
}
