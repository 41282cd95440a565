/*
 * Captures an actor's runtime state into a SaveActor snapshot and restores it, and answers the
 * hex-grid queries the rest of Actor relies on: distances, facing angles, line of sight, free
 * adjacent cells and nearby threats. It also sets up the actor's UI stat display, interface target
 * marker, voices and weapon prop, and it toggles the ragdoll and body visibility. Both ragdoll
 * entry points and shot trails feed the replay recorders. Shared state is the m_StateFlags bitmask
 * read through StateCheck, plus the TimelineHandler, GridRenderer and PlayerActor singletons.
 * InitializeStatDisplay must run before InitializeStats, and LoadSaveActor consumes what
 * GetSaveActor produced.
 */
using UnityEngine;
using System.Collections.Generic;
using RootMotion.FinalIK;
public partial class Actor : GridObject
{
    /// <summary>
    /// Builds the snapshot field by field. The current action is stored through GetCopy, lists are
    /// turned into arrays, and the move path is reduced to coordinates so that LoadSaveActor can
    /// resolve it back against the grid.
    /// </summary>
    public virtual SaveActor GetSaveActor()
    {
        SaveActor output = new SaveActor();

        output.m_Name = GetName();
        output.m_ActorDefinitionName = m_ActorDefinitionName;
        output.m_Coords = GetLocation();
        output.m_Position = transform.position;
        output.m_Rotation = transform.rotation;
        // With no current action, m_Action keeps whatever value the new SaveActor gave it.
        if (m_CurrentAction != null)
        {
            output.m_Action = m_CurrentAction.GetCopy();
        }
        output.m_Health = m_Health;
        output.m_Focus = m_Focus;
        output.m_StateFlags = m_StateFlags;
        output.m_ActionTags = m_ActionTags.ToArray();
        output.m_Weapon = m_Weapon;
        output.m_ActionDefinition = m_CurrentActionDefinition;
        output.m_ActionModifiers = m_CurrentActionModifiers.ToArray();
        output.m_CurrentSpecificActionType = m_CurrentSpecificActionType;
        output.m_PreviousSpecificActionType = m_PreviousSpecificActionType;
        output.m_HealthResource = m_HealthResource;
        output.m_StartRotation = m_StartRotation;
        output.m_DestRotation = m_DestRotation;
        output.m_TrueRotation = m_TrueRotation;
        output.m_StartLocation = m_StartLocation;
        output.m_StartPosition = m_StartPosition;
        output.m_EndPosition = m_EndPosition;
        output.m_PushDestination = m_PushDestination;
        output.m_AttackIntroDuration = m_AttackIntroDuration;
        output.m_TrackTargetDuringInitialRotation = m_TrackTargetDuringInitialRotation;
        output.m_LocomotionClipSet = m_LocomotionClipSet;
        output.m_LocomotionData = m_LocomotionData;
        output.m_AttackAnimData = m_AttackAnimData;
        output.m_ReactionAnimData = m_ReactionAnimData;
        output.m_ReactionClipSet = m_ReactionClipSet;
        output.m_ActorPlayable = m_ActorPlayable.GetSaveActorPlayable();

        // Stores each Hex by its coordinates rather than as an object reference; the order of the
        // path and m_PathIndex together mark progress along it.
        HexCoordinates[] hex_move_path = new HexCoordinates[m_MovePath.Count];
        for(int i = 0; i < m_MovePath.Count; i++)
        {
            hex_move_path[i] = m_MovePath[i].GetCoords();
        }
        output.m_MovePath = hex_move_path;
        output.m_PathIndex = m_PathIndex;

        return output;
    }
    /// <summary>
    /// Mirrors GetSaveActor. The grid location is set first, then the exact transform. If the
    /// snapshot holds no action, m_CurrentAction is left as it was before the call.
    /// </summary>
    public void LoadSaveActor(SaveActor sa)
    {
        GlobalData global = DataLoader.m_GlobalData;
        SetLocation(sa.m_Coords);

        transform.position = sa.m_Position;
        transform.rotation = sa.m_Rotation;

        if (sa.m_Action != null)
        {
            m_CurrentAction = sa.m_Action.GetCopy();
        }
        m_Health = sa.m_Health;
        m_Focus = sa.m_Focus;
        m_StateFlags = sa.m_StateFlags;
        // Builds new lists from the saved arrays, so the actor's lists and the snapshot arrays are
        // separate collections.
        m_ActionTags = new List<string>(sa.m_ActionTags);
        m_Weapon = sa.m_Weapon;
        m_ActorPlayable.LoadSaveActorPlayable(sa.m_ActorPlayable);

        m_CurrentSpecificActionType = sa.m_CurrentSpecificActionType;
        m_PreviousSpecificActionType = sa.m_PreviousSpecificActionType;

        m_HealthResource = sa.m_HealthResource;

        m_StartRotation = sa.m_StartRotation;
        m_DestRotation = sa.m_DestRotation;
        m_TrueRotation = sa.m_TrueRotation;

        m_StartLocation = sa.m_StartLocation;
        m_StartPosition = sa.m_StartPosition;
        m_EndPosition = sa.m_EndPosition;

        m_PushDestination = sa.m_PushDestination;

        m_AttackIntroDuration = sa.m_AttackIntroDuration;

        m_TrackTargetDuringInitialRotation = sa.m_TrackTargetDuringInitialRotation;

        m_LocomotionClipSet = sa.m_LocomotionClipSet;
        m_LocomotionData = sa.m_LocomotionData;
        m_AttackAnimData = sa.m_AttackAnimData;
        m_ReactionAnimData = sa.m_ReactionAnimData;
        m_ReactionClipSet = sa.m_ReactionClipSet;
        m_CurrentActionDefinition = sa.m_ActionDefinition;
        m_CurrentActionModifiers = new List<ActionModifier>(sa.m_ActionModifiers);

        // Resolves every saved coordinate to its grid Hex. m_MoveSteps becomes the path length,
        // and UpdateVisualPath runs on the rebuilt path before m_PathIndex is restored.
        m_MovePath = new List<Hex>();
        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        for(int i = 0; i < sa.m_MovePath.Length; i++)
        {
            m_MovePath.Add(grid.GetHexObject(sa.m_MovePath[i]).GetHex());
        }
        m_MoveSteps = m_MovePath.Count;
        UpdateVisualPath();
        m_PathIndex = sa.m_PathIndex;

        // Makes every rigidbody kinematic with its collider off, turns the Animator back on and
        // resets the playable to time zero.
        SetRagdoll(false);

        // A living actor gets its timeline action block shown again. A dead one is parked far
        // outside the play area at (-10000, -10000, -10000) instead of being ragdolled.
        if (!StateCheck((int)ActorState.Dead))
        {
            TimelineHandler.Instance.SetActionBlockVisibility(GetName(), true);
        }
        else
        {
            transform.position = new Vector3(-10000, -10000, -10000);
        }
    }
    public void SetInterfaceTargetHovered(bool value)
    {
        m_InterfaceTarget.SetHovered(value);
    }
    /// <summary>
    /// An Attack action whose target has a non-empty name shows health and focus adjustments and a
    /// hit chance. The target actor is looked up by the name stored on the AttackAction. Any other
    /// action shows only its name term, with zero values.
    /// </summary>
    protected void UpdateAttackStats()
    {
        if(m_CurrentActionDefinition.m_ActionType == ActionType.Attack && m_Target != null && !string.IsNullOrEmpty(m_Target.name))
        {
            Actor t = TimelineHandler.Instance.GetActorByName(((AttackAction)m_CurrentAction).m_Target);
            m_StatDisplay.SetAction(m_CurrentActionDefinition.m_NameTerm.mTerm, true, GetHealthTargetAdjust(), GetTargetFocusAdjust(), GetAttackHitChance(t));
        }
        else
        {
            m_StatDisplay.SetAction(m_CurrentActionDefinition.m_NameTerm.mTerm, false, 0, 0, 0f);
        }
    }
    /// <summary>
    /// A zero amount skips its preview, so PreviewDamage(0, 0) leaves the display untouched. Each
    /// preview receives the current value along with the loss.
    /// </summary>
    public void PreviewDamage(int health, int focus)
    {
        if (health != 0)
        {
            m_StatDisplay.PreviewHealthLoss(m_Health, health);
        }

        if (focus != 0)
        {
            m_StatDisplay.PreviewFocusLoss(m_Focus, focus);
        }
    }
    public void ResetDamagePreview()
    {
        m_StatDisplay.ResetPreview();
    }
    /// <summary>
    /// Loads the ActorTarget prefab from Resources and binds it to the head bone and the player
    /// camera. m_HeadRigidBody, PlayerActor.Instance and LevelHandler.Instance must already exist.
    /// </summary>
    void InitializeInterfaceTarget()
    {
        GameObject inter_object = Instantiate((GameObject)Resources.Load("Actor/Prefabs/ActorTarget", typeof(GameObject)));
        m_InterfaceTarget = inter_object.GetComponent<ActorInterfaceTarget>();
        m_InterfaceTarget.Initialize(m_HeadRigidBody.transform, PlayerActor.Instance.GetCamera(), LevelHandler.Instance.GetTargetContainer(), this);
    }
    /// <summary>
    /// A non-comp actor with no display assigned falls back to the shared player display from
    /// CanvasRoot. Any actor that then has a display returns early, so only actors still lacking
    /// one instantiate a hidden ActorStats prefab of their own.
    /// </summary>
    void InitializeStatDisplay()
    {
        if(!IsComp() && m_StatDisplay == null)
        {
            Debug.Log("Player stat display is null. Probably need to populate it in the player inspector!");
            m_StatDisplay = CanvasRoot.Instance.GetPlayerStatDisplay();
        }

        if (m_StatDisplay != null) { return; }

        GameObject stat_object = Instantiate((GameObject)Resources.Load("Actor/Prefabs/ActorStats", typeof(GameObject)));
        m_StatDisplay = stat_object.GetComponent<ActorStatDisplay>();
        m_StatDisplay.Initialize(m_HeadRigidBody.transform, PlayerActor.Instance.GetCamera(), LevelHandler.Instance.GetTargetContainer(), m_ActorDefinition.m_NameTerm.mTerm);
        m_StatDisplay.gameObject.SetActive(false);
    }
    /// <summary>
    /// Needs m_StatDisplay from InitializeStatDisplay. Comp actors pass -1 as the health resource
    /// through GetHealthResourceValue.
    /// </summary>
    protected void InitializeStats()
    {
        m_StatDisplay.SetHealth(m_Health, GetMaxHealth(), GetHealthResourceValue());
        m_StatDisplay.SetFocus(m_Focus, GetMaxFocus());
        m_StatDisplay.SetGunStats(m_Weapon);
        // The state label is shown only when GetStateAsString yields a term, meaning standing or
        // crouching.
        m_StatDisplay.SetState(GetStateAsString() != null, GetStateAsString());
        if (!HasWeapon())
        {
            m_StatDisplay.SetGunVisibility(false);
        }
    }
    /// <summary>
    /// A null weapon clears the IK driver's weaponSpace and returns before any prop is created.
    /// </summary>
    protected void InitializeWeapon(WeaponData weapon_data)
    {
        FIK_FBCurveDriver driver = transform.GetChild(0).GetComponent<FIK_FBCurveDriver>();
        if (weapon_data == null)
        {
            driver.weaponSpace = null;
            return;
        }

        Transform[] rig_bones = GetRigRoot().GetComponentsInChildren<Transform>();
        // Scans every transform under the rig. If several share the bone name, the last match
        // wins; if none does, m_GunHolsterParent keeps its earlier value.
        foreach (Transform t in rig_bones)
        {
            if (t.name == "aux_M_1_aux_bind")
            {
                m_GunHolsterParent = t;
            }
        }

        m_Weapon = weapon_data.GetNewWeapon();

        // The gun prop is parented to the actor at its local origin. followWeaponProp is given
        // both the hand parent and the holster bone to follow, and the IK driver aims through the
        // prop's weapon_space child.
        m_GunObject = Instantiate(weapon_data.m_Prefab);
        m_GunObject.transform.SetParent(transform, false);
        m_GunObject.GetComponent<followWeaponProp>().weaponProp = m_GunParent;
        m_GunObject.GetComponent<followWeaponProp>().holsterProp = m_GunHolsterParent;
        m_GunObject.transform.localRotation = Quaternion.identity;
        m_GunObject.transform.localPosition = Vector3.zero;
        driver.weaponSpace = m_GunObject.transform.FindDeepChild("weapon_space");
    }

    void InitializeVoices()
    //sets different numbered voices for male and female, and initializes players voicecache keywords
    {
        GlobalData global = DataLoader.m_GlobalData;

        // Random.Range with ints excludes its upper bound, so female comp voices fall in 9 to 12,
        // male ones in 1 to 8, and footsteps in 1 to 3. The player always uses index 0. SetRagdoll
        // uses m_VoiceIndex to index the death voice event list.
        if(this is PlayerActor)
        {
            m_VoiceIndex = 0;
        }
        else if(m_RigType == RigType.Female)
        {
            m_VoiceIndex = Random.Range(9, 13);
        }
        else
        {
            m_VoiceIndex = Random.Range(1, 9);
        }

        m_VoicePainKeyword = global.m_VoiceCachePain.m_Keyword;
        m_VoiceAttackKeyword = global.m_VoiceCacheAttack.m_Keyword;
        m_VoiceDeathKeyword = global.m_VoiceCacheDeath.m_Keyword;
        m_FootsteptKeyword = global.m_VoiceCacheFootsteps.m_Keyword;

        if(this is PlayerActor)
        {
            m_FootstepIndex = 0;
        }
        else
        {
            m_FootstepIndex = Random.Range(1, 4);
        }
    }

    /// <summary>
    /// Compares the exact runtime type, so only CompActor itself reports -1; a subclass of
    /// CompActor would return m_HealthResource.
    /// </summary>
    protected int GetHealthResourceValue()
    {
        if(GetType() == typeof(CompActor))
        {
            return -1;
        }
        else
        {
            return m_HealthResource;
        }
    }
    public virtual int GetMaxHealth()
    {
        return m_ActorDefinition.m_MaxHealth;
    }
    public virtual int GetMaxFocus()
    {
        return m_ActorDefinition.m_MaxFocus;
    }
    public int GetDistanceToActor(Actor other)
    {
        return HexHelper.Distance(GetLocation(), other.GetLocation());
    }
    /// <summary>
    /// Requires line of sight first, then runs a half-plane test against the target's hex centre.
    /// The test is measured from a point 0.1 units behind the actor, so a target exactly at the
    /// side still counts: its direction picks up a +0.1 forward component, and the dot product
    /// comes out above zero.
    /// </summary>
    public bool CanSeeTarget180(Actor other)
    {
        if (!CanGetLineOfSightToActor(other))
        {
            return false;
        }

        Vector3 offset_position = transform.position + (-transform.forward * 0.1f);
        Vector3 vec_to_target = (GridRenderer.Instance.GetHexGrid().GetHexObject(other.GetLocation()).transform.position - offset_position ).normalized;

        if (Vector3.Dot(transform.forward, vec_to_target) >= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Asymmetric. Toward the player, the test reads the goon visibility flag on this actor's own
    /// hex. Toward a comp actor, it reads the ordinary visibility flag on that actor's hex, so this
    /// actor's position plays no part.
    /// </summary>
    public bool CanGetLineOfSightToActor(Actor other)
    {
        if (!other.IsComp()) //If looking at the player, we have to have an extended line of sight to notice them
        {
            return CanGetLineOfSightToPlayer(true);
        }
        else
        {
            return other.CanGetLineOfSightToPlayer(false);
        }
    }
    public bool CanGetLineOfSightToPlayer(bool goon)
    {
        if(goon)
        {
            return GridRenderer.Instance.GetHexGrid().GetHex(GetLocation()).GetPlayerVisibleGoon();
        }
        else
        {
            return GridRenderer.Instance.GetHexGrid().GetHex(GetLocation()).GetPlayerVisible();
        }
    }
    /// <summary>
    /// Drops each neighbour of the target's hex that is occupied or cannot be entered. The loop
    /// walks backwards so that RemoveAt does not skip entries. It returns the first remaining cell
    /// exactly one step from this actor, or (-1, -1) when there is none, and callers must test for
    /// that value. This actor's own cell is occupied, so it is never returned.
    /// </summary>
    protected HexCoordinates GetAdjacentStepCoordinates(Actor target)
    {
        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        TimelineHandler time_handler = TimelineHandler.Instance;
        List<HexCoordinates> hex_coords = grid.GetHex(target.GetLocation()).GetNeighborCoordsAsList();

        for (int i = hex_coords.Count - 1; i >= 0; i--)
        {
            HexCoordinates hex_coord = hex_coords[i];
            if (time_handler.GetActorAtLocation(hex_coord) != null ||
                !grid.GetHex(hex_coord).CanMoveInto())
            {
                hex_coords.RemoveAt(i);
            }
        }

        for (int i = 0; i < hex_coords.Count; i++)
        {
            HexCoordinates hex_coord = hex_coords[i];
            if (HexHelper.Distance(GetLocation(), hex_coord) == 1)
            {
                return hex_coord;
            }
        }


        return new HexCoordinates(-1, -1);
    }
    /// <summary>
    /// Works on positions flattened to the XZ plane, relative to the actor's current facing. The
    /// result lies in -180 to 180 degrees, and a target to the right gives +90.
    /// </summary>
    protected float GetAngleToTarget(Actor target)
    {
        Vector3 pos_target = new Vector3(target.transform.position.x, 0.0f, target.transform.position.z);
        Vector3 pos_actor = new Vector3(transform.position.x, 0.0f, transform.position.z);
        float angle_delta = Vector3.SignedAngle(transform.forward, (pos_target - pos_actor).normalized, Vector3.up);
        return angle_delta;
    }
    /// <summary>
    /// Uses both actors' hex centres instead of their transforms, but still the actor's current
    /// forward. The result is rounded to whole degrees before grid clamping.
    /// </summary>
    protected float GetAngleToTargetLocation(Actor target)
    {
        Vector3 pos_target = HexHelper.GetPositionFromCoords(target.GetLocation());
        Vector3 pos_actor = HexHelper.GetPositionFromCoords(GetLocation());
        float angle_delta = Mathf.Round(Vector3.SignedAngle(transform.forward, (pos_target - pos_actor).normalized, Vector3.up));
        return angle_delta;
    }
    public float GetMeleeFacingAngle(Actor attacker)
    {
        // -180 is folded to 180, so a hit from directly behind always yields the same value.
        float hit_angle = HexHelper.ClampAngleToGrid(GetAngleToTargetLocation(attacker));
        if (hit_angle == -180.0f)
        {
            hit_angle = 180.0f;
        }
        return hit_angle;
    }
    protected Vector3 GetVectorToTarget(Actor target)
    {
        Vector3 pos_target = new Vector3(target.transform.position.x, 0.0f, target.transform.position.z);
        Vector3 pos_actor = new Vector3(transform.position.x, 0.0f, transform.position.z);
        Vector3 output_vector = (pos_target - pos_actor).normalized;
        return output_vector;
    }
    /// <summary>
    /// Measures from the centre of the start hex to the target's flattened position, ignoring where
    /// this actor stands.
    /// </summary>
    protected Vector3 GetVectorToTarget(HexCoordinates start, Actor target)
    {
        Vector3 pos_actor = GridRenderer.Instance.GetHexGrid().GetHexObject(start).transform.position;
        Vector3 pos_target = new Vector3(target.transform.position.x, 0.0f, target.transform.position.z);
        Vector3 pos_start = new Vector3(pos_actor.x, 0.0f, pos_actor.z);
        Vector3 output_vector = (pos_target - pos_start).normalized;
        return output_vector;
    }
    /// <summary>
    /// Negates the vector from the end hex to this actor, giving the flattened unit direction from
    /// this actor toward the end hex's centre.
    /// </summary>
    protected Vector3 GetVectorToTarget(HexCoordinates end)
    {
        return -GetVectorToTarget(end, this);
    }
    protected float GetGridAlignedAngle(HexCoordinates target)
    {
        Vector3 pos_target = GridRenderer.Instance.GetHexGrid().GetHexObject(target).transform.position;
        Vector3 pos_flat = new Vector3(pos_target.x, 0.0f, pos_target.z);
        Vector3 pos_actor = new Vector3(transform.position.x, 0.0f, transform.position.z);
        // Measured from world forward rather than the actor's facing. The -up axis reverses the
        // sign convention used by GetAngleToTarget.
        float angle_delta = Vector3.SignedAngle(Vector3.forward, (pos_flat - pos_actor).normalized, -Vector3.up);
        angle_delta = HexHelper.ClampAngleToGrid30(angle_delta);
        return angle_delta;
    }
    protected Vector3 GetGridAlignedVectorToTarget(HexCoordinates target)
    {
        Vector3 pos_target = GridRenderer.Instance.GetHexGrid().GetHexObject(target).transform.position;
        return GetGridAlignedVectorToTarget(pos_target);
    }
    protected Vector3 GetGridAlignedVectorToTarget(Vector3 target)
    {
        Vector3 pos_target = new Vector3(target.x, 0.0f, target.z);
        Vector3 pos_actor = new Vector3(transform.position.x, 0.0f, transform.position.z);
        float angle_delta = Vector3.SignedAngle(Vector3.forward, (pos_target - pos_actor).normalized, -Vector3.up);
        angle_delta = HexHelper.ClampAngleToGrid30(angle_delta);

        // Turns the snapped angle back into a unit direction by rotating world forward about Y.
        Vector3 output = VectorUtil.RotateAroundY(Vector3.forward, angle_delta);

        return output;
    }
    protected void RotateWithGrid(HexCoordinates look_at_point)
    {
        Vector3 pos = GridRenderer.Instance.GetHexGrid().GetHexObject(look_at_point).transform.position;
        Vector3 pos_target = new Vector3(pos.x, 0.0f, pos.z);
        Vector3 pos_actor = new Vector3(transform.position.x, 0.0f, transform.position.z);
        float offset = 0f;
        // Rounds the relative angle to the nearest multiple of 60 degrees, one of the six hex
        // directions. For example 95/60 = 1.58 rounds to 2, giving 120. Mathf.Round sends halves
        // to the even integer, so 90 becomes 120 and 30 becomes 0. The offset is zero, so it
        // changes nothing.
        float angle_delta = Mathf.Round((Vector3.SignedAngle(transform.forward, (pos_target - pos_actor).normalized, Vector3.up) + offset) / 60) * 60 - offset;
        transform.RotateAround(transform.position, Vector3.up, angle_delta);
    }
    protected override void AlignRotationToGrid()
    {
        Vector3 euler_angles = transform.rotation.eulerAngles;
        // Discards pitch and roll and keeps only the yaw after HexHelper snapping.
        transform.rotation = Quaternion.Euler(0.0f, HexHelper.ClampAngleToGrid30(euler_angles.y), 0.0f);
    }
    /// <summary>
    /// The actor itself sits at distance 0 and never matches. Only adjacent actors with a non-null
    /// action whose specific type is melee count.
    /// </summary>
    protected bool AdjacentMeleeingActor()
    {
        List<Actor> the_list = TimelineHandler.Instance.GetActorList();
        foreach (Actor a in the_list)
        {
            if (a.GetDistanceToActor(this) == 1)
            {
                if (a.GetAction() != null && IsActionMelee(a.GetCurrentSpecificActionType()))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Like AdjacentMeleeingActor, but any action of type Attack counts, ranged or melee.
    /// </summary>
    protected bool AdjacentAttackingActor()
    {
        List<Actor> the_list = TimelineHandler.Instance.GetActorList();
        foreach (Actor a in the_list)
        {
            if (a.GetDistanceToActor(this) == 1)
            {
                Action this_action = a.GetAction();
                if (this_action != null && this_action.m_Type == ActionType.Attack)
                {
                    return true;
                }
            }
        }
        return false;
    }
    bool ShouldSidestep()
    {
        List<Actor> the_list = TimelineHandler.Instance.GetActorList();
        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        // A comp actor sidesteps when its own hex is visible to the player and it is within 6
        // hexes of the player. The player sidesteps when any other actor, told apart by name, is
        // within 6 hexes on a player-visible hex.
        if (IsComp())
        {
            return grid.GetHex(GetLocation()).GetPlayerVisible() && GetDistanceToActor(PlayerActor.Instance) <= 6;
        }
        else
        {
            foreach (Actor a in the_list)
            {
                if (a.GetName() != GetName())
                {
                    if (GetDistanceToActor(a) <= 6 && grid.GetHex(a.GetLocation()).GetPlayerVisible())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Alerts every comp actor other than this one, matched by name, whose hex distance is at or
    /// below GetNoiseRange. The range check is inclusive, and the player never receives noise.
    /// </summary>
    void ProcessNoise()
    {
        List<Actor> the_list = TimelineHandler.Instance.GetActorList();
        int noise_range = GetNoiseRange();
        for (int i = 0; i < the_list.Count; i++)
        {
            Actor a = the_list[i];
            if (a.IsComp())
            {
                if(a.GetName() == GetName())
                {
                    continue;
                }
                if (HexHelper.Distance(a.GetLocation(), GetLocation()) <= noise_range)
                {
                    a.ReceiveNoise(this);
                }
            }
        }
    }
    protected void SpawnBullet(Vector3 end)
    {
        Transform muzzle_chamber = m_GunObject.transform.Find("muzzle");
        // Starts the trail 0.9 units from the muzzle toward the end point. m_GunObject must have a
        // child named muzzle. The trail is registered with the timeline and recorded for replay as
        // a non-throw shot at time 0.
        Vector3 start = muzzle_chamber.position + (end - muzzle_chamber.position).normalized * 0.9f;
        BulletTrail bullet_trail = BulletTrail.Spawn(start, end, gameObject.scene);
        TimelineHandler.Instance.AddEffectObject(bullet_trail);

        //Replay Stuff
        ReplayBulletEffect.AddReplayBullet(GetName(), 0.0f, start, end, false);
    }
    protected void SpawnThrowTrail(Vector3 start, Vector3 end)
    {
        // Same path as SpawnBullet, but uses the throw trail and records the replay entry with its
        // throw flag set.
        BulletTrail bullet_trail = BulletTrail.SpawnThrowGun(start, end, gameObject.scene);
        TimelineHandler.Instance.AddEffectObject(bullet_trail);

        //Replay Stuff
        ReplayBulletEffect.AddReplayBullet(GetName(), 0.0f, start, end, true);
    }
    /// <summary>
    /// Does nothing when there is no main rigidbody. Otherwise, each limb body switches between
    /// kinematic and physics with its collider on or off to match, and its velocities are zeroed so
    /// old motion does not carry over. The Animator is switched the opposite way.
    /// </summary>
    protected void SetRagdoll(bool value)
    {
        if (!m_RigidBody)
        {
            return;
        }

        // The struck part takes the full force and the other part takes 80 percent, so a force of
        // 1000 pushes the head with 1000 and the body with 800 on a head hit. A HitPoint other
        // than head or body applies no force.
        Vector3 force = m_RagdollDir * m_RagdollForce; 
        Vector3 reduced_force = m_RagdollDir * (m_RagdollForce * 0.8f);

        for (int i = 0; i < m_RigidBodyList.Count; i++)
        {
            m_RigidBodyList[i].isKinematic = !value;
            m_RigidBodyList[i].GetComponent<Collider>().enabled = value;
            m_RigidBodyList[i].velocity = Vector3.zero;
            m_RigidBodyList[i].angularVelocity = Vector3.zero;
        }
        GetComponent<Animator>().enabled = !value;

        if (value)
        {
            if(m_RagdollPoint == HitPoint.Head)
            {
                m_HeadRigidBody.AddForce(force);
                m_RigidBody.AddForce(reduced_force);
            }
            else if(m_RagdollPoint == HitPoint.Body)
            {
                m_RigidBody.AddForce(force);
                m_HeadRigidBody.AddForce(reduced_force);
            }

            DataLoader.m_GlobalData.m_VoiceCacheDeath.m_EventList[m_VoiceIndex].Post(gameObject);
        }

        // Turning the ragdoll off rewinds the actor playable to time zero. Turning it on records
        // the full force so replay can rebuild the fall.
        if(!value && m_ActorPlayable != null)
        {
            m_ActorPlayable.UpdateTime(0.0f);
        }

        if (value)
        {
            ReplayRagdoll.AddReplayRagdoll(GetName(), 0.0f, force);
        }
    }
    /// <summary>
    /// Rebuilds a recorded death without touching the Animator. It turns off the main collider,
    /// marks retargeting dead, zeroes the IK weight and frees every limb body. The recorded force
    /// is then applied at 1.7 times to both body and head.
    /// </summary>
    protected void SetReplayRagdoll(Vector3 force)
    {
        m_MainCollider.enabled = false;
        AnimationRetargetingRuntime retargeting = transform.GetChild(0).GetComponent<AnimationRetargetingRuntime>();
        if(retargeting)
        {
            retargeting.isDead = true;
        }
        FullBodyBipedIK bip = transform.GetChild(0).GetComponent<FullBodyBipedIK>();
        if (bip)
        {
            bip.solver.IKPositionWeight = 0.0f;
        }

        for (int i = 0; i < m_RigidBodyList.Count; i++)
        {
            m_RigidBodyList[i].isKinematic = false;
            m_RigidBodyList[i].GetComponent<Collider>().enabled = true;
            m_RigidBodyList[i].velocity = Vector3.zero;
            m_RigidBodyList[i].angularVelocity = Vector3.zero;
        }

        m_RigidBody.AddForce(force * 1.7f);
        m_HeadRigidBody.AddForce(force * 1.7f);

        ReplayDead = true;
    }
    public bool VisibleToPlayer()
    {
        return m_VisibleToPlayer;
    }
    /// <summary>
    /// Has no effect on dead actors. Shows the action block, the marker, every body object and any
    /// gun prop.
    /// </summary>
    public virtual void ShowVisibleToPlayer(bool from_initialize = false)
    {
        if (IsDead()) { return; }

        m_VisibleToPlayer = true;
        TimelineHandler.Instance.SetActionBlockVisibility(GetName(), true);

        m_InterfaceTarget.SetNotVisible(false);

        foreach (GameObject i in m_BodyObjects)
        {
            i.SetActive(true);
        }
        if (m_GunObject)
        {
            m_GunObject.SetActive(true);
        }
    }
    public virtual void HideVisibleToPlayer()
    {
        if (IsDead()) { return; }

        m_VisibleToPlayer = false;
        TimelineHandler.Instance.SetActionBlockVisibility(GetName(), false);

        // Hidden actors keep a "not visible" marker only if the player has seen them before; this
        // method never sets m_SeenByPlayer.
        if (m_SeenByPlayer)
        {
            m_InterfaceTarget.SetNotVisible(true);
        }

        foreach (GameObject i in m_BodyObjects)
        {
            i.SetActive(false);
        }
        if (m_GunObject)
        {
            m_GunObject.SetActive(false);
        }
    }
    /// <summary>
    /// Unlike Show and HideVisibleToPlayer, this ignores death and m_VisibleToPlayer and only
    /// toggles the meshes and gun.
    /// </summary>
    public void SetVisibleInReplay(bool value)
    {
        foreach (GameObject i in m_BodyObjects)
        {
            i.SetActive(value);
        }
        if (m_GunObject)
        {
            m_GunObject.SetActive(value);
        }
    }
    public void ShowHoveringOnTimelineBar(bool value)
    {
        // Only comp actors react to hovering on the timeline bar.
        if(IsComp())
        {
            m_InterfaceTarget.SetHovered(value);
        }
    }
    public RectTransform GetInterfaceTargetBase()
    {
        return m_InterfaceTarget.GetComponent<RectTransform>();
    }
    public RectTransform GetInterfaceTarget()
    {
        return m_InterfaceTarget.GetRankContainer();
    }
    public int GetHealth()
    {
        return m_Health;
    }
    public int GetFocus()
    {
        return m_Focus;
    }
    public Weapon GetWeapon()
    {
        return m_Weapon;
    }
    public int GetHealthResource()
    {
        return m_HealthResource;
    }
    public Vector3 GetGridPosition()
    {
        return GridRenderer.Instance.GetHexGrid().GetHexObject(GetLocation()).transform.position;
    }
    public bool IsAtFullWeapon()
    {
        // False when there is no weapon; otherwise the loaded ammunition is compared with the
        // weapon data's clip size.
        return m_Weapon != null && m_Weapon.m_Ammunition == m_Weapon.GetWeaponData().m_ShotsPerClip;
    }
    public Action GetAction()
    {
        return m_CurrentAction;
    }
    public bool IsComp()
    {
        // Exact type match, so subclasses of CompActor are not treated as comp.
        return GetType() == typeof(CompActor);
    }
    public bool IsDead()
    {
        return StateCheck((int)ActorState.Dead);
    }
    public bool IsStunned()
    {
        // Reads the current action definition, so m_CurrentActionDefinition must be set before
        // this call.
        return m_CurrentActionDefinition.m_BlockingStun;
    }
    public int GetStateTag()
    {
        return m_StateFlags;
    }
    public HexCoordinates GetNextMoveStep()
    {
        return m_NextMoveStep;
    }
    public HexCoordinates GetPersistentNextStep()
    {
        return m_PersistentNextStep;
    }
    protected string GetIdleClip()
    {
        // For a single bit, StateCheck is true only when that bit is set, so any other flag
        // combination uses the standing idle clip.
        if(!StateCheck((int)ActorState.Crouching))
        {
            return m_ActorDefinition.m_ClipIdle;
        }
        else
        {
            return m_ActorDefinition.m_CrouchClipIdle;
        }
    }
    public bool HasWeapon()
    {
        // A weapon with an empty name counts as no weapon, which is why InitializeStats hides the
        // gun panel for it.
        return m_Weapon != null && !string.IsNullOrEmpty(m_Weapon.m_Name);
    }
    public ActorDefinition GetActorDefinition()
    {
        return m_ActorDefinition;
    }
    public virtual bool HasSuitPower(SuitPower power)
    {
        return false;
    }
    /// <summary>
    /// Unity calls this when the component or object is disabled; the playable is torn down only if
    /// it exists.
    /// </summary>
    void OnDisable()
    {
        if (m_ActorPlayable != null)
        {
            m_ActorPlayable.DeInitialize();
        }
    }

    public Transform GetHeadTransform()
    {
        return m_HeadRigidBody.transform;
    }

    public Transform GetChestTransform()
    {
        // Searches the hierarchy below the main rigidbody for the chest bone by name.
        return m_RigidBody.transform.FindDeepChild("spine_M_1_spine03_bind");
    }

    public string GetStateAsString()
    {
        // STANDING takes priority over crouching for the HUD label.
        if (StateCheck((int)ActorState.STANDING))
        {
            return "Game/HUD_label_8";
        }
        else if (StateCheck((int)ActorState.Crouching))
        {
            return "Game/HUD_label_7";
        }
        return null;
    }

    /// <summary>
    /// True when every requested bit is set, or when the current flags are a non-empty subset of the
    /// requested ones. For example, checking 0b011 with flags 0b001 returns true.
    /// </summary>
    public bool StateCheck(int check_state)
    {
        // With no flags set, only a check value of 0 passes. A single bit passes when it is set,
        // even alongside other flags, because the first clause already holds.
        return ((check_state & m_StateFlags) == check_state || (m_StateFlags != 0 && (check_state & m_StateFlags) == m_StateFlags));
    }

    public bool HasAnyState(int check_state)
    {
        // Any overlapping bit is enough, so a check value of 0 always returns false.
        return ((check_state & m_StateFlags) != 0);
    }

    public GameObject GetRigRoot()
    {
        // The rig is taken to be the first child. InitializeWeapon and SetReplayRagdoll read their
        // IK and retargeting components from the same child.
        return transform.GetChild(0).gameObject;
    }
}
