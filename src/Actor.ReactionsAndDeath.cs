/*
 * Holds the part of Actor that resolves incoming effects: combat code calls the Receive methods on
 * the affected actor to apply damage, misses, stuns, pushes, rotations and reaction animations.
 * ReceiveDamage only sets m_ReadyToDie when health reaches zero, so ReceiveDeath must come after
 * it to run Die, which ragdolls the body, drops the weapon and starts the death timers. Interrupt
 * tells TimelineHandler to cut the current action, while ExecuteInterrupt resets path, IK, sound,
 * weapon and replay state afterwards. The getters add ActionModifier adjustments to the current
 * ActionDefinition values, and the animation getters pick the first StateAnimationPair whose state
 * requirement passes.
 */
using AK.Wwise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

public partial class Actor : GridObject
{
    /// <summary>
    /// Base focus change from the current action definition plus any modifier adjustment, for
    /// example -1 base with a +2 modifier gives 1; virtual so subclasses can override it. All these
    /// getters read m_CurrentActionDefinition, so they need an action definition to be set.
    /// </summary>
    protected virtual int GetFocusSelfAdjust()
    {
        return (m_CurrentActionDefinition.m_FocusSelfAdjust + GetModifierIntAdjust(ActionModifier.Result.FocusSelfAdjust));
    }
    protected int GetTargetFocusAdjust()
    {
        return m_CurrentActionDefinition.m_FocusTargetAdjust + GetModifierIntAdjust(ActionModifier.Result.FocusTargetAdjust);
    }
    protected int GetHealthSelfAdjust()
    {
        return m_CurrentActionDefinition.m_HealthSelfAdjust + GetModifierIntAdjust(ActionModifier.Result.HealthSelfAdjust);
    }
    protected int GetHealthTargetAdjust()
    {
        // The target health change uses m_Damage as its base value, not a field named like the
        // other adjustments.
        return m_CurrentActionDefinition.m_Damage + GetModifierIntAdjust(ActionModifier.Result.HealthTargetAdjust);
    }

    protected virtual int GetMoveRange() { return m_CurrentActionDefinition.m_MoveRange + GetModifierIntAdjust(ActionModifier.Result.MoveRangeAdjust); }

    /// <summary>
    /// A pushing action with a positive push_steps takes its stun from the push length and ignores
    /// modifiers: 2 steps at 0.3 seconds each gives (2 + 1) * 0.3 + 0.5 = 1.4. Otherwise the stun
    /// is the definition value plus the float modifier.
    /// </summary>
    protected float GetStunTargetAmount(int push_steps = 0)
    {
        if (m_CurrentActionDefinition.m_TargetPush > 0 && push_steps > 0)
        {
            return (push_steps + 1) * m_CurrentActionDefinition.m_ActionStepDuration + 0.5f;
        }
        return (m_CurrentActionDefinition.m_StunTarget + GetModifierFloatAdjust(ActionModifier.Result.StunTargetAdjust));
    }

    /// <summary>
    /// Min and max each query the same range modifier and keep only their own end, so the minimum
    /// only moves by the modifiers' min adjustment.
    /// </summary>
    private int GetAttackRangeMin()
    {
        int adjust_min, adjust_max;
        GetModifierRangeIntAdjust(ActionModifier.Result.AttackRangeAdjust, out adjust_min, out adjust_max);
        return adjust_min + m_CurrentActionDefinition.m_MinimumRange;
    }
    private int GetAttackRangeMax()
    {
        int adjust_min, adjust_max;
        GetModifierRangeIntAdjust(ActionModifier.Result.AttackRangeAdjust, out adjust_min, out adjust_max);
        return adjust_max + m_CurrentActionDefinition.m_MaximumRange;
    }
    /// <summary>
    /// Unlike the two getters above, this works on any ActionDefinition passed in and walks its
    /// modifier array directly. A null array gives the bare range. Each AttackRangeAdjust modifier
    /// whose condition passes, checked with a null second argument, shifts both ends: base 1..3
    /// with passing modifiers (0,+1) and (-1,+2) gives 0..6.
    /// </summary>
    protected void GetAttackRange(ActionDefinition action_def, out int min, out int max)
    {
        min = action_def.m_MinimumRange;
        max = action_def.m_MaximumRange;
        if (action_def.m_ModifierArray == null)
        {
            return;
        }
        for (int i = 0; i < action_def.m_ModifierArray.Length; ++i)
        {
            ActionModifier modifier = action_def.m_ModifierArray[i];
            if (modifier.m_Result == ActionModifier.Result.AttackRangeAdjust)
            {
                if (!PassedModifierCondition(modifier, null))
                {
                    continue;
                }
                min += modifier.m_ResultAdjustMinInt;
                max += modifier.m_ResultAdjustMaxInt;
            }
        }
    }

    /// <summary>
    /// Applies one hit's health and focus changes, refreshes the stat display and floater, and
    /// flags the actor for death without killing it.
    /// </summary>
    public void ReceiveDamage(Actor instigator, int health_damage, int focus_adjust, float stun_display, Weapon weapon, SpecificActionType action_type)
    {
        // A negative amount is clamped so this path can never heal.
        if (health_damage < 0)
        {
            health_damage = 0;
        }

        if (IsActionMelee(action_type) && m_ActorDefinition.m_IgnoreHealthMeleeDamage)
        {
            health_damage = 0;
        }

        // Health stays in [0, max]: with 5 health and 7 damage the result is 0, which sets
        // m_ReadyToDie below.
        m_Health = Mathf.Clamp(m_Health - health_damage, 0, GetMaxHealth());
        m_StatDisplay.SetHealth(m_Health, GetMaxHealth(), GetHealthResourceValue());
        if (health_damage is not 0)
        {
            m_StatDisplay.PulseHealthWarning();
        }

        // focus_adjust is added, so a negative value drains focus; the result is clamped to [0,
        // max focus].
        m_Focus = Mathf.Clamp(m_Focus + focus_adjust, 0, GetMaxFocus());
        m_StatDisplay.SetFocus(m_Focus, GetMaxFocus());
        if (focus_adjust is not 0)
        {
            m_StatDisplay.PulseFocusWarning();
        }
        if (m_Health is 0)
        {
            m_ReadyToDie = true;
        }
        // The player's stat records damage after the clamp and the melee-immunity override, so
        // ignored hits add 0.
        if (this is PlayerActor)
        {
            LevelStats.GetCurrentLevelStats().AddIntStat(LevelStats.IntStat.DamageTaken, health_damage);
        }
        // Counted as melee damage whenever an instigator exists and no weapon is given, whatever
        // action_type says.
        if (instigator != null && weapon is null)
        {
            m_HasTakenMeleeDamage = true;
        }
        // An existing floater adds another hit to its count; otherwise a new hit floater is made
        // at the head. Either way the floater timer restarts at 6.
        if (m_AttackFloater)
        {
            m_AttackFloater.AddHitValue();
        }
        else
        {
            m_AttackFloater = AttackResultFloater.NewAttackResultFloater(AttackResultFloater.Style.Hit, m_HeadRigidBody.transform, PlayerActor.Instance.GetCamera(), LevelHandler.Instance.GetTargetContainer());
        }
        ResetAttackFloaterTimer();
    }

    /// <summary>
    /// Only stores direction, force and hit point; nothing here applies them to the ragdoll.
    /// </summary>
    public void ReceiveRagdollForce(Vector3 dir, float force, HitPoint hit_point)
    {
        m_RagdollDir = dir;
        m_RagdollForce = force;
        m_RagdollPoint = hit_point;
    }

    /// <summary>
    /// Spawns a blood particle facing along the bullet direction, at the head or chest; any other
    /// hit point leaves the particle where the pool placed it. Its final position and rotation are
    /// also written to the replay.
    /// </summary>
    public void ReceiveBullet(Actor instigator, HitPoint hit_point, Vector3 dir)
    {
        var fx = TimelineParticle.GetTimelineParticle(TimelineParticle.ParticleType.BloodSplatter);
        fx.transform.forward = dir;
        if (hit_point is HitPoint.Head)
        {
            fx.transform.position = m_HeadRigidBody.transform.position;
        }
        else if (hit_point is HitPoint.Torso)
        {
            fx.transform.position = GetChestTransform().position;
        }

        // Actors of rank 3 post no pain voice; others use m_VoiceIndex to pick from the cached
        // pain events.
        if (m_ActorDefinition.m_Rank != 3)
        {
            DataLoader.m_GlobalData.m_VoiceCachePain.m_EventList[m_VoiceIndex].Post(gameObject);
        }

        ReplayTimelineParticle.AddReplayTimelineParticle(GetName(), 0, TimelineParticle.ParticleType.BloodSplatter, fx.transform.position, fx.transform.rotation);
    }

    /// <summary>
    /// Same floater pattern as ReceiveDamage, but counting misses.
    /// </summary>
    public void ReceiveMiss(Actor instigator)
    {
        if (m_AttackFloater)
        {
            m_AttackFloater.AddMissValue();
        }
        else
        {
            m_AttackFloater = AttackResultFloater.NewAttackResultFloater(AttackResultFloater.Style.Miss, m_HeadRigidBody.transform, PlayerActor.Instance.GetCamera(), LevelHandler.Instance.GetTargetContainer());
        }
        ResetAttackFloaterTimer();
    }

    /// <summary>
    /// Does nothing unless an earlier ReceiveDamage set m_ReadyToDie. The instigator is told of the
    /// kill before Die runs; the check uses Unity's object test, so a destroyed instigator counts
    /// as absent.
    /// </summary>
    public virtual void ReceiveDeath(Actor instigator, Weapon _weapon)
    {
        if (m_ReadyToDie)
        {
            if (instigator)
            {
                instigator.CompletedKill(this);
            }
            Die(_weapon);
        }
    }

    public void ReceiveForceStand(Actor instigator)
    {
        // Only a knocked-down actor is affected, and its state flags are replaced outright, not
        // combined, with DESIRES_STANDING.
        if (StateCheck((int)ActorState.KNOCKDOWN))
        {
            m_StateFlags = (int)ActorState.DESIRES_STANDING;
        }
    }
    public Vector3 GetBulletHitPoint(bool kill)
    {

        // Killing shots land at the head, other hits at the chest.
        if (kill)
        {
            return m_HeadRigidBody.transform.position;
        }
        else
        {
            return GetChestTransform().position;
        }
    }

    /// <summary>
    /// Picks a random point near but past the target for a missed shot. Each curve is evaluated at
    /// a uniform random input in [0,1], so its shape sets how the sideways and vertical offsets are
    /// spread.
    /// </summary>
    protected Vector3 GetBulletMissPoint(Actor target)
    {
        GlobalData global = DataLoader.m_GlobalData;

        Vector3 target_position = target.transform.position;

        // tan is the sideways direction across the line of fire.
        Vector3 dif = (target_position - transform.position).normalized;
        Vector3 tan = Vector3.Cross(dif, Vector3.up);

        float miss_distance = Vector3.Distance(transform.position, target_position);

        AnimationCurve horibody_offset_curve = global.m_BulletMissHori;
        AnimationCurve vertbody_offset_curve = global.m_BulletMissVert;

        float hori_eval = horibody_offset_curve.Evaluate(UnityEngine.Random.Range(0f,1f));
        float vert_eval = vertbody_offset_curve.Evaluate(UnityEngine.Random.Range(0f,1f));

        // The miss point is offset sideways and up. From the gun, the final point is projected
        // out as far as the target is from the shooter.
        Vector3 miss_point = target_position + tan * hori_eval + new Vector3(0.0f,vert_eval,0.0f);
        
        Vector3 miss_dif = ((miss_point- m_GunParent.position)).normalized;
        // For example, with the target 10 units away, the result lies 10 units from the target
        // position along the gun-to-offset direction.
        Vector3 final_point = target_position + miss_dif * miss_distance;
        return final_point;
    }

    /// <summary>
    /// Empty hook that ReceiveDeath calls on the instigator; subclasses override it to react to a
    /// kill.
    /// </summary>
    public virtual void CompletedKill(Actor victim)
    {

    }

    /// <summary>
    /// The base version ignores stun_amount and interrupts without override, so CanInterrupt
    /// decides whether the timeline action is cut.
    /// </summary>
    public virtual void ReceiveStun(Actor instigator, float stun_amount, SpecificActionType incoming_action)
    {
        Interrupt(instigator, false, "stun", incoming_action);
    }

    public virtual void ReceiveNoise(Actor instigator) { }
    /// <summary>
    /// When a push finishes, the hex the actor ended on becomes the interrupt return point and the
    /// location is checked again.
    /// </summary>
    public virtual void ReceieveAttackCompleted(Actor instigator, SpecificActionType actionType)
    {
        if (actionType == SpecificActionType.Push)
        {
            m_InterruptReturn = GetLocation();
            VerifyLocation();
        }
    }

    public void ReceiveMoveDodge(Actor actor)
    {
    }

    public virtual void ReceiveInteraction(Actor instigator) { }

    /// <summary>
    /// An existing weapon is dropped at the current hex first, so the actor never holds two gun
    /// objects. The new prefab is parented without keeping its world position, linked to the hand
    /// and holster props, and reset to the parent's origin. The IK driver on the first child gets
    /// the prefab's weapon_space child, so AddWeapon depends on that child layout.
    /// </summary>
    public void AddWeapon(Weapon to_add)
    {
        if (HasWeapon())
        {
            HexCoordinates result_location;
            RemoveWeapon(true, out result_location, false, GetLocation());
        }
        m_Weapon = to_add;

        m_StatDisplay.SetGunVisibility(true);
        m_StatDisplay.SetGunStats(m_Weapon);

        m_GunObject = Instantiate(m_Weapon.GetWeaponData().m_Prefab);
        m_GunObject.transform.SetParent(transform, false);
        m_GunObject.GetComponent<followWeaponProp>().weaponProp = m_GunParent;
        m_GunObject.GetComponent<followWeaponProp>().holsterProp = m_GunHolsterParent;
        m_GunObject.transform.localRotation = Quaternion.identity;
        m_GunObject.transform.localPosition = Vector3.zero;

        transform.GetChild(0).GetComponent<FIK_FBCurveDriver>().weaponSpace = m_GunObject.transform.FindDeepChild("weapon_space");
    }

    /// <summary>
    /// Sets both the interrupt return point and the current location to the given hex.
    /// </summary>
    public void ReceiveRotate(Actor instigator, HexCoordinates location)
    {
        m_InterruptReturn = location;
        SetLocation(location, true);
    }

    /// <summary>
    /// Records where the push starts and ends and the per-step time for movement code to use; the
    /// damage out value is always 0 here.
    /// </summary>
    public void ReceivePush(Actor instigator, HexCoordinates location, float step_time, out int damage)
    {
        VerifyLocation();
        m_StartLocation = GetLocation();
        m_StartPosition = transform.position;
        int dist = HexHelper.Distance(GetLocation(), location);
        m_PushDestination = location;

        m_NextMoveStep = location;
        m_PushStepTime = step_time;
        Vector3 dir_to_me = (transform.position - instigator.transform.position).normalized;
        HexObject destination_space = GridRenderer.Instance.GetHexGrid().GetHexObject(location);
        Hex destination_hex = destination_space.GetHex();
        damage = 0;
    }

    /// <summary>
    /// No reaction type means no rotation snap and no animation change.
    /// </summary>
    public void ReceiveReactionAnimation(Actor instigator, ReactionType reaction_type, AnimVariation variation, HexCoordinates attacker_location, int dist, float target_angle, float judo_end_angle)
    {
        
        if (reaction_type is ReactionType.None)
        {
            return;
        }
        Vector3 euler = transform.rotation.eulerAngles;
        // Snaps yaw to the nearest 30 + 60k degrees, the six hex facings: 100 gives round(70/60) =
        // 1, so 90; 10 gives round(-20/60) = 0, so 30.
        float snapped_y = Mathf.Round((euler.y - 30f) / 60f) * 60f + 30f;
        transform.rotation = Quaternion.Euler(euler.x, snapped_y, euler.z);
        
        float my_angle = GetAngleToTargetLocation(instigator);
        UpdateReactionAnimData(reaction_type, variation, attacker_location, dist, my_angle, target_angle, judo_end_angle);
    }

    /// <summary>
    /// Returns the held weapon, or null with result_location (-1,-1) when there is none or its data
    /// name is null or empty. Whether or not a drop happens, the weapon reference, gun object and
    /// IK weapon space are all cleared.
    /// </summary>
    public Weapon RemoveWeapon(bool drop_weapon, out HexCoordinates result_location, bool comp_death = false, HexCoordinates drop_location = default, bool add_replay = true)
    {
        Weapon removed_weapon = m_Weapon;
        result_location = new HexCoordinates(-1, -1);
        if (removed_weapon is null || String.IsNullOrEmpty(removed_weapon.m_WeaponData))
        {
            return null;
        }
        if (drop_weapon)
        {
            // Computer-controlled actors lose every clip when dropping; on their death ammo is
            // also capped at a random count in the data's range, with +1 because the integer
            // Random.Range excludes its upper bound. Ammo 12 with range 2..5 leaves 2 to 5.
            if (IsComp())
            {
                removed_weapon.m_Clips = 0;
                if (comp_death)
                {
                    WeaponData data = removed_weapon.GetWeaponData();
                    removed_weapon.m_Ammunition = Mathf.Min(removed_weapon.m_Ammunition, UnityEngine.Random.Range(data.DroppedAmmoCountMinMax.x, data.DroppedAmmoCountMinMax.y + 1));
                }
            }
            // A weapon with no ammo and no clips left is not placed on the grid, so
            // result_location stays (-1,-1). The actor is passed for replay only when add_replay
            // is true.
            if (removed_weapon.m_Ammunition > 0 || removed_weapon.m_Clips > 0)
            {
                result_location = LevelHandler.Instance.AddDroppedWeapon(removed_weapon, drop_location, add_replay ? this : null);
            }
        }
        m_Weapon = null;
        m_StatDisplay.SetGunVisibility(false);
        Destroy(m_GunObject);

        transform.GetChild(0).GetComponent<FIK_FBCurveDriver>().weaponSpace = null;
        return removed_weapon;
    }

    public void ReceiveStartAttackInterrupt(Actor instigator, SpecificActionType incoming_action)
    {
        // A melee attack that starts against an actor that is moving or rolling always cuts that
        // move, returning it to its current hex.
        if (IsActionMelee(incoming_action))
        {
            if (m_CurrentSpecificActionType == SpecificActionType.Move || m_CurrentSpecificActionType == SpecificActionType.Roll)
            {
                m_InterruptReturn = GetLocation();
                Interrupt(instigator, true, "start attack", incoming_action);
            }
        }
    }

    public void ReceiveMeleeStartInterrupt(Actor instigator, SpecificActionType incoming_action)
    {
        // Forces the interrupt only before the current action has executed; assumes
        // m_CurrentAction is set.
        if (!m_CurrentAction.m_HasExecuted)
        {
            Interrupt(instigator, true, "melee interrupted from other melee", incoming_action);
        }
    }

    /// <summary>
    /// Path stepping is reset on every call so the actor stays on its current hex, but the timeline
    /// action is only cut when override_action is set or CanInterrupt allows it.
    /// </summary>
    protected void Interrupt(Actor instigator, bool override_action, string reason = "", SpecificActionType incoming_action = SpecificActionType.None)
    {
        Debug.Log(GetName() + " interrupted with reason: " + reason);
        m_NextMoveStep = GetLocation();
        m_PersistentNextStep = new HexCoordinates(-1, -1);
        m_PathStepT = 0.0f;

        if (override_action || CanInterrupt(incoming_action))
        {
            TimelineHandler.Instance.InterruptAction(GetName());
        }
        // Stores an empty name when there is no instigator.
        m_LastInterrupter = instigator != null ? instigator.GetName() : "";

        // A player attack that is interrupted also drops its fallback replay cut.
        if (this is PlayerActor && m_CurrentActionDefinition.m_ActionType == ActionType.Attack)
        {
            ReplayHandler.Instance.RemovePreviousAttackCutFallback();
        }
    }

    /// <summary>
    /// Decides whether incoming_action may cut the current action. The Stand/Crouch check runs
    /// before the attack check and uses the definition's specific type, while the attack branches
    /// use m_CurrentSpecificActionType.
    /// </summary>
    protected bool CanInterrupt(SpecificActionType incoming_action)
    {
        if (m_CurrentActionDefinition.m_SpecificActionType is SpecificActionType.Stand or SpecificActionType.Crouch)
        {
            // Standing or crouching is only broken by melee.
            if (IsActionMelee(incoming_action))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (m_CurrentActionDefinition.m_ActionType is ActionType.Attack)
        {
            // Melee cuts any shoot or gun throw, and any other attack that has not executed yet.
            if (IsActionMelee(incoming_action))
            {
                if (m_CurrentSpecificActionType is SpecificActionType.Shoot or SpecificActionType.ThrowGun) { return true; }
                if (!m_CurrentAction.m_HasExecuted) { return true; }
            }
            else if (incoming_action is SpecificActionType.Shoot or SpecificActionType.ThrowGun)
            {
                // Against a melee attack, a shot or throw succeeds only before the melee executes,
                // whatever the shoot flag below says.
                if (IsActionMelee(m_CurrentSpecificActionType))
                {
                    return !m_CurrentAction.m_HasExecuted;
                }
                // Shooting is cut only when the actor definition marks it interruptible; a gun
                // throw always is.
                if ((m_ActorDefinition.m_ShootActionInterruptible && m_CurrentSpecificActionType is SpecificActionType.Shoot) || m_CurrentSpecificActionType is SpecificActionType.ThrowGun)
                {
                    return true;
                }
            }
            else if (incoming_action == SpecificActionType.Move)
            {
                // Moving cuts only a melee attack that has not executed yet.
                if (IsActionMelee(m_CurrentSpecificActionType) && !m_CurrentAction.m_HasExecuted)
                {
                    return true;
                }
            }
        }
        else
        {
            // Non-attack actions can be cut by anything except a shot against a stun.
            if (m_CurrentActionDefinition.m_SpecificActionType is SpecificActionType.Stun && incoming_action is SpecificActionType.Shoot)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Non-move actions snap to their destination rotation unless a subclass has another action
    /// cued; moves, or no action, reset the foot pose instead.
    /// </summary>
    public virtual void ExecuteInterrupt()
    {
        HideMovePath();
        m_MovePath.Clear();
        if (m_CurrentAction != null && m_CurrentAction.m_Type is not ActionType.Move && !HasPostInterruptActionCued())
        {
            transform.rotation = m_DestRotation;
        }
        else
        {
            m_FootPose = FootPose.Standing;
        }
        Vector3 euler = transform.rotation.eulerAngles;
        // Yaw is rounded to a whole degree before the location is reapplied, so the actor sits
        // exactly on its hex.
        transform.rotation = Quaternion.Euler(euler.x, Mathf.Round(euler.y), euler.z);
        SetLocation(GetLocation(), true);
        RemoveActionTags(m_CurrentActionDefinition.m_Tags);
        m_PreviousSpecificActionType = m_CurrentSpecificActionType;
        // Taken before m_CurrentAction is cleared, since afterwards there is no way to tell a gun
        // throw had not happened yet.
        bool throw_pending = m_CurrentAction != null && !m_CurrentAction.m_HasExecuted;
        m_CurrentAction = null;
        m_MeleeCapsule.SetActive(false);
        TimelineHandler.Instance.SetNeverMinimize(GetName(), false);
        m_InterfaceTarget.SetTime(0f);
        if (m_CurrentActionSoundEvent != null)
        {
            m_CurrentActionSoundEvent.Stop(this.gameObject);
        }
        DisableLookAtIK(true);
        DisableAimIK(true);
        // Shooting and throwing computer actors are taken off the player's shooter list; a shot
        // also resets the gun animation mixer.
        if (m_CurrentSpecificActionType == SpecificActionType.Shoot)
        {
            if (IsComp())
            {
                PlayerActor.Instance.DeRegisterShootingActor(this);
            }
            m_ActorPlayable.ResetGunMixer();
        }
        else if (m_CurrentSpecificActionType == SpecificActionType.ThrowGun)
        {
            if (IsComp())
            {
                PlayerActor.Instance.DeRegisterShootingActor(this);
            }
            // A gun not yet thrown is dropped.
            if (throw_pending)
            {
                HexCoordinates result_location;
                RemoveWeapon(true, out result_location, false, GetLocation());
            }
        }

        // Melee hex reservations are released only by the actor that made them.
        if (m_ReservingMeleeHexes)
        {
            GridRenderer.Instance.ResetMeleeReserved();
            m_ReservingMeleeHexes = false;
        }

        // A holstered gun is brought back out.
        if (gunIsHolstered)
        {
            HolsterWeaponEvent((int)HolsterableWeapon.HolsteringState.TryingToUnholster);
        }
        DisableAimIK(true);

        // The final snapped transform is recorded to the replay before the available actions are
        // refreshed.
        ReplayHandler.Instance.SetInterrupt(GetName(), transform.position, transform.rotation);
        ReplayMove.AddReplayMove(GetName(), 0.0f, transform.position, transform.rotation, false, " - interrupt");
        UpdateAvailableActionDefinitions();
    }

    /// <summary>
    /// Default hook for ExecuteInterrupt: no follow-up action, so non-move actions snap to their
    /// destination rotation.
    /// </summary>
    protected virtual bool HasPostInterruptActionCued()
    {
        return false;
    }

    public SpecificActionType GetCurrentSpecificActionType()
    {
        return m_CurrentSpecificActionType;
    }

    public bool HasActionExecuted()
    {
        if (m_CurrentAction is null) { return false; }
        return m_CurrentAction.m_HasExecuted;
    }

    /// <summary>
    /// Zero when idle, otherwise duration minus progress.
    /// </summary>
    public float GetActionRemainingTime()
    {
        if (m_CurrentAction == null)
        {
            return 0.0f;
        }
        return m_CurrentAction.m_Duration - m_CurrentAction.m_Progress;
    }


    /// <summary>
    /// Exactly four types count as melee: Push, Strike, JudoThrow and Parry.
    /// </summary>
    static public bool IsActionMelee(SpecificActionType type)
    {
        
        return type is SpecificActionType.Push or SpecificActionType.Strike or SpecificActionType.JudoThrow or SpecificActionType.Parry;
    }

    public string GetTarget()
    {
        // The exact type check means an action of a class derived from AttackAction also returns
        // null.
        if (m_CurrentAction != null && m_CurrentAction.GetType() == typeof(AttackAction))
        {
            return ((AttackAction)m_CurrentAction).m_Target;
        }
        return null;
    }

    public ActionDefinition GetCurrentActionDefinition()
    {
        return m_CurrentActionDefinition;
    }


    public bool HasTakenMeleeDamage()
    {
        return m_HasTakenMeleeDamage;
    }

    #region Attack Floater

    /// <summary>
    /// Each new hit or miss restarts the floater timer at 6.
    /// </summary>
    private void ResetAttackFloaterTimer() { m_AttackFloaterTimer = 6f; }
    #endregion


    #region Death
    /// <summary>
    /// Cuts the timeline action and registers the death, then switches from animation to ragdoll:
    /// IK weights go to zero and retargeting is told the actor is dead. The weapon drops with
    /// comp_death set for computer actors, so their ammo is trimmed. With the collider off and the
    /// state set to LYING_GROUND, a 3-second coroutine then runs PostDeathTimer.
    /// </summary>
    protected virtual void Die(Weapon weapon)
    {
        TimelineHandler th = TimelineHandler.Instance;
        th.InterruptAction(GetName());
        th.RegisterDeath(this, weapon);
        m_InterfaceTarget.SetDead();

        m_MeleeCapsule.SetActive(false);

        m_MovePath.Clear();
        HideMovePath();
        SetRagdoll(true);
        DisableLookAtIK(true);
        DisableAimIK(true);
        AnimationRetargetingRuntime retargeting = this.transform.GetChild(0).GetComponent<AnimationRetargetingRuntime>();
        if (retargeting)
        {
            retargeting.isDead = true;
        }
        RootMotion.FinalIK.FullBodyBipedIK RS_ik = this.transform.GetChild(0).GetComponent<RootMotion.FinalIK.FullBodyBipedIK>();
        if (RS_ik)
        {
            RS_ik.solver.IKPositionWeight = 0;
        }

        FIK_FBCurveDriver FIK = this.transform.GetChild(0).GetComponent<FIK_FBCurveDriver>();
        if (FIK)
        {
            FIK.weaponSpace = null;
        }
        if (m_Weapon != null)
        {
            HexCoordinates result_location;
            RemoveWeapon(true, out result_location, IsComp(), GetLocation());
        }
        m_MainCollider.enabled = false;
        m_StateFlags = (int)ActorState.LYING_GROUND;
        StartCoroutine(DeathTimer());
    }

    protected IEnumerator DeathTimer()
    {
        // Uses scaled time, unlike DelayFinalDeathHide which waits in real time.
        yield return new WaitForSeconds(3.0f);
        PostDeathTimer();
    }

    /// <summary>
    /// Empty hook run 3 seconds after Die.
    /// </summary>
    protected virtual void PostDeathTimer()
    {

    }

    /// <summary>
    /// Accumulates stepped time and only acts before 21 seconds. The body is hidden if its hex is
    /// not player visible, or on the one step that crosses 20: with steps of 0.5, going from 19.5
    /// to 20 fires. While the hex stays hidden the condition holds on every step inside that
    /// window.
    /// </summary>
    public virtual void StepDeathTimer(float step)
    {
        float disappear_delay = 20.0f;
        m_DeathDisappearTimer += step;
        if (m_DeathDisappearTimer < disappear_delay + 1.0f)
        {
            if (!GridRenderer.Instance.GetHexGrid().GetHex(GetLocation()).GetPlayerVisible() || (m_DeathDisappearTimer - step < disappear_delay && m_DeathDisappearTimer >= disappear_delay))
            {
                //Hide UI elements. The rest is disappearing in the coroutine.
                TimelineHandler.Instance.SetActionBlockVisibility(GetName(), false);
                m_InterfaceTarget.gameObject.SetActive(false);

                StartCoroutine(DelayFinalDeathHide());
                if (m_AttackFloater)
                {
                    Destroy(m_AttackFloater.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// After half a second of real time the ragdoll is turned off and the body is moved to a point
    /// far from the level's origin.
    /// </summary>
    protected IEnumerator DelayFinalDeathHide()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        SetRagdoll(false);
        transform.position = new Vector3(-10000f, -10000f, -10000f);
    }
    #endregion

    #region Move Path
    /// <summary>
    /// Maps t in [0,1] over m_MoveSteps - 1 segments between path hexes. With 4 steps and t = 0.5,
    /// 0.5 * 3 = 1.5 gives segment 1 at its midpoint; t = 1 gives index 3, which returns the last
    /// hex. update_values stores the segment and its fraction for GetPathStepT.
    /// </summary>
    protected Vector3 GetPathPosition(float t, bool update_values)
    {
        t = Mathf.Clamp01(t);
        float total_steps = m_MoveSteps - 1;
        float step_decimal = t * total_steps;
        int index = Mathf.FloorToInt(t * total_steps);

        float check_t = step_decimal - index;
        if (update_values)
        {
            m_PathStepT = check_t;
            m_PathIndex = index;
        }

        if (index < m_MoveSteps - 1)
        {
            return Vector3.Lerp(m_MovePath[index].GetWorldPosition(), m_MovePath[index + 1].GetWorldPosition(), check_t);
        }
        else
        {
            return m_MovePath[m_MovePath.Count - 1].GetWorldPosition();
        }
    }

    public float GetPathStepT()
    {
        return m_PathStepT;
    }

    /// <summary>
    /// Keeps the caller's list itself, so the m_MovePath.Clear() in ExecuteInterrupt and Die also
    /// empties that list.
    /// </summary>
    protected virtual void UpdateMovePath(List<Hex> path)
    {
        m_MovePath = path;
    }

    void UpdatePersonalPathWeightMap()
    {
    }

    /// <summary>
    /// A null or empty path leaves the line as it was; each point is raised by m_PathYOffset above
    /// its hex.
    /// </summary>
    protected void UpdateVisualPath()
    {
        if (m_MovePath == null || m_MovePath.Count == 0)
        {
            return;
        }
        m_PathLine.positionCount = m_MovePath.Count;
        for (int i = 0; i < m_MovePath.Count; ++i)
        {
            Hex hex = m_MovePath[i];
            m_PathLine.SetPosition(i, hex.GetWorldPosition() + new Vector3(0, m_PathYOffset, 0));
        }
    }

    /// <summary>
    /// Hides the line by moving every point far below the level instead of changing positionCount;
    /// does nothing before initialisation.
    /// </summary>
    protected void HideMovePath()
    {
        if (!m_Initialized)
        {
            return;
        }
        for (int i = 0; i < m_PathLine.positionCount; ++i)
        {
            m_PathLine.SetPosition(i, new Vector3(0, -1000, 0));
        }
    }
    #endregion

    #region Animation Getters
    /// <summary>
    /// The first pair whose state requirement passes wins, so the array order sets priority; no
    /// match gives a null clip, 0 transition and no hand override.
    /// </summary>
    private void GetMainAnimationClip(out string main_clip, out float main_transition, out bool hand_pos_disable)
    {
        if (m_CurrentActionDefinition.m_AnimationClips != null)
        {
            for (int i = 0; i < m_CurrentActionDefinition.m_AnimationClips.Length; ++i)
            {
                StateAnimationPair pair = m_CurrentActionDefinition.m_AnimationClips[i];
                ActorState required_state = pair.m_StateRequirement;
                if (StateCheck((int)pair.m_StateRequirement))
                {
                    main_clip = pair.m_MainClip;
                    main_transition = pair.m_MainTransition;
                    hand_pos_disable = pair.DisableWeaponHandOverride;
                    return;
                }
            }
        }
        main_clip = null;
        main_transition = 0.0f;
        hand_pos_disable = false;
    }

    /// <summary>
    /// Same first-match rule as GetMainAnimationClip, returning that pair's locomotion data or
    /// null.
    /// </summary>
    private LocomotionData GetLocomotionData(out float transition)
    {
        if (m_CurrentActionDefinition.m_AnimationClips != null)
        {
            for (int i = 0; i < m_CurrentActionDefinition.m_AnimationClips.Length; ++i)
            {
                StateAnimationPair pair = m_CurrentActionDefinition.m_AnimationClips[i];
                ActorState required_state = pair.m_StateRequirement;
                if (StateCheck((int)pair.m_StateRequirement))
                {
                    transition = pair.m_MainTransition;
                    return pair.m_LocomotionData;
                }
            }
        }
        transition = 0.0f;
        return null;
    }

    /// <summary>
    /// Strike and JudoThrow pass the variation used last time for that type and store the one
    /// returned, so successive picks chain; other attacks always ask for variation Z. A pair
    /// without a collection returns its fixed data.
    /// </summary>
    private AttackAnimData GetAttackAnimData(out float transition, float target_facing_angle)
    {
        if (m_CurrentActionDefinition.m_AnimationClips != null)
        {
            for (int i = 0; i < m_CurrentActionDefinition.m_AnimationClips.Length; ++i)
            {
                StateAnimationPair pair = m_CurrentActionDefinition.m_AnimationClips[i];
                ActorState required_state = pair.m_StateRequirement;
                if (StateCheck((int)pair.m_StateRequirement))
                {
                    transition = pair.m_MainTransition;
                    if (pair.m_AttackAnimCollection != null)
                    {
                        if (m_CurrentActionDefinition.m_SpecificActionType == SpecificActionType.Strike)
                        {
                            AttackAnimData anim_data = pair.m_AttackAnimCollection.GetData(m_RigType, target_facing_angle, m_PrevStrikeAnimVariation);
                            m_PrevStrikeAnimVariation = anim_data.m_Variation;
                            return anim_data;
                        }
                        else if (m_CurrentActionDefinition.m_SpecificActionType == SpecificActionType.JudoThrow)
                        {
                            AttackAnimData anim_data = pair.m_AttackAnimCollection.GetData(m_RigType, target_facing_angle, m_PrevThrowAnimVariation);
                            m_PrevThrowAnimVariation = anim_data.m_Variation;
                            return anim_data;
                        }
                        else
                        {
                            return pair.m_AttackAnimCollection.GetData(m_RigType, target_facing_angle, AnimVariation.Z);
                        }
                    }
                    else
                    {
                        return pair.m_AttackAnimData;
                    }
                }
            }
        }
        transition = 0.0f;
        return null;
    }

    /// <summary>
    /// Uses the first reaction entry matching both type and variation. With no match both fields
    /// become null; a matching type outside the four handled keeps the data but leaves the clip set
    /// unchanged.
    /// </summary>
    private void UpdateReactionAnimData(ReactionType reaction_type, AnimVariation variation, HexCoordinates attacker_location, int dist, float my_angle, float target_angle, float judo_end_angle)
    {
        for (int i = 0; i < m_ActorDefinition.m_ReactionAnimList.Count; ++i)
        {
            ReactionAnimData data = m_ActorDefinition.m_ReactionAnimList[i];
            if (data.m_ReactionType == reaction_type && data.m_Variation == variation)
            {
                m_StartRotation = transform.rotation;
                m_ReactionAnimData = m_ActorDefinition.m_ReactionAnimList[i];
                if (reaction_type is ReactionType.JudoThrow)
                {
                    // -180 and 180 are the same facing; mapping to 180 keeps the angle lookup on
                    // one end.
                    if (my_angle is -180) { my_angle = 180; }
                    List<ReactionClipSet> judo_clips = m_ReactionAnimData.GetClipSetListByAngle(ReactionAnimData.AngleType.JudoThrowEnd, judo_end_angle);
                    m_ReactionClipSet = m_ReactionAnimData.GetClipByAngle(judo_clips, ReactionAnimData.AngleType.TargetFacingAttacker, my_angle);
                    Vector3 vec_to_target = -GetVectorToTarget(attacker_location, this);
                    float check_angle = Vector3.SignedAngle(transform.forward, vec_to_target, Vector3.up);
                    // A turn within 5 degrees of a half-turn is replaced by -179.9 degrees from
                    // forward, fixing which way the rotation goes.
                    if (check_angle > 175f || check_angle < -175f)
                    {
                        vec_to_target = VectorUtil.RotateAroundY(transform.forward, -179.9f);
                    }
                    m_DestRotation = Quaternion.LookRotation(vec_to_target);
                }
                else if (reaction_type is ReactionType.Push)
                {
                    if (my_angle is -180) { my_angle = 180; }
                    m_ReactionClipSet = m_ReactionAnimData.GetClipByAngle(m_ReactionAnimData.m_ReactionClipSetList, ReactionAnimData.AngleType.TargetFacingAttacker, my_angle);
                    Vector3 vec_to_target = -GetVectorToTarget(attacker_location, this);
                    float check_angle = Vector3.SignedAngle(transform.forward, vec_to_target, Vector3.up);
                    if (check_angle > 175f || check_angle < -175f)
                    {
                        vec_to_target = VectorUtil.RotateAroundY(transform.forward, -179.9f);
                    }
                    m_DestRotation = Quaternion.LookRotation(vec_to_target);
                }
                else if (reaction_type is ReactionType.Strike)
                {
                    if (my_angle is -180) { my_angle = 180; }
                    List<ReactionClipSet> datList = m_ReactionAnimData.GetClipSetListByDistance(dist);
                    m_ReactionClipSet = m_ReactionAnimData.GetClipByAngle(datList, ReactionAnimData.AngleType.TargetFacingAttacker, my_angle);
                    Vector3 vec_to_target = -GetVectorToTarget(attacker_location, this);
                    float check_angle = Vector3.SignedAngle(transform.forward, vec_to_target, Vector3.up);
                    if (check_angle > 175f || check_angle < -175f)
                    {
                        vec_to_target = VectorUtil.RotateAroundY(transform.forward, -179.9f);
                    }
                    m_DestRotation = Quaternion.LookRotation(vec_to_target);
                    // Strike reactions also log a replay move lasting as long as the chosen
                    // execute clip.
                    ReplayMove.AddReplayMove(GetName(), DataLoader.m_AnimationData.GetClipByName(m_ReactionClipSet.m_Execute, m_RigType).length, transform.position, m_DestRotation);
                }
                else if (reaction_type is ReactionType.ThrowWeapon)
                {
                    // A weapon-throw reaction snaps to the grid-aligned direction and always uses
                    // the first clip set.
                    transform.forward = GetGridAlignedVectorToTarget(attacker_location);
                    m_ReactionClipSet = m_ReactionAnimData.m_ReactionClipSetList[0];
                }
                return;
            }
        }
        m_ReactionAnimData = null;
        m_ReactionClipSet = null;
    }
    #endregion


    /// <summary>
    /// Measures the signed angle from the other-hex-to-this direction to this actor's forward and
    /// bins it in ±10 degrees around 0, ±60, ±120 and 180. Another actor straight ahead gives 180,
    /// Forward; straight behind gives 0, Rear. Angles outside every bin are logged and treated as
    /// Forward.
    /// </summary>
    protected SixWayDirection GetSixWayDirection(HexCoordinates other)
    {
        Vector3 dir = HexHelper.GetPositionFromCoords(GetLocation()) - HexHelper.GetPositionFromCoords(other);
        float angle = Vector3.SignedAngle(dir.normalized, transform.forward, Vector3.up);
        angle = Mathf.Round(angle);
        if (angle > -10 && angle < 10)
        {
            return SixWayDirection.Rear;
        }
        else if (angle > -70 && angle < -50)
        {
            return SixWayDirection.RearLeft;
        }
        else if (angle > -130 && angle < -110)
        {
            return SixWayDirection.ForwardLeft;
        }
        else if (angle > 50 && angle < 70)
        {
            return SixWayDirection.RearRight;
        }
        else if (angle > 110 && angle < 130)
        {
            return SixWayDirection.ForwardRight;
        }
        else if ((angle > 170 && angle < 190) || (angle > -190 && angle < -170))
        {
            return SixWayDirection.Forward;
        }
        Debug.Log("Six way direction calculated got a bad angle of " + angle);
        return SixWayDirection.Forward;
    }

    /// <summary>
    /// An actor blocks its tile while running any action other than a move.
    /// </summary>
    public virtual bool IsBlockingTile()
    {
        return m_CurrentAction != null && m_CurrentAction.m_Type is not ActionType.Move;
    }
}
