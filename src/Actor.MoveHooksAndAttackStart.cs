/*
 * Handles the end of a grid move, collision checks against nearby actors' moves, and the setup and
 * per-frame driving of attack actions. StartAttack runs once when an AttackAction begins. It
 * resolves the target by name, picks the intro clip and the facing to turn to, and captures the
 * start rotation, position, location and end position. StepAttack then reads that state each
 * frame, comparing the previous and current m_Progress so that triggers fire on one frame only.
 * CompleteMove finishes a MoveAction and then calls the overridable hooks LocationChanged and
 * ChildCompleteMove in that order.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Actor : GridObject {

	/// <summary>
	/// Reports whether stepping into the given hex would meet another actor within 3 hexes of this
	/// one. That is true if the other actor stands on the hex, or has already started moving into
	/// it (its next step is the hex and its step t is above 0). Actors that are farther away are
	/// ignored even if their paths cross.
	/// </summary>
	protected bool MoveWillInterrupt(HexCoordinates step)
	{
		TimelineHandler handler = TimelineHandler.Instance;
		List<Actor> actorList = handler.GetActorList(false);
		for (int i = 0; i < actorList.Count; i++) {
			Actor oth = actorList[i];
			if (oth == this) {
				continue;
			}
			if (HexHelper.Distance(GetLocation(), oth.GetLocation()) > 3) {
				continue;
			}
			HexCoordinates othNextMoveStep = oth.GetNextMoveStep();
			float othT = oth.GetPathStepT();
			if (oth.GetLocation().Equals(step)) {
				return true;
			}
			if (othNextMoveStep.Equals(step) && othT > 0f) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Orders two actors moving at the same time, so that a tie in step progress still resolves the
	/// same way on every run.
	/// </summary>
	bool CompareActorPathStepT(Actor other)
	{
		TimelineHandler handler = TimelineHandler.Instance;
		// This returns true when the other actor is further along its step. When the two t values
		// are within 0.01, it also returns true if this actor comes earlier in the timeline order.
		if (other.GetPathStepT() > GetPathStepT() || (Mathf.Abs(other.GetPathStepT() - GetPathStepT()) < 0.01 && handler.GetActorIndex(GetName()) < handler.GetActorIndex(other.GetName()))) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Requires m_CurrentAction to be a MoveAction; any other type makes the cast throw.
	/// </summary>
	void CompleteMove()
	{
		MoveAction currentAction = (MoveAction)m_CurrentAction;
		// The location must be set before LocationChanged, because that method reads GetLocation
		// for the camera marker and the proximity check.
		SetLocation(currentAction.m_Destination, true);
		HideMovePath();

		LocationChanged();
		// A two-entry path is a single step, and m_TrueRotation is restored only in that case.
		// This check must run before the Clear below.
		if (m_MovePath.Count == 2) {
			this.transform.rotation = m_TrueRotation;
		}
		m_MovePath.Clear();
		// Stores the current foot pose so the next move or attack can pick clips that continue
		// from it.
		m_PreviousFootPose = m_FootPose;
		ChildCompleteMove();
	}

	/// <summary>
	/// Empty hook for subclasses to react when a move is interrupted.
	/// </summary>
	protected virtual void MoveInterrupt()
	{
	}

	/// <summary>
	/// Subclasses overriding this should call the base so that the player camera marker and the
	/// CheckClose update still happen.
	/// </summary>
	protected virtual void LocationChanged()
	{
		if (this is PlayerActor) {
			ReplayHandler.Instance.AddCameraMarker(GetName(), null, GetLocation(), GetLocation(), false);
		}
		CheckClose();
	}

	public virtual void OpenedDoor()
	{

	}

	/// <summary>
	/// Empty hook, run as the last step of CompleteMove after the path has been cleared.
	/// </summary>
	protected virtual void ChildCompleteMove()
	{
	}

	protected virtual void ChildMoveStep()
	{
	}

	/// <summary>
	/// Only actors where IsComp is true update their interface target. It is flagged close at
	/// exactly one hex from the player; 0 or 2 hexes give false.
	/// </summary>
	public void CheckClose()
	{
		if (IsComp()) {
			m_InterfaceTarget.SetClose(HexHelper.Distance(GetLocation(), PlayerActor.Instance.GetLocation()) == 1);
		}
	}

	/// <summary>
	/// Requires m_CurrentAction to be an AttackAction whose m_Target names an actor that
	/// TimelineHandler can find.
	/// </summary>
	private void StartAttack()
	{
		m_AttackHit = false;
		AttackAction attackAction = (AttackAction)m_CurrentAction;
		GridRenderer gridRenderer = GridRenderer.Instance;
		Actor target = TimelineHandler.Instance.GetActorByName(attackAction.m_Target);
		Vector3 targetPosition = target.transform.position;
		// The angle to the target is rounded to whole degrees and clamped to a grid direction
		// before it is used to choose clips and the facing.
		float angle = HexHelper.ClampAngleToGrid(Mathf.Round(GetAngleToTarget(target)));

		m_TargetLocation = target.GetLocation();
		m_Target = target;
		int dist = HexHelper.Distance(GetLocation(), m_TargetLocation);

		float tAngle = target.GetMeleeFacingAngle(this);
		float animOffset = 0f;
		// animOffset is returned through the out parameter and later passed to the playable as the
		// clip start offset.
		m_AttackAnimData = GetAttackAnimData(out animOffset, tAngle);
		m_TrackTargetDuringInitialRotation = false;
		

		// StepAttack interpolates from these captured start values, so they must be recorded
		// before any rotation or position changes.
		m_StartRotation = this.transform.rotation;
		m_StartPosition = this.transform.position;
		m_StartLocation = GetLocation();

		// set crosshair color and receive interrupt
		m_InterfaceTarget.SetDangerColor(true);
		target.ReceiveStartAttackInterrupt(this, m_CurrentSpecificActionType);

		m_ReceivedHolsterEvent = false;

		// When a pose-based intro set exists, the clip is chosen from the current foot pose and
		// the angle; otherwise the best match by angle is taken from the intro clip set.
		string introClip = null;
		float angleForClip = angle;
		if (m_AttackAnimData.m_IntroSet != null) {
			introClip = m_AttackAnimData.m_IntroSet.GetClipFromPoseAndAngle(m_FootPose, angle);
		} else {
			introClip = m_AttackAnimData.GetClipByAngleBest(m_AttackAnimData.m_IntroClipSet, AttackAnimData.AngleType.ToTarget, angle).m_Clip;
		}
		m_AttackIntroDuration = DataLoader.m_AnimationData.GetClipByName(introClip, m_RigType).length;
		// signAngle makes the turn amount positive, because RotateTowards moves away from the
		// target when given a negative delta. For example, an angle of -90 becomes a turn of up to
		// 90 degrees toward the grid-aligned target direction.
		float signAngle = (angleForClip < 0) ? -1 : 1;
		Vector3 destForward = Vector3.RotateTowards(this.transform.forward, GetGridAlignedVectorToTarget(target.transform.position), Mathf.Deg2Rad * (angleForClip * signAngle), 0f);
		// When the target is almost directly behind (beyond ±175 degrees), the facing is set by a
		// fixed -179.9 degree turn around Y instead.
		if ((angleForClip > 175) || (angleForClip < -175)) {
			destForward = VectorUtil.RotateAroundY(this.transform.forward, -179.9f);
		}
		if (m_CurrentSpecificActionType == SpecificActionType.Shoot) {
			// Gun shoot start
			if (IsComp()) {
				PlayerActor.Instance.RegisterShootingActor(this);
			}
			// A fresh shot plays the intro clip. The close blend space is used only by actors
			// where IsComp is false, whose weapon asks for it, within 2 hexes.
			if (m_PreviousSpecificActionType != SpecificActionType.Shoot) {
				Vector3 inputBlend = MathN.GetBlendedWeights(AttackAnimData.GetNormalizedAngleInput(angle - angleForClip));
				m_UsingCloseAttackBlendSpace = false;
				if (!IsComp() && (m_Weapon.GetWeaponData().DoCloseAnimation && !(dist > 2))) {
					m_UsingCloseAttackBlendSpace = true;
				}
				m_ActorPlayable.UpdateWithShootAnimSet(introClip, animOffset, m_AttackAnimData.GetAngleAddLeft(m_UsingCloseAttackBlendSpace), m_AttackAnimData.GetAngleAddRight(m_UsingCloseAttackBlendSpace), inputBlend, 0f, m_Weapon.GetWeaponData().m_HandPositionAdditive);
				// A zero clip angle keeps the current rotation, so no turn happens during the
				// intro.
				if (angleForClip != 0f) {
					m_DestRotation = Quaternion.LookRotation(destForward, Vector3.up);
				} else {
					m_DestRotation = m_StartRotation;
				}
			} else {
				// quick transition from previous shoot anim
				string sustainClip = m_AttackAnimData.GetDefaultSustain();
				Vector3 inputBlend = MathN.GetBlendedWeights(AttackAnimData.GetNormalizedAngleInput(GetAngleToTarget(target)));
				m_ActorPlayable.UpdateWithShootAnimSet(sustainClip, 0f, m_AttackAnimData.GetAngleAddLeft(m_UsingCloseAttackBlendSpace), m_AttackAnimData.GetAngleAddRight(m_UsingCloseAttackBlendSpace), inputBlend, 0f, m_Weapon.GetWeaponData().m_HandPositionAdditive);
				m_DestRotation = Quaternion.LookRotation(GetGridAlignedVectorToTarget(target.transform.position), Vector3.up);
				m_AttackIntroDuration = 0.3f;
				m_ActorPlayable.SetAimBlend(MathN.GetBlendedWeights(AttackAnimData.GetNormalizedAngleInput(GetAngleToTarget(target))));
				ReplayGunAimTrack.AddReplayGunAimTrack(GetName(), m_CurrentActionDefinition.m_Duration, target.GetName(), false);
				// When this flag is set, StepAttack updates the aim blend every intro frame while
				// the actor turns.
				m_TrackTargetDuringInitialRotation = true;
			}
			// Aims at the target if it would survive the hit, otherwise around it. For example,
			// health 3 with an adjust of 3 gives 0, so AroundHit is used.
			Actor.HitPoint hitPoint = (target.GetHealth() - GetHealthTargetAdjust() > 0) ? HitPoint.Hit : HitPoint.AroundHit;

			EnableAimIK(target, hitPoint, true);
			EnableLookAtIK(target, true);

			ReplayMove.AddReplayMove(GetName(), m_AttackIntroDuration, transform.position, m_DestRotation, false, "");
			// Gun shoot end
		} else if (m_CurrentSpecificActionType == SpecificActionType.Strike) {
			// Strike start
			if (IsComp()) {
				// The melee capsule is placed at this actor's x and z, at the higher of this
				// actor's height and the target's grid height, and its right axis points at the
				// target.
				m_MeleeCapsule.SetActive(true);
				m_MeleeCapsule.transform.position = new Vector3(this.transform.position.x, Mathf.Max(this.transform.position.y, target.GetGridPosition().y), this.transform.position.z);
				m_MeleeCapsule.transform.right = GetVectorToTarget(target.GetLocation());
				TimelineHandler.Instance.SetNeverMinimize(GetName(), true);
			}
			m_ActorPlayable.UpdateWithSingleClip(introClip, animOffset, GetLocomotionAdditive(true));
			// An X of -1 means the attacker does not move. Otherwise the attacker faces the target
			// from the move hex, that hex's position becomes the lerp end, and the hex is
			// reserved.
			if (attackAction.m_AttackerMoveLocation.X != -1) {
				m_DestRotation = Quaternion.LookRotation(GetVectorToTarget(attackAction.m_AttackerMoveLocation, target), Vector3.up);
				m_EndPosition = gridRenderer.GetHexGrid().GetHexObject(attackAction.m_AttackerMoveLocation).transform.position;
				gridRenderer.SetMeleeReserved(attackAction.m_AttackerMoveLocation);
				m_ReservingMeleeHexes = true;
			} else {
				m_DestRotation = Quaternion.LookRotation(destForward, Vector3.up);
			}
			ReplayMove.AddReplayMove(GetName(), DataLoader.m_AnimationData.GetClipByName(introClip, m_RigType).length, transform.position, m_DestRotation, false, "");
			// Strike End
		} else if (m_CurrentSpecificActionType == SpecificActionType.Parry) {
			// Parry start
			if (IsComp()) {
				m_MeleeCapsule.SetActive(true);
				m_MeleeCapsule.transform.position = new Vector3(this.transform.position.x, Mathf.Max(this.transform.position.y, target.GetGridPosition().y), this.transform.position.z);
				m_MeleeCapsule.transform.right = GetVectorToTarget(target.GetLocation());
				TimelineHandler.Instance.SetNeverMinimize(GetName(), true);
			}
			m_ActorPlayable.UpdateWithSingleClip(introClip, animOffset, null);
			ReplayMove.AddReplayMove(GetName(), DataLoader.m_AnimationData.GetClipByName(introClip, m_RigType).length, transform.position, m_DestRotation, false, "");

			// Parry end
        } else if (m_CurrentSpecificActionType == SpecificActionType.Push) {
			// Push start
			if (IsComp()) {
				m_MeleeCapsule.SetActive(true);
				m_MeleeCapsule.transform.position = new Vector3(this.transform.position.x, Mathf.Max(this.transform.position.y, target.GetGridPosition().y), this.transform.position.z);
				m_MeleeCapsule.transform.right = GetVectorToTarget(target.GetLocation());
				TimelineHandler.Instance.SetNeverMinimize(GetName(), true);
			}
			// Unlike Strike, Push reads m_AttackerMoveLocation without the -1 check and does not
			// reserve the hex.
			m_EndPosition = gridRenderer.GetHexGrid().GetHexObject(attackAction.m_AttackerMoveLocation).transform.position;
			m_ActorPlayable.UpdateWithSingleClip(introClip, animOffset, GetLocomotionAdditive(true));
			m_DestRotation = Quaternion.LookRotation(destForward, Vector3.up);
			ReplayMove.AddReplayMove(GetName(), DataLoader.m_AnimationData.GetClipByName(introClip, m_RigType).length, transform.position, m_DestRotation, false, "");
		} else if (m_CurrentSpecificActionType == SpecificActionType.JudoThrow) {
			// Judo throw start
			if (IsComp()) {
				m_MeleeCapsule.SetActive(true);
				m_MeleeCapsule.transform.position = new Vector3(this.transform.position.x, Mathf.Max(this.transform.position.y, target.GetGridPosition().y), this.transform.position.z);
				m_MeleeCapsule.transform.right = GetVectorToTarget(target.GetLocation());
				TimelineHandler.Instance.SetNeverMinimize(GetName(), true);
			}
			// Judo picks its intro by angle from the intro clip set and logs an error when no clip
			// matches. In that case introClipChosen stays null.
			AttackAnimData.AttackClipSet clip = m_AttackAnimData.GetClipByAngleBest(m_AttackAnimData.m_IntroClipSet, AttackAnimData.AngleType.ToTarget, angle);
			string introClipChosen = null;
			if (clip != null) {
				introClipChosen = ((clip != null) ? clip.m_Clip : m_AttackAnimData.GetDefaultIntro());
				angleForClip = ((clip != null) ? clip.m_AngleToTarget : 0f);
			} else {
				Debug.LogError("judo clip set was null");
			}
			m_AttackIntroDuration = DataLoader.m_AnimationData.GetClipByName(introClipChosen, m_RigType).length;
			m_ActorPlayable.UpdateWithSingleClip(introClipChosen, animOffset, GetLocomotionAdditive(true));
			m_EndPosition = gridRenderer.GetHexGrid().GetHexObject(attackAction.m_AttackerMoveLocation).transform.position;
			gridRenderer.SetMeleeReserved(attackAction.m_AttackerMoveLocation);
			m_ReservingMeleeHexes = true;
			m_DestRotation = Quaternion.LookRotation(destForward, Vector3.up);
			ReplayMove.AddReplayMove(GetName(), DataLoader.m_AnimationData.GetClipByName(introClip, m_RigType).length, transform.position, m_DestRotation, false, "");
		} else if (m_CurrentSpecificActionType == SpecificActionType.ThrowGun) {
			// throw gun
			m_ActorPlayable.UpdateWithSingleClip(introClip, animOffset, null);
			m_DestRotation = Quaternion.LookRotation(destForward, Vector3.up);

			if (IsComp()) {
				PlayerActor.Instance.RegisterShootingActor(this);
			}

			EnableLookAtIK(target, true);

			ReplayMove.AddReplayMove(GetName(), DataLoader.m_AnimationData.GetClipByName(introClip, m_RigType).length, transform.position, m_DestRotation, false, "");
		}

		if (this is PlayerActor) {
			ReplayHandler.Instance.AddCameraMarker(GetName(), target.GetName(), GetLocation(), target.GetLocation(), false);
		}
	}

	/// <summary>
	/// Runs every frame of an attack. Because m_Progress has already been advanced, subtracting
	/// delta_time gives the previous frame's progress. Times relative to the first execution point
	/// drive the one-frame triggers below.
	/// </summary>
	private void StepAttack(float delta_time)
    {
		AttackAction attackAction = (AttackAction)m_CurrentAction;
		Actor target = TimelineHandler.Instance.GetActorByName(attackAction.m_Target);

		float prevProgress = m_CurrentAction.m_Progress - delta_time;
		float actionProgress = m_CurrentAction.m_Progress;
		float processing = prevProgress - m_CurrentAction.m_ExecutionPoints[0];
		float progProcessing = m_CurrentAction.m_Progress - m_CurrentAction.m_ExecutionPoints[0];

		// interrupt if visibility changed
		if (m_CurrentSpecificActionType == SpecificActionType.Shoot)
		{
			bool interrupt = false;
			// A shot is interrupted when the hex the player must see stops being player-visible:
			// an IsComp shooter's own hex, or an IsComp-false shooter's target hex.
			if (IsComp() && !GridRenderer.Instance.GetHexGrid().GetHex(GetLocation()).GetPlayerVisible())
			{
				interrupt = true;
			}
			if (!IsComp() && !GridRenderer.Instance.GetHexGrid().GetHex(target.GetLocation()).GetPlayerVisible())
			{
				interrupt = true;
			}
			if (interrupt)
			{

				Interrupt(target, true, "shot moved out of LOS", SpecificActionType.None);
			}
		}
		// rotate towards target during the attack intro
		if (actionProgress <= m_AttackIntroDuration)
		{

			// delta is how far through the intro the attack is. For example, progress 0.15 of a
			// 0.3 intro gives 0.5, so the slerp is halfway between the start and destination
			// rotations. Parry does no rotation here.
			float delta = Mathf.Clamp01(actionProgress / m_AttackIntroDuration);
			if (m_TrackTargetDuringInitialRotation)
			{
				m_ActorPlayable.SetAimBlend(MathN.GetBlendedWeights(AttackAnimData.GetNormalizedAngleInput(GetAngleToTarget(target))));
			}
			if (m_CurrentSpecificActionType == SpecificActionType.Shoot)
			{
				transform.rotation = Quaternion.Slerp(m_StartRotation, m_DestRotation, delta);
				StepAimIKWeighting(delta_time, target);
			}
			else if (m_CurrentSpecificActionType == SpecificActionType.Strike)
			{
				transform.rotation = Quaternion.Slerp(m_StartRotation, m_DestRotation, delta);
			}
			else if (m_CurrentSpecificActionType == SpecificActionType.Push)
			{
				transform.rotation = Quaternion.Slerp(m_StartRotation, m_DestRotation, delta);
			}
			else if (m_CurrentSpecificActionType == SpecificActionType.JudoThrow)
			{
				transform.rotation = Quaternion.Slerp(m_StartRotation, m_DestRotation, delta);
			}
			else if (m_CurrentSpecificActionType == SpecificActionType.ThrowGun)
			{
				transform.rotation = Quaternion.Slerp(m_StartRotation, m_DestRotation, delta);
			}
		} else if (m_CurrentSpecificActionType == SpecificActionType.Shoot)
		{
			// After the intro, a shot keeps its aim blend, aim IK and replay aim track updated
			// every frame.
			m_ActorPlayable.SetAimBlend(MathN.GetBlendedWeights(AttackAnimData.GetNormalizedAngleInput(GetAngleToTarget(target))));
			ReplayGunAimTrack.AddReplayGunAimTrack(GetName(), m_CurrentActionDefinition.m_Duration - m_AttackIntroDuration, target.GetName(), false);
			StepAimIKWeighting(delta_time, target);
		}

		// snap rotation back to the target while shooting if it drifted too far
		if (m_CurrentSpecificActionType == SpecificActionType.Shoot && (actionProgress > m_AttackIntroDuration || m_PreviousSpecificActionType == SpecificActionType.Shoot))
		{
			if (Mathf.Abs(GetAngleToTarget(target)) > 35f) {
				Debug.Log("did shoog angle fix");
				transform.forward = GetGridAlignedVectorToTarget(target.GetLocation());
				m_DestRotation = transform.rotation;
				m_ActorPlayable.SetAimBlend(MathN.GetBlendedWeights(AttackAnimData.GetNormalizedAngleInput(GetAngleToTarget(target))));
				m_ActorPlayable.SnapAimBlend();
				m_ActorPlayable.UpdateTime(0.1f);
				ReplayMove.AddReplayMove(GetName(), 0f, transform.position, transform.rotation, false, " gun execute rot fix");
				ReplayGunAimTrack.AddReplayGunAimTrack(GetName(), m_CurrentAction.m_Duration - m_CurrentAction.m_Progress, target.GetName(), true);
			}
			
		}

		// Fires once for the player, on the frame that passes 0.05 seconds after the first
		// execution point. For example, with an execution point of 1.0, the previous time 1.04 and
		// current time 1.06 cross it.
		if (this is PlayerActor && processing < 0.05 && progProcessing >= 0.05) {
			ReplayHandler.Instance.AddCameraMarker(GetName(), target.GetName(), GetLocation(), target.GetLocation(), true);
		}

		// do step movement during melee attacks
		if (attackAction.m_HasExecuted && m_PlayAttackAnimation)
		{
			if (m_CurrentSpecificActionType == SpecificActionType.Push)
			{
				// The push slide lasts the hex distance times the step duration. For example, 2
				// hexes at 0.25 seconds per step gives 0.5 seconds. Lerp clamps t, so the actor
				// stays at the end once it arrives.
				float distanceToNext = HexHelper.Distance(m_StartLocation, attackAction.m_AttackerMoveLocation) * m_CurrentActionDefinition.m_ActionStepDuration;
				float prevT = processing / distanceToNext;
				float actionT = progProcessing / distanceToNext;
				transform.position = Vector3.Lerp(m_StartPosition, m_EndPosition, actionT);
				// When the slide finishes, the decay clip matching the melee facing angle replaces
				// the intro, and sustain looping is turned off.
				if (prevT < 1f && actionT >= 1f)
				{
					AttackAnimData.AttackClipSet loopClip = m_AttackAnimData.GetClipByAngleBest(m_AttackAnimData.m_DecayClipSet, AttackAnimData.AngleType.TargetFacing, m_MeleeFacingAngle);
					m_ActorPlayable.UpdateWithSingleClip(loopClip.m_Clip, 0f, null);
					m_LoopSustain = false;
				}
			}
			if (m_CurrentSpecificActionType == SpecificActionType.JudoThrow)
			{
				Vector3 targetPosition = target.transform.position;
				// Judo moves and turns the attacker across the length of the execute clip.
				float actionT = progProcessing / m_ExecuteClipDuration;
				transform.position = Vector3.Lerp(m_StartPosition, m_EndPosition, actionT);
				transform.rotation = Quaternion.Lerp(m_StartRotation, m_DestRotation, actionT);
			}
			if (m_CurrentSpecificActionType == SpecificActionType.Strike)
			{
				// A strike slides the attacker only after it has hit, and only when a move hex was
				// given.
				float actionT = progProcessing / m_ExecuteClipDuration;
				if (m_AttackHit) {
					if (attackAction.m_AttackerMoveLocation.X != -1)
					{
						transform.position = Vector3.Lerp(m_StartPosition, m_EndPosition, actionT);
					}
				}
			}
		}
		if (m_FirstStepFrameUpdate) {
			m_MeleeCapsule.transform.position = new Vector3(this.transform.position.x, Mathf.Max(this.transform.position.y, target.GetGridPosition().y), this.transform.position.z);
			m_MeleeCapsule.transform.right = GetVectorToTarget(target.GetLocation());
		}
		// The look-ahead of two frames makes the kill land before the action ends, even if the
		// final frame overshoots m_Duration. Like the other triggers it fires on one frame only.
		if ((prevProgress + (delta_time * 2f)) < m_CurrentAction.m_Duration && (m_CurrentAction.m_Progress + (delta_time * 2f)) >= m_CurrentAction.m_Duration) {
			// Only Strike, Push and JudoThrow kill the target here. Shots and the other attack
			// types are not handled by this trigger.
			if (m_CurrentSpecificActionType == SpecificActionType.Strike) {
				target.ReceiveDeath(this, null);
			} else if (m_CurrentSpecificActionType == SpecificActionType.Push) {
				target.ReceiveDeath(this, null);
			} else if (m_CurrentSpecificActionType == SpecificActionType.JudoThrow) {
				target.ReceiveDeath(this, null);
			}
		}
		// Unarmed melee actions add the no-hand override on the frame where the remaining time
		// first drops to s_PathWeight or below. For example, with a duration of 2 and a weight of
		// 0.2, it fires when the remaining time crosses 0.2.
		if (IsActionMelee(m_CurrentSpecificActionType) && !HasWeapon() && attackAction.m_Duration - prevProgress > s_PathWeight && attackAction.m_Duration - actionProgress <= s_PathWeight)
		{
			m_ActorPlayable.AddMidstreamOverride(m_ActorDefinition.m_DefaultNoHandAdditive, s_PathWeight);
		}
		// Unarmed parries do the same at a fixed 0.1 seconds before the end.
		if (m_CurrentSpecificActionType == SpecificActionType.Parry && !HasWeapon() && attackAction.m_Duration - prevProgress > 0.1f && attackAction.m_Duration - actionProgress <= 0.1f)
		{
			m_ActorPlayable.AddMidstreamOverride(m_ActorDefinition.m_DefaultNoHandAdditive, 0.1f);
		}
	}
}
