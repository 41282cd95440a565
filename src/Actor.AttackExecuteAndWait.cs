/*
 * Resolves attack and wait actions for an actor on a hex grid, and records each visible effect as
 * a replay event. ExecuteAttack handles one execution point of an attack. It validates the action
 * against the current board, spends ammo, picks the animation, rolls the hit and applies damage,
 * stun, reactions, pushes and moves to the target. CompleteAttack then releases what that
 * execution set up: the IK target, the shooter registration and the reserved melee hexes.
 * StartWait, StepWait and CompleteWait run a wait action either as a blocking stun reaction or as
 * a plain or spawn-offset wait. They share the clip durations, m_LoopSustain and the start and
 * destination rotations. The tag helpers keep m_ActionTags free of duplicate entries.
 */
using UnityEngine;
using Rewired;
using System.Collections.Generic;

public partial class Actor : GridObject
{
    /// <summary>
    /// attack_completed is false when a validation check rejects the action on this execution
    /// point. It is true when the attack went ahead or when it was skipped because the target is
    /// already dead. exec_index is the index of the current execution point in the action
    /// definition.
    /// </summary>
    private void ExecuteAttack(out bool attack_completed, int exec_index)
    {
        AttackAction attack_action = (AttackAction)m_CurrentAction;
        Actor target_actor = TimelineHandler.Instance.GetActorByName(attack_action.m_Target);

        // Reset before any early return, so a rejected or skipped attack never leaves the
        // animation flag set from a previous execution.
        m_PlayAttackAnimation = false;

        attack_completed = true;
        m_ReceivedHolsterEvent = false;

        float target_actor_facing_angle = target_actor.GetMeleeFacingAngle(this);
        float finishing_angle_amount = 0f;
        // finishing_angle_amount is filled by the call but not read again in this method.
        m_AttackAnimData = GetAttackAnimData(out finishing_angle_amount, target_actor_facing_angle);

        // The rotation chosen earlier becomes both the current and the start rotation, so later
        // lerps begin from it.
        transform.rotation = m_DestRotation;
        m_StartRotation = transform.rotation;

        // Turn off melee capsule for executing attack to prevent it from blocking incoming melee attacks
        m_MeleeCapsule.SetActive(false);

        // Check if this action's conditions are invalid (kill + non-continous fire gun)
        if (target_actor.IsDead() && m_CurrentActionDefinition.m_WeaponName == m_Weapon.m_Name
            && !m_Weapon.GetWeaponData().m_ContinueFiringAfterKill)
        {
            attack_completed = true;
            return;
        }

        // Unregister as a shooting actor if this is the last action on the list (allowing convinced/captured to target).
        if (exec_index == (m_CurrentActionDefinition.m_ExecutionPoints.Length - 1)
            && (IsComp() && m_CurrentSpecificActionType == SpecificActionType.Shoot))
        {
            PlayerActor.Instance.DeRegisterShootingActor(this);
        }

        // Modifiers are refreshed before the state, range and ammo checks below, so those checks
        // and the later hit chance see the current target.
        UpdateActionModifiersForTarget(target_actor);

        // Check if this action's conditions are invalid (conversation state)
        if (!target_actor.StateCheck((int)m_CurrentActionDefinition.m_TargetRequireState))
        {
            Debug.Log("Target actor " + target_actor.GetName() + "is in state that is no longer valid for this action " + attack_action.m_Name);
            attack_completed = false;
            return;
        }

        // Check if actors are far enough for this attack
        int dist = GetDistanceToActor(target_actor);
        // Both limits are inclusive. With a range of 1 to 3, distances 1, 2 and 3 pass and 0 or 4
        // fail.
        if (dist > GetAttackRangeMax() || dist < GetAttackRangeMin())
        {
            Debug.Log("Attack failed from out of range.");
            attack_completed = false;
            return;
        }

        // Check if the target has moved since this action was selected
        if (m_CurrentSpecificActionType != SpecificActionType.ThrowGun && m_CurrentSpecificActionType != SpecificActionType.Shoot)
        {
            HexCoordinates target_coords = target_actor.GetLocation();
            if (!target_coords.Equals(m_TargetLocation))
            {
                Debug.Log("Melee attack failed because target moved.");
                attack_completed = false;
                return;
            }
        }

        // Check if the attacker needs to move before the attack
        if (m_CurrentActionDefinition.m_MoveAdjacentToTarget && attack_action.m_AttackerMoveLocation.X != -1)
        {
            Actor actor_at_dest = TimelineHandler.Instance.GetActorAtLocation(attack_action.m_AttackerMoveLocation);
            if (actor_at_dest != null)
            {
                // If the target now stands on the step cell, the attack goes ahead without the
                // step. The end position becomes the current one and the move location is cleared
                // to the -1 marker.
                if (actor_at_dest.GetName() == attack_action.m_Target)
                {
                    Debug.Log("Adjacent step got interrupted by target.");
                    m_EndPosition = transform.position;
                    attack_action.m_AttackerMoveLocation = new HexCoordinates(-1, -1);
                }
                else
                {
                    Debug.Log("Adjacent step interrupted by a non-target NPC.");
                    attack_completed = false;
                    return;
                }
            }
        }

        // A rotate-around attack fails if any actor occupies the attacker's destination. When the
        // target was found there above, the location has already been cleared to (-1, -1), so this
        // lookup is on that cleared cell.
        if (m_CurrentActionDefinition.m_RotateSelfAroundTarget && TimelineHandler.Instance.GetActorAtLocation(attack_action.m_AttackerMoveLocation) != null)
        {
            Debug.Log("Judo throw got interrupted by NPC.");
            attack_completed = false;
            return;
        }

        // Check for push
        if (m_CurrentActionDefinition.m_TargetPush > 0)
        {
            // A push needs both end cells free. The attacker's cell may hold only the target, and
            // the target's cell must be empty.
            Actor attacker_end_actor = TimelineHandler.Instance.GetActorAtLocation(attack_action.m_AttackerMoveLocation);
            Actor target_end_actor = TimelineHandler.Instance.GetActorAtLocation(attack_action.m_TargetMoveLocation);

            if ((attacker_end_actor != null && attacker_end_actor.GetName() != target_actor.GetName()) ||
                (target_end_actor != null))
            {
                Debug.Log("Push got interrupted by NPC.");
                attack_completed = false;
                return;
            }
        }

        //Check if the weapon used in the attack has enough ammo (Execution point should be 1+)
        if (HasWeapon() && m_CurrentActionDefinition.m_WeaponName == m_Weapon.m_Name
            && (m_Weapon.m_Ammunition < m_CurrentActionDefinition.m_AmmunitionUsed))
        {
            Debug.Log("Insufficient ammo for action.");
            attack_completed = false;
            return;
        }

        // Before the attack starts, every other actor that is itself doing a melee action is told
        // a melee has started. Neither the attacker nor the target gets this notice.
        if (IsActionMelee(m_CurrentSpecificActionType))
        {
            List<Actor> actor_list = TimelineHandler.Instance.GetActorList(false);
            foreach (Actor actor in actor_list)
            {
                if (actor.GetName() == target_actor.GetName()
                    || actor.GetName() == GetName())
                {
                    continue;
                }
                
                if (IsActionMelee(actor.GetCurrentSpecificActionType()))
                {
                    actor.ReceiveMeleeStartInterrupt(this, m_CurrentSpecificActionType);
                }
            }
        }

        if (IsActionMelee(m_CurrentSpecificActionType))
        {
            // The full-body IK driver on the first child is aimed at the target's rig. The replay
            // records the same target so playback matches; CompleteAttack clears both.
            FIK_FBCurveDriver driver = transform.GetChild(0).GetComponent<FIK_FBCurveDriver>();
            driver.SetTargetCharacter(target_actor.GetRigRoot());
            ReplaySetTargetCharacter.AddReplaySetTargetCharacter(GetName(), 0f, target_actor.GetName());
        }
        target_actor.ReceiveInteraction(this);

        // Expend ammo if using ranged attack
        int ammo_used = m_CurrentActionDefinition.m_AmmunitionUsed;
        if (HasWeapon()
            && m_CurrentActionDefinition.m_WeaponName == m_Weapon.m_Name)
        {
            // Ammo is spent before the hit roll, so a miss still uses rounds. For example, 5
            // rounds minus 2 in a 6-shot clip leaves 3. The clamp keeps the result between 0 and
            // the clip size.
            m_Weapon.m_Ammunition = Mathf.Clamp(m_Weapon.m_Ammunition - ammo_used, 0, m_Weapon.GetWeaponData().m_ShotsPerClip);
        }

        // Calculate final rotation if aim-only attack (without step).
        float old_rot_y = transform.rotation.eulerAngles.y;
        // Snaps the rotation to the grid, then logs when that snap moved the yaw by 0.9 degrees or
        // more.
        AlignRotationToGrid();

        // Angle to the target after grid alignment, rounded to whole degrees. Strike uses it below
        // and passes it to the target's reaction.
        float rot = Mathf.Round(GetAngleToTarget(target_actor));
        if (Mathf.Abs(old_rot_y - transform.rotation.eulerAngles.y) >= 0.9f)
            UnityEngine.Debug.LogFormat("Old y {0} and new y {1}", old_rot_y, transform.rotation.eulerAngles.y);


        // Set attack animation and schedule weapon sounds
        if (m_CurrentSpecificActionType == SpecificActionType.Shoot)
        {
            // The normalized target angle becomes blend weights for the shoot blend space, with
            // left and right angle additives taken from the attack data.
            Vector3 blendWeights = MathN.GetBlendedWeights(AttackAnimData.GetNormalizedAngleInput(GetAngleToTarget(target_actor)));

            m_ActorPlayable.UpdateWithShootAnimSet(m_AttackAnimData.GetDefaultExecute(), 0f, m_AttackAnimData.GetAngleAddLeft(m_UsingCloseAttackBlendSpace), m_AttackAnimData.GetAngleAddRight(m_UsingCloseAttackBlendSpace), blendWeights, 0f, m_Weapon.GetWeaponData().m_HandPositionAdditive);

            // The shot sound is posted only when the weapon data has an event. The replay keeps
            // its id at time 0.
            AK.Wwise.Event w = m_Weapon.GetWeaponData().m_ShotEvent;
            if (w != null)
            {
                w.Post(gameObject);
                ReplayAudioEvent.AddReplayAudioEvent(GetName(), 0f, w.Id);
            }
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.Push)
        {
            var distForTimes = HexHelper.Distance(GetLocation(), attack_action.m_AttackerMoveLocation);
            m_MeleeFacingAngle = target_actor.GetMeleeFacingAngle(this);

            AttackAnimData.AttackClipSet attackClipSet = m_AttackAnimData.GetClipByAngleBest(m_AttackAnimData.m_ExecuteClipSet, AttackAnimData.AngleType.TargetFacing, m_MeleeFacingAngle);
            // A push picks its execute clip by how the target faces the attacker. m_LoopSustain
            // keeps the pose held while the push plays out.
            m_ActorPlayable.UpdateWithSingleClip(attackClipSet.m_Clip, 0f, null);

            m_LoopSustain = true;
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.Strike)
        {
            // The attacker's cell is updated at the start of the strike, before the animation.
            // CompleteAttack updates it again with its second argument true when the strike hit.
            if (attack_action.m_AttackerMoveLocation.X != -1)
            {
                SetLocation(attack_action.m_AttackerMoveLocation, false);
                LocationChanged();
            }

            // Prevents NaN blend issue.
            if (rot == -180)
            {
                rot = 180f;
            }

            m_MeleeFacingAngle = target_actor.GetMeleeFacingAngle(this);

            // Clip sets are first filtered by cell distance, then the best one is chosen by target
            // facing angle. Its length is stored for the wait timing.
            List<AttackAnimData.AttackClipSet> execute_sets = m_AttackAnimData.GetClipSetListByDistance(m_AttackAnimData.m_ExecuteClipSet, dist);
            AttackAnimData.AttackClipSet attackClipSet = m_AttackAnimData.GetClipByAngleBest(execute_sets, AttackAnimData.AngleType.TargetFacing, m_MeleeFacingAngle);
            m_ExecuteClipDuration = DataLoader.m_AnimationData.GetClipByName(attackClipSet.m_Clip, m_RigType).length;
            m_ActorPlayable.UpdateWithSingleClip(attackClipSet.m_Clip, 0f, null);
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.JudoThrow)
        {
            Vector3 targetDir = GetVectorToTarget(target_actor);
            Vector3 absolute_dir = (HexHelper.GetPositionFromCoords(attack_action.m_AttackerMoveLocation) - HexHelper.GetPositionFromCoords(target_actor.GetLocation())).normalized;
            // Signed angle, in whole degrees, from the direction to the target to the direction
            // from the target to the attacker's landing cell. It selects the judo end clip sets.
            float degree_offset = Mathf.Round(Vector3.SignedAngle(targetDir, absolute_dir, Vector3.up));
            
            List<AttackAnimData.AttackClipSet> execute_sets = m_AttackAnimData.GetAllClipSetsByAngle(m_AttackAnimData.m_ExecuteClipSet, AttackAnimData.AngleType.JudoThrowEnd, degree_offset);
            AttackAnimData.AttackClipSet attackClipSet = m_AttackAnimData.GetClipByAngleBest(execute_sets, AttackAnimData.AngleType.TargetFacing, target_actor.GetMeleeFacingAngle(this));

            Vector3 destForward = -absolute_dir;
            Vector3 actualForward = -absolute_dir;

            // Check for forward/behind angles.
            float signedAngle = Vector3.SignedAngle(transform.forward, destForward, Vector3.up);
            // When the turn to face back toward the target is within 5 degrees of a half turn, the
            // destination uses -179.9 degrees and the replay uses 185 degrees from the current
            // forward. An exact 180 is never used.
            if (signedAngle > 175f || signedAngle < -175f)
            {
                destForward = VectorUtil.RotateAroundY(transform.forward, -179.9f);
                actualForward = VectorUtil.RotateAroundY(transform.forward, 185f);
            }
            m_DestRotation = Quaternion.LookRotation(destForward, Vector3.up);

            m_ActorPlayable.UpdateWithSingleClip(attackClipSet.m_Clip, 0f, null);
            float clip_length = DataLoader.m_AnimationData.GetClipByName(attackClipSet.m_Clip, m_RigType).length;

            // The replay moves the attacker to m_EndPosition over the whole clip length, ending at
            // the replay facing.
            ReplayMove.AddReplayMove(GetName(), clip_length, m_EndPosition, Quaternion.LookRotation(actualForward, Vector3.up), false, "");
            
            m_ExecuteClipDuration = clip_length;
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.Parry)
        {
            // Parry picks its clip by the rounded angle to the target, clamped to a grid angle.
            float relativeToTargetAngle = HexHelper.ClampAngleToGrid((Mathf.Round(GetAngleToTarget(target_actor))));
            AttackAnimData.AttackClipSet attackClipSet = m_AttackAnimData.GetClipByAngleBest(m_AttackAnimData.m_ExecuteClipSet, AttackAnimData.AngleType.ToTarget, relativeToTargetAngle);
            m_ActorPlayable.UpdateWithSingleClip(attackClipSet.m_Clip, 0f, null);
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.ThrowGun)
        {
            m_ActorPlayable.UpdateWithSingleClip(m_AttackAnimData.GetDefaultExecute(), 0f, null);
        }
        else
        {
            // Fallback
            m_ActorPlayable.UpdateWithSingleClip(m_AttackAnimData.GetDefaultExecute(), 0f, null);
        }

        // Calculate hit chance
        float hit_chance_target = GetAttackHitChance(target_actor);

        // Mercy nudge
        float hit_chance_final = hit_chance_target + m_PercentNudge;

        // Decide whether to attack
        bool player_attack = this is PlayerActor;
        bool attack_hit = UnityEngine.Random.Range(0.0f, 1.0f) <= hit_chance_final;
        // Shoot and ThrowGun play their attack animation even on a miss. Other attacks animate
        // only when the roll hits.
        m_PlayAttackAnimation = attack_hit || m_CurrentSpecificActionType == SpecificActionType.Shoot || m_CurrentSpecificActionType == SpecificActionType.ThrowGun;

        LevelStats stats = LevelStats.GetCurrentLevelStats();
        // A shot counts as taken before the roll and line-of-sight check. ShotsHit is added
        // further down only on a hit.
        if (player_attack && m_CurrentSpecificActionType == SpecificActionType.Shoot)
        {
            stats.AddIntStat(LevelStats.IntStat.ShotsTaken, 1);
            stats.AddWeaponUsed(m_Weapon);
        }

        // Write chance of success for each action
        for (int i = exec_index; i < m_CurrentAction.m_ExecutionPoints.Length; i++)
        {
            m_CurrentAction.m_ExecutionTexts[i] = Mathf.Round(Mathf.Clamp01(hit_chance_target) * 100f).ToString() + "%";
        }

        // No line of sight turns the hit into a miss after the animation flag and the chance text
        // have been set.
        if (!CanGetLineOfSightToActor(target_actor))
            attack_hit = false;

        // Resolve the attack only if the target is alive
        if (!target_actor.IsDead())
        {
            // Attack execution.
            if (attack_hit)
            {
                // On a melee hit, other actors doing melee get a 0.1 stun of type Move.
                if (IsActionMelee(m_CurrentSpecificActionType))
                {
                    List<Actor> actor_list = TimelineHandler.Instance.GetActorList(false);
                    foreach (Actor actor in actor_list)
                    {
                        if (actor.GetName() == GetName()
                            || actor.GetName() == target_actor.GetName())
                        {
                            continue;
                        }

                        if (IsActionMelee(actor.GetCurrentSpecificActionType()))
                        {
                            actor.ReceiveStun(this, 0.1f, SpecificActionType.Move);
                        }
                    }
                }

                // Stun target or damage target.
                {
                    Vector3 forwardVec = (target_actor.transform.position - transform.position).normalized;

                    m_AttackHit = true;

                    int stun_dist = 0;

                    // Only a push has a stun distance: the number of cells the attacker steps. For
                    // example, stepping from one cell to a cell two away gives 2.
                    if (m_CurrentSpecificActionType == SpecificActionType.Push)
                    {
                        var step_cell_move_count = HexHelper.Distance(GetLocation(), attack_action.m_AttackerMoveLocation);

                        stun_dist = step_cell_move_count;
                    }

                    // Only Shoot and ThrowGun pass the weapon to the damage call. Melee damage
                    // gets null.
                    Weapon weapon = (m_CurrentSpecificActionType == SpecificActionType.Shoot || m_CurrentSpecificActionType == SpecificActionType.ThrowGun) ? m_Weapon : null;
                    // Damage is applied before the stun and the reaction. The target's
                    // ready-to-die state read below comes from this call.
                    target_actor.ReceiveDamage(this, GetHealthTargetAdjust(), GetTargetFocusAdjust(), GetStunTargetAmount(stun_dist), weapon, m_CurrentSpecificActionType);
                    target_actor.ReceiveStun(this, GetStunTargetAmount(stun_dist), m_CurrentSpecificActionType);

                    if (m_CurrentSpecificActionType == SpecificActionType.Shoot)
                    {
                        target_actor.ReceiveReactionAnimation(this, m_AttackAnimData.m_ReactionType, m_AttackAnimData.m_Variation, GetLocation(), 0, 0f, 0f);
                        // The hit point matches the bullet's (GetBulletHitPoint): a killing shot,
                        // known from the damage call, hits the head and a non-lethal one the chest.
                        target_actor.ReceiveBullet(this, target_actor.m_ReadyToDie ? Actor.HitPoint.Head : Actor.HitPoint.Chest, forwardVec);
                        target_actor.ReceiveRagdollForce(forwardVec, 5000f, Actor.HitPoint.Head);
                        // Every shot hit calls ReceiveDeath after the reaction, bullet and ragdoll
                        // force.
                        target_actor.ReceiveDeath(this, m_Weapon);
                    }
                    else if (m_CurrentSpecificActionType == SpecificActionType.Push)
                    {
                        target_actor.ReceiveReactionAnimation(this, m_AttackAnimData.m_ReactionType, m_AttackAnimData.m_Variation, GetLocation(), HexHelper.Distance(m_StartLocation, attack_action.m_AttackerMoveLocation), 0f, 0f);

                        // Replay time for the attacker's step. For example, 2 cells at a step
                        // duration of 0.25 gives 0.5 seconds.
                        float replay_forward_seconds = stun_dist * m_CurrentActionDefinition.m_ActionStepDuration;
                        ReplayMove.AddReplayMove(GetName(), replay_forward_seconds, m_EndPosition, transform.rotation, false);

                        // Reserve ending tiles (for player) for NPC. Release when push completes.
                        List<HexCoordinates> reserve_list = GetMeleeReserveListFromPush(attack_action.m_TargetMoveLocation);
                        // These hexes stay reserved until CompleteAttack sees
                        // m_ReservingMeleeHexes and resets them.
                        GridRenderer.Instance.SetMeleeReserved(reserve_list);
                        m_ReservingMeleeHexes = true;

                        target_actor.ReceiveRagdollForce(forwardVec, 2000f, Actor.HitPoint.Chest);
                    }                
                    else if (m_CurrentSpecificActionType == SpecificActionType.Strike)
                    {
                        // Account for no-movement case.
                        HexCoordinates coords = (attack_action.m_AttackerMoveLocation.X == -1) ? GetLocation() : attack_action.m_AttackerMoveLocation;

                        target_actor.ReceiveReactionAnimation(this, m_AttackAnimData.m_ReactionType, m_AttackAnimData.m_Variation, coords, dist, rot, 0f);
                        target_actor.ReceiveRagdollForce(forwardVec, 2000f, Actor.HitPoint.Head);
                    }
                    else if (m_CurrentSpecificActionType == SpecificActionType.JudoThrow)
                    {
                        Vector3 targetDir = GetVectorToTarget(target_actor);
                        Vector3 absolute_dir = (HexHelper.GetPositionFromCoords(attack_action.m_AttackerMoveLocation) - HexHelper.GetPositionFromCoords(target_actor.GetLocation())).normalized;
                        // Same offset as in the judo animation choice above, recomputed here for
                        // the target's reaction.
                        float degree_offset = Mathf.Round(Vector3.SignedAngle(targetDir, absolute_dir, Vector3.up));

                        target_actor.ReceiveReactionAnimation(this, m_AttackAnimData.m_ReactionType, m_AttackAnimData.m_Variation, attack_action.m_AttackerMoveLocation, 0, 0f, Mathf.Round(degree_offset));
                        target_actor.ReceiveRagdollForce(forwardVec, 150f, Actor.HitPoint.Chest);
                    }
                    else if (m_CurrentSpecificActionType == SpecificActionType.ThrowGun)
                    {
                        target_actor.ReceiveRagdollForce(forwardVec, 3000f, Actor.HitPoint.Head);
                        target_actor.ReceiveReactionAnimation(this, m_AttackAnimData.m_ReactionType, m_AttackAnimData.m_Variation, GetLocation(), 0, 0f, 0f);
                        target_actor.ReceiveDeath(this, null);
                    }

                    if (IsActionMelee(m_CurrentSpecificActionType))
                    {
                        // Any melee hit is followed by a forced stand on the target.
                        target_actor.ReceiveForceStand(this);
                    }


                    if (HasWeapon())
                    {
                        m_Weapon.GetWeaponData().m_HitEvent.Post(gameObject);
                    }
                    
                    // Move the invoking actor after dealing damage
                    int move_ap_result = 0;
                    // The attacker moves only after the damage has been dealt, so the target was
                    // hit from the old cell.
                    if (m_CurrentActionDefinition.m_RotateSelfAroundTarget)
                    {
                        SetLocation(attack_action.m_AttackerMoveLocation, false);
                        LocationChanged();
                    }
                    if (m_CurrentActionDefinition.m_TargetPush > 0)
                    {
                        // The push damage from the target is summed, but this method never uses the
                        // sum.
                        target_actor.ReceivePush(this, attack_action.m_TargetMoveLocation, m_CurrentActionDefinition.m_ActionStepDuration, out int push_damage);                    
                        // ReceivePush reports its damage through an out value, which is added
                        // here.
                        move_ap_result += push_damage;

                        // Move the attacker if push.
                        if (attack_action.m_AttackerMoveLocation.X != -1)
                        {
                            SetLocation(attack_action.m_AttackerMoveLocation, false);
                            LocationChanged();
                        }
                    }

                    // AttackHit and AttackMiss are empty hooks for subclasses. They run after the
                    // hit or miss has been applied to the target.
                    AttackHit();
                    
                    if (player_attack && m_CurrentSpecificActionType == SpecificActionType.Shoot)
                    {
                        stats.AddIntStat(LevelStats.IntStat.ShotsHit, 1);
                    }
                }
            }
            else
            {
                if (HasWeapon())
                {
                    m_Weapon.GetWeaponData().m_MissEvent.Post(gameObject);
                }

                target_actor.ReceiveMiss(this);
                AttackMiss();
            }

            // Throw away held weapon
            if (m_CurrentActionDefinition.m_ThrowHeldWeapon)
            {
                // RemoveWeapon reports where the gun landed. A hit draws the throw trail to the
                // target's head. A miss draws it to the drop hex, 0.5 up, but only when a drop
                // cell was found.
                RemoveWeapon(true, out var drop_location, false, target_actor.GetLocation(), true);

                if (attack_hit)
                {
                    SpawnThrowTrail(m_GunParent.position, target_actor.GetHeadTransform().position);
                }
                else if (drop_location.X != -1)
                {
                    SpawnThrowTrail(m_GunParent.position, GridRenderer.Instance.GetHexGrid().GetHexObject(drop_location).transform.position + new Vector3(0f, 0.5f, 0f));
                }

                // The replay records that the attacker now holds no weapon.
                ReplayWeaponChange.AddReplayWeaponChange(GetName(), 0f, null);
            }
        }

        // Runs for any action that uses ammo, whether the target was alive or not.
        if (m_CurrentActionDefinition.m_AmmunitionUsed > 0)
        {
            Vector3 forwardVec = (target_actor.transform.position - transform.position).normalized;

            // Check if this was far enough to be noticeable to bystanders
            int dist_target = dist;
            
            // Bullets are spawned only beyond 2 cells. Closer shots show only the muzzle and
            // casing effects.
            if (dist_target > 2)
            {
                if (attack_hit)
                {
                    // A hit aims at the target's bullet hit point, chosen by whether the target is
                    // now dead. A miss aims at a point beside the target.
                    SpawnBullet(target_actor.GetBulletHitPoint(target_actor.IsDead()));
                }
                else
                {
                    SpawnBullet(GetBulletMissPoint(target_actor));
                }
            }

            WeaponData weaponData = m_Weapon.GetWeaponData();
            if(weaponData.m_MuzzleFlashEffect) {
                // Particles are placed on the gun's "muzzle" and "caseExpell" child transforms.
                // Each placement is also stored for the replay.
                Transform muzzle = m_GunObject.transform.Find("muzzle");
                TimelineParticle muzzleFlash = TimelineParticle.GetTimelineParticle(TimelineParticle.ParticleType.MuzzleFlash);
                muzzleFlash.transform.position = muzzle.position;
                muzzleFlash.transform.forward = muzzle.forward;
                ReplayTimelineParticle.AddReplayTimelineParticle(GetName(), 0f, TimelineParticle.ParticleType.MuzzleFlash, muzzleFlash.transform.position, muzzleFlash.transform.rotation);
            }
            if(weaponData.m_BulletEjectionStyle == WeaponData.BulletEjectionStyle.Shot) {
                Transform caseEject = m_GunObject.transform.Find("caseExpell");
                TimelineParticle caseParticle = TimelineParticle.GetTimelineParticle(TimelineParticle.ParticleType.BulletEjection);
                caseParticle.transform.position = caseEject.position;
                caseParticle.transform.forward = caseEject.forward;
                ReplayTimelineParticle.AddReplayTimelineParticle(GetName(), 0f, TimelineParticle.ParticleType.BulletEjection, caseParticle.transform.position, caseParticle.transform.rotation);
            }

            m_StatDisplay.PulseGunWarning();
        }

        // Refresh ammo number for shots fired.
        m_StatDisplay.SetGunStats(m_Weapon);
    }

    /// <summary>
    /// Runs when the attack action ends and undoes what ExecuteAttack set up: the target notice,
    /// the IK target, the shooter registration and reserved hexes. It also leaves the actor
    /// standing with no target.
    /// </summary>
    private void CompleteAttack()
    {
        AttackAction attack_action = m_CurrentAction as AttackAction;
        Actor target_actor = TimelineHandler.Instance.GetActorByName(attack_action.m_Target);
        target_actor.ReceieveAttackCompleted(this, m_CurrentSpecificActionType);

        FIK_FBCurveDriver driver = transform.GetChild(0).GetComponent<FIK_FBCurveDriver>();
        driver.SetTargetCharacter(null);
        ReplaySetTargetCharacter.AddReplaySetTargetCharacter(GetName(), 0f, null);

        if (m_CurrentSpecificActionType == SpecificActionType.Shoot)
        {
            // A computer shooter stops being a registered shooter once its shoot or throw-gun
            // action ends, whatever the execution point.
            if (IsComp())
            {
                PlayerActor.Instance.DeRegisterShootingActor(this);
            }

            // No full-body blend animations in action list.
            m_ActorPlayable.ResetGunMixer();
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.ThrowGun)
        {
            if (IsComp())
            {
                PlayerActor.Instance.DeRegisterShootingActor(this);
            }
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.Strike)
        {
            // A strike that hit commits the attacker to its step cell, with the second SetLocation
            // argument true this time. A missed strike leaves the location alone.
            if (m_AttackHit && attack_action.m_AttackerMoveLocation.X != -1)
            {
                SetLocation(attack_action.m_AttackerMoveLocation, true);
                LocationChanged();
            }
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.Push)
        {
            if (attack_action.m_AttackerMoveLocation.X != -1)
            {
                // After a push step the location is re-verified before listeners are told it
                // changed.
                VerifyLocation();
                LocationChanged();
            }
        }

        // Clears the never-minimize flag on this actor in the timeline.
        TimelineHandler.Instance.SetNeverMinimize(GetName(), false);

        if (m_ReservingMeleeHexes)
        {
            GridRenderer.Instance.ResetMeleeReserved();
            m_ReservingMeleeHexes = false;
        }

        // Clearing m_Target last means the target notice above still ran while the target was set.
        m_FootPose = FootPose.Standing;
        m_Target = null;
    }

    protected virtual void AttackMiss()
    {
    }

    protected virtual void AttackHit()
    {
    }

    /// <summary>
    /// Starts a wait action. A blocking stun plays the reaction stored on this actor; any other
    /// wait plays its main or idle clip. IK aim and look-at are turned off for the whole wait.
    /// </summary>
    private void StartWait()
    {
        DisableAimIK(true);

        // Stunned. We don't want an ignored wait action.
        if (m_CurrentActionDefinition.m_BlockingStun)
        {
            m_InterfaceTarget.SetStun(true);

            // Set reaction anim.
            if (m_ReactionAnimData != null)
            {
                // With a clip set, the execute, sustain and recover lengths are stored for
                // StepWait. A sustain that is empty or "None" leaves the previous sustain length
                // unchanged.
                if (m_ReactionClipSet != null)
                {
                    m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Execute, 0f, null);
                    m_ExecuteClipDuration = DataLoader.m_AnimationData.GetClipByName(m_ReactionClipSet.m_Execute, m_RigType).length;

                    if (!string.IsNullOrEmpty(m_ReactionClipSet.m_Sustain) && m_ReactionClipSet.m_Sustain != "None")
                    {
                        m_SustainClipDuration = DataLoader.m_AnimationData.GetClipByName(m_ReactionClipSet.m_Sustain, m_RigType).length;
                    }                    
                    m_RecoverClipDuration = DataLoader.m_AnimationData.GetClipByName(m_ReactionClipSet.m_Recover, m_RigType).length;
                }
                else
                {
                    Debug.Log("* * Default reaction execute used instead of a clipset.");
                    m_ActorPlayable.UpdateWithSingleClip(m_ReactionAnimData.m_DefaultExecute, 0f, null);
                }

                if (m_ReactionAnimData.m_ReactionType == ReactionType.Push)
                {
                    
                    // Drop into the cell early, because we rely on it as a coordinate push target.
                    SetLocation(m_PushDestination, false);
                    // The push destination also becomes the interrupt return cell and the next
                    // move step, so an interruption resolves toward where the actor is being
                    // pushed.
                    m_InterruptReturn = m_PushDestination;
                    m_NextMoveStep = m_PushDestination;
                }
                else if (m_ReactionAnimData.m_ReactionType == ReactionType.JudoThrow && m_ReactionClipSet != null)
                {
                    // The replay turns the actor to m_DestRotation over the execute clip, staying
                    // in place.
                    ReplayMove.AddReplayMove(GetName(), DataLoader.m_AnimationData.GetClipByName(m_ReactionClipSet.m_Execute, m_RigType).length, transform.position, m_DestRotation, false, "- takedown rot");
                }
            }
        }
        else
        {
            string main_clip;
            float main_transition;
            bool disable_hand_override;
            GetMainAnimationClip(out main_clip, out main_transition, out disable_hand_override);

            // A disabled hand override skips the locomotion additive entirely.
            string locomotionAdditive = disable_hand_override ? null : GetLocomotionAdditive(true);

            // Action Wait Anim
            if (string.IsNullOrEmpty(main_clip))
            {
                // An empty main clip falls back to the idle clip.
                m_ActorPlayable.UpdateWithSingleClip(GetIdleClip(), 0f, locomotionAdditive);
            }
            else
            {
                m_ActorPlayable.UpdateWithSingleClip(main_clip, 0f, locomotionAdditive);
            }

            // Keeps the current facing, so the rotation snap in CompleteWait does not turn the
            // actor.
            m_DestRotation = transform.rotation;

            if (m_CurrentActionDefinition.m_SpawnOffset > 0f)
            {
                // A spawn offset slides the actor from where it stands to its hex's center over
                // the action's duration. StepWait does the lerp and the replay records the same
                // move.
                m_EndPosition = GridRenderer.Instance.GetHexGrid().GetHexObject(GetLocation()).transform.position;
                m_StartPosition = transform.position;

                ReplayMove.AddReplayMove(GetName(), m_CurrentActionDefinition.m_Duration, m_EndPosition, transform.rotation, false, " - spawn move");
            }

            if (m_CurrentActionDefinition.m_SoundEvent != null)
            {
                // Stored so CompleteWait can clear it when the wait ends.
                m_CurrentActionSoundEvent = m_CurrentActionDefinition.m_SoundEvent;
                m_CurrentActionSoundEvent.Post(gameObject);
            }

        }

        DisableLookAtIK(true);
    }

    /// <summary>
    /// Advances a wait each frame. The progress already includes this frame's delta_time, so
    /// progress minus delta_time is the previous frame's value. Each event below fires only on the
    /// frame where a threshold is crossed.
    /// </summary>
    private void StepWait(float delta_time)
    {
        WaitAction wait_action = (WaitAction)m_CurrentAction;
        float action_progress = m_CurrentAction.m_Progress;
        float action_progress_last_frame = action_progress - delta_time;

        // Time left in the wait, measured from the same progress value.
        float time_until_finished = wait_action.m_Duration - wait_action.m_Progress;

        // Stun
        if (m_CurrentActionDefinition.m_BlockingStun && m_ReactionAnimData != null)
        {
            if (m_ReactionAnimData.m_ReactionType == ReactionType.Push)
            {
                // Total push time is distance times per-cell time. For example, 2 cells at 0.3
                // gives 0.6 seconds, so at progress 0.3 the actor is halfway to the destination.
                float push_step_time = HexHelper.Distance(m_StartLocation, m_PushDestination) * m_PushStepTime;

                Vector3 dest_pos = GridRenderer.Instance.GetHexGrid().GetHexObject(m_PushDestination).transform.position;
                
                float execution_normalized = Mathf.Clamp01(action_progress / push_step_time);  
                float execution_normalized_last_frame = (action_progress_last_frame) / push_step_time;

                // On the first frame the replay records where the actor will be when the execute
                // clip ends. For example, a 0.2 clip in a 0.6 push lands one third of the way.
                if (action_progress_last_frame <= 0f)
                {
                    Vector3 frame_end_pos = Vector3.Lerp(m_StartPosition, dest_pos, (m_ExecuteClipDuration / push_step_time));
                    ReplayMove.AddReplayMove(GetName(), m_ExecuteClipDuration, frame_end_pos, m_DestRotation, false);
                }

                transform.position = Vector3.Lerp(m_StartPosition, dest_pos, execution_normalized);

                float rotation_normalized = Mathf.Clamp01(action_progress / m_ExecuteClipDuration);
                // The turn finishes with the execute clip, while the slide can take longer.
                transform.rotation = Quaternion.Lerp(m_StartRotation, m_DestRotation, rotation_normalized);

                // Once the execute clip is over, sustain loops. The replay gets the rest of the
                // slide, e.g. 0.6 - 0.2 = 0.4 seconds to the destination.
                if (action_progress_last_frame < m_ExecuteClipDuration && action_progress >= m_ExecuteClipDuration)
                {
                    m_LoopSustain = true;
                    ReplayMove.AddReplayMove(GetName(), (push_step_time - m_ExecuteClipDuration), dest_pos, m_DestRotation, false);
                }

                // The slide finishing ends the sustain and starts the recover clip, if a clip set
                // exists.
                if (execution_normalized_last_frame < 1f && execution_normalized >= 1f)
                {
                    m_LoopSustain = false;
                    if (m_ReactionClipSet != null)
                        m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Recover, 0);
                }
            }
            else if (m_ReactionAnimData.m_ReactionType == ReactionType.JudoThrow)
            {
                // A judo reaction with no recover clip ("None") skips rotation and the animation
                // switches entirely.
                if (m_ReactionClipSet != null && m_ReactionClipSet.m_Recover != "None")
                {
                    float rotation_normalized = action_progress / m_ExecuteClipDuration;
                    transform.rotation = Quaternion.Lerp(m_StartRotation, m_DestRotation, rotation_normalized);

                    if (action_progress_last_frame < m_ExecuteClipDuration && action_progress >= m_ExecuteClipDuration)
                    {
                        m_LoopSustain = true;
                    }

                    // Fires once, on the frame the time left drops to the recover length. For
                    // example, with 0.5 recover and a 0.04 frame, going from 0.52 to 0.48 left
                    // starts the recover clip.
                    if (time_until_finished <= m_RecoverClipDuration && (time_until_finished + delta_time > m_RecoverClipDuration))
                    {
                        m_LoopSustain = false;
                        m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Recover, 0);
                    }
                }
            }
            else if (m_ReactionAnimData.m_ReactionType == ReactionType.Strike)
            {
                float rotation_normalized = action_progress / m_ExecuteClipDuration;
                transform.rotation = Quaternion.Lerp(m_StartRotation, m_DestRotation, rotation_normalized);

                if (action_progress_last_frame < m_ExecuteClipDuration && action_progress >= m_ExecuteClipDuration)
                {
                    m_LoopSustain = true;
                }

                if (time_until_finished <= m_RecoverClipDuration && (time_until_finished + delta_time > m_RecoverClipDuration))
                {
                    m_LoopSustain = false;
                    if (m_ReactionClipSet != null)
                        m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Recover, 0);
                }
            }
            else if (m_ReactionAnimData.m_ReactionType == ReactionType.ThrowWeapon)
            {
                float rotation_normalized = action_progress / m_ExecuteClipDuration;

                if (action_progress_last_frame < m_ExecuteClipDuration && action_progress >= m_ExecuteClipDuration)
                {
                    m_LoopSustain = true;
                }

                if (time_until_finished <= m_RecoverClipDuration && (time_until_finished + delta_time > m_RecoverClipDuration))
                {
                    m_LoopSustain = false;
                    if (m_ReactionClipSet != null)
                        m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Recover, 0);
                }
            }

            if (m_ReactionAnimData.m_ReactionType == ReactionType.Strike || m_ReactionAnimData.m_ReactionType == ReactionType.JudoThrow
                || m_ReactionAnimData.m_ReactionType == ReactionType.Push || m_ReactionAnimData.m_ReactionType == ReactionType.ThrowWeapon)
            {
                // Unarmed actors get the no-hand additive once, on the frame the time left falls
                // to s_PathWeight. s_PathWeight is also passed as the override's argument.
                if (!HasWeapon() && wait_action.m_Duration - action_progress_last_frame > s_PathWeight && wait_action.m_Duration - action_progress <= s_PathWeight)
                {
                    m_ActorPlayable.AddMidstreamOverride(m_ActorDefinition.m_DefaultNoHandAdditive, s_PathWeight);
                }
            }
        }
        else
        {
            // Action CellOffset
            if (m_CurrentActionDefinition.m_SpawnOffset > 0f)
            {
                // Linear slide over the whole duration. At half the duration the actor is halfway
                // from start to hex center.
                float t = action_progress / m_CurrentActionDefinition.m_Duration;
                transform.position = Vector3.Lerp(m_StartPosition, m_EndPosition, t);
            }
            // Action MeleeAttack bandage
            else if (m_CurrentActionDefinition.m_SpecificActionType == SpecificActionType.Bandage && !HasWeapon())
            {
                if (wait_action.m_Duration - action_progress_last_frame > s_PathWeight && wait_action.m_Duration - action_progress <= s_PathWeight)
                {
                    m_ActorPlayable.AddMidstreamOverride(m_ActorDefinition.m_DefaultNoHandAdditive, s_PathWeight);
                }
            }
        }

        // Actor child step wait.
        ChildStepWait();
    }

    /// <summary>
    /// Ends a wait. It clears the stun state and the reaction data, and snaps to the destination
    /// rotation so a lerp that stopped short still ends facing the right way.
    /// </summary>
    private void CompleteWait()
    {
        if (m_CurrentActionDefinition.m_BlockingStun)
        {
            m_ReactionAnimData = null;
            m_InterfaceTarget.SetStun(false);           
        }

        transform.rotation = m_DestRotation;

        if (m_CurrentActionDefinition.m_SpawnOffset > 0f)
        {
            // After a spawn slide, the doors of the actor's hex are closed and the replay closes
            // them at time 0.
            GridRenderer.Instance.GetHexGrid().GetHexObject(GetLocation()).CloseDoors();
            List<HexCoordinates> dest_actor = new List<HexCoordinates>();
            dest_actor.Add(GetLocation());
            ReplayDoor.AddReplayDoor(GetName(), 0f, dest_actor, true);
        }

        if (m_CurrentActionDefinition.m_WeaponPickup)
        {
            m_ActorPlayable.UpdateWithSingleClip(GetIdleClip(), 0f, GetLocomotionAdditive(false));
            // After a weapon pickup the idle clip is set and advanced by 0.1 seconds.
            m_ActorPlayable.UpdateTime(0.1f);
        }

        m_CurrentActionSoundEvent = null;

        // Listeners are told the location changed at the end of every wait, moved or not.
        LocationChanged();
    }

    protected virtual void ChildStepWait()
    {
    }

    /// <summary>
    /// Takes a comma-separated list and adds each trimmed tag not already present. For example, "a,
    /// b,a" on an empty list leaves ["a", "b"].
    /// </summary>
    protected void AddActionTags(string tags)
    {
        if (string.IsNullOrEmpty(tags))
        {
            return;
        }

        string[] split_tags = tags.Split(',');
        foreach (string tag in split_tags)
        {
            if (!m_ActionTags.Contains(tag.Trim()))
            {
                m_ActionTags.Add(tag.Trim());
            }
        }
    }

    protected void RemoveActionTags(string tags)
    {
        if (string.IsNullOrEmpty(tags))
        {
            return;
        }

        string[] split_tags = tags.Split(',');
        foreach (string tag in split_tags)
        {
            // Each trimmed tag's first matching entry is removed. Because AddActionTags skips
            // duplicates, that is the only entry.
            m_ActionTags.Remove(tag.Trim());
        }
    }

    protected void RemoveAllActionTags()
    {
        // Assigns a new empty list rather than clearing the old one, so any other holder of the
        // old list keeps its contents.
        m_ActionTags = new List<string>();
    }
}
