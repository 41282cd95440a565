/*
 * Drives one grid-based combatant through timeline-scheduled actions and records what it does for
 * replay. Initialize builds the action lists, move line, melee capsule, weapon, interface and
 * animation playable, and registers the actor with the timeline and replay handlers;
 * InitializeForReplay resets the same actor for playback. The timeline then calls StartAction,
 * StepAction once per frame, ExecuteAction at each execution point and CompleteAction, and each
 * one dispatches on the current action's type. m_CurrentAction and m_CurrentActionDefinition must
 * be set before StartAction, and CompleteAction clears m_CurrentAction. Moves follow m_MovePath
 * hex by hex, resolve conflicts with nearby actors through Interrupt, and chain locomotion clips
 * by tracking foot poses.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using RootMotion;
using RootMotion.FinalIK;

public partial class Actor : GridObject {

    private const float s_StandingWeight = 2f;
    /// <summary>
    /// Weight passed to ReceiveStun when this actor steps next to a melee attacker that is
    /// targeting it.
    /// </summary>
    private const float s_PathWeight     = 0.2f;

    private const string s_BulletLoadPath = "Actor/Prefabs/BulletTrail";

    //
    // Variables
    //

    [Header("Actor Variables")]

    [SerializeField]
    protected Transform m_GunParent;
    protected GameObject m_GunObject;
    private Transform m_GunHolsterParent;
    [SerializeField]
    protected List<GameObject> m_BodyObjects;

    // DEFINITION
    protected string m_ActorDefinitionName;

    [SerializeField]
    protected Rigidbody m_RigidBody;
    [SerializeField]
    protected Rigidbody m_HeadRigidBody;
    [SerializeField]
    protected Collider m_MainCollider;
    [SerializeField]
    protected RigType m_RigType;

    /// <summary>
    /// The head look-at aim is the rig root's child named "head_aim", and the LookAtIK component
    /// sits on the rig root; Initialize assigns both.
    /// </summary>
    protected Transform m_HeadIKAim;
    protected LookAtIK m_LookAtIk;
    protected float m_IKLookAtWeightDest;
    protected Transform m_IKLookAtTransform;
    protected string m_IKLookAtTarget;

    /// <summary>
    /// The gun aim is the rig root's child named "gun_aim", and the AimIK component sits on the rig
    /// root; Initialize assigns both.
    /// </summary>
    protected Transform m_GunIKAim;
    protected AimIK m_AimIk;
    protected float m_IKAimWeightDest;
    protected Transform m_IKAimTransform;
    protected string m_IKAimTarget;
    protected HitPoint m_IKAimPoint;

    /// <summary>
    /// Holds every Rigidbody under this actor, gathered in Initialize just before SetRagdoll(false)
    /// runs.
    /// </summary>
    protected List<Rigidbody> m_RigidBodyList;

    /// <summary>
    /// Initialize sets this to true at its end; InitializeForReplay clears it and sets
    /// m_InitializedForReplay instead.
    /// </summary>
    protected bool m_Initialized;
    protected bool m_InitializedForReplay;

    //
    // VARIABLES
    //

    // DEFINITIONS

    protected ActorDefinition m_ActorDefinition;
    /// <summary>
    /// CompleteAction checks this flag, so an actor marked to die still finishes its current action
    /// before it is pushed backwards and killed.
    /// </summary>
    protected bool m_ReadyToDie;

    private bool m_AttackHit;

    protected int m_PrefabIndex;

    // Melee
    private GameObject m_MeleeCapsule;
    protected bool m_HasTakenMeleeDamage;

    /// <summary>
    /// True from StartAction until the end of the first StepAction, so step code can recognise the
    /// first frame of an action.
    /// </summary>
    private bool m_FirstStepFrameUpdate;

    /// <summary>
    /// The actor definition's full action list minus any names in its exclusion list, built once in
    /// Initialize.
    /// </summary>
    protected List<ActionDefinition> m_BaseActionDefList;
    protected List<ActionDefinition> m_IncidentalActionDefList;
    protected Action                 m_CurrentAction;
    protected List<ActionDefinition> m_ActionDefs;
    protected HexCoordinates         m_TargetLocation;

    protected ActionDefinition     m_CurrentActionDefinition;
    protected List<ActionModifier> m_CurrentActionModifiers;

    protected List<ActionModContainer> m_ActionModContainerList;

    protected List<string> m_ActionTags;

    protected SpecificActionType m_CurrentSpecificActionType;
    protected SpecificActionType m_PreviousSpecificActionType;

    protected bool m_PlayAttackAnimation;

    /// <summary>
    /// StartAction sets this to -1 (no execution point reached yet), and ExecuteAction stores each
    /// index it is given; TimelinePaused refreshes hit texts only for the points after it.
    /// </summary>
    private int m_CurrentExecutionIndex;

    // INTERACTABLES

    protected Actor   m_Target;
    
    //
    // INTERACTABLES
    //

    protected int m_Health;
    protected int m_Focus;
    protected int m_HealthResource;
    protected float m_PercentNudge;

    protected Weapon m_Weapon;

    private float m_DeathDisappearTimer;

    // INTERFACE
    
    protected ActorInterfaceTarget m_InterfaceTarget;
    [SerializeField]
    protected ActorStatDisplay m_StatDisplay;
    private AttackResultFloater m_AttackFloater;
    /// <summary>
    /// Update counts this down while it is zero or more; the floater is destroyed when it reaches
    /// zero, and a negative value stops the countdown.
    /// </summary>
    protected float m_AttackFloaterTimer;

    // OTHER
    
    protected string m_LastInterrupter;

    // MOTION

    protected List<Hex>  m_MovePath;
    /// <summary>
    /// Index in m_MovePath of the segment the actor is on; StepMove compares it before and after
    /// repositioning to detect that a new hex was entered.
    /// </summary>
    protected int        m_PathIndex;
    protected LineRenderer m_PathLine;
    private const float m_PathYOffset = 0.02f;
    protected int        m_MoveSteps;
    /// <summary>
    /// The hex the actor is heading into, which other actors read during conflict checks;
    /// StartAction and CompleteAction reset it to the current hex.
    /// </summary>
    private HexCoordinates       m_NextMoveStep;
    /// <summary>
    /// The next path hex as of the last StepMove; StartAction and CompleteAction do not reset it,
    /// and other actors compare against it in "move conflict 6".
    /// </summary>
    private HexCoordinates       m_PersistentNextStep;
    /// <summary>
    /// The hex the actor falls back to if interrupted; it starts at the spawn hex and is updated
    /// every move step and when an action completes.
    /// </summary>
    protected HexCoordinates     m_InterruptReturn;

    /// <summary>
    /// Progress within the current path step; StepMove treats a drop of more than 0.5 since the
    /// previous frame as the start of a new step.
    /// </summary>
    private float        m_PathStepT;

    // RAGDOLL

    private Vector3   m_RagdollDir;
    private float     m_RagdollForce;
    private HitPoint  m_RagdollPoint;

    private Quaternion m_StartRotation;
    private Vector3    m_StartPosition;

    /// <summary>
    /// m_DestRotation is what the first step slerps toward, while m_TrueRotation is the real facing
    /// toward the first hex; they differ on rear moves, where the destination is turned 179.9
    /// degrees instead.
    /// </summary>
    private Quaternion m_DestRotation;
    private Vector3    m_EndPosition;

    private Quaternion m_TrueRotation;

    private HexCoordinates m_StartLocation;
    private HexCoordinates m_PushDestination;
    private float          m_PushStepTime;

    // ANIMATION

    protected ActorPlayable m_ActorPlayable;

    protected LocomotionData.SixWayClipSet m_LocomotionClipSet;
    protected LocomotionData               m_LocomotionData;
    protected AttackAnimData               m_AttackAnimData;
    protected ReactionAnimData             m_ReactionAnimData;
    protected ReactionClipSet              m_ReactionClipSet;

    /// <summary>
    /// Direction of the first step relative to the actor, used to pick the opening clip and to
    /// decide foot-pose parity in StepMove.
    /// </summary>
    protected SixWayDirection m_InitialMoveDirection;

    private float m_AttackIntroDuration;
    private bool  m_TrackTargetDuringInitialRotation;

    private float m_ExecuteClipDuration;

    private float m_SustainClipDuration;

    private float m_RecoverClipDuration;

    private bool m_LoopSustain;

    /// <summary>
    /// StartMove and StepMove set m_FootPose, and StartMove reads m_PreviousFootPose to decide
    /// whether to continue a stride or start from standing.
    /// </summary>
    private FootPose m_FootPose;
    private FootPose m_PreviousFootPose;

    // Close Attack Blend space

    private bool m_UsingCloseAttackBlendSpace;

    // Visibility

    protected bool m_SeenByPlayer;
    protected bool m_VisibleToPlayer;

    // Replay

    private List<ReplayMarker> m_ReplayMarkerList;
    private Vector3 m_StartReplayPosition;
    private Quaternion m_StartReplayRotation;
    /// <summary>
    /// Effect objects spawned during replay; InitializeForReplay destroys any left from the last
    /// run and starts an empty list.
    /// </summary>
    private List<EffectObject> m_ReplayEffectObjects;

    private bool m_ReceivedHolsterEvent;

    private bool m_ReservingMeleeHexes;
    private float m_MeleeFacingAngle;

    /// <summary>
    /// InitializeForReplay resets this to false.
    /// </summary>
    public bool ReplayDead;

    // SOUND

    protected int m_VoiceIndex;
    protected string m_VoicePainKeyword;
    protected string m_VoiceAttackKeyword;
    protected string m_VoiceDeathKeyword;
    protected string m_FootsteptKeyword;
    protected int m_FootstepIndex;
    private AK.Wwise.Event m_CurrentActionSoundEvent;

    // VFX

    protected bool goonSpawn;
    protected bool gunIsHolstered;

    //
    // FUNCTIONS
    //

    // INITIALIZE

    public virtual void Initialize() {

        // The rigidbodies must be collected before SetRagdoll runs on the next line.
        m_RigidBodyList = new List<Rigidbody>(this.GetComponentsInChildren<Rigidbody>());

        SetRagdoll(false);

        TimelineHandler.Instance.RegisterActor(this);
        ReplayHandler.Instance.RegisterActor(this);

        // m_ActorDefinitionName must already be set, because the definition is looked up by that
        // name before anything reads m_ActorDefinition.
        m_ActorDefinition = DataLoader.m_ActorDataMap[m_ActorDefinitionName].GetDefinition();

        // Health and focus start full; this needs the definition loaded on the line above.
        m_Health = GetMaxHealth();
        m_Focus  = GetMaxFocus();

        m_BaseActionDefList       = new List<ActionDefinition>();
        m_ActionDefs              = new List<ActionDefinition>();
        m_IncidentalActionDefList = new List<ActionDefinition>();

        m_CurrentActionModifiers  = new List<ActionModifier>();

        m_ActionModContainerList  = new List<ActionModContainer>();

        m_ActionTags              = new List<string>();

        ActionData action_data = m_ActorDefinition.m_ActionData;

        // Filters by exact name, so action array [a, b, c] with exclusion list [b] leaves [a, c];
        // with no exclusion list, or an empty one, every action is kept.
        if ((m_ActorDefinition.m_ActionExclusionList != null) && (m_ActorDefinition.m_ActionExclusionList.Count > 0)) {

            List<ActionDefinition> action_def_array = action_data.GetActionDefinitionArray();

            List<string> exclusion_list = m_ActorDefinition.m_ActionExclusionList;

            for (int i = 0; i < action_def_array.Count; i++) {
                if (!exclusion_list.Contains(action_def_array[i].m_Name)) {
                    m_BaseActionDefList.Add(action_def_array[i]);
                }
            }

        } else {
            m_BaseActionDefList.AddRange(action_data.GetActionDefinitionArray());
        }



        m_MovePath = new List<Hex>();

        // The move-path line is a child of this actor, so it moves with it; InitializeForReplay
        // destroys it.
        GameObject path_go = GameObject.Instantiate((GameObject)Resources.Load("Actor/Prefabs/MoveLine", typeof(GameObject)));
        path_go.transform.SetParent(this.transform);
        m_PathLine = path_go.GetComponent<LineRenderer>();

        // Until the first move step, an interrupt returns the actor to the hex it spawned on.
        m_InterruptReturn = GetLocation();

        // The capsule is a separate root object that Initialize moves into this actor's scene and
        // leaves inactive; its name carries the actor name so the object can be told apart.
        m_MeleeCapsule = GameObject.Instantiate((GameObject)Resources.Load("Actor/Prefabs/CapsuleRing"));
        SceneManager.MoveGameObjectToScene(m_MeleeCapsule, gameObject.scene);
        m_MeleeCapsule.SetActive(false);
        m_MeleeCapsule.name = GetName() + " melee_capsule";



        InitializeWeapon(m_ActorDefinition.m_StartingWeapon);

        InitializeInterfaceTarget();
        InitializeStatDisplay();

        // Stats are set up before UpdateAvailableActionDefinitions runs on the following line.
        InitializeStats();

        UpdateAvailableActionDefinitions();

        // The playable drives this object's Animator and takes the retargeting component from the
        // first child, the same child the IK and dead-flag resets below read.
        m_ActorPlayable = new ActorPlayable(GetComponent<Animator>(), GetName(), m_RigType, transform.GetChild(0).GetComponent<AnimationRetargetingRuntime>());

        if (goonSpawn) {
            // GetActionDefinitionByName("_spawn") is dereferenced straight away, so a spawning
            // actor needs that action in its list.
            ActionDefinition action_def = GetActionDefinitionByName("_spawn");
            m_ActorPlayable.UpdateWithSingleClip(action_def.m_AnimationClips[0].m_MainClip, 0f, GetLocomotionAdditive(false));
            m_ActorPlayable.Initialize();
            m_ActorPlayable.CurrentClipPlayedOnce += PlayableCompletedClipOnce;

        } else {
            // Until the timeline is ready for action

            m_ActorPlayable.UpdateWithSingleClip(GetIdleClip(), 0f, GetLocomotionAdditive(false));
            m_ActorPlayable.Initialize();
            m_ActorPlayable.CurrentClipPlayedOnce += PlayableCompletedClipOnce;

            // Advances the idle playable by one second right away, unlike the spawn branch, which
            // starts its clip at time zero.
            m_ActorPlayable.UpdateTime(1f);
        }

        InitializeVoices();

        // True only when this actor is a PlayerActor; the replay gets a camera marker at the spawn
        // hex.
        if (this as PlayerActor) {
            ReplayHandler.Instance.AddCameraMarker(GetName(), null, GetLocation(), GetLocation(), false);
        }

        // Clears the dead flag and restores full-body IK weight to 1, undoing any death state on
        // the rig.
        AnimationRetargetingRuntime animation_retargeting_runtime = transform.GetChild(0).GetComponent<AnimationRetargetingRuntime>();
        if (animation_retargeting_runtime) {
            animation_retargeting_runtime.isDead = false;
        }

        FullBodyBipedIK ik = transform.GetChild(0).GetComponent<FullBodyBipedIK>();
        if (ik) {
            ik.solver.IKPositionWeight = 1f;
        }

        m_HeadIKAim  = GetRigRoot().transform.Find("head_aim");
        m_LookAtIk   = GetRigRoot().GetComponent<LookAtIK>();

        m_GunIKAim  = GetRigRoot().transform.Find("gun_aim");
        m_AimIk     = GetRigRoot().GetComponent<AimIK>();

        // Collision detection for the ragdoll is attached to the main rigidbody's object and
        // pointed back at this actor.
        m_RigidBody.gameObject.AddComponent<RagdollCollisionDetector>().m_Actor = this;

        HideMovePath();

        CheckClose();

        m_Initialized = true;
    }

    public virtual void InitializeForReplay() {

        ReplayDead = false;

        SetRagdoll(false);

        m_ReplayMarkerList  = new List<ReplayMarker>();

        // Destroys from the end of the list down to index 0 before the list is replaced by a new
        // empty one.
        if ((m_ReplayEffectObjects != null) && (m_ReplayEffectObjects.Count > 0)) {
            for (int i = m_ReplayEffectObjects.Count - 1; i >= 0; i--) {
                Destroy(m_ReplayEffectObjects[i].gameObject);
            }
        }

        m_ReplayEffectObjects = new List<EffectObject>();

        m_ActorPlayable.Initialize();

        AnimationRetargetingRuntime animation_retargeting_runtime = transform.GetChild(0).GetComponent<AnimationRetargetingRuntime>();
        if (animation_retargeting_runtime) {
            animation_retargeting_runtime.isDead = false;
        }

        FullBodyBipedIK ik = transform.GetChild(0).GetComponent<FullBodyBipedIK>();
        if (ik) {
            ik.solver.IKPositionWeight = 1f;
        }

        // Marks the actor as set up for replay rather than for live play.
        m_Initialized = false;
        m_InitializedForReplay = true;

        m_Target = null;

        DisableAimIK(false);
        DisableLookAtIK(false);

        m_MeleeCapsule.SetActive(false);

        // The move line is destroyed, so a replay-initialized actor has no path display.
        if (m_PathLine) {
            Destroy(m_PathLine.gameObject);
        }

        SetVisibleInReplay(false);
    }

    protected virtual void Update() {

        if (m_AttackFloaterTimer >= 0.0f) {

            m_AttackFloaterTimer -= Time.deltaTime;

            if (m_AttackFloaterTimer <= 0.0f) {
                if (m_AttackFloater) {
                    Destroy(m_AttackFloater.gameObject);
                }
            }
        }
    }

    // TIMELINE

    public void StartAction() {

        // Entry point for each timeline action, run once before the first StepAction.
        m_InterfaceTarget.SetDangerColor(false);

        // Tags added here are removed again in CompleteAction.
        AddActionTags(m_CurrentActionDefinition.m_Tags);
        m_CurrentSpecificActionType = m_CurrentActionDefinition.m_SpecificActionType;

        m_CurrentExecutionIndex = -1;

        // Round rotation

        Vector3 temp_rot = transform.rotation.eulerAngles;
        // Rounds the yaw to a whole degree, e.g. 59.6 becomes 60, so small errors do not build up
        // from action to action.
        transform.rotation = Quaternion.Euler(temp_rot.x, Mathf.Round(temp_rot.y), temp_rot.z);

        m_NextMoveStep = GetLocation();

        // Dispatches on the action type; any other type does no start processing.
        switch (m_CurrentAction.m_Type) {
            case ActionType.Move:   StartMove();      break;
            case ActionType.Attack: StartAttack();    break;
            case ActionType.Wait:   StartWait();      break;
        }

        m_FirstStepFrameUpdate = true;

        // Update focus and focus text/color during indicator phase.

        if (GetFocusSelfAdjust() < 0) {
            m_Focus = Mathf.Clamp(m_Focus + GetFocusSelfAdjust(), 0, GetMaxFocus());
            m_StatDisplay.SetFocus(m_Focus, GetMaxFocus());
        }

        // Before stepping, the timer shows the action's full duration; StepAction then counts it
        // down toward the next execution point.
        m_InterfaceTarget.SetTime(m_CurrentAction.m_Duration);
    }

    public void StepAction(float delta_time) {

        switch (m_CurrentAction.m_Type) {
            case ActionType.Move:    StepMove();               break;
            case ActionType.Attack:  StepAttack(delta_time);   break;
            case ActionType.Wait:    StepWait(delta_time);     break;
        }

        StepLookAtIK(delta_time);

        // Shows the time left until the next execution point, not until the end of the action.
        m_InterfaceTarget.SetTime(GetNextExecutionTime() - m_CurrentAction.m_Progress);
        m_FirstStepFrameUpdate = false;

        // Update Animation Playable
        m_ActorPlayable.UpdateTime(delta_time);
    }

    public virtual void ExecuteAction(int exec_index) {

        // Only attacks can fail; moves and waits keep execute_success true.
        bool execute_success = true;

        m_CurrentExecutionIndex = exec_index;

        switch (m_CurrentAction.m_Type) {
            case ActionType.Attack: ExecuteAttack(out execute_success, exec_index); break;
            case ActionType.Move:   break;
            case ActionType.Wait:   break;
        }

        // The action is marked executed even when execution failed.
        m_CurrentAction.m_HasExecuted = true;

        if (execute_success) {

            // Update focus and focus text/color on action execution.

            if (GetFocusSelfAdjust() > 0) {
                m_Focus = Mathf.Clamp(m_Focus + GetFocusSelfAdjust(), 0, GetMaxFocus());
                m_StatDisplay.SetFocus(m_Focus, GetMaxFocus());
            }

            if (m_CurrentActionDefinition.m_UseHealthResource) {

                // Each use spends one health resource; for the player it also counts one bandage
                // in the level stats.
                m_HealthResource--;

                if (this as PlayerActor) {
                    LevelStats.GetCurrentLevelStats().AddIntStat(LevelStats.IntStat.BandagesUsed, 1);
                }
            }

            // The health change applies on every successful execution, clamped between 0 and max
            // health.
            m_Health = Mathf.Clamp(m_Health + GetHealthSelfAdjust(), 0, GetMaxHealth());
            m_StatDisplay.SetHealth(m_Health, GetMaxHealth(), GetHealthResourceValue());

            int add_state_value    = (int)m_CurrentActionDefinition.m_SelfAddState;
            int remove_state_value = (int)m_CurrentActionDefinition.m_SelfRemoveState;

            // Flags are added before removal, so a flag named in both add and remove ends up
            // cleared.
            m_StateFlags |= add_state_value;
            m_StateFlags &= ~remove_state_value;

            // update GUI

            string self_state_text = GetStateAsString();
            // The state display is shown only when GetStateAsString returns text.
            m_StatDisplay.SetState((self_state_text != null), GetStateAsString());   

            if (HasWeapon() && m_CurrentActionDefinition.m_ReloadGun) {

                WeaponData weapon_data = m_Weapon.GetWeaponData();

                // A shotgun reload adds 2 rounds and uses 2 clips; otherwise ammo refills to a
                // full clip and 1 clip is used. Example: 6 shots per clip, 2 rounds and 3 clips
                // become 6 rounds and 2 clips.
                if (weapon_data.m_ShotgunMode) {
                    m_Weapon.m_Ammunition += 2;
                } else {
                    m_Weapon.m_Ammunition = weapon_data.m_ShotsPerClip;
                }

                m_Weapon.m_Clips -= weapon_data.m_ShotgunMode ? 2 : 1;

                m_StatDisplay.SetGunStats(m_Weapon);
            }

            if (m_CurrentActionDefinition.m_WeaponPickup) {

                // Expects a weapon spawn on the actor's hex; the weapon is taken from it, and the
                // replay records both the weapon change and the removal of the environment weapon.
                WeaponPickup pickup = LevelHandler.Instance.GetWeaponSpawn(GetLocation());

                Weapon drop_weapon = pickup.GetWeapon();

                pickup.PickUpWeapon();
                AddWeapon(drop_weapon);

                ReplayWeaponChange.AddReplayWeaponChange(GetName(), 0f, drop_weapon.GetWeaponData().name);
                ReplayRemEnvWeapon.AddReplayRemEnvWeapon(GetName(), 0f, pickup.ReplayID);
            }

            if (m_CurrentActionDefinition.m_HealthResourcePickup > 0) {

                HealthPickup health_pickup = LevelHandler.Instance.GetHealthPickup(GetLocation());

                health_pickup.UsePickup();

                m_HealthResource += health_pickup.GetNumResources();

                m_StatDisplay.SetHealth(m_Health, GetMaxHealth(), GetHealthResourceValue());
            }

            if (m_CurrentActionDefinition.m_OpenDoor) {

                // Door handling uses the doors listed on the hex the actor stands on.
                Hex hex = GridRenderer.Instance.GetHexGrid().GetHexObject(GetLocation()).GetHex();
                List<HexObject> door_list = hex.GetDoorList();

                if ((door_list != null) && (door_list.Count > 0)) {

                    // With a zero target duration the doors open at once, become walkable and are
                    // recorded in the replay; otherwise the timeline schedules a timed door.
                    if (hex.GetTargetDoorDuration() == 0.0f) {

                        List<HexCoordinates> door_coords = new List<HexCoordinates>();

                        foreach (HexObject i in door_list) {
                            i.GetHex().SetWalkable(true);
                            i.OpenDoors();

                            door_coords.Add(i.GetHex().GetCoords());
                        }

                        OpenedDoor();

                        // Add to replay
                        ReplayDoor.AddReplayDoor(GetName(), 0f, door_coords, false);

                    } else {
                        TimelineHandler.Instance.AddTimedDoor(door_list, hex.GetTargetDoorDuration(), hex.GetCoords());
                    }

                    // Triggers fire for every door whatever the door duration: now if the door hex
                    // has no delay, otherwise scheduled after it.
                    foreach (HexObject i in door_list) {

                        Hex door_hex = i.GetHex();

                        door_hex.SetTriggered(true);

                        // Add delay trigger event here.

                        if (door_hex.GetTriggerDelay() > 0.0f) {
                            TimelineHandler.Instance.AddNewTimedTriggerList(door_hex.GetTriggerStrings(), door_hex.GetTriggerDelay());
                        } else {
                            GridRenderer.Instance.ExecuteTriggerStrings(door_hex.GetTriggerStrings());
                        }
                    }
                }
            }

            ProcessNoise();

        } else {

            // Exeuction failed, therefore interrupt actor

            if (m_CurrentAction.m_Type == ActionType.Attack) {
                // A failed attack interrupts this actor, naming the attack's target, looked up by
                // name, as the interrupter.
                Actor target = TimelineHandler.Instance.GetActorByName(((AttackAction)m_CurrentAction).m_Target);
                Interrupt(target, true, "attack failed", SpecificActionType.None);
            } else {
                Interrupt(null, true, "attack failed", SpecificActionType.None);
            }
        }
    }

    public virtual void CompleteAction() {
        // Ends the action by type, then rounds the yaw again and resets the step and interrupt
        // hexes to where the actor now stands.
        switch (m_CurrentAction.m_Type) {
            case ActionType.Move:   CompleteMove();      break;
            case ActionType.Attack: CompleteAttack();    break;
            case ActionType.Wait:   CompleteWait();      break;
        }

        // Round rotation

        Vector3 temp_rot = transform.rotation.eulerAngles;
        transform.rotation = Quaternion.Euler(temp_rot.x, Mathf.Round(temp_rot.y), temp_rot.z);

        m_NextMoveStep = GetLocation();
        m_InterruptReturn = GetLocation();

        // Available actions are refreshed while m_CurrentActionDefinition is still set, before
        // m_CurrentAction is cleared.
        UpdateAvailableActionDefinitions();

        RemoveActionTags(m_CurrentActionDefinition.m_Tags);

        m_CurrentAction = null;
        
        m_AttackHit = false;

        m_PreviousSpecificActionType = m_CurrentSpecificActionType;

        // The pending death is applied here, with a 1000 force backwards at the chest for the
        // ragdoll.
        if (m_ReadyToDie) {

            ReceiveRagdollForce(-transform.forward, 1000f, HitPoint.Chest);

            ReceiveDeath(null, null);
        }
    }

    // TIMELINE PAUSE

    public void TimelinePlay() { }

    public void TimelinePaused() {

        // Runs only for a named attack in progress and refreshes the hit-chance texts shown on the
        // timeline.
        if ((m_CurrentAction != null) && !string.IsNullOrEmpty(m_CurrentAction.m_Name) && (m_CurrentActionDefinition.m_ActionType == ActionType.Attack)) {

            TimelineHandler timeline_handler = TimelineHandler.Instance;

            AttackAction attack_action = (AttackAction)m_CurrentAction;

            Actor target = timeline_handler.GetActorByName(attack_action.m_Target);

            // Modifiers are recalculated against the target only if at least one execution point
            // is still ahead.
            if ((m_CurrentExecutionIndex + 1) < attack_action.m_ExecutionPoints.Length) {
                UpdateActionModifiersForTarget(target);
            }

            for (int i = m_CurrentExecutionIndex + 1; i < attack_action.m_ExecutionPoints.Length; i++) {
                // Each remaining point shows the hit chance clamped to 0..1 and rounded to a whole
                // percent, e.g. 0.834 gives "83%" and 1.2 gives "100%".
                m_CurrentAction.m_ExecutionTexts[i] = Mathf.Round(Mathf.Clamp01(GetAttackHitChance(target)) * 100f).ToString() + "%";
            }

            ActorActionContainer container = timeline_handler.GetContainerByName(GetName());
            container.m_DisplayBlock.UpdateExecutionTexts(m_CurrentAction.m_ExecutionTexts);
        }
    }

    // MOVE (INTERNAL PROCESSING)

    private void StartMove() {

        DisableAimIK(true);
        DisableLookAtIK(true);

        // m_MovePath[0] is the hex the actor stands on, so the path needs at least two entries and
        // index 1 is the first step.
        m_NextMoveStep = m_MovePath[1].GetCoords();

        int num_steps = m_MovePath.Count - 1;

        float blend_duration;

        m_LocomotionData = GetLocomotionData(out blend_duration);

        m_InitialMoveDirection = GetSixWayDirection(m_MovePath[1].GetCoords());

        // Determine if side step or forward step

        bool sidestep = (m_PreviousFootPose == FootPose.Standing) && (num_steps == 1) && ShouldSidestep();

        if (sidestep) {
            m_LocomotionClipSet = m_LocomotionData.GetClipSetFromDistance(num_steps);
        }
        else {
            m_LocomotionClipSet = m_LocomotionData.GetDefaultClipSet();
        }

        // In the Sanity state the clip set is always picked by distance, overriding the sidestep
        // and stride chaining below.
        if (StateCheck((int)ActorState.Sanity)) {
            m_LocomotionClipSet = m_LocomotionData.GetClipSetFromDistance(num_steps);

            m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionClipSet.GetClipFromSixWay(m_InitialMoveDirection), blend_duration, GetLocomotionAdditive(false));
        } else if (sidestep) {

            m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionClipSet.GetClipFromSixWay(m_InitialMoveDirection), blend_duration, GetLocomotionAdditive(true));

            m_FootPose = FootPose.Standing;

        } else if ((m_PreviousSpecificActionType == SpecificActionType.Move) && (m_InitialMoveDirection == SixWayDirection.Forward)) {

            if (m_PreviousFootPose == FootPose.RightForward) {

                m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.m_OneStepRL, blend_duration, GetLocomotionAdditive(false));

                m_FootPose = FootPose.LeftForward;

            } else if (m_PreviousFootPose == FootPose.Standing) {

                m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionClipSet.GetClipFromSixWay(m_InitialMoveDirection), blend_duration, GetLocomotionAdditive(false));

                m_FootPose = FootPose.LeftForward;


            } else if (m_PreviousFootPose == FootPose.LeftForward) {

                if (m_MovePath.Count > 2) {

                    m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.m_LoopingTwoStep, blend_duration, GetLocomotionAdditive(false));

                    m_FootPose = FootPose.LeftForward;

                } else {
                    if (ShouldSidestep()) {
                        m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.GetOddNumberedCap(), blend_duration, GetLocomotionAdditive(true));

                        m_FootPose = FootPose.Standing;

                    } else {
                        m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.m_OneStepLR, blend_duration, GetLocomotionAdditive(true));

                        m_FootPose = FootPose.RightForward;
                    }
                }
            }

        } else {

            m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionClipSet.GetClipFromSixWay(m_InitialMoveDirection), blend_duration, GetLocomotionAdditive(true));

            m_FootPose = FootPose.LeftForward;
        }

        m_StartRotation = transform.rotation;

        Vector3 dest_direction = HexHelper.GetPositionFromCoords(m_NextMoveStep) - HexHelper.GetPositionFromCoords(GetLocation());
        dest_direction.Normalize();

        m_TrueRotation = Quaternion.LookRotation(dest_direction, Vector3.up);

        // For a rear first step the target facing is turned 179.9 degrees, just under 180, so the
        // slerp keeps the turn side that m_180TurnLeft selects.
        if (m_InitialMoveDirection == SixWayDirection.Rear) {
            if (m_LocomotionClipSet.m_180TurnLeft) {
                dest_direction = transform.forward.RotateAroundY(179.9f);
            } else {
                dest_direction = transform.forward.RotateAroundY(-179.9f);
            }
        }

        // No turning if sidestep first. Always transition back to forward from sides.

        if (((num_steps == 1) && sidestep)) {
            m_DestRotation = transform.rotation;
            m_TrueRotation = transform.rotation;
        } else {
            m_DestRotation = Quaternion.LookRotation(dest_direction, Vector3.up);
        }

        // Stun actors if I step into them

        List<Actor> actor_list = TimelineHandler.Instance.GetActorList(false);
        foreach (Actor i in actor_list) {

            if (i.GetName() == GetName()) {
                continue;
            }

            if ((GetDistanceToActor(i) == 1) &&
                IsActionMelee(i.GetCurrentActionDefinition().m_SpecificActionType) && i.GetTarget() == GetName()) {
                i.ReceiveStun(this, s_PathWeight, SpecificActionType.Move);
                i.ReceiveMoveDodge(this);
            }
        }

        // The replay gets a move to the first step's world position with the destination rotation.
        ReplayMove.AddReplayMove(GetName(), m_CurrentActionDefinition.m_Duration, GridRenderer.Instance.GetHexGrid().GetHex(m_NextMoveStep).GetWorldPosition(), m_DestRotation, false, "");

        if (this as PlayerActor) {
            ReplayHandler.Instance.AddCameraMarker(GetName(), null, GetLocation(), GetLocation(), false);
        }
    }

    private void StepMove() {

        // Kept so a change of path index this frame can be detected at the end.
        int previous_path_index = m_PathIndex;

        MoveAction move_action = (MoveAction)m_CurrentAction;

        float prev_path_step_t = m_PathStepT;

        // Position comes from the action's normalized progress along the path, and the hex
        // location is then taken from that position.
        transform.position = GetPathPosition(move_action.GetProgressNormalized(), true);
        SetLocation(HexHelper.GetCoordsFromPosition(transform.position), false);

        m_InterruptReturn = GetLocation();

        // A point slightly further along the path gives the facing target for later segments.
        Vector3 target_pos = GetPathPosition(move_action.GetProgressNormalized() + 0.05f, false);

        // Facing and conflict checks run only before the last hex of the path is reached.
        if (m_PathIndex < m_MovePath.Count - 1) {

            // The first segment turns smoothly from the start rotation; on leaving it the rotation
            // snaps to the destination, and after that the actor faces along the path.
            if (m_PathIndex == 0) {
                transform.rotation = Quaternion.Slerp(m_StartRotation, m_DestRotation, m_PathStepT);
            } else {
                if (previous_path_index == 0) {
                    transform.rotation = m_DestRotation;
                }

                transform.LookAt(new Vector3(target_pos.x, transform.position.y, target_pos.z));
            }

            List<Actor> actor_list = TimelineHandler.Instance.GetActorList(false);
            HexCoordinates next_move_step = m_MovePath[m_PathIndex + 1].GetCoords();

            m_PersistentNextStep = next_move_step;

            bool interrupt = false;
            for (int i = 0; i < actor_list.Count; i++) {
                Actor l = actor_list[i];

                if (l == this) {
                    continue;
                }

                // Only actors within 3 hexes are checked for conflicts.
                if (HexHelper.Distance(GetLocation(), l.GetLocation()) <= 3) {

                    // Fail if trying to move into any occupied hex

                    if ((prev_path_step_t - m_PathStepT > 0.5f) || (m_PathStepT < 0.05f)) {

                        if (l.GetLocation().Equals(next_move_step)) {

                            MoveInterrupt();
                            interrupt = true;
                            Interrupt(l, true, "move conflict 1", SpecificActionType.None);
                        }

                    } else {

                        // Fail only if another actor Jumping into this hex this frame

                        if (l.GetNextMoveStep().Equals(next_move_step) && CompareActorPathStepT(l)) {

                            MoveInterrupt();
                            interrupt = true;
                            Interrupt(l, true, "move conflict 2", SpecificActionType.None);
                        } else if (l.GetLocation().Equals(next_move_step) && CompareActorPathStepT(l)) {

                            MoveInterrupt();

                            interrupt = true;
                            Interrupt(l, true, "move conflict 3", SpecificActionType.None);
                        }
                    }

                    // Fail only if another actor stepping into me this frame

                    if (l.GetLocation().Equals(GetLocation())) {

                        CompActor comp_actor = l as CompActor;

                        if (l.IsComp() && comp_actor.m_JustSpawned && l.GetCurrentSpecificActionType() == SpecificActionType.None) {

                            m_NextMoveStep = m_MovePath[previous_path_index].GetCoords();
                            m_InterruptReturn = m_MovePath[previous_path_index].GetCoords();

                            MoveInterrupt();
                            interrupt = true;
                            Interrupt(l, true, "move conflict 5 - spawn", SpecificActionType.None);

                        } else {

                            TimelineHandler timeline_handler = TimelineHandler.Instance;

                            // When both actors are at the same step progress, this actor yields if
                            // the other comes later in the timeline's actor order.
                            if ((GetPathStepT() == l.GetPathStepT()) && (timeline_handler.GetActorIndex(l.GetName()) > timeline_handler.GetActorIndex(GetName()))) {

                                MoveInterrupt();
                                interrupt = true;

                                Interrupt(l, true, "move conflict 5", SpecificActionType.None);
                            }
                        }
                    }

                    if (l.GetPersistentNextStep().Equals(next_move_step) && CompareActorPathStepT(l)) {

                        MoveInterrupt();
                        interrupt = true;
                        Interrupt(l, true, "move conflict 6", SpecificActionType.None);
                    }
                }
            }

            // On entering a new step the next hex advances, clamped to the last path hex, and the
            // replay records it unless the move was interrupted.
            if (prev_path_step_t - m_PathStepT > 0.5f) {

                m_NextMoveStep = m_MovePath[Mathf.Min(m_PathIndex + 1, m_MovePath.Count - 1)].GetCoords();

                if (!interrupt) {
                    ReplayMove.AddReplayMove(GetName(), m_CurrentActionDefinition.m_Duration, GridRenderer.Instance.GetHexGrid().GetHex(m_NextMoveStep).GetWorldPosition(), transform.rotation, true, "");
                }

                int num_of_steps = (m_MovePath.Count - 1);

                int pose_check;
                if (m_InitialMoveDirection == SixWayDirection.Forward) {
                    pose_check = 0;
                } else {
                    pose_check = 1;
                }

                // Parity decides when the three-step cap starts: with 3 steps left (index equal to
                // count minus 4). Example: 5 forward steps (count 6) is odd, so the cap plays at
                // index 2; 4 forward steps (count 5) is even and fails the count check of 6 or
                // more, so no cap plays.
                if ((num_of_steps - pose_check) % 2 == 1) {
                    if ((m_MovePath.Count >= 5) && (m_PathIndex == m_MovePath.Count - 4)) {
                        m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.m_ThreeStepCap, 0.25f, GetLocomotionAdditive(false));

                        m_FootPose = FootPose.RightForward;
                    }
                } else if ((m_MovePath.Count >= 6) && (m_PathIndex == m_MovePath.Count - 4)) {
                    m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.m_ThreeStepCap, 0.25f, GetLocomotionAdditive(false));

                    m_FootPose = FootPose.RightForward;
                }
            }
        }

        // ChildMoveStep runs on every move step, interrupted or not.
        ChildMoveStep();

        // LocationChanged runs only when the path index changed this frame.
        if (previous_path_index != m_PathIndex) {
            LocationChanged();
        }
    }
}
