/*
 * Controls enemy spawning for a level and tracks the live squad of CompActors. Spawners register
 * themselves into start, backup and trigger lists. Start spawners fire once in a batch by group,
 * trigger spawners fire per group on a parsed trigger string, and backup spawners fire one at a
 * time on a timer driven from outside through UpdateSpawnTimer. The current SpawnPhase sets the
 * spawn interval, caps and distance band, and it advances on the first alert, on a kill count, on
 * game time or on an explicit trigger. The actor list also answers AI queries about how many squad
 * members are shooting, attacking or interacting, and ActorDied can end the level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SquadHandler : MonoBehaviour
{
    private static SquadHandler instance;
    /// <summary>
    /// Awake assigns the real instance. If it is read earlier, the scene is searched, and a
    /// handler is added on a new GameObject when none exists.
    /// </summary>
    public static SquadHandler Instance {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SquadHandler>();
                if (instance == null)
                    instance = new GameObject("SquadHandler").AddComponent<SquadHandler>();
            }

            return instance;
        }
    }
    
    /// <summary>
    /// CellTrigger has no branch of its own here; a phase in that mode moves on only through
    /// TriggerSpawnPhase.
    /// </summary>
    public enum PhaseAdvanceMode { FirstShotOrAlert, NumEnemiesKilled, GameTime, CellTrigger }

    [SerializeField]
    [Tooltip("Float remainder is the % chance that it is rounded up when actor queries whether to interact")]
    private float m_MaxInteractingActors = 3.1f;

    [SerializeField] private List<StartGroupSpawn> m_StartGroupSpawnList = new List<StartGroupSpawn>();
    [System.Serializable] private class StartGroupSpawn
    {
        public int m_NumSpawn;
        public string m_GroupName = "defualt";
    }

    /// <summary>
    /// Indexed by m_SpawnPhase. Once m_SpawnPhase reaches Count, timed spawning and phase advance
    /// stop.
    /// </summary>
    [SerializeField] private List<SpawnPhase> m_SpawnPhaseList = new List<SpawnPhase>();

    [System.Serializable]
    private class SpawnPhase
    {
        [Header("Phase Advance")]
        [SerializeField] public PhaseAdvanceMode m_PhaseAdvanceMode;
        [SerializeField] public float m_PhaseAdvanceTimerDuration;
        [SerializeField] public int m_PhaseAdvanceKillNum;

        [Header("Caps")]
        [SerializeField] public int m_MaxAlive;
        [SerializeField] public int m_MaxSpawnThisPhase;

        [Header("Spawn Values")]
        [SerializeField] public float m_SpawnIntervalSeconds;
        [SerializeField] public int m_SpawnDistMin;
        [SerializeField] public int m_SpawnDistMax;
    }

    private int m_SpawnPhase;
    
    /// <summary>
    /// Grows on every backup spawn and never resets on phase change, so backup name suffixes stay
    /// distinct across phases.
    /// </summary>
    private int m_MasterSpawnCount;

    private float m_PhaseTimer;
    private float m_SpawnTimer;
    private int m_NumPhaseEnemiesKilled;
    private int m_NumPhaseEnemiesSpawned;

    private string m_EndLevelOnDeath; //if we register one, when that dies, we end the level.
    private string m_EndLevelOnDeathAndClear; //if we register one, when that dies, we end the level when everyone else is clear
    /// <summary>
    /// Set once the end-and-clear actor dies. From then on UpdateSpawnTimer spawns nothing, and the
    /// level proceeds when the actor list empties.
    /// </summary>
    private bool m_WaitingForClear;

    /// <summary>
    /// Live squad. It is added to by RegisterActor, reordered by GetSortedActorIndex and pruned by
    /// ActorDied.
    /// </summary>
    private List<CompActor> m_CompActorList = new List<CompActor>();

    private List<ActorSpawner> m_BackupSpawnerList = new List<ActorSpawner>();
    private List<ActorSpawner> m_StartSpawnerList = new List<ActorSpawner>();
    private List<ActorSpawner> m_TriggerSpawnerList = new List<ActorSpawner>();

    /// <summary>
    /// Trigger groups that have already fired, so each group spawns at most once, and this list is
    /// saved and loaded.
    /// </summary>
    private List<string> m_SpawnedGroups = new List<string>();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if(m_SpawnPhaseList.Count == 0)
        {
            Debug.Log("No spawn phases set in SquadHandler on _Game.");
        }
    }

    public void UpdateSpawnTimer(float delta_time)
    {
        // Past the last phase, nothing is spawned and no phase advances.
        if (m_SpawnPhase >= m_SpawnPhaseList.Count)
            return;

        if (m_WaitingForClear)
            return;

        m_SpawnTimer += delta_time;

        // At most one spawn attempt per call. Example: with a 5 s interval, a timer of 4.2 plus a
        // 1.0 delta gives 5.2, which spawns and leaves 0.2 carried over.
        if (m_SpawnTimer >= GetCurrentSpawnPhase().m_SpawnIntervalSeconds)
        {
            m_SpawnTimer -= GetCurrentSpawnPhase().m_SpawnIntervalSeconds;

            SpawnActors();
        }

        // The phase timer counts only in GameTime mode. m_SpawnTimer is not reset when the phase
        // advances.
        if(GetCurrentSpawnPhase().m_PhaseAdvanceMode == PhaseAdvanceMode.GameTime)
        {
            m_PhaseTimer += delta_time;

            if (m_PhaseTimer >= GetCurrentSpawnPhase().m_PhaseAdvanceTimerDuration)
            {
                AdvancePhase();
            }
        }
    }

    private void SpawnActors()
    {
        var curr_phase = GetCurrentSpawnPhase();

        // Both caps are checked before any spawner is tried: the live squad size against
        // m_MaxAlive, and this phase's spawns against m_MaxSpawnThisPhase.
        if (m_CompActorList.Count >= curr_phase.m_MaxAlive)
            return;

        if (m_NumPhaseEnemiesSpawned >= curr_phase.m_MaxSpawnThisPhase)
            return;

        // Shuffled so that the first eligible spawner found is a random one.
        m_BackupSpawnerList.Shuffle();

        for(int i = 0; i < m_BackupSpawnerList.Count; i++)
        {
            var spawner = m_BackupSpawnerList[i];

            if(spawner.CanSpawnInPhase(m_SpawnPhase))
            {
                if (spawner.CanSpawn())
                {
                    int dist = HexHelper.Distance(spawner.GetLocation(), PlayerActor.Instance.GetLocation());

                    // Hex distance to the player must lie within the phase's band, inclusive at
                    // both ends.
                    if (dist >= curr_phase.m_SpawnDistMin && dist <= curr_phase.m_SpawnDistMax)
                    {
                        // Example: the fourth backup spawn of the level passes " backup 3".
                        string additional_name = " backup " + m_MasterSpawnCount;

                        if (spawner.Spawn(additional_name))
                        {
                            Debug.Log("Spawning a backup actor at " + spawner.GetLocation());
                            m_NumPhaseEnemiesSpawned++;
                            m_MasterSpawnCount++;
                            // Only one actor per call; the other spawners are left for later
                            // intervals.
                            return;
                        }
                    }
                }
            }
        }
    }

    public void SpawnAllStartSpawners()
    {
        m_StartSpawnerList.Shuffle();

        if (m_StartGroupSpawnList.Count == 0)
            Debug.Log("No Start Group Spawns defined.");

        foreach (var spawn_template in m_StartGroupSpawnList)
        {
            if (string.IsNullOrEmpty(spawn_template.m_GroupName))
            {
                Debug.Log("Spawn group definition has an empty name and will not spawn.");
                continue;
            }
            
            Debug.Log("Spawning " + spawn_template.m_NumSpawn + " actors from group " + spawn_template.m_GroupName);

            int count = 0;

            // Spawners that fail to spawn do not count, so a group may produce fewer than
            // m_NumSpawn actors if it has too few working spawners.
            for(int i = 0; i < m_StartSpawnerList.Count; i++)
            {
                if (count >= spawn_template.m_NumSpawn)
                    break;

                if (m_StartSpawnerList[i].GetSpawnGroup() == spawn_template.m_GroupName)
                {
                    if (m_StartSpawnerList[i].Spawn(""))
                        count++;
                }
            }

        }
    }

    public void TriggerSpawnPhase(string trigger_string)
    {
        if (trigger_string.StartsWith("_advance_phase_"))
        {
            // Example: "_advance_phase_2" leaves "2", which jumps to phase 2.
            var phase_string = trigger_string.Replace("_advance_phase_", "");

            int phase = -1000;

            if(int.TryParse(phase_string, out phase))
            {
                SetPhase(phase);
            }
            else
            {
                Debug.Log("Phase trigger" + trigger_string + " failed parsing.");
            }
        }
    }

    public void SpawnTriggerActors(string spawn_string)
    {
        // Expected form is "<group>_spawn_<count>". Example: "east_spawn_3" spawns up to 3 actors
        // from group "east".
        if (!spawn_string.Contains("_spawn_"))
            return;

        //need to parse _spawn_ from the string

        string[] split = spawn_string.Split(new string[] { "_spawn_" }, System.StringSplitOptions.None);

        string group_name = split[0];

        int spawn_count = -1;
        if(!int.TryParse(split[1], out spawn_count))
        {
            Debug.Log("Attempted parsing of a spawn number failed in string " + spawn_string);
            return; 
        }

        Debug.Log("Trigger spawning " + spawn_count + " from group " + group_name);

        // The group is recorded before any spawner is tried, so a later call for it does nothing
        // even if no actor spawned this time.
        if (m_SpawnedGroups.Contains(group_name))
            return;

        m_SpawnedGroups.Add(group_name);

        m_TriggerSpawnerList.Shuffle();

        int count = 0;
        // Only spawners that spawned count, as in SpawnAllStartSpawners. If N is 0 or less, count
        // never equals it, so every spawner in the group fires.
        foreach (var spawner in m_TriggerSpawnerList)
        {
            if (spawner.GetSpawnGroup() == group_name)
            {
                if (spawner.Spawn(""))
                    count++;
                if (count == spawn_count)
                    return;
            }
        }
    }


    public void RegisterStartSpawner(ActorSpawner value)
    {
        // A clashing name is only logged; the spawner is still registered.
        CheckUniqueSpawner(value.name);
        m_StartSpawnerList.Add(value);
    }
    public void RegisterBackupSpawner(ActorSpawner value)
    {
        CheckUniqueSpawner(value.name);
        m_BackupSpawnerList.Add(value);
    }
    public void RegisterTriggerSpawner(ActorSpawner value)
    {
        CheckUniqueSpawner(value.name);
        m_TriggerSpawnerList.Add(value);
    }

    private void CheckUniqueSpawner(string query)
    {
        // Checks the name against all three lists, so a spawner name must be unique across start,
        // backup and trigger spawners alike.
        foreach (var spawner in m_StartSpawnerList)
        {
            if (spawner.name == query)
            {
                Debug.LogError("Spawner name '" + query + "' matches an existing spawner name. Please make one unique.");
            }
        }
        foreach (var spawner in m_BackupSpawnerList)
        {
            if (spawner.name == query)
            {
                Debug.LogError("Spawner name '" + query + "' matches an existing spawner name. Please make one unique.");
            }
        }
        foreach (var spawner in m_TriggerSpawnerList)
        {
            if (spawner.name == query)
            {
                Debug.LogError("Spawner name '" + query + "' matches an existing spawner name. Please make one unique.");
            }
        }
    }

    public void RegisterActor(CompActor value)
    {
        m_CompActorList.Add(value);
    }
       
    public void RegisterEndLevelActor(string name)
    {
        m_EndLevelOnDeath = name;
    }
    public void RegisterEndLevelAndClearActor(string name)
    {
        m_EndLevelOnDeathAndClear = name;
    }

    private SpawnPhase GetCurrentSpawnPhase()
    {
        // Returns null past the last phase, so callers check ValidSpawnPhase or the phase count
        // before reading its fields.
        if (m_SpawnPhase < m_SpawnPhaseList.Count)
            return m_SpawnPhaseList[m_SpawnPhase];
        else
            return null;
    }

    public int NumInteractingActors()
    {
        int ret = 0;

        for (int i = 0; i < m_CompActorList.Count; i++)
        {
            // Counts through each actor's IsInteractingWithPlayer. Like the other queries below,
            // it walks the list in its current order.
            if (m_CompActorList[i].IsInteractingWithPlayer())
                ret++;
        }

        return ret;
    }

    public List<CompActor> GetInteractingActors()
    {
        var ret = new List<CompActor>();

        for (int i = 0; i < m_CompActorList.Count; i++)
        {
            if (m_CompActorList[i].IsInteractingWithPlayer())
                ret.Add(m_CompActorList[i]);
        }

        return ret;
    }

    public bool ActorInDanger()
    {
        for (int i = 0; i < m_CompActorList.Count; i++)
        {
            var actor = m_CompActorList[i];

            if (actor.IsInteractingWithPlayer() && actor.InSquadDanger())
                return true;
        }

        return false;
    }

    public int NumShootingActors(Actor requester)
    {
        int ret = 0;

        for (int i = 0; i < m_CompActorList.Count; i++)
        {
            var actor = m_CompActorList[i];

            // The requester is left out so that an actor asking about the others does not count
            // itself.
            if (actor == requester)
                continue;

            if (actor.IsShooting())
                ret++;
        }

        return ret;
    }

    public int NumAttackingActors(Actor requester)
    {
        int ret = 0;

        for (int i = 0; i < m_CompActorList.Count; i++)
        {
            var actor = m_CompActorList[i];

            if (actor == requester)
                continue;

            if (actor.IsAttacking())
                ret++;
        }

        return ret;
    }

    public int NumMeleeAttackingActors(Actor requester)
    {
        int ret = 0;

        for (int i = 0; i < m_CompActorList.Count; i++)
        {
            var actor = m_CompActorList[i];

            if (actor == requester)
                continue;

            if (actor.IsMeleeAttacking())
                ret++;
        }

        return ret;
    }

    public int GetSortedActorIndex(CompActor query)
    {
        var player = PlayerActor.Instance;
        // Reorders the shared actor list itself by hex distance to the player, nearest first;
        // OrderBy keeps ties in their previous order. Returns -1 when query is not registered.
        m_CompActorList = m_CompActorList.OrderBy(x => HexHelper.Distance(x.GetLocation(), player.GetLocation())).ToList();

        return m_CompActorList.IndexOf(query);
    }

    public void ActorDied(CompActor value)
    {
        // Removes entries by name rather than by reference, so every actor sharing the dead
        // actor's name leaves the list.
        for (int i = m_CompActorList.Count - 1; i >= 0; i--)
        {
            if (m_CompActorList[i].GetName() == value.GetName())
            {
                m_CompActorList.RemoveAt(i);
            }
        }

        // Kills count toward a phase only while that phase is in NumEnemiesKilled mode.
        if(ValidSpawnPhase() && GetCurrentSpawnPhase().m_PhaseAdvanceMode == PhaseAdvanceMode.NumEnemiesKilled)
        {
            m_NumPhaseEnemiesKilled++;
            if (m_NumPhaseEnemiesKilled >= GetCurrentSpawnPhase().m_PhaseAdvanceKillNum)
            {
                AdvancePhase();
            }
        }

        if (value.GetName() == m_EndLevelOnDeath)
        {
            ReplayHandler.Instance.ExtraDelay = 1.5;
            LevelHandler.Instance.DelayProceed();
        }

        if (value.GetName() == m_EndLevelOnDeathAndClear)
            m_WaitingForClear = true;

        // If the end-and-clear actor is the last one alive, the wait flag is set and the level
        // proceeds within the same call.
        if (m_WaitingForClear && m_CompActorList.Count == 0)
        {
            ReplayHandler.Instance.ExtraDelay = 1.5;
            LevelHandler.Instance.DelayProceed();
        }

            
    }

    public void CheckAlertAdvancePhase()
    {
        if (ValidSpawnPhase() && GetCurrentSpawnPhase().m_PhaseAdvanceMode == PhaseAdvanceMode.FirstShotOrAlert)
            AdvancePhase();    
    }

    private bool ValidSpawnPhase()
    {
        return m_SpawnPhase < m_SpawnPhaseList.Count;
    }

    private void SetPhase(int phase)
    {
        // Only forward jumps take effect. A phase at or past the list count stops timed spawning
        // from then on.
        if (phase <= m_SpawnPhase)
            return;

        m_SpawnPhase = phase;
        m_PhaseTimer = 0;
        m_NumPhaseEnemiesKilled = 0;
        m_NumPhaseEnemiesSpawned = 0;
        Debug.Log("Spawn phase was hard set to " + phase );
    }
    private void AdvancePhase()
    {
        // No bounds check; callers reach this only while ValidSpawnPhase holds.
        m_SpawnPhase++;
        m_PhaseTimer = 0;
        m_NumPhaseEnemiesKilled = 0;
        m_NumPhaseEnemiesSpawned = 0;
        Debug.Log("Backup spawn phased has advanced to phase " + m_SpawnPhase);
    }

    public float GetMaxInteractingActors()
    {
        // Returns the raw value, fraction included; rounding is left to the caller.
        return m_MaxInteractingActors;
    }

    public SaveSpawnValues GetSaveSpawnValues()
    {
        // m_SpawnedGroups is assigned as the same list instance, not a copy. Registered spawners,
        // actors, end-level names and m_WaitingForClear are not part of the snapshot.
        return new SaveSpawnValues()
        {
            m_SpawnTimer = m_SpawnTimer,
            m_SpawnPhase = m_SpawnPhase,
            m_MasterSpawnCount = m_MasterSpawnCount,
            m_PhaseTimer = m_PhaseTimer,
            m_NumPhaseEnemiesKilled = m_NumPhaseEnemiesKilled,
            m_NumPhaseEnemiesSpawned = m_NumPhaseEnemiesSpawned,
            m_SpawnedGroups = m_SpawnedGroups
        };
    }

    /// <summary>
    /// Restores the counters and timers as saved. The loaded group list becomes the live one, so
    /// trigger groups that already fired stay blocked.
    /// </summary>
    public void LoadSaveSpawnValues(SaveSpawnValues ssv)
    {
        this.m_SpawnTimer = ssv.m_SpawnTimer;
        this.m_SpawnPhase = ssv.m_SpawnPhase;
        this.m_MasterSpawnCount = ssv.m_MasterSpawnCount;
        this.m_PhaseTimer = ssv.m_PhaseTimer;
        this.m_NumPhaseEnemiesKilled = ssv.m_NumPhaseEnemiesKilled;
        this.m_NumPhaseEnemiesSpawned = ssv.m_NumPhaseEnemiesSpawned;
        this.m_SpawnedGroups = ssv.m_SpawnedGroups;
    }
}
