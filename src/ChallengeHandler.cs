/*
 * Runs a list of challenges that advance on game events: player actions, enemy kills, enemy hits
 * and camera moves. On Start it subscribes to the timeline and camera singletons, numbers the
 * challenges, and starts as many as m_MaxActiveChallengeCount allows. Each event is turned into a
 * predicate and tested against every active challenge. A matching reset event zeroes that
 * challenge, and otherwise a matching progress event adds one. Finishing a challenge frees a slot
 * and pulls in the next eligible one in list order. Timed challenges reset when their window runs
 * out.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A marker attribute with no members, applied to m_DependentChallengeIdList.
/// </summary>
public class ChallengeIdAttribute : PropertyAttribute
{
}

public class ChallengeHandler : MonoBehaviour
{
    /// <summary>
    /// Unity stores enum fields as integers, so reordering these members changes the meaning of
    /// challenge events that are already serialized.
    /// </summary>
    public enum ChallengeEventType
    {
        ActionPerformed,
        EnemyKilled,
        EnemyHit,
        CameraMoved,
    }

    /// <summary>
    /// Authored challenge data. Progress is counted in events, and m_CompleteAmount is the number
    /// of matching progress events needed.
    /// </summary>
    [System.Serializable]
    public class Challenge
    {
        public string m_Id;
        public string m_Title;
        public string m_Description;
        public int m_CompleteAmount;

        public ChallengeEvent[] m_ProgressEventList;
        public ChallengeEvent[] m_ResetEventList;
        public float m_ResetTime;

        /// <summary>
        /// A challenge may start only after every id listed here has a state that is marked
        /// completed.
        /// </summary>
        [ChallengeId]
        public string[] m_DependentChallengeIdList;

        /// <summary>
        /// Not serialized. Start fills this and m_NumChallenges from the array position before any
        /// challenge is shown, because the display reads both.
        /// </summary>
        [System.NonSerialized]
        public int m_Index;

        [System.NonSerialized]
        public int m_NumChallenges;
    }

    [System.Serializable]
    public class ChallengeEvent
    {
        public ChallengeEventType m_EventType;
        public Actor.SpecificActionType m_SpecificActionType;
        public WeaponData m_Weapon;
    }

    /// <summary>
    /// Runtime progress for a challenge that has started. It stays in the map after completion,
    /// which is what stops a challenge from running twice and what lets dependents see it finished.
    /// </summary>
    private class ChallengeState
    {
        public Challenge m_Challenge;
        public int m_Progress;
        public bool m_Completed;

        /// <summary>
        /// Timeline time at start or at the last reset, used to measure the reset window.
        /// </summary>
        public double m_StartTime;
    }

    /// <summary>
    /// Tests a single ChallengeEvent against the event currently being handled.
    /// </summary>
    public delegate bool ProcessEventListDelegate(ChallengeEvent _event_list);

    /// <summary>
    /// Caps how many uncompleted challenges run at once.
    /// </summary>
    [SerializeField]
    private int m_MaxActiveChallengeCount = 2;

    [SerializeField]
    private Challenge[] m_ChallengeList;

    [SerializeField]
    private ChallengeDisplay m_ChallengeDisplay;

    private TimelineHandler m_TimelineHandler;

    private CameraHandler m_CameraHandler;

    private Dictionary<string, ChallengeState> m_ChallengeStateMap = new Dictionary<string, ChallengeState>();

    /// <summary>
    /// TimelineHandler.Instance and CameraHandler.Instance must already exist here, or subscribing
    /// throws.
    /// </summary>
    void Start()
    {
        m_TimelineHandler = TimelineHandler.Instance;
        m_TimelineHandler.m_OnTimeUpdate += OnTimeUpdate;
        m_TimelineHandler.m_OnActionExecuted += OnActionExecuted;
        m_TimelineHandler.m_OnPlayerActorAttackHit += OnPlayerAttackHit;
        m_TimelineHandler.m_OnActorDeath += OnActorDeath;

        m_CameraHandler = CameraHandler.Instance;
        m_CameraHandler.m_OnCameraMoved += OnCameraMoved;

        // Indices are assigned before RefreshChallenges, because StartChallenge hands the
        // challenge to the display, which prints m_Index and m_NumChallenges.
        for (int i = 0, count = m_ChallengeList.Length; i < count; ++i)
        {
            Challenge challenge = m_ChallengeList[i];
            challenge.m_Index = i;
            challenge.m_NumChallenges = count;
        }

        RefreshChallenges();
    }

    /// <summary>
    /// The null checks cover the case where Start never ran, which leaves both references unset.
    /// </summary>
    private void OnDestroy()
    {
        if (m_TimelineHandler != null)
        {
            m_TimelineHandler.m_OnTimeUpdate -= OnTimeUpdate;
            m_TimelineHandler.m_OnActionExecuted -= OnActionExecuted;
            m_TimelineHandler.m_OnPlayerActorAttackHit -= OnPlayerAttackHit;
            m_TimelineHandler.m_OnActorDeath -= OnActorDeath;
        }

        if (m_CameraHandler != null)
        {
            m_CameraHandler.m_OnCameraMoved -= OnCameraMoved;
        }
    }

    private void StartChallenge(Challenge _challenge)
    {
        ChallengeState state = new ChallengeState();
        state.m_Challenge = _challenge;
        state.m_Progress = 0;
        state.m_Completed = false;
        state.m_StartTime = m_TimelineHandler.GetTime();

        // Ids must be unique across m_ChallengeList: two unstarted entries with the same id could
        // both be picked in one refresh, and the second Add would throw.
        m_ChallengeStateMap.Add(_challenge.m_Id, state);

        m_ChallengeDisplay.OnChallengeStarted(_challenge);
    }

    private void AddProgressToChallenge(ChallengeState _state, int _amount)
    {
        _state.m_Progress += _amount;

        int completion_amount = _state.m_Challenge.m_CompleteAmount;

        m_ChallengeDisplay.OnChallengeProgress(_state.m_Challenge, _state.m_Progress, completion_amount);

        // Completion is decided on the raw progress value, and a completed state drops out of
        // GetActiveChallenges. The refresh can then fill the freed slot.
        if (_state.m_Progress >= _state.m_Challenge.m_CompleteAmount)
        {
            _state.m_Completed = true;
            RefreshChallenges();
        }
    }

    /// <summary>
    /// The timer restarts along with the count. Sending progress 0 keeps the display row, unless
    /// the target is zero or less.
    /// </summary>
    private void ResetChallenge(ChallengeState _state)
    {
        _state.m_Progress = 0;
        _state.m_StartTime = m_TimelineHandler.GetTime();
        m_ChallengeDisplay.OnChallengeProgress(_state.m_Challenge, _state.m_Progress, _state.m_Challenge.m_CompleteAmount);
    }

    private void RefreshChallenges()
    {
        foreach (Challenge challenge in FindChallengesToStart())
        {
            StartChallenge(challenge);
        }
    }

    /// <summary>
    /// Scans the challenge list in order and takes the first eligible entries up to the free slot
    /// count. For example, with a cap of 2 and one challenge active, only the first startable entry
    /// is returned.
    /// </summary>
    private List<Challenge> FindChallengesToStart()
    {
        List<Challenge> challenge_list = new List<Challenge>();

        int active_count = GetActiveChallenges().Count;

        if (active_count < m_MaxActiveChallengeCount)
        {
            int remaining_count = m_MaxActiveChallengeCount - active_count;

            // Candidates are collected before any of them start. Because a newly started challenge
            // is not completed, it cannot satisfy another candidate's dependency within the same
            // pass.
            for (int i = 0, count = m_ChallengeList.Length; i < count && challenge_list.Count < remaining_count; ++i)
            {
                Challenge challenge = m_ChallengeList[i];
                if (CanChallengeStart(challenge))
                {
                    challenge_list.Add(challenge);
                }
            }
        }

        return challenge_list;
    }

    /// <summary>
    /// Builds a new list instead of iterating the map directly. This lets callers start challenges,
    /// which adds map entries, while they loop over the result.
    /// </summary>
    private List<ChallengeState> GetActiveChallenges()
    {
        List<ChallengeState> state_list = new List<ChallengeState>();

        foreach (var pair in m_ChallengeStateMap)
        {
            ChallengeState state = pair.Value;
            if (state.m_Completed == false)
            {
                state_list.Add(state);
            }
        }

        return state_list;
    }

    private bool CanChallengeStart(Challenge _challenge)
    {
        // A challenge that already has a state, whether active or completed, is never started
        // again.
        if (LookUpChallengeStateForId(_challenge.m_Id) != null)
        {
            return false;
        }

        string[] dependent_list = _challenge.m_DependentChallengeIdList;
        // An empty dependency list skips the loop, so the challenge can start at once.
        for (int i = 0, count = dependent_list.Length; i < count; ++i)
        {
            string dependent_id = dependent_list[i];
            ChallengeState dependent_state = LookUpChallengeStateForId(dependent_id);
            if (dependent_state == null || dependent_state.m_Completed == false)
            {
                return false;
            }
        }

        return true;
    }

    private ChallengeState LookUpChallengeStateForId(string _id)
    {
        ChallengeState state;
        m_ChallengeStateMap.TryGetValue(_id, out state);
        return state;
    }

    /// <summary>
    /// Called on each timeline time update. It enforces reset windows and pushes the remaining time
    /// to the display.
    /// </summary>
    private void OnTimeUpdate()
    {
        foreach (ChallengeState state in GetActiveChallenges())
        {
            Challenge challenge = state.m_Challenge;

            if (challenge.m_ResetTime > 0.0f)
            {
                double now = m_TimelineHandler.GetTime();
                double duration = now - state.m_StartTime;

                // Example: with a reset time of 30, a start time of 10 and now at 45, elapsed is
                // 35, so the challenge resets and its start time becomes 45.
                if (duration >= challenge.m_ResetTime)
                {
                    ResetChallenge(state);
                }

                // Elapsed time is recomputed because a reset just moved m_StartTime. In the
                // example above the display then shows 30 seconds left, not a negative value
                // clamped to 0.
                duration = now - state.m_StartTime;
                float time_remaining = Mathf.Max(challenge.m_ResetTime - (float)duration, 0.0f);
                m_ChallengeDisplay.UpdateChallengeTime(challenge, time_remaining);
            }
        }
    }

    /// <summary>
    /// Only the player's actions count. The weapon is read from the actor when the callback fires.
    /// </summary>
    private void OnActionExecuted(Actor _actor, Actor.SpecificActionType _action_type, Action _action)
    {
        if (_actor is PlayerActor)
        {
            Weapon weapon = _actor.GetWeapon();

            ProcessEvent(
                delegate (ChallengeEvent _event)
                {
                    if (_event.m_EventType == ChallengeEventType.ActionPerformed && _event.m_SpecificActionType == _action_type)
                    {
                        // Shooting, throwing a gun and picking up a weapon also need the event's
                        // weapon to match. Every other action type matches on the action type
                        // alone.
                        switch (_event.m_SpecificActionType)
                        {
                            case Actor.SpecificActionType.Shoot:
                            case Actor.SpecificActionType.ThrowGun:
                            case Actor.SpecificActionType.PickupWeapon:

                                if (CompareWeapon(_event.m_Weapon, weapon))
                                {
                                    return true;
                                }
                                break;

                            default:
                                return true;
                        }
                    }

                    return false;
                }
            );
        }
    }

    /// <summary>
    /// Only deaths of actors that are not the player count as EnemyKilled. The weapon is the one
    /// passed with the death.
    /// </summary>
    private void OnActorDeath(Actor _actor, Weapon _weapon)
    {
        if ((_actor is PlayerActor) == false)
        {
            ProcessEvent(
                delegate (ChallengeEvent _event)
                {
                    return _event.m_EventType == ChallengeEventType.EnemyKilled && CompareWeapon(_event.m_Weapon, _weapon);
                }
            );
        }
    }

    /// <summary>
    /// Every hit reported through this callback is tested against EnemyHit events, with the weapon
    /// filter applied.
    /// </summary>
    private void OnPlayerAttackHit(Weapon _weapon)
    {
        ProcessEvent(
            delegate (ChallengeEvent _event)
            {
                return _event.m_EventType == ChallengeEventType.EnemyHit && CompareWeapon(_event.m_Weapon, _weapon);
            }
        );
    }

    /// <summary>
    /// The predicate is run against every active challenge. A matching reset event takes priority,
    /// and when one matches, progress events are not checked for that challenge.
    /// </summary>
    private void ProcessEvent(ProcessEventListDelegate _delegate)
    {
        foreach (ChallengeState state in GetActiveChallenges())
        {
            bool reset = false;
            Challenge challenge = state.m_Challenge;

            foreach (ChallengeEvent _event in challenge.m_ResetEventList)
            {
                if (_delegate(_event))
                {
                    reset = true;
                    break;
                }
            }

            if (reset)
            {
                ResetChallenge(state);
            }
            else
            {
                bool advance = false;

                // One handled event advances a challenge by at most one, however many of its
                // progress events match.
                foreach (ChallengeEvent _event in challenge.m_ProgressEventList)
                {
                    if (_delegate(_event))
                    {
                        advance = true;
                        break;
                    }
                }

                if (advance)
                {
                    // This can complete the challenge and start new ones. Those new challenges are
                    // not in the list being iterated, so they do not receive the current event.
                    AddProgressToChallenge(state, 1);
                }
            }
        }
    }

    /// <summary>
    /// A null weapon asset means any weapon, including none. Otherwise a weapon must be held and
    /// its m_Name must equal the asset's name exactly. For example, an asset named "Pistol" matches
    /// only a weapon whose m_Name is "Pistol".
    /// </summary>
    private bool CompareWeapon(WeaponData _weapon_data, Weapon _weapon)
    {
        if (_weapon_data != null)
        {
            if (_weapon == null || string.Equals(_weapon_data.name, _weapon.m_Name) == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Every CameraMoved event matches, with no further filter.
    /// </summary>
    private void OnCameraMoved()
    {
        ProcessEvent(
            delegate (ChallengeEvent _event)
            {
                return _event.m_EventType == ChallengeEventType.CameraMoved;
            }
        );
    }
}
