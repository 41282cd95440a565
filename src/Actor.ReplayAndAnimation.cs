/*
 * Plays recorded replay markers on an actor and turns animation events into clips, sounds and
 * weapon prop changes. LoadReplayMarker takes each incoming marker: weapon change and
 * dropped-weapon markers apply at once, even for a dead replay actor. The others are appended to
 * m_ReplayMarkerList, and several also act once on arrival (trails, audio, particles, doors, IK
 * targets). StepReplay then advances every queued marker's progress each frame, interpolates moves
 * and gun aim, and drops markers whose progress reaches their duration. Outside replay,
 * PlayableCompletedClipOnce picks the next locomotion, sustain or recover clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;
using Rewired;
using Random = UnityEngine.Random;
using Cinemachine;

public partial class Actor : GridObject
{
    protected int m_StateFlags = 1;

    /// <summary>
    /// Finer kind of the current action. In this file only Push and Shoot change which sustain
    /// PlayableCompletedClipOnce queues; every other value takes the default sustain path.
    /// </summary>
    public enum SpecificActionType
    {
        None,
        Move,
        Roll,
        Shoot,
        Strike,
        Push,
        JudoThrow,
        Reload,
        ThrowGun,
        Parry,
        Crouch,
        Bandage,
        Refocus,
        OpenDoor,
        PickupWeapon,
        Stand,
        Dodge,
        Wait,
        AlertSurprise,
        Stun,
        Spawn
    }

    /// <summary>
    /// Where aim IK points on a target. Torso and Body are aliases that share Chest's underlying
    /// value, so all three compare equal.
    /// </summary>
    public enum HitPoint
    {
        Chest,
        Head,
        Hit,
        AroundHit,
        Torso = Chest,
        Body = Chest,
    }

    public float AimIkLerp = 10.0f;
    private AnimVariation m_PrevStrikeAnimVariation = AnimVariation.Z;
    private AnimVariation m_PrevThrowAnimVariation = AnimVariation.Z;

    /// <summary>
    /// Dispatches on the marker's exact runtime type, so a subclass of a listed marker type matches
    /// no branch. The three weapon branches run before the ReplayDead check, so dropped weapons
    /// keep appearing and vanishing after this actor has died in the replay; every later marker
    /// kind is ignored once dead.
    /// </summary>
    public void LoadReplayMarker(ReplayMarker new_marker)
    {
        if (new_marker.GetType() == typeof(ReplayWeaponChange))
        {
            ReplayWeaponChange ReplayWeaponChange = new_marker as ReplayWeaponChange;
            HexCoordinates hex;
            // The current weapon is always removed first, so a marker with an empty weapon name
            // leaves the actor unarmed.
            RemoveWeapon(false, out hex);

            if (!string.IsNullOrEmpty(ReplayWeaponChange.m_WeaponDataName))
            {
                WeaponData weapon_data = DataLoader.m_WeaponDataMap[ReplayWeaponChange.m_WeaponDataName];
                AddWeapon(weapon_data.GetNewWeapon(false));
            }
        }
        else if (new_marker.GetType() == typeof(ReplayAddEnvWeapon))
        {
            ReplayAddEnvWeapon add_marker = new_marker as ReplayAddEnvWeapon;
            
            // The prefab is instantiated and then moved into the actor's scene. The marker's
            // m_WeaponID keys it in DroppedWeaponMap so that a later ReplayRemEnvWeapon with the
            // same ID can find and destroy it.
            GameObject weapon = Instantiate(DataLoader.m_WeaponDataMap[add_marker.m_WeaponData].m_Prefab);
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(weapon, gameObject.scene);
            weapon.transform.position = add_marker.m_Position;
            weapon.transform.rotation = add_marker.m_Rotation;
            // add to dropped map
            ReplayHandler.Instance.DroppedWeaponMap.Add(add_marker.m_WeaponID, weapon);

        }
        else if (new_marker.GetType() == typeof(ReplayRemEnvWeapon))
        {
            ReplayRemEnvWeapon remove_marker = new_marker as ReplayRemEnvWeapon;
            // The GameObject is destroyed before its map entry is removed, after which the same ID
            // can be added again.
            Destroy(ReplayHandler.Instance.DroppedWeaponMap[remove_marker.m_weaponID]);
            ReplayHandler.Instance.DroppedWeaponMap.Remove(remove_marker.m_weaponID);
        }

        if (ReplayDead)
        {
            return;
        }

        if (new_marker.GetType() == typeof(ReplayGunAimTrack))
        {
            // Only one gun aim track is queued at a time: the older one is removed before the new
            // one is appended, so StepReplay aims only at the latest target.
            int index = m_ReplayMarkerList.FindIndex(x => x.GetType() == typeof(ReplayGunAimTrack));
            if (index >= 0)
            {
                m_ReplayMarkerList.RemoveAt(index);
            }
        }

        m_ReplayMarkerList.Add(new_marker);

        if (new_marker.GetType() == typeof(ReplayMove))
        {
            // A move interpolates from wherever the actor stands when the marker arrives;
            // StepReplayMove lerps from this captured pose. A second move marker arriving mid-move
            // overwrites this shared start pose.
            m_StartReplayPosition = transform.position;
            m_StartReplayRotation = transform.rotation;
        }
        else if (new_marker.GetType() == typeof(ReplayAnimation))
        {
            ReplayAnimation replay_animation = new_marker as ReplayAnimation;

            // The marker also stays queued, so it is stepped and removed once its progress reaches
            // the same duration.
            m_ActorPlayable.UpdateWithReplayAnimation(replay_animation.m_PlayableSubGraph, replay_animation.m_Duration);
        }
        else if (new_marker.GetType() == typeof(ReplayBulletEffect))
        {
            ReplayBulletEffect replay_bullet_effect = new_marker as ReplayBulletEffect;
            // Thrown guns and bullets both become trail objects in m_ReplayEffectObjects, which
            // StepReplay steps every frame until they become null.
            if (replay_bullet_effect.m_ThrowMode)
            {
                BulletTrail thrown_gun = BulletTrail.SpawnThrowGun(replay_bullet_effect.m_StartPoint, replay_bullet_effect.m_EndPoint, gameObject.scene);
                m_ReplayEffectObjects.Add(thrown_gun);
            }
            else
            {
                BulletTrail bullet_trail = BulletTrail.Spawn(replay_bullet_effect.m_StartPoint, replay_bullet_effect.m_EndPoint, gameObject.scene);
                m_ReplayEffectObjects.Add(bullet_trail);
            }
        }
        else if (new_marker.GetType() == typeof(ReplayRagdoll))
        {
            ReplayRagdoll replay_ragdoll = new_marker as ReplayRagdoll;

            SetReplayRagdoll(replay_ragdoll.m_Force);

            // Clearing after the ragdoll starts drops every queued marker, this one included, so
            // no pending move or aim keeps stepping on a ragdolled body.
            m_ReplayMarkerList.Clear();
        }
        else if (new_marker.GetType() == typeof(ReplayGunAimTrack))
        {
        }
        else if (new_marker.GetType() == typeof(ReplayAudioEvent))
        {
            ReplayAudioEvent replay_audio_event = new_marker as ReplayAudioEvent;
            AkSoundEngine.PostEvent(replay_audio_event.m_EventId, gameObject);
        }
        else if (new_marker.GetType() == typeof(ReplayTimelineParticle))
        {
            ReplayTimelineParticle replay_particle = new_marker as ReplayTimelineParticle;
            Component particle = TimelineParticle.GetTimelineParticle(replay_particle.m_ParticleType);

            particle.transform.position = replay_particle.m_Position;
            particle.transform.rotation = replay_particle.m_Rotation;
        }
        else if (new_marker.GetType() == typeof(ReplaySetTargetCharacter))
        {
            ReplaySetTargetCharacter replay_target = new_marker as ReplaySetTargetCharacter;
            // Only a null name clears the curve driver's target here; an empty string goes on to
            // the actor lookup, unlike the look-at and aim markers below.
            if (replay_target.m_TargetActorName == null)
            {
                transform.GetChild(0).GetComponent<FIK_FBCurveDriver>().SetTargetCharacter(null);
            }
            else
            {
                Actor target = ReplayHandler.Instance.GetActor(replay_target.m_TargetActorName);

                transform.GetChild(0).GetComponent<FIK_FBCurveDriver>().SetTargetCharacter(target.GetRigRoot());
            }
        }
        else if (new_marker.GetType() == typeof(ReplayLookAt))
        {
            ReplayLookAt replay_lookAt = new_marker as ReplayLookAt;
            if (string.IsNullOrEmpty(replay_lookAt.m_TargetActorName))
            {
                DisableLookAtIK(false);
            }
            else
            {
                // add_replay is false so that replaying a look-at does not record a new look-at
                // marker.
                m_Target = ReplayHandler.Instance.GetActor(replay_lookAt.m_TargetActorName);
                EnableLookAtIK(m_Target, false);
            }
        }
        else if (new_marker.GetType() == typeof(ReplayAimIK))
        {
            ReplayAimIK replay_aimIk = new_marker as ReplayAimIK;
            if (string.IsNullOrEmpty(replay_aimIk.m_TargetActorName))
            {
                DisableAimIK(false);
            }
            else
            {
                Actor target = ReplayHandler.Instance.GetActor(replay_aimIk.m_TargetActorName);
                EnableAimIK(target, replay_aimIk.m_HitPoint, false);
            }
        }
        else if (new_marker.GetType() == typeof(ReplayDoor))
        {
            ReplayDoor replay_door = new_marker as ReplayDoor;

            HexGrid hex_grid = GridRenderer.Instance.GetHexGrid();

            // The same open or close call is made once per listed coordinate.
            foreach (HexCoordinates hex in replay_door.DoorCoords)
            {
                if (replay_door.Close)
                {
                    hex_grid.GetHexObject(hex).CloseDoors();
                }
                else
                {
                    hex_grid.GetHexObject(hex).OpenDoors();
                }
            }
        }
    }

    /// <summary>
    /// Advances replay playback by delta_time. The playable and look-at IK tick once per call, and
    /// every queued marker then gains delta_time of progress and runs its type-specific step.
    /// Effect objects are stepped even when the marker list is empty.
    /// </summary>
    public void StepReplay(float delta_time)
    {
        if (m_ReplayMarkerList.Count > 0)
        {
            m_ActorPlayable.UpdateTime(delta_time);

            StepLookAtIK(delta_time);

            for (int i = 0; i < m_ReplayMarkerList.Count; i++)
            {
                ReplayMarker replay_marker = m_ReplayMarkerList[i];

                replay_marker.m_Progress += delta_time;

                if (replay_marker.GetType() == typeof(ReplayMove))
                {
                    StepReplayMove(replay_marker as ReplayMove);
                }
                else if (replay_marker.GetType() == typeof(ReplayAnimation))
                {
                    StepReplayAnimation(replay_marker as ReplayAnimation);
                }
                else if (replay_marker.GetType() == typeof(ReplayAimIK))
                {
                    StepReplayAimIK(replay_marker as ReplayAimIK);
                }
                else if (replay_marker.GetType() == typeof(ReplayGunAimTrack))
                {
                    ReplayGunAimTrack replay_gun_aim_track = replay_marker as ReplayGunAimTrack;
                    Actor other_actor = ReplayHandler.Instance.GetActor(replay_gun_aim_track.m_TargetActorName);

                    // Recomputed on every step, so the aim blend follows the named target for as
                    // long as the marker lives.
                    float angle_to_target = AttackAnimData.GetNormalizedAngleInput(GetAngleToTarget(other_actor));
                    m_ActorPlayable.SetAimBlend(MathN.GetBlendedWeights(angle_to_target));
                    if (replay_gun_aim_track.m_SnapAim)
                    {
                        m_ActorPlayable.SnapAimBlend();
                        // Snapping jumps the aim blend to its target, and the extra 0.1 s tick on
                        // the marker's first step lets the pose show it this frame instead of easing in.
                        if (replay_marker.m_Progress - delta_time <= 0.0f)
                        {
                            m_ActorPlayable.UpdateTime(0.1f);
                        }
                    }
                }
            }

            // The list is walked backwards so that RemoveAt does not shift entries that are still
            // unvisited. Example: a marker with duration 0.5 stepped by 0.2 reaches 0.6 on its
            // third step and is removed then.
            for (int i = m_ReplayMarkerList.Count - 1; i >= 0; i--)
            {
                ReplayMarker replay_marker = m_ReplayMarkerList[i];

                if (replay_marker.m_Progress >= replay_marker.m_Duration)
                {
                    m_ReplayMarkerList.RemoveAt(i);

                    if (replay_marker.GetType() == typeof(ReplayMove))
                    {
                        ReplayMove move = replay_marker as ReplayMove;

                        // The end pose is set directly, and then AlignRotationToGrid runs on that
                        // rotation before the marker is gone.
                        transform.position = move.m_MoveEndPoint;
                        transform.rotation = move.m_RotationEndPoint;
                        AlignRotationToGrid();
                    }
                }
            }
        }

        if (m_ReplayEffectObjects.Count > 0)
        {
            for (int i = m_ReplayEffectObjects.Count - 1; i >= 0; i--)
            {
                // Null entries are pruned first, so the stepping loop below never calls Step on a
                // null entry.
                if (m_ReplayEffectObjects[i] == null)
                {
                    m_ReplayEffectObjects.RemoveAt(i);
                }
            }

            for (int i = 0; i < m_ReplayEffectObjects.Count; i++)
            {
                m_ReplayEffectObjects[i].Step(delta_time);
            }
        }
    }

    /// <summary>
    /// Position lerps over the marker's whole duration. With m_QuickRot, rotation finishes within
    /// the first 0.1 s instead. Example: duration 1.0 at progress 0.05 gives a position blend of
    /// 0.05 and a quick rotation blend of 0.5; both are clamped to 0..1.
    /// </summary>
    protected virtual void StepReplayMove(ReplayMove marker)
    {
        float blend_time = Mathf.Clamp01(marker.m_Progress / marker.m_Duration);
        float quick_blend_time = Mathf.Clamp01(marker.m_Progress / 0.1f);

        transform.position = Vector3.Lerp(m_StartReplayPosition, marker.m_MoveEndPoint, blend_time);
        transform.rotation = Quaternion.Slerp(m_StartReplayRotation, marker.m_RotationEndPoint, marker.m_QuickRot ? quick_blend_time : blend_time);
    }

    private void StepReplayAnimation(ReplayAnimation marker)
    {
    }

    /// <summary>
    /// Armed with a two-handed weapon, this returns the locomotion data's two-handed add, or the
    /// weapon's hand-position additive when there is no locomotion data. One-handed weapons get
    /// null. Unarmed actors get the one-step no-gun add when standOrOneStep is set, or else the
    /// regular no-gun add. Without locomotion data they fall back to the actor definition's
    /// default.
    /// </summary>
    public string GetLocomotionAdditive(bool standOrOneStep = false)
    {
        if (HasWeapon())
        {

            WeaponData weapon_data = m_Weapon.GetWeaponData();

            if (weapon_data.m_TwoHandedLocomotion)
            {
                if (m_LocomotionData)
                {
                    return m_LocomotionData.GetTwoHandedGunAdd();
                }
                return weapon_data.m_HandPositionAdditive;
            }
            else
            {
                return null;
            }
        }
        else
        {
            if (m_LocomotionData != null)
            {
                if (standOrOneStep)
                {
                    return m_LocomotionData.GetOneStepNoHoldingGunAdd();
                }
                return m_LocomotionData.GetNoHoldingGunAdd();
            }
            return m_ActorDefinition.m_DefaultStandingNoHandAdditive;
        }
    }

    /// <summary>
    /// Chooses and queues the follow-up clip, each with a zero time argument. Replay-initialized
    /// actors return at once, since their clips come from ReplayAnimation markers. The order of
    /// precedence is move locomotion first, then an executed attack's sustain, then a blocking
    /// reaction's sustain or recover clip.
    /// </summary>
    protected void PlayableCompletedClipOnce()
    {
        if (m_InitializedForReplay)
        {
            return;
        }
        if (m_LocomotionClipSet != null && m_CurrentActionDefinition.m_ActionType == ActionType.Move)
        {

            if (m_LocomotionClipSet.m_RevertToForward)
            {
                if (m_MovePath != null)
                {
                    // The current step counts as done once it is more than 90% through. Example:
                    // with 8 path entries, m_PathIndex 4 and m_PathStepT 0.95 give 5, which equals
                    // Count - 3 and queues the looping two-step.
                    int lastStepIndex = m_PathIndex + (m_PathStepT > 0.9f ? 1 : 0);
                    // Four from the end queues the three-step cap, three the looping two-step, and
                    // two the one-step clip. The last step queues nothing. Any earlier index keeps
                    // looping through GetLoopingTwoStep, and each case records the matching
                    // m_FootPose.
                    if (lastStepIndex == m_MovePath.Count - 4)
                    {
                        m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.m_ThreeStepCap, 0.0f, GetLocomotionAdditive());
                        m_FootPose = FootPose.RightForward;
                    }
                    else if (lastStepIndex == m_MovePath.Count - 3)
                    {
                        m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.m_LoopingTwoStep, 0.0f, GetLocomotionAdditive());
                        m_FootPose = FootPose.LeftForward;
                    }
                    else if (lastStepIndex == m_MovePath.Count - 2)
                    {
                        m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.m_OneStepLR, 0.0f, GetLocomotionAdditive());
                        m_FootPose = FootPose.RightForward;
                    }
                    else if (lastStepIndex == m_MovePath.Count - 1)
                    {
                    }
                    else
                    {
                        m_ActorPlayable.UpdateWithLocomotionSet(m_LocomotionData.GetLoopingTwoStep(), 0.0f, GetLocomotionAdditive());
                        m_FootPose = FootPose.LeftForward;
                    }
                }
            }
        }
        else if (m_AttackAnimData != null && m_CurrentAction != null && m_CurrentAction.m_HasExecuted)
        {

            if (m_CurrentSpecificActionType == SpecificActionType.Push)
            {
                // The sustain clip that best fits m_MeleeFacingAngle for target-facing angles is
                // looked up, but it is only queued while m_LoopSustain is set.
                AttackAnimData.AttackClipSet clip = m_AttackAnimData.GetClipByAngleBest(m_AttackAnimData.m_SustainClipSet, AttackAnimData.AngleType.TargetFacing, m_MeleeFacingAngle);
                if (m_LoopSustain)
                {
                    m_ActorPlayable.UpdateWithSingleClip(clip.m_Clip, 0);
                }
            }
            else if (m_CurrentSpecificActionType == SpecificActionType.Shoot)
            {
                string sustain_anim = m_AttackAnimData.GetDefaultSustain();
                // no gun mode, use none as 'no gun' sustain
                if (!string.IsNullOrEmpty(sustain_anim) && sustain_anim != "None")
                {
                    AttackAction attack_action = m_CurrentAction as AttackAction;
                    // The target is resolved by name through TimelineHandler, not ReplayHandler.
                    Actor target = TimelineHandler.Instance.GetActorByName(attack_action.m_Target);
                    // This is the same angle-to-weight conversion that StepReplay uses for gun aim
                    // tracks. The weights go into the shoot anim set and are also set as the aim
                    // blend, so the sustain starts already aimed.
                    Vector3 blended_angle = MathN.GetBlendedWeights(AttackAnimData.GetNormalizedAngleInput(GetAngleToTarget(target)));

                    // m_UsingCloseAttackBlendSpace selects which left and right angle additives
                    // are used, and the weapon's hand-position additive is passed too.
                    m_ActorPlayable.UpdateWithShootAnimSet(sustain_anim, 0.0f
                        , m_AttackAnimData.GetAngleAddLeft(m_UsingCloseAttackBlendSpace), m_AttackAnimData.GetAngleAddRight(m_UsingCloseAttackBlendSpace)
                        , blended_angle, 0.0f, m_Weapon.GetWeaponData().m_HandPositionAdditive);
                    m_ActorPlayable.SetAimBlend(blended_angle);
                }
            }
            else
            {
                // All other attack kinds queue the default sustain as a single clip, and they skip
                // the "None" value the same way.
                string sustain_anim = m_AttackAnimData.GetDefaultSustain();
                if (!string.IsNullOrEmpty(sustain_anim) && sustain_anim != "None")
                {
                    m_ActorPlayable.UpdateWithSingleClip(sustain_anim, 0.0f);
                }
            }
        }
        else if (m_ReactionAnimData != null && m_CurrentActionDefinition.m_BlockingStun)
        {

            // Push, JudoThrow, Strike and ThrowWeapon reactions all loop the clip set's sustain,
            // but only while m_LoopSustain is set; otherwise nothing is queued for them.
            if (m_ReactionAnimData.m_ReactionType == ReactionType.Push)
            {
                if (m_LoopSustain)
                {
                    m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Sustain, 0);
                }
            }
            else if (m_ReactionAnimData.m_ReactionType == ReactionType.JudoThrow)
            {
                if (m_LoopSustain)
                {
                    m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Sustain, 0);
                }
            }
            else if (m_ReactionAnimData.m_ReactionType == ReactionType.Strike)
            {
                if (m_LoopSustain)
                {
                    m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Sustain, 0);
                }
            }
            else if (m_ReactionAnimData.m_ReactionType == ReactionType.ThrowWeapon)
            {
                if (m_LoopSustain)
                {
                    m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Sustain, 0);
                }
            }
            else
            {
                // The recover clip is used for every other reaction type. A missing clip set is
                // logged and no clip is queued.
                if (m_ReactionClipSet == null)
                    Debug.Log(name + " null reation clipset");
                else
                    m_ActorPlayable.UpdateWithSingleClip(m_ReactionClipSet.m_Recover, 0);

            }
        }
    }

    protected void EnableLookAtIK(Actor target, bool add_replay = true)
    {
    }

    protected void EnableAimIK(Actor target, HitPoint hit_point, bool add_replay = true)
    {
    }

    /// <summary>
    /// Moves the head aim point. With no look-at transform or a zero destination weight, it sits
    /// one unit ahead of the actor at head height. Otherwise it eases toward the target at a rate
    /// of delta_time × 10, scaled by a distance factor and a facing factor. Vector3.Lerp clamps the
    /// product at 1, so with the target straight ahead a frame of 0.125 s or more jumps all the
    /// way.
    /// </summary>
    protected void StepLookAtIK(float delta_time)
    {
        float timeScalar = delta_time * 10.0f;

        if (m_IKLookAtWeightDest == 0 || m_IKLookAtTransform == null)
        {
            // because you don't have a target

            m_HeadIKAim.transform.position = transform.position + transform.forward + new Vector3(0, (m_HeadRigidBody.transform.position.y - transform.position.y));
        }
        else
        {
            Vector3 self_to_target = (m_IKLookAtTransform.position - transform.position).normalized;
            float front_factor = Vector3.Dot(self_to_target, transform.forward);

            // Full speed is reached beyond 0.1 units and the rate fades in closer, so the aim
            // point slows as it arrives. Example: 0.05 units away gives 0.5.
            float distance_factor = Mathf.Min(1.0f, Vector3.Distance(m_HeadIKAim.transform.position, m_IKLookAtTransform.position) * 10.0f);

            // Maps the facing dot product to a rate: straight ahead gives 0.8, to the side 0.3,
            // and a dot at or below -0.6 clamps to 0, so targets well behind the actor never pull
            // the head.
            float factor = Mathf.Clamp01(front_factor * 0.5f + 0.3f);
            Debug.Log(factor);
            m_HeadIKAim.transform.position = Vector3.Lerp(m_HeadIKAim.transform.position, m_IKLookAtTransform.position, timeScalar * distance_factor * factor);
        }
    }

    /// <summary>
    /// Does nothing for a marker without a target name or when the aim IK or its transform is
    /// missing. Otherwise it places the gun aim point 5 units from the chest toward
    /// m_IKAimTransform and ramps the solver weight during the attack intro.
    /// </summary>
    protected void StepReplayAimIK(ReplayAimIK replayAimIK)
    {
        if (string.IsNullOrEmpty(replayAimIK.m_TargetActorName))
        {
            return;
        }
        if (m_AimIk && m_IKAimTransform != null)
        {

            Actor other_actor = ReplayHandler.Instance.GetActor(replayAimIK.m_ActorName);
            IKSolverAim solver_aim = m_AimIk.solver;

            Transform chest = GetChestTransform();

            Vector3 toTargetVector = m_IKAimTransform.position - chest.position;
            Vector3 chest_target = chest.position + toTargetVector.normalized * 5.0f;

            {
                m_GunIKAim.position = chest.position + toTargetVector.normalized * 5.0f;
            }

            float t = replayAimIK.m_Progress;

            if (t <= m_AttackIntroDuration)
            {
                float timeScalar = 0.0f;

                // The weight holds through the first half of the intro, and then the lerp factor
                // rises linearly from 0 to 1 over the second half. Example: intro 0.4 s at
                // progress 0.3 gives frac 0.75 and factor 0.5, which moves the weight halfway to 1
                // from its current value. After the intro the weight is not touched here.
                float frac = t / m_AttackIntroDuration;
                if (frac > 0.5f)
                {
                    timeScalar = 2.0f * frac - 1.0f;
                }

                solver_aim.IKPositionWeight = Mathf.Lerp(solver_aim.IKPositionWeight, 1.0f, timeScalar);
            }
        }
    }

    /// <summary>
    /// Applies the same 5-unit gun aim placement and second-half intro ramp as StepReplayAimIK
    /// during live play. It runs only for a current action named "Shoot" and reads that action's
    /// progress.
    /// </summary>
    protected void StepAimIKWeighting(float delta_time, Actor target)
    {
        if (m_AimIk && m_IKAimTransform != null && m_CurrentAction.m_Name == "Shoot")
        {
            IKSolverAim solverAim = m_AimIk.solver;

            Transform chest = GetChestTransform();
            Vector3 forward = Vector3.ProjectOnPlane(chest.forward, Vector3.up);

            Vector3 toTargetVector = m_IKAimTransform.position - chest.position;
            Vector3 chest_target = chest.position + toTargetVector.normalized * 5.0f;

            {
                m_GunIKAim.position = chest.position + toTargetVector.normalized * 5.0f;
            }

            float t = m_CurrentAction.m_Progress;

            if (t <= m_AttackIntroDuration)
            {
                float timeScalar = 0.0f;

                float frac = t / m_AttackIntroDuration;
                if (frac > 0.5f)
                {
                    timeScalar = 2.0f * frac - 1.0f;
                }

                solverAim.IKPositionWeight = Mathf.Lerp(solverAim.IKPositionWeight, 1.0f, timeScalar);
            }
        }
    }

    /// <summary>
    /// Both weights are zeroed at once, so the next StepLookAtIK goes back to the straight-ahead
    /// head aim. With add_replay set, an empty-target ReplayLookAt is recorded, which
    /// LoadReplayMarker replays as a disable.
    /// </summary>
    protected void DisableLookAtIK(bool add_replay = true)
    {
        m_IKLookAtWeightDest = 0.0f;
        m_LookAtIk.solver.IKPositionWeight = 0.0f;

        if (add_replay)
        {
            ReplayLookAt.AddReplayLookAt(GetName(), 0.0f, "");
        }
    }

    /// <summary>
    /// Clearing m_IKAimTransform also makes StepReplayAimIK and StepAimIKWeighting skip their work
    /// until a target is set again. When m_AimIk is absent, nothing changes.
    /// </summary>
    protected void DisableAimIK(bool add_replay = true)
    {
        if (m_AimIk)
        {
            m_IKAimWeightDest = 0.0f;
            m_AimIk.solver.IKPositionWeight = 0.0f;
            m_IKAimTransform = null;
            m_IKAimTarget = null;
        }
    }

    /// <summary>
    /// Empty or null names are dropped; any other string is posted as an event on this actor's
    /// GameObject.
    /// </summary>
    public void AnimationEventGeneric(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return;
        }

        AkSoundEngine.PostEvent(s, gameObject);
    }

    /// <summary>
    /// Maps the keyword to the attack, pain or death voice cache and posts the entry at this
    /// actor's m_VoiceIndex. Rank 3 actors stay silent, and a keyword matching none of the three is
    /// ignored.
    /// </summary>
    public void AnimationEventVoice(string s)
    {
        GlobalData gd = DataLoader.m_GlobalData;

        if (m_ActorDefinition.m_Rank == 3)
        {
            return;
        }

        if (s == m_VoiceAttackKeyword)
        {
            gd.m_VoiceCacheAttack.m_EventList[m_VoiceIndex].Post(gameObject);
        }
        else if (s == m_VoicePainKeyword)
        {
            gd.m_VoiceCachePain.m_EventList[m_VoiceIndex].Post(gameObject);
        }
        else if (s == m_VoiceDeathKeyword)
        {
            gd.m_VoiceCacheDeath.m_EventList[m_VoiceIndex].Post(gameObject);
        }
    }

    /// <summary>
    /// The footstep keyword plays the cached footstep at m_FootstepIndex; any other non-empty
    /// string is posted as a raw event name.
    /// </summary>
    public void AnimationEventFootstep(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return;
        }

        if (s == m_FootsteptKeyword)
        {
            DataLoader.m_GlobalData.m_VoiceCacheFootsteps.m_EventList[m_FootstepIndex].Post(gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent(s, gameObject);
        }
    }

    /// <summary>
    /// Posts two impact events chosen independently, so they can be the same one. Integer
    /// Random.Range excludes its upper bound, so both indices fall inside a non-empty list.
    /// relative_velocity plays no part in the choice.
    /// </summary>
    public void RagdollImpact(Vector3 relative_velocity)
    {

        List<AK.Wwise.Event> impact_events = DataLoader.m_GlobalData.m_RagdollImpactEvents;

        // choose a pain impact

        int impact_choice = Random.Range(0, impact_events.Count);
        int impact_choice2 = Random.Range(0, impact_events.Count);

        impact_events[impact_choice].Post(gameObject);
        impact_events[impact_choice2].Post(gameObject);
    }

    /// <summary>
    /// Acts only while m_ReceivedHolsterEvent is false, and sets it here, so later holster events
    /// are ignored while it stays true. A holster or unholster event pushes the weapon's matching
    /// clip as a midstream override and records gunIsHolstered. Other strings and unarmed actors
    /// change nothing.
    /// </summary>
    public void EventClipOverride(string clip)
    {
        if (string.IsNullOrEmpty(clip))
        {
            return;
        }
        if (!m_ReceivedHolsterEvent && clip == "holster" && HasWeapon())
        {
            m_ReceivedHolsterEvent = true;
            string midstream_clip = m_Weapon.GetWeaponData().m_HolsterEventClip;
            m_ActorPlayable.AddMidstreamOverride(midstream_clip);
            gunIsHolstered = true;
        }
        else if (!m_ReceivedHolsterEvent && clip == "unholster" && HasWeapon())
        {
            m_ReceivedHolsterEvent = true;
            string midstream_clip = m_Weapon.GetWeaponData().m_UnholsterEventClip;
            m_ActorPlayable.AddMidstreamOverride(midstream_clip);
            gunIsHolstered = false;

        }
    }

    /// <summary>
    /// The holster state is passed to the gun object's followWeaponProp component; unarmed actors
    /// ignore the event.
    /// </summary>
    public void HolsterWeaponEvent(int holsterState)
    {
        if (HasWeapon())
        {
            m_GunObject.GetComponent<followWeaponProp>().Swap(holsterState);
        }
    }
}
