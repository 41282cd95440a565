/*
 * Runs a computer-controlled enemy actor, from spawning it out of an actor definition (new, with a
 * random prefab, or restored from a save) to picking what it does each time an action ends or is
 * cut short. Initialize registers the actor with the shared SquadHandler and builds its patrol hex
 * list, then one frame later calls ChooseNewAction. ChooseNewAction is the decision tree: a queued
 * action or action definition comes first, an unalerted actor waits or patrols, and an alerted
 * actor that interacts with the player retreats, closes in, takes cover, circles or attacks. Alert
 * state comes from sight checks on each move or wait step, from noise or from direct interaction,
 * and each chosen move goes through DoCompMove. The queue fields m_NextAction and
 * m_NextActionDefName, along with m_Alert, m_InteractingWithPlayer and m_JustSpawned, carry state
 * between these calls.
 */
using UnityEngine;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// An enemy actor whose actions are chosen by ChooseNewAction instead of input. Spawn sets the
/// definition, patrol and alert fields before Initialize runs, because Initialize reads them.
/// </summary>
public class CompActor : Actor
{
    [Header("Computer Actor")]
    [SerializeField]
    private string m_DisplayName;
    /// <summary>
    /// BossGeneric is tested in ChooseNewAction. It lets a boss consider retreating even when it is
    /// the only interacting actor, and it always lets a boss enter the attack flow whatever the
    /// crowding around the player.
    /// </summary>
    public enum Behavior
    {
        GoonGeneric,
        BossGeneric
    }
    
    /// <summary>
    /// False keeps the actor in DoNotAlertAction (wait or patrol). SetAlert turns it true and
    /// enables the engagement branch of ChooseNewAction.
    /// </summary>
    private bool m_Alert;
    [Tooltip ("-1: stand still, 0: patrol this room, 1+: patrol this many rooms")]
    protected int m_PatrolMode = -1;
    private SquadHandler m_SquadHandler;

    /// <summary>
    /// Name of a queued action definition. When set on its own, ChooseNewAction applies it through
    /// ApplyNewAction; when set together with m_NextAction, it is the definition looked up for
    /// DoAction. ChooseNewAction clears both once it uses them.
    /// </summary>
    private string m_NextActionDefName;
    /// <summary>
    /// A fully built queued action, such as the stun wait built in ReceiveStun. It is only run when
    /// its m_Name is non-empty.
    /// </summary>
    private Action m_NextAction;
    /// <summary>
    /// Rebuilt on each call to UpdateAttackActionWeights as attack definition to integer weight,
    /// then read by GetWeightedActionDefinition.
    /// </summary>
    private Dictionary<ActionDefinition, int> m_WeightedActionMap;

    /// <summary>
    /// This class only ever sets this to true, through UpdateInteractingWithPlayer,
    /// SetInteractingWithPlayerTrue or ReceiveInteraction. Once an actor starts interacting, it
    /// keeps taking the interaction branch.
    /// </summary>
    private bool m_InteractingWithPlayer;
    /// <summary>
    /// Set by ReceiveInteraction. When the actor is beyond its outer engage range, this makes it
    /// move in near the player instead of taking cover or waiting.
    /// </summary>
    private bool m_DirectlyAttackedByPlayer;
    private int m_CachePathDistanceToPlayer;

    /// <summary>
    /// Room the actor stood in at spawn. It is the root of the breadth-first room search for
    /// patrols, and it is saved and restored so patrols keep the same area.
    /// </summary>
    private int m_StartingRoom;
    /// <summary>
    /// Patrol target. It starts at the spawn hex so that the first GetPatrolPath call picks a real
    /// destination. It is set to (-1,-1) once the actor becomes alert or interacting, which drops
    /// the patrol target.
    /// </summary>
    private HexCoordinates m_MoveDestination;
    private List<Hex> m_HexPatrolList;
    protected int m_MaxPursueDistance;

    /// <summary>
    /// True for an actor spawned already alert. While set, IsBlockingTile reports the tile blocked,
    /// and the first alerted ChooseNewAction forces a move before clearing it.
    /// </summary>
    public bool m_JustSpawned;

    /// <summary>
    /// When true, ReceiveNoise returns at once, so noise never alerts this actor.
    /// </summary>
    private bool m_IgnoreNoise;

    /// <summary>
    /// Set when a save carried an in-progress action. DelayNewAction then skips ChooseNewAction so
    /// the restored action continues.
    /// </summary>
    private bool m_ResumingSavedAction;

    /// <summary>
    /// Creates a fresh actor in the given scene. SetLocation must run before m_StartingRoom is read
    /// (GetRoom uses the location) and before Initialize (the patrol list is built from both). The
    /// entry action is queued after Initialize, which works only because Initialize defers
    /// ChooseNewAction by a frame.
    /// </summary>
    public static CompActor Spawn(Scene scene, string actor_def_name, int patrol_mode, HexCoordinates location, Quaternion spawn_rot, string name, bool alert, bool enter_action, bool ignore_noise,
        int tether_range)
    {
        ActorDefinition actor_def = DataLoader.m_ActorDataMap[actor_def_name].GetDefinition();
        // The integer overload of Random.Range excludes the upper bound, so with three prefab
        // options the index is 0, 1 or 2. The index is stored in m_PrefabIndex.
        int prefab_index = UnityEngine.Random.Range (0, actor_def.m_PrefabOptions.Length);
        GameObject prefab = actor_def.m_PrefabOptions[prefab_index];
        // The null case is only logged. Instantiate still runs on the null prefab.
        if (prefab == null)
        {
            Debug.LogError("Prefab for actor definition " + actor_def_name + " is null");
        }
        GameObject newActorObj = Instantiate(prefab);
        SceneManager.MoveGameObjectToScene(newActorObj, scene);
        CompActor newActor = newActorObj.GetComponent<CompActor>();
        newActor.name = name;
        newActor.transform.rotation = spawn_rot;
        newActor.m_ActorDefinitionName = actor_def_name;
        newActor.m_ActorDefinition = actor_def;

        newActor.m_PatrolMode = patrol_mode;

        newActor.m_MaxPursueDistance = actor_def.m_MaxPursueDistance;

        newActor.m_PrefabIndex = prefab_index;

        newActor.SetLocation(location, true);  
        newActor.m_StartingRoom = newActor.GetRoom();
        newActor.m_Alert = alert;
        newActor.m_IgnoreNoise = ignore_noise;

        // Starting at its own hex makes GetPatrolPath see "arrived" on its first call and pick a
        // patrol destination then.
        newActor.m_MoveDestination = newActor.GetLocation();

        if (enter_action)
        {
            newActor.goonSpawn = true;
        }

        newActor.Initialize();

        if (enter_action)
        {
            // Queues the "_spawn" definition by name. The deferred ChooseNewAction finds no
            // m_NextAction and applies this definition through ApplyNewAction.
            newActor.m_NextActionDefName = "_spawn";
            newActor.PrepSpawn();

            // If the spawn hex has doors, a door replay event is logged at time 0 for this actor,
            // so replays show the spawn's doors. ExecuteInterrupt logs the matching closing event
            // when a spawn is cut short.
            Hex spawn_hex = GridRenderer.Instance.GetHexGrid().GetHex (newActor.GetLocation());
            if (spawn_hex.GetDoorProps().Count > 0)
            {
                List<HexCoordinates> door_coords = new List<HexCoordinates>();
                door_coords.Add (spawn_hex.GetCoords());
                ReplayDoor.AddReplayDoor (newActor.GetName(), 0f, door_coords, false);
            }
        }

        if (alert)
        {
            // Makes the actor block its tile and take a forced reposition on its first alerted
            // decision.
            newActor.m_JustSpawned = true;
        }

        return newActor;
    }

    /// <summary>
    /// Rebuilds an actor from save data. It always uses the first prefab option and does not move
    /// the object into a specific scene. Patrol, starting room and alert state come from the save;
    /// interacting and just-spawned state are not restored.
    /// </summary>
    public static CompActor Spawn (SaveActor sa)
    {
        ActorDefinition actor_def = DataLoader.m_ActorDataMap[sa.m_ActorDefinitionName].GetDefinition();
        GameObject prefab = actor_def.m_PrefabOptions[0];
        if (prefab == null)
        {
            Debug.LogError("Prefab for actor definition " + sa.m_ActorDefinitionName + " is null");
        }
        GameObject newActorObj = Instantiate(prefab);
        CompActor newActor = newActorObj.GetComponent<CompActor>();
        newActor.name = sa.m_Name;
        newActor.transform.rotation = sa.m_Rotation;
        newActor.m_ActorDefinitionName = actor_def.m_Name;
        newActor.m_ActorDefinition = actor_def;
        newActor.m_MaxPursueDistance = actor_def.m_MaxPursueDistance;

        newActor.m_PatrolMode = sa.m_PatrolMode;
        newActor.m_MoveDestination = sa.m_PatrolDestination;
        newActor.m_StartingRoom = sa.m_StartingRoom;
        newActor.m_Alert = sa.m_Alert;
        // A saved action means the actor was mid-action, so DelayNewAction must not replace it.
        newActor.m_ResumingSavedAction = sa.m_Action != null;

        newActor.SetLocation(sa.m_Coords, true);
        newActor.Initialize();

        return newActor;
    }

    /// <summary>
    /// Shared setup for both Spawn paths. Registering with SquadHandler comes before anything that
    /// asks the squad about counts. The patrol list is built from fields Spawn has already set.
    /// Decisions and visibility are deferred one frame, which lets Spawn finish assigning
    /// m_NextActionDefName and m_JustSpawned after Initialize returns.
    /// </summary>
    public override void Initialize()
    {
        // Adds the Wwise audio game object component with environment awareness on, so sounds from
        // this actor use environment effects.
        gameObject.AddComponent<AkGameObj>().isEnvironmentAware = true;

        m_SquadHandler = SquadHandler.Instance;
        m_SquadHandler.RegisterActor(this);

        GenerateHexPatrolList();

        base.Initialize();
        
        // The weight map is created here, so UpdateAttackActionWeights must not run before
        // Initialize.
        m_WeightedActionMap = new Dictionary<ActionDefinition, int>();
        
        SetMovePathVisibility(false);
        // Logs the starting weapon at time 0 for replays, or null when the actor is unarmed.
        ReplayWeaponChange.AddReplayWeaponChange (GetName(), 0f, HasWeapon() ? m_Weapon.GetWeaponData().name : null);

        StartCoroutine(DelayNewAction());

        StartCoroutine (DelayedInitialize());
    }

    /// <summary>
    /// Sets first visibility after a frame. It passes from_initialize true, so an actor already in
    /// view at spawn is shown without counting as newly discovered by the player.
    /// </summary>
    private IEnumerator DelayedInitialize()
    {
        yield return null;
        if (CanGetLineOfSightToPlayer (false))
        {
            ShowVisibleToPlayer (true);
        }
        else
        {
            HideVisibleToPlayer();
        }
    }

    /// <summary>
    /// Readies the "_spawn" entry. The actor is pushed back along its facing by the definition's
    /// m_SpawnOffset so the entry motion can carry it onto its hex. That pushed-back pose is then
    /// reported to the replay handler as the actor's start.
    /// </summary>
    private void PrepSpawn()
    {
        ActionDefinition action_def = GetActionDefinitionByName ("_spawn");

        // move the comp backwards before the spawn begins
        transform.position = transform.position + (-transform.forward) * action_def.m_SpawnOffset;

        // update the actor to 0 and a tad later so that the lerp can get the correct start values
        m_ActorPlayable.UpdateTime (0f);
        m_ActorPlayable.UpdateTime (0.016f);

        ReplayHandler.Instance.FixActorStart (GetName(), transform.position, transform.rotation);
    }

    private IEnumerator DelaySpawnFix()
    {
        yield return null;
        ActionDefinition action_def = GetActionDefinitionByName("_spawn");

        // move the comp backwards before the spawn begins
        transform.position = transform.position + (-transform.forward) * action_def.m_SpawnOffset;
    }

    public override void InitializeForReplay()
    {
        base.InitializeForReplay();
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// CheckForAlert runs before ChooseNewAction so an actor that has just spotted the player takes
    /// the alert branch on this same decision. SetAlert(false) queues no reaction.
    /// </summary>
    public override void CompleteAction()
    {
        base.CompleteAction();

        CheckForAlert();
        ChooseNewAction();
    }

    /// <summary>
    /// Cuts the current action short, then immediately chooses the next one. A spawn with a
    /// positive m_SpawnOffset closes the spawn hex's doors and logs that for replay before the base
    /// interrupt runs.
    /// </summary>
    public override void ExecuteInterrupt()
    {
        // if the actor is spawning in incompletely, spawn owns the door!
        if (m_CurrentActionDefinition.m_SpawnOffset > 0f)
        {
            GridRenderer.Instance.GetHexGrid().GetHexObject (GetLocation()).CloseDoors();
            List<HexCoordinates> door_coords = new List<HexCoordinates>();
            door_coords.Add (GetLocation());
            ReplayDoor.AddReplayDoor (GetName(), 0f, door_coords, true);
        }

        base.ExecuteInterrupt();
        HideMovePath();

        // precaution to make sure an actor interrupted in a queued move logs the correct destination
        if (m_NextAction == null || string.IsNullOrEmpty(m_NextAction.m_Name))
        {
            SetLocation (m_InterruptReturn, true);
        }
        else if (string.IsNullOrEmpty(m_NextActionDefName))
        {
            SetLocation (m_InterruptReturn, true);
        }
        
        ChooseNewAction();
    }

    /// <summary>
    /// Mirrors the first branch of ChooseNewAction. An action that is queued only as a definition
    /// name does not count here.
    /// </summary>
    protected override bool HasPostInterruptActionCued()
    {
        return (m_NextAction != null && m_NextActionDefName != null);
    }

    /// <summary>
    /// An interacting actor whose move is interrupted queues "_alert_wait", which ChooseNewAction
    /// then applies as its next action.
    /// </summary>
    protected override void MoveInterrupt()
    {
        if (m_InteractingWithPlayer)
        {
            m_NextActionDefName = "_alert_wait";
        }
    }

    /// <summary>
    /// Waits one frame after Initialize. By then Spawn has set any "_spawn" queue and
    /// m_JustSpawned, so the first decision sees them.
    /// </summary>
    IEnumerator DelayNewAction()
    {
        yield return null;
        // An actor restored from a save in the middle of an action carries on with it.
        if (!m_ResumingSavedAction)
            ChooseNewAction();
    }

    /// <summary>
    /// Each move step rechecks alert. CheckForAlert returns true only on the step that turns alert
    /// on, so the interrupt fires once per sighting and ChooseNewAction then switches to alert
    /// behaviour.
    /// </summary>
    protected override void ChildMoveStep()
    {
        if (CheckForAlert())
        {
            Interrupt (null, false, "child move alert", SpecificActionType.None);
        }
    }

    /// <summary>
    /// Same per-step alert check as ChildMoveStep, applied while the actor is waiting.
    /// </summary>
    protected override void ChildStepWait ()
    {
        if (CheckForAlert())
        {
            Interrupt (null, false, "child move wait", SpecificActionType.None);
        }
    }

    /// <summary>
    /// Keeps each hex's nearby-actor registry up to date. The actor's name is removed from the
    /// neighbours of its old hex before the base moves it, then added to the neighbours of its new
    /// hex. A call with the same location removes and re-adds the same entries.
    /// </summary>
    public override void SetLocation(HexCoordinates _value, bool set_world)
    {
        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        List<Hex> prev_coord_neighbors = grid.GetHexList(grid.GetHex(GetLocation()).GetNeighborCoordsAsList());
        foreach (Hex hex in prev_coord_neighbors)
        {
            hex.RemoveNearbyActor (GetName());
        }

        base.SetLocation(_value, set_world);

        List<Hex> neighbors = grid.GetHexList(grid.GetHex(GetLocation()).GetNeighborCoordsAsList());
        foreach (Hex hex in neighbors)
        {
            hex.AddNearbyActor (GetName());
        }
    }

    /// <summary>
    /// Shows or hides the actor depending on whether its new hex is marked visible to the player,
    /// before the base handles the move.
    /// </summary>
    protected override void LocationChanged()
    {
        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        if (grid.GetHex (GetLocation()).GetPlayerVisible())
        {
            ShowVisibleToPlayer();
        }
        else
        {
            HideVisibleToPlayer();
        }
        base.LocationChanged();
    }

    /// <summary>
    /// The squad is told only after the base death handling, so its counts drop after the actor is
    /// fully dead.
    /// </summary>
    protected override void Die(Weapon weapon)
    {
        base.Die(weapon);
        m_SquadHandler.ActorDied (this);
    }

    /// <summary>
    /// A just-spawned actor claims its tile regardless of base rules until the first alerted
    /// ChooseNewAction clears m_JustSpawned.
    /// </summary>
    public override bool IsBlockingTile()
    {
        if (m_JustSpawned)
        {
            return true;
        }

        return base.IsBlockingTile();
    }

    /// <summary>
    /// Starts an action from a queued definition name. Only Wait definitions start anything here;
    /// Move and Attack definitions fall through without starting an action.
    /// </summary>
    private void ApplyNewAction(ActionDefinition action_def)
    {
        switch (action_def.m_ActionType)
        {
            case ActionType.Move:
            case ActionType.Attack:
                break;
            case ActionType.Wait:
                DoWait (action_def, false);
                break;
        }
    }

    /// <summary>
    /// Picks and starts this actor's next action. The checks run in priority order (death, queued
    /// action, queued definition, unalerted idle, alerted engagement), and each branch returns
    /// right after starting its action, so the first rule that matches wins. It is called from
    /// CompleteAction, ExecuteInterrupt and DelayNewAction.
    /// </summary>
    private void ChooseNewAction()
    {
        PlayerActor pa = PlayerActor.Instance;

        // death check in case a player actor was killed by the same action they were acting through
        if (pa.IsDead() || IsDead())
        {
            return;
        }

        // if there is a queued action, do that first
        else if (m_NextAction != null && !string.IsNullOrEmpty(m_NextAction.m_Name))
        {
            // Runs the prebuilt action with the definition looked up by the queued name. Both
            // queue fields are cleared afterwards so the action runs only once.
            DoAction(m_NextAction, GetActionDefinitionByName(m_NextActionDefName));
            m_NextActionDefName = null;
            m_NextAction = null;
            return;
        }

        // else if there is a queued action def (more likely), do that
        else if (!string.IsNullOrEmpty(m_NextActionDefName))
        {
            ApplyNewAction (GetActionDefinitionByName(m_NextActionDefName));
            m_NextActionDefName = null;
            m_NextAction = null;
            return;
        }

        // if the actor is not alert, then idle
        else if (!m_Alert)
        {
            DoNotAlertAction();
            return;
        }

        // if the actor is alerted, obtain a move or action to perform
        else
        {
            // first, if they just spawned, potentially make them do something different immediately over their entry action
            if (m_JustSpawned)
            {
                // Cleared first so the forced reposition happens at most once, even if no path is
                // found.
                m_JustSpawned = false;

                int distance_to_player = HexHelper.Distance (GetLocation(), pa.GetLocation());
                HexGrid grid = GridRenderer.Instance.GetHexGrid();
                // Searching at the actor's current distance keeps the same range from the player.
                // For example, an actor 5 hexes away picks among movable cells 5 hexes from the
                // player.
                int test_range = distance_to_player;
                List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), test_range));
                List<Hex> path = null;
                // GetSafeRandomCellFromList needs at least one cell other than the actor's own
                // hex. This test guarantees that: either two or more cells, or a single cell that
                // is not its own location.
                if (movables.Count > 1 || (movables.Count == 1 && !movables[0].GetCoords().Equals (GetLocation())))
                {
                    HexCoordinates dest = GetSafeRandomCellFromList (movables);
                    // The last argument limits the path search by test_range, so the reposition
                    // stays local.
                    path = grid.GetPath (GetLocation(), dest, false, true, null, test_range);
                }
                if (path != null)
                {
                    UnityEngine.Debug.Log (GetName() + " doing a forced move after spawning");
                    DoCompMove (GetMoveAction(), path, true);
                    return;
                }
                else
                {
                    UnityEngine.Debug.Log (GetName() + " had a problem doing a forced spawn move, doing something else.");
                }
            }

            // Interaction is only checked while the actor is not interacting, because nothing in
            // this class turns it back off.
            if (!m_InteractingWithPlayer)
            {
                UpdateInteractingWithPlayer();
            }

            // if the actor is in interaction state, then obtain their weighted action map
            if (m_InteractingWithPlayer)
            {
                int distance_to_player = HexHelper.Distance (GetLocation(), pa.GetLocation());
                HexGrid grid = GridRenderer.Instance.GetHexGrid();
                float player_action_time_left = pa.GetActionRemainingTime();

                // Retreat is skipped while the player is meleeing this actor. It is considered
                // only when the player is stunned or at least m_RetreatDistanceThreshold away, and
                // only when another actor is also interacting or this is a boss.
                if (!(pa.GetTarget() == GetName() && IsActionMelee (pa.GetCurrentSpecificActionType())))
                {
                    if (pa.IsStunned() || distance_to_player >= m_ActorDefinition.m_RetreatDistanceThreshold)
                    {
                        if (m_SquadHandler.NumInteractingActors() > 1 || m_ActorDefinition.m_CompBehavior == Behavior.BossGeneric)
                        {
                            if (ShouldRetreat (m_SquadHandler.NumInteractingActors()))
                            {
                                // Out of the player's sight, the actor restores on the spot. In
                                // sight, it first heads for the best hidden hex within 8, or waits
                                // when no hidden hex is found.
                                if (!grid.GetHex (GetLocation()).GetPlayerVisible())
                                {
                                    UnityEngine.Debug.Log (GetName() + " is doing restoratiove action.");
                                    DoWait (GetActionDefinitionByName (GetRestorativeAction()), false);
                                    return;
                                }
                                else
                                {
                                    UnityEngine.Debug.Log (GetName() + " is retreating to go restore action.");
                                    // Placeholder only; GetBestHexAwayFromPlayer always assigns
                                    // the out parameter.
                                    Hex farthest_hex = new Hex (new HexCoordinates (-1, -1));
                                    if (GetBestHexAwayFromPlayer (8, out farthest_hex))
                                    {
                                        List<Hex> path = grid.GetPath (GetLocation(), farthest_hex.GetCoords(), false, true, null, -1);
                                        DoCompMove (GetMoveAction(), path, false);
                                    }
                                    else
                                    {
                                        UnityEngine.Debug.Log (GetName() + " can't find a restore point, so is waiting.");
                                        DoWait (GetActionDefinitionByName ("_alert_wait"));
                                    }
                                    return;
                                }
                            }
                        }
                    }
                }

                // if the player landed on the actor, chose to move to them
                if (distance_to_player > m_ActorDefinition.m_OuterEngageRange)
                {
                    // When the actor is beyond its outer engage range, the order is: directly
                    // attacked actors move in, visible actors take cover or approach, and hidden
                    // actors may wait, take cover or approach.
                    if (m_DirectlyAttackedByPlayer)
                    {
                        UnityEngine.Debug.Log (GetName() + " was directly interacted wit hby the player, so moving in.");
                        // Picks a random movable cell among those 4 hexes from the player as the
                        // approach point.
                        List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), 4));
                        HexCoordinates dest = movables[UnityEngine.Random.Range(0, movables.Count)].GetCoords();
                        List<Hex> path = grid.GetPath (GetLocation(), dest, false, true, null, -1);
                        DoCompMove (GetMoveAction(), path, true);
                        return;
                    }
                    else if (grid.GetHex (GetLocation()).GetPlayerVisible())
                    {
                        HexCoordinates coverHex = ClosestCoverHex();
                        // Cover is taken only when a hex was found (X is not -1), it is not the
                        // current hex, and it is nearer the player than the actor is now. For
                        // example, an actor 7 away takes cover that is 5 away but approaches the
                        // player instead when the cover is 8 away.
                        if ((coverHex.X != -1 && !coverHex.Equals (GetLocation())) && HexHelper.Distance (coverHex, pa.GetLocation()) < distance_to_player)
                        {
                            UnityEngine.Debug.Log (GetName() + " out of engage range but visible to player, so moving to cover.");
                            List<Hex> path_to_cover = grid.GetPath (GetLocation(), coverHex, false, true, null, -1);
                            DoCompMove (GetMoveAction(), path_to_cover, true);
                            return;
                        }
                        else
                        {
                            UnityEngine.Debug.Log (GetName() + " out of engage range but visible to player, and cover not valid or closer, so moving to player.");
                            List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), 4));
                            HexCoordinates dest = movables[UnityEngine.Random.Range(0, movables.Count)].GetCoords();
                            List<Hex> path = grid.GetPath (GetLocation(), dest, false, true, null, -1);
                            DoCompMove (GetMoveAction(), path, true);
                            return;
                        }
                    }
                    else
                    {
                        // add a random chance for actors to wait when visible, just to make things more interesting
                        if (UnityEngine.Random.Range (0f, 1f) < m_ActorDefinition.m_OuterWaitMoveChance)
                        {
                            UnityEngine.Debug.Log (GetName() + " doing an outer engage range wait.");
                            DoWait (GetActionDefinitionByName ("_alert_wait"));
                            return;
                        }
                        else
                        {
                            HexCoordinates coverHex = ClosestCoverHex();
                            if ((coverHex.X != -1 && !coverHex.Equals (GetLocation())) && HexHelper.Distance (coverHex, pa.GetLocation()) < distance_to_player)
                            {
                                UnityEngine.Debug.Log (GetName() + " out of‚ engage range, moving to cover.");
                                List<Hex> path_to_cover = grid.GetPath (GetLocation(), coverHex, false, true, null, -1);
                                DoCompMove (GetMoveAction(), path_to_cover, true);
                                return;
                            }
                            else
                            {
                                UnityEngine.Debug.Log (GetName() + " out of engage range, moving towards player.");
                                List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), 4));
                                HexCoordinates dest = movables[UnityEngine.Random.Range(0, movables.Count)].GetCoords();
                                List<Hex> path = grid.GetPath (GetLocation(), dest, false, true, null, -1);
                                DoCompMove (GetMoveAction(), path, true);
                                return;
                            }
                        }
                    }
                }

                // if the player is within attack range and is not just targeting this particular actor, consider moving away
                else if (m_SquadHandler.NumAttackingActors (this) > 0 && distance_to_player <= m_ActorDefinition.m_InnerEngageRange && pa.GetTarget() != GetName()
                    && UnityEngine.Random.Range(0f, 1f) > m_ActorDefinition.m_IgnoreInnerEngageChance)
                {
                    // HexFurthestFromPlayer can return the current hex. The check below treats
                    // that as "no better hex" and falls through to the next rules.
                    HexCoordinates farthestHexToPlayer = HexFurthestFromPlayer(3);
                    // only move if a new farther hex is found
                    if (!farthestHexToPlayer.Equals (GetLocation()))
                    {
                        UnityEngine.Debug.Log (GetName() + " inside the min engage range, moving away from player.");
                        List<Hex> path = grid.GetPath (GetLocation(), farthestHexToPlayer, false, true, null, -1);
                        DoCompMove (GetMoveAction(), path, true);
                        return;
                    }
                }

                // if the previous action was too soon to shoot again, then move to a random hex (unless super close, in which case no)
                if (m_PreviousSpecificActionType == SpecificActionType.Shoot)
                {
                    // After a shot, the actor relocates to a cell at its current range from the
                    // player instead of shooting twice in a row. If no other such cell exists, it
                    // falls through to the attack flow.
                    int test_range = distance_to_player;
                    List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), test_range));
                    if (movables.Count > 1 || (movables.Count == 1 && !movables[0].GetCoords().Equals (GetLocation())))
                    {
                        UnityEngine.Debug.Log (GetName() + " hit under a chance to not do a double shoot, so amble around instead.");
                        HexCoordinates dest = GetSafeRandomCellFromList (movables);
                        List<Hex> path = grid.GetPath (GetLocation(), dest, false, true, null, test_range);
                        DoCompMove (GetMoveAction(), path, true);
                        return;
                    }
                }

                // if previous action was a takedown, then move to a random hex
                if (m_PreviousSpecificActionType == SpecificActionType.JudoThrow || m_PreviousSpecificActionType == SpecificActionType.Push)
                {
                    HexCoordinates farthestHexToPlayer = HexFurthestFromPlayer(3);
                    // only move if a new farther hex is found
                    if (!farthestHexToPlayer.Equals (GetLocation()))
                    {
                        UnityEngine.Debug.Log (GetName() + " did a push or takedown last action and so is moving around.");
                        List<Hex> path = grid.GetPath (GetLocation(), farthestHexToPlayer, false, true, null, -1);
                        DoCompMove (GetMoveAction(), path, true);
                        return;
                    }
                }

                // if 2-4 other actors are engaged at the same time, then consider doing something different
                if (distance_to_player == 1 || (m_SquadHandler.NumAttackingActors (this) < 3) ||
                    ((!HasWeapon() && m_SquadHandler.NumMeleeAttackingActors (this) < 2) || m_ActorDefinition.m_CompBehavior == Behavior.BossGeneric))
                {
                    // more boring - don't always execute an attack even if alerted
                    if (distance_to_player > 2 && m_SquadHandler.NumAttackingActors (this) >= 1 && UnityEngine.Random.Range (0f, 1f) < 0.05f)
                    {
                        UnityEngine.Debug.Log (GetName() + " got to attack flow, got the random nudge to move instead.");
                        int test_range = distance_to_player;
                        List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), test_range));
                        HexCoordinates dest = GetSafeRandomCellFromList (movables);
                        List<Hex> path = grid.GetPath (GetLocation(), dest, false, true, null, test_range);
                        DoCompMove (GetMoveAction(), path, true);
                        return;
                    }
                    
                    // if a weapon can be used
                    else if (HasWeapon() && m_Weapon.m_Ammunition > 0)
                    {
                        // if at melee and recently stunned, ignore shooting at range and other stuff and get away
                        if (distance_to_player == 1 && pa.IsStunned())
                        {
                            UnityEngine.Debug.Log (GetName() + " player is stunned so retreating a bit.");
                            // Retreats to a cell 4 hexes from the player, which keeps it clear of
                            // a stunned player who is adjacent.
                            int test_range = 4;
                            List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), test_range));
                            HexCoordinates dest = GetSafeRandomCellFromList (movables);
                            List<Hex> path = grid.GetPath (GetLocation(), dest, false, true, null, test_range);
                            DoCompMove (GetMoveAction(), path, true);
                            return;
                        }
                        else
                        {
                            // if the player has line of sight, then attack is fine
                            if (CanGetLineOfSightToPlayer (true))
                            {
                                // don't shoot back from a melee attack like gheezy
                                bool probe_for_attack = true;

                                // When the player's melee action against an adjacent actor has
                                // already executed, this actor does not probe for an attack and
                                // moves on to the positioning rules below.
                                if (distance_to_player == 1 && IsActionMelee (pa.GetCurrentSpecificActionType()) && pa.HasActionExecuted())
                                {
                                    probe_for_attack = false;
                                }
                                
                                if (probe_for_attack)
                                {
                                    // A positive count means at least one attack definition passed
                                    // its checks, so the weighted pick has entries to choose from.
                                    if (UpdateAttackActionWeights() > 0)
                                    {
                                        UnityEngine.Debug.Log (GetName() + " decided to attack.");
                                        DoCompAttack (GetWeightedActionDefinition());
                                        return;
                                    }
                                }
                            }

                            // With no usable attack or no line of sight, the actor heads for the
                            // nearest hex that has goon visibility. If none is found, it either
                            // ambles or waits with equal odds.
                            HexCoordinates goonVisHex = ClosestGoonVisibleHex();
                            if ((goonVisHex.X != -1 && !goonVisHex.Equals (GetLocation())))
                            {
                                UnityEngine.Debug.Log (GetName() + " moving to get line of sight.");
                                List<Hex> path_to_goonvis = grid.GetPath (GetLocation(), goonVisHex, false, true, null, -1);
                                DoCompMove (GetMoveAction(), path_to_goonvis, true);
                                return;
                            }
                            else
                            {
                                if (UnityEngine.Random.Range (0f, 1f) < 0.5f)
                                {
                                    UnityEngine.Debug.Log (GetName() + " line of sight could not be found, ambling around.");
                                    // The integer Random.Range excludes 8, so the amble ring is 5,
                                    // 6 or 7 hexes from the player. The cells are not filtered for
                                    // movability; DoCompMove waits if no path comes back.
                                    int test_range = UnityEngine.Random.Range (5, 8);
                                    List<Hex> movables = grid.GetCellsAtRange (pa.GetLocation(), test_range);
                                    List<Hex> path = grid.GetPath (GetLocation(), movables[UnityEngine.Random.Range(0, movables.Count)].GetCoords(), false, true, null, test_range);
                                    DoCompMove (GetMoveAction(), path, true);
                                    return;
                                }
                                else
                                {
                                    UnityEngine.Debug.Log (GetName() + " LOS not found, waiting.");
                                    DoWait (GetActionDefinitionByName ("_alert_wait"));
                                    return;
                                }
                            }
                            
                        }
                    }

                    // if no weapon and no ammo, do the basic melee
                    else
                    {
                        // if not in my first action already, clear my target
                        if (IsActionMelee (pa.GetCurrentSpecificActionType()) && pa.HasActionExecuted() && pa.GetTarget() != GetName())
                        {
                            // When the player's attack carries an attacker move location (X is not
                            // -1), distance is measured to where the player will end up instead of
                            // where the player is now.
                            HexCoordinates target_move_location = (pa.GetAction() as AttackAction).m_AttackerMoveLocation;
                            int distance = distance_to_player;
                            HexCoordinates check_location = pa.GetLocation();
                            if (target_move_location.X != -1)
                            {
                                check_location = target_move_location;
                                distance = HexHelper.Distance (GetLocation(), target_move_location);
                            }
                            // The allowed gap is 1 or 2 with even odds. At a distance of 2, the
                            // actor waits on about half of its decisions and closes in on the
                            // rest.
                            if (distance <= (UnityEngine.Random.Range (0f, 1f) < 0.5f ? 1 : 2))
                            {
                                UnityEngine.Debug.Log (GetName() + " adjacent to player, so waiting.");
                                DoWait (GetActionDefinitionByName ("_alert_wait"));
                                return;
                            }
                            else
                            {
                                UnityEngine.Debug.Log (GetName() + " moving to be adjacent to meleeing player.");
                                List<Hex> path_to_player = grid.GetPath (GetLocation(), check_location, false, true, null, -1);
                                DoCompMove (GetMoveAction(), path_to_player, true);
                                return;
                            }
                        }

                        // if the player is waiting around and recently stunned, move away if possible
                        else if (pa.IsStunned() || pa.GetAction() == null)
                        {
                            // An idle or stunned player gives 80% odds of backing up to 3 hexes
                            // away; otherwise, or when no farther hex exists, the actor waits.
                            if (UnityEngine.Random.Range (0f, 1f) < 0.8)
                            {
                                HexCoordinates farthestHexToPlayer = HexFurthestFromPlayer(3);
                                if (!farthestHexToPlayer.Equals (GetLocation()))
                                {
                                    UnityEngine.Debug.Log (GetName() + " adjacent to stunned player so moving away.");
                                    List<Hex> path = grid.GetPath (GetLocation(), farthestHexToPlayer, false, true, null, -1);
                                    DoCompMove (GetMoveAction(), path, true);
                                    return;
                                }
                                else
                                {
                                    UnityEngine.Debug.Log (GetName() + " adjacent to stunned player but could not move away, so is waiting.");
                                    DoWait (GetActionDefinitionByName ("_alert_wait"));
                                    return;
                                }
                            }
                            else
                            {
                                UnityEngine.Debug.Log (GetName() + " adjacent to stunned player so is waiting.");
                                DoWait (GetActionDefinitionByName ("_alert_wait"));
                                return;
                            }

                        }

                        else
                        {
                            if (distance_to_player == 1)
                            {
                                // If no attack passes its checks here, the actor does not return
                                // and falls to the alert wait at the end of the interaction
                                // branch.
                                if (UpdateAttackActionWeights() > 0)
                                {
                                    UnityEngine.Debug.Log (GetName() + " decided to melee attack.");
                                    DoCompAttack (GetWeightedActionDefinition());
                                    return;
                                }
                            }
                            else 
                            {
                                if (m_SquadHandler.NumMeleeAttackingActors (this) > 2 && distance_to_player >= 3)
                                {
                                    UnityEngine.Debug.Log (GetName() + " sees enough melee actors, is moving around instead.");
                                    // The integer Random.Range(2, 4) gives a ring of 2 or 3 hexes
                                    // from the player, which keeps crowded melee actors hovering
                                    // instead of piling in.
                                    int test_range = UnityEngine.Random.Range (2, 4);
                                    List<Hex> movables = grid.GetCellsAtRange (pa.GetLocation(), test_range);
                                    List<Hex> path = grid.GetPath (GetLocation(), movables[UnityEngine.Random.Range(0, movables.Count)].GetCoords(), false, true, null, test_range);
                                    DoCompMove (GetMoveAction(), path, true);
                                    return;
                                }
                                else
                                {
                                    UnityEngine.Debug.Log (GetName() + " moving to melee range.");
                                    // The path targets the player's own hex. Clamping in
                                    // DoCompMove cuts the move to its first 2 or 3 entries.
                                    List<Hex> path = grid.GetPath (GetLocation(), pa.GetLocation(), false, true, null, -1);
                                    DoCompMove (GetMoveAction(), path, true);
                                    return;
                                }
                            }
                            
                        }
                        
                    }
                }

                // if more than 2 actor are engaged already, then distribute their focuses around the player
                else
                {
                    UnityEngine.Debug.Log (GetName() + " decided enough other people are attacking and will circle around.");
                    if (HasWeapon())
                    {
                        // Armed actors circle at 3 to 7 hexes and unarmed ones at 3 to 5.
                        // CullStandingActors filters the candidate list before a cell other than
                        // the current one is picked.
                        int test_range = UnityEngine.Random.Range (3, 8);
                        List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), test_range));
                        grid.CullStandingActors (movables);
                        HexCoordinates dest = GetSafeRandomCellFromList (movables);
                        List<Hex> path = grid.GetPath (GetLocation(), dest, false, true, null, test_range);
                        DoCompMove (GetMoveAction(), path, true);
                        return;
                    }
                    else
                    {
                        int test_range = UnityEngine.Random.Range (3, 6);
                        List<Hex> movables = grid.GetMovableHexList (grid.GetCellsAtRange (pa.GetLocation(), test_range));
                        grid.CullStandingActors (movables);
                        HexCoordinates dest = GetSafeRandomCellFromList (movables);
                        List<Hex> path = grid.GetPath (GetLocation(), dest, false, true, null, test_range);
                        DoCompMove (GetMoveAction(), path, true);
                        return;
                    }
                    
                }

                // Fallback when a branch above starts nothing. In the tree above, this is an
                // adjacent unarmed actor whose weight update found no attack.
                if (Application.isEditor)
                {
                    UnityEngine.Debug.Log (GetName() + " is interacting, but decision flow probably broke somehow and is waiting.");
                }
                DoWait (GetActionDefinitionByName ("_alert_wait"));
                return;
            }

            // if the actor has no target, then hold their focus
            if (Application.isEditor)
            {
                UnityEngine.Debug.Log (GetName() + " is not interacting, so is waiting.");
            }
            DoWait (GetActionDefinitionByName ("_alert_wait"));
        }
    }

    /// <summary>
    /// Despite its name, num_to_remove is the number of entries kept. A 6-entry path with a roll of
    /// 3 keeps its first 3 entries; paths of 3 or fewer entries are left as they are.
    /// </summary>
    private void ClampMovePath (List<Hex> path)
    {
        if (path == null)
        {
            return;
        }
        int num_to_remove = UnityEngine.Random.Range (2, 4);
        if (path.Count > num_to_remove)
        {
            path.RemoveRange (num_to_remove, path.Count - num_to_remove);
        }
    }

    /// <summary>
    /// Rerolls by recursion until it draws a cell other than the actor's own hex. Callers must pass
    /// a list that contains at least one such cell.
    /// </summary>
    private HexCoordinates GetSafeRandomCellFromList(List<Hex> list)
    {
        HexCoordinates random_coords = list[UnityEngine.Random.Range(0, list.Count)].GetCoords();
        if (!random_coords.Equals (GetLocation()))
        {
            return random_coords;
        }
        else
        {
            return GetSafeRandomCellFromList (list);
        }
    }

    // if true and hex is valid, then a valid hex can be used to move towards, if false then the hex is garbage and don't bother moving
    private bool GetBestHexAwayFromPlayer (int range, out Hex hex)
    {
        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        PlayerActor pa = PlayerActor.Instance;

        List<Hex> neighbors = grid.GetCellsWithinRangeWrap (GetLocation(), range, true, HexGrid.WrapMode.MoveOnly);
        
        for (int i = neighbors.Count - 1; i >= 0; i--)
        {
            if (neighbors[i].GetPlayerVisible())
            {
                neighbors.RemoveAt (i);
            }
        }
        
        int best_score = -100;
        int best_index = 0;
        for (int i = 0; i < neighbors.Count; i++)
        {
            Hex check_hex = neighbors[i];
            int actor_distance = HexHelper.Distance (check_hex.GetCoords(), GetLocation());
            int score = HexHelper.Distance (check_hex.GetCoords(), pa.GetLocation()) - actor_distance;

            if (score > best_score)
            {
                best_score = score;
                best_index = i;
            }
        }

        if (neighbors.Count == 0)
        {
            hex = null;
            return false;
        }

        hex = neighbors[best_index];
        return true;
    }

    /// <summary>
    /// Returns the first cell with the greatest distance from the player among the move-only cells
    /// within range. The -10000 start makes the first cell win the first comparison. Callers
    /// compare the result with their own location to detect "nothing better".
    /// </summary>
    private HexCoordinates HexFurthestFromPlayer(int range)
    {
        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        PlayerActor pa = PlayerActor.Instance;

        List<Hex> neighbors = grid.GetCellsWithinRangeWrap (GetLocation(), range, true, HexGrid.WrapMode.MoveOnly);

        int scalar = -10000;
        int index = 0;
        for (int i = 0; i < neighbors.Count; i++)
        {
            int distance = HexHelper.Distance (neighbors[i].GetCoords(), pa.GetLocation());

            if (distance > scalar)
            {
                scalar = distance;
                index = i;
            }
        }

        return neighbors[index].GetCoords();
    }

    /// <summary>
    /// Breadth-first search outward from the actor's hex, up to 100 rings, for a cover hex: a
    /// movable hex, not excluded for a standing actor, and not visible to the player. Excluded and
    /// unmovable hexes are neither candidates nor expanded. Returns (-1,-1) when nothing is found.
    /// </summary>
    private HexCoordinates ClosestCoverHex()
    {
        int test_range = 100;
        List<HexCoordinates> blocked_hexes = TimelineHandler.Instance.GetHexExclusionListFromStandingActors ();
        // Adding its own location keeps the search from offering the hex the actor already stands
        // on.
        blocked_hexes.Add (GetLocation());

        List<Hex> current_check_hexes = new List<Hex>();
        List<Hex> checked_hexes = new List<Hex>();
        List<Hex> viable_hexes = new List<Hex>();

        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        PlayerActor pa = PlayerActor.Instance;

        Hex actor_hex = grid.GetHexObject (GetLocation()).GetHex();
        checked_hexes.Add (actor_hex);
        current_check_hexes.Add (actor_hex);

        for (int range = 0; range < test_range; range ++)
        {
            List<Hex> next_check_hexes = new List<Hex>();

            for (int i = 0; i < current_check_hexes.Count; i++)
            {
                List<Hex> neighbors = grid.GetHexList (current_check_hexes[i].GetNeighborCoordsAsList());
                for (int j = 0; j < neighbors.Count; j++)
                {
                    Hex neighbor = neighbors[j];
                    if (neighbor.CanMoveInto())
                    {
                        if (!blocked_hexes.Contains (neighbor.GetCoords()))
                        {
                            if (!neighbor.GetPlayerVisible())
                            {
                                viable_hexes.Add (neighbor);
                            }
                            if (!checked_hexes.Contains (neighbor))
                            {
                                next_check_hexes.Add (neighbor);
                                checked_hexes.Add (neighbor);
                            }
                        }
                    }
                }
                // The check runs after each frontier hex's neighbours, so the random pick comes
                // from the neighbours of the first frontier hex that yields cover, not from the
                // whole ring.
                if (viable_hexes.Count > 0)
                {
                    int index = UnityEngine.Random.Range(0, viable_hexes.Count);
                    return viable_hexes[index].GetCoords();
                }
            }

            current_check_hexes.Clear();
            current_check_hexes.AddRange (next_check_hexes);
        }

        return new HexCoordinates (-1, -1);
    }

    /// <summary>
    /// Same ring-by-ring search as ClosestCoverHex, but it accepts hexes flagged with goon
    /// visibility, does not require CanMoveInto, and does not exclude the actor's own hex, so the
    /// caller checks for that. Once any candidates appear, it returns the one nearest the player,
    /// keeping the first on ties.
    /// </summary>
    private HexCoordinates ClosestGoonVisibleHex()
    {
        int test_range = 100;
        List<HexCoordinates> blocked_hexes = TimelineHandler.Instance.GetHexExclusionListFromStandingActors ();

        List<Hex> current_check_hexes = new List<Hex>();
        List<Hex> checked_hexes = new List<Hex>();
        List<Hex> viable_hexes = new List<Hex>();

        HexGrid grid = GridRenderer.Instance.GetHexGrid();
        PlayerActor pa = PlayerActor.Instance;
        Hex actor_hex = grid.GetHexObject (GetLocation()).GetHex();
        checked_hexes.Add (actor_hex);
        current_check_hexes.Add (actor_hex);

        for (int range = 0; range < test_range; range ++)
        {
            List<Hex> next_check_hexes = new List<Hex>();

            for (int i = 0; i < current_check_hexes.Count; i++)
            {
                List<Hex> neighbors = grid.GetHexList (current_check_hexes[i].GetNeighborCoordsAsList());
                for (int j = 0; j < neighbors.Count; j++)
                {
                    Hex neighbor = neighbors[j];
                    if (!blocked_hexes.Contains (neighbor.GetCoords()))
                    {
                        if (neighbor.GetPlayerVisibleGoon())
                        {
                            viable_hexes.Add (neighbor);
                        }
                        if (!checked_hexes.Contains (neighbor))
                        {
                            next_check_hexes.Add (neighbor);
                            checked_hexes.Add (neighbor);
                        }
                    }
                }
                if (viable_hexes.Count > 0)
                {
                    // select only the hex nearest the player
                    int nearest_distance = 10000;
                    int nearest_index = 0;
                    for (int v = 0; v < viable_hexes.Count; v++)
                    {
                        int distance_to_player = HexHelper.Distance (viable_hexes[v].GetCoords(), pa.GetLocation());
                        if (distance_to_player < nearest_distance)
                        {
                            nearest_distance = distance_to_player;
                            nearest_index = v;
                        }
                    }
                    return viable_hexes[nearest_index].GetCoords();
                }
            }

            current_check_hexes.Clear();
            current_check_hexes.AddRange (next_check_hexes);
        }
        
        return new HexCoordinates (-1, -1);
    }

    /// <summary>
    /// Refills m_WeightedActionMap with every Attack definition whose self and target state, self
    /// and target focus windows, and range window all pass, each scored by the rules below. It
    /// returns the number added, which ChooseNewAction tests before calling
    /// GetWeightedActionDefinition.
    /// </summary>
    private int UpdateAttackActionWeights()
    {
        m_WeightedActionMap.Clear();
        PlayerActor player_actor = PlayerActor.Instance;
        int num_available_actions = 0;
        int distance = GetDistanceToActor (PlayerActor.Instance);
        
        // Modifier containers are refreshed first so that the GetActionModContainerResult calls
        // below read values for the current target.
        UpdateActionModContainerList (player_actor, m_ActionDefs);
        foreach (ActionDefinition action_def in m_ActionDefs)
        {
            // only go into state if all passes
            if (action_def.m_ActionType == ActionType.Attack &&
                StateCheck ((int)action_def.m_SelfRequireState) &&
                player_actor.StateCheck ((int)action_def.m_TargetRequireState) &&
                m_Focus >= action_def.m_FocusSelfMin &&
                m_Focus <= action_def.m_FocusSelfMax &&
                player_actor.GetFocus() >= action_def.m_FocusTargetMin &&
                player_actor.GetFocus() <= action_def.m_FocusTargetMax &&
                distance <= action_def.m_MaximumRange &&
                distance >= action_def.m_MinimumRange)
            {
                // does an ammo check independent of reloading logic
                int weight = 0;

                if (HasWeapon())
                {
                    // Throwing the held weapon is allowed only when no clips remain. It is
                    // strongly favoured when the weapon is empty (+100), favoured when 1 or 2
                    // rounds are left (+40), and skipped otherwise.
                    if (action_def.m_ThrowHeldWeapon)
                    {
                        // can't throw gun during reload
                        if (m_Weapon.m_Clips != 0)
                        {
                            continue;
                        }
                        else if (m_Weapon.m_Ammunition == 0)
                        {
                            weight += 100;
                        }
                        else if (m_Weapon.m_Ammunition <= 2)
                        {
                            weight += 40;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Ammo-using attacks lose 40 at point-blank range and are skipped when
                        // they need more rounds than the weapon holds.
                        if (action_def.m_AmmunitionUsed > 0)
                        {
                            // bullets are in close range
                            if (distance == 1)
                            {
                                weight -= 40;
                            }
                            // otherwise, can apply ammo and desirability calculations
                            if (action_def.m_AmmunitionUsed > m_Weapon.m_Ammunition)
                            {
                                weight = 0;
                                continue;
                            }
                        }
                    }
                }

                // check for stuff that has the action def synthesized with various move destinations
                if (action_def.m_TargetPush > 0)
                {
                    // Push attacks only matter when adjacent. There they need at least one push
                    // point or are skipped, and gain 20. At other distances, push adds nothing.
                    if (distance == 1)
                    {
                        if (GetPushPointsForTarget (player_actor, action_def.m_TargetPush).Count > 0)
                        {
                            weight += 20;
                        }
                        else
                        {
                            weight = 0;
                            continue;
                        }
                    }
                }

                if (action_def.m_RotateSelfAroundTarget)
                {
                    // Rotation attacks need at least one rotation point around the player or they
                    // are skipped; when they pass, they add no weight.
                    if (GetSelfRotationPointsAroundTarget (player_actor).Count > 0)
                    {
                        weight += 0;
                    }
                    else
                    {
                        weight = 0;
                        continue;
                    }
                }

                // calc damage
                int damage_calc = action_def.m_Damage + GetActionModContainerResultInt (action_def.m_Name, ActionModifier.Result.HealthTargetAdjust);
                // calc focus
                int focus_calc = action_def.m_FocusTargetAdjust + GetActionModContainerResultInt (action_def.m_Name, ActionModifier.Result.FocusTargetAdjust);
                // calc hitchance
                float hitchance_calc = action_def.m_BaseToHitChance + GetActionModContainerResultFloat (action_def.m_Name, ActionModifier.Result.HitChanceAdjust);
                // calc stun
                float stun_calc = action_def.m_StunTarget + GetActionModContainerResultFloat (action_def.m_Name, ActionModifier.Result.StunTargetAdjust);

                // Each term maps a stat from the first range onto the second. Damage 1 to 5 gives
                // the widest span, 0 to 100. Hit chance 0 to 1 gives -10 to 20. Lowering the
                // target's focus by 0 to 5 gives 0 to 20. Stun 0 to 3 gives 0 to 20. These add to
                // the throw, ammo and push adjustments above.
                weight += (int)MathN.Map (damage_calc, 1f, 5f, 0f, 100f);
                weight += (int)MathN.Map (hitchance_calc, 0f, 1f, -10f, 20f);
                weight += (int)MathN.Map (focus_calc, 0f, -5f, 0f, 20f);
                weight += (int)MathN.Map (stun_calc, 0, 3, 0, 20);
                
                num_available_actions ++;
                m_WeightedActionMap.Add (action_def, weight);
            }
        }
        if (num_available_actions == 0)
        {
            UnityEngine.Debug.Log ("Weighted action map for " + GetName() + " had 0 calculated attack actions");
        }
        return num_available_actions;
    }

    /// <summary>
    /// Roulette pick over the weights. The map is sorted by descending weight, then a roll from 1
    /// to the total is reduced by each weight in turn until it reaches zero. For weights 60, 30 and
    /// 10, a roll of 75 leaves 15 after the first and -15 after the second, so the second is
    /// chosen.
    /// </summary>
    private ActionDefinition GetWeightedActionDefinition()
    {
        int total_weight = 0;
        foreach (KeyValuePair<ActionDefinition, int> weight in m_WeightedActionMap)
        {
            total_weight += weight.Value;
        }
        m_WeightedActionMap = (from entry in m_WeightedActionMap orderby entry.Value descending select entry).ToDictionary(x => x.Key, x => x.Value);
        int result = UnityEngine.Random.Range (1, total_weight + 1);
        foreach (KeyValuePair<ActionDefinition, int> weight in m_WeightedActionMap)
        {
            result = result - weight.Value;
            if (result <= 0)
            {
                return weight.Key;
            }
        }
        UnityEngine.Debug.LogError ("Random action selection failed? You can unpause the editor. \nVarious stats -> num actions:"
            + m_WeightedActionMap.Count + " combined weights:" + total_weight + " rand:" + result);

        // return something that is guaranteed to work if all of the above nonsense fails lel
        return m_WeightedActionMap.First().Key;
    }

    /// <summary>
    /// Returns the first Wait definition that passes its self state and focus checks and fixes a
    /// current need: health at or below 5 with positive m_HealthSelfAdjust, focus at or below 5
    /// with positive m_FocusSelfAdjust, or a reload when a clip is left and the weapon is at or
    /// below 30% of a clip (3 of 12 rounds is 0.25). Returns null when none matches.
    /// </summary>
    private string GetRestorativeAction()
    {
        foreach (ActionDefinition action_def in m_ActionDefs)
        {
            if (action_def.m_ActionType == ActionType.Wait)
            {
                if (StateCheck ((int)action_def.m_SelfRequireState) &&
                m_Focus >= action_def.m_FocusSelfMin &&
                m_Focus <= action_def.m_FocusSelfMax)
                {
                    if (m_Health <= 5 && action_def.m_HealthSelfAdjust > 0)
                    {
                        return action_def.m_Name;
                    }
                    else if (m_Focus <= 5 && action_def.m_FocusSelfAdjust > 0)
                    {
                        return action_def.m_Name;
                    }
                    else if (HasWeapon() && m_Weapon.m_Clips > 0 && (float)m_Weapon.m_Ammunition / 
                        (float)m_Weapon.GetWeaponData().m_ShotsPerClip <= 0.3f && action_def.m_ReloadGun)
                    {
                        return action_def.m_Name;
                    }
                }
            }
        }

        UnityEngine.Debug.Log (GetName() + " did not find a restorative action, which should never happen.");
        return null;
    }

    private bool HasAction (string name)
    {
        for (int i = 0; i < m_ActionDefs.Count; i++)
        {
            if (m_ActionDefs[i].m_Name.Contains (name))
            {
                return true;
            }
        }
        return false;
    }

    // techincally this isn't a hard check per the design doc, but add 1 to the checkers value or so maybe to account for it
    private bool CheckForAlert()
    {
        if (m_Alert)
        {
            return false;
        }

        if (CanSeePlayer180PlayerVision() && PlayerActor.Instance.GetDistanceToActor (this) < m_ActorDefinition.m_AwareVisualDistance)
        {
            SetAlert (false);
            return true;
        }

        return false;
    }

    // set an actor to alert, but not if they queue a reaction, like if they spot the enemy in the middle of their normal patrol
    // let the actor preempt
    private void SetAlert (bool do_reaction)
    {
        m_Alert = true;
        m_MoveDestination = new HexCoordinates (-1, -1);
        if (do_reaction)
        {
            m_NextActionDefName = "_alert_reaction";
        }
        m_SquadHandler.CheckAlertAdvancePhase ();
    }

    /// <summary>
    /// Patrol mode -1 waits with the plain "wait" definition. Any other mode patrols with an
    /// unclamped path, because GetPatrolPath already shortens it.
    /// </summary>
    private void DoNotAlertAction()
    {
        if (m_PatrolMode == -1)
        {
            DoWait (GetWaitAction(), false);
        }
        else {
            DoCompMove (GetMoveAction(), GetPatrolPath(), false);
        }
        
    }

    private ActionDefinition GetWaitAction()
    {
        return GetActionDefinitionByName ("wait");
    }

    private ActionDefinition GetAlertWaitAction()
    {
        return GetActionDefinitionByName ("_alert_wait");
    }

    /// <summary>
    /// Interaction starts straight away when the player is seen. Otherwise it needs the player
    /// within m_MaxInteractDistance (no cap when that is 0 or less) and room under the squad's
    /// interaction allowance.
    /// </summary>
    private void UpdateInteractingWithPlayer()
    {
        // if the player can reach out and slap them, do so :)
        if (PlayerForcingInteraction())
        {
            SetInteractingWithPlayerTrue();
        }
        else
        {
            int distance = HexHelper.Distance (PlayerActor.Instance.GetLocation(), GetLocation());

            if (m_ActorDefinition.m_MaxInteractDistance > 0)
            {
                if (distance > m_ActorDefinition.m_MaxInteractDistance)
                {
                    UnityEngine.Debug.Log (GetName() + " tried to set interacting with player but was too far, distance to player is " + distance + 
                        " and max is " + m_MaxPursueDistance);
                    return;
                }
            }

            // if the number of actors is small, or the right % chance is beat, then the actor can be interacting
            float actors_allowed = m_SquadHandler.GetMaxInteractingActors();
            // The fractional part of the allowance becomes a chance of one extra slot. An
            // allowance of 2.4 becomes 3.4 with 40% odds, so 3 interacting actors pass the check
            // below only on that roll.
            if (UnityEngine.Random.Range (0f, 1f) <= actors_allowed - Mathf.Floor(actors_allowed))
            {
                actors_allowed ++;
            }

            if (m_SquadHandler.NumInteractingActors() <= actors_allowed)
            {
                SetInteractingWithPlayerTrue();
            }
        }
    }

    private void SetInteractingWithPlayerTrue()
    {
        m_InteractingWithPlayer = true;
        m_MoveDestination = new HexCoordinates (-1, -1);
    }

    protected override void UpdateMovePath (List<Hex> path)
    {
        base.UpdateMovePath (path);
    }

    /// <summary>
    /// Starts a move along the path. A null or empty path falls back to the alert wait. A
    /// single-entry path logs an error and starts nothing. Longer paths are optionally clamped,
    /// drawn, sent to DoMove with the last hex as the destination, and the actor turns to face the
    /// start of the path.
    /// </summary>
    private void DoCompMove (ActionDefinition move_action, List<Hex> path, bool clamp)
    {
        // failsafe to avoid index out of bounds errors
        if (path == null || path.Count == 0)
        {
            Debug.Log (GetName() + " comp move received null or 0 step path. * * * * *");
            DoWait (GetActionDefinitionByName ("_alert_wait"));
            return;
        }
        if (path.Count == 1)
        {
            UnityEngine.Debug.Log (path[0].GetCoords());
            Debug.LogError (GetName() + " move path too short");
        }
        if (path.Count > 1)
        {
            if (clamp)
            {
                ClampMovePath (path);
            }
            UpdateMovePath (path);
            DoMove (move_action, path[path.Count - 1].GetCoords(), false);
            
            // The point a hundredth of the way along the path, with height flattened to the
            // actor's own y, so the turn is yaw only.
            Vector3 lookAtPos = GetPathPosition (0.01f, false);
            transform.LookAt (new Vector3 (lookAtPos.x, transform.position.y, lookAtPos.z));
        }
    }

    /// <summary>
    /// Builds the attack's extra destinations, where (-1,-1) means unused. A push picks a random
    /// push point and the attacker destination that goes with it. A rotation picks a random point
    /// around the player, which replaces any attacker destination set by the push.
    /// </summary>
    private void DoCompAttack(ActionDefinition attack_action)
    {
        HexCoordinates push_move_location = new HexCoordinates (-1, -1);
        HexCoordinates attacker_move_location = new HexCoordinates (-1, -1);
        if (attack_action.m_TargetPush > 0)
        {
            List<HexCoordinates> push_points_for_target = GetPushPointsForTarget (PlayerActor.Instance, attack_action.m_TargetPush);
            HexCoordinates random_point = push_points_for_target[UnityEngine.Random.Range (0, push_points_for_target.Count)];
            attacker_move_location = GetAttackerDestinationOnPush (GridRenderer.Instance.GetHexGrid().GetHex (random_point), push_points_for_target);
            push_move_location = random_point;
        }

        if (attack_action.m_RotateSelfAroundTarget)
        {
            List<HexCoordinates> rotate_points_around_target = GetSelfRotationPointsAroundTarget (PlayerActor.Instance);
            attacker_move_location = rotate_points_around_target[UnityEngine.Random.Range (0, rotate_points_around_target.Count)];
        }

        DoAttack (attack_action, PlayerActor.Instance, push_move_location, attacker_move_location);
    }

    public bool IsInSpawnAction()
    {
        if (m_CurrentAction != null && m_CurrentActionDefinition.m_SpecificActionType == SpecificActionType.Spawn)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first Move definition that fits the current state. Unalerted actors take one
    /// flagged m_NotAlertOnly; alerted actors take any Move definition whose self state check
    /// passes. If none fits, it logs an error and returns a blank definition.
    /// </summary>
    private ActionDefinition GetMoveAction()
    {
        for (int i = 0; i < m_ActionDefs.Count; i++)
        {
            ActionDefinition action_def = m_ActionDefs[i];
            if (action_def.m_ActionType == ActionType.Move)
            {
                if (action_def.m_NotAlertOnly && !m_Alert)
                {
                    return action_def;
                }
                if (m_Alert && StateCheck ((int)action_def.m_SelfRequireState))
                {
                    return action_def;
                }
            }
        }
        Debug.LogError ("Action definition not found.");
        return new ActionDefinition();
    }

    /// <summary>
    /// Picks a new destination on arrival. It then cuts long paths so a patrol leg advances at most
    /// a few hexes: a path of more than 6 entries keeps its first 3, 4 or 5 entries, so a 10-entry
    /// path with a roll of 4 keeps 4.
    /// </summary>
    private List<Hex> GetPatrolPath()
    {
        if (GetLocation().Equals (m_MoveDestination))
        {
            UpdatePatrolDestination();
        }

        List<Hex> path = GridRenderer.Instance.GetHexGrid().GetPath (GetLocation(), m_MoveDestination, false, true, null, -1);
        if (path != null && path.Count > 6)
        {
            int num_to_remove = UnityEngine.Random.Range(3, 6);
            path.RemoveRange (num_to_remove, path.Count - num_to_remove);
            return path;
        }
        return path;
    }

    /// <summary>
    /// Shuffles the patrol hexes and takes the first one that can be moved into. If none can,
    /// m_MoveDestination keeps its old value.
    /// </summary>
    private void UpdatePatrolDestination()
    {
        m_HexPatrolList.Shuffle();
        for (int i = 0; i < m_HexPatrolList.Count; i++)
        {
            Hex hex = m_HexPatrolList[i];
            if (hex.CanMoveInto())
            {
                m_MoveDestination = hex.GetCoords();
                return;
            }
        }
    }

    /// <summary>
    /// Collects the hexes of up to m_PatrolMode rooms, reached breadth-first from the starting
    /// room. This needs m_StartingRoom and m_PatrolMode set, which both Spawn methods do before
    /// Initialize.
    /// </summary>
    private void GenerateHexPatrolList()
    {
        List<int> list_of_rooms = GridRenderer.Instance.GetHexGrid().GetRoomsBreadthFirst (m_StartingRoom, m_PatrolMode);
        
        m_HexPatrolList = new List<Hex>();
        HexGrid gr = GridRenderer.Instance.GetHexGrid();
        m_HexPatrolList.AddRange (gr.GetCellsInRoomsWrap (GetLocation(), list_of_rooms));
    }

    /// <summary>
    /// An interruptible stun queues a hidden wait that lasts the stun amount, as both m_NextAction
    /// and "_hidden_stun". Having both set lets ExecuteInterrupt keep the actor in place and makes
    /// ChooseNewAction run the stun first. The queue is filled before the base handling runs.
    /// </summary>
    public override void ReceiveStun(Actor instigator, float stun_amount, SpecificActionType incoming_action)
    {
        if (stun_amount > 0 && CanInterrupt (incoming_action))
        {
            ActionDefinition left_stun_action_def = GetActionDefinitionByName ("_hidden_stun");
            m_NextActionDefName = "_hidden_stun";
            WaitAction left_stun_action = new WaitAction();
            left_stun_action.m_Duration = stun_amount;
            left_stun_action.m_ActorName = name;
            left_stun_action.m_PauseOnComplete = false;
            left_stun_action.m_Name = left_stun_action_def.m_DisplayName;
            left_stun_action.m_Term = left_stun_action_def.m_NameTerm.mTerm;
            left_stun_action.m_ExecutionPoints = GetExecutionPoints (left_stun_action_def.m_ExecutionPoints, left_stun_action.m_Duration);
            left_stun_action.m_ExecutionTexts = null;
            
            m_NextAction = left_stun_action;
        }

        base.ReceiveStun (instigator, stun_amount, incoming_action);
    }

    /// <summary>
    /// The first noise heard alerts the actor with an "_alert_reaction" queued, interrupts what it
    /// was doing, and turns it toward the player when there is line of sight. Alerted actors ignore
    /// further noise.
    /// </summary>
    public override void ReceiveNoise (Actor instigator)
    {
        if (m_IgnoreNoise)
        {
            return;
        }
        
        if (!m_Alert)
        {
            SetAlert (true);
            Interrupt (null, false, "noise", SpecificActionType.None);

            if (CanGetLineOfSightToPlayer (true))
            {
                RotateWithGrid (PlayerActor.Instance.GetLocation());
            }
        }
    }

    /// <summary>
    /// Direct contact from the player forces interaction and the move-in behaviour at long range.
    /// No reaction is queued, so the next decision engages at once.
    /// </summary>
    public override void ReceiveInteraction (Actor instigator)
    {
        m_InteractingWithPlayer = true;
        m_DirectlyAttackedByPlayer = true;
        SetAlert (false);
    }

    // this shouldn't be reserved to player alone, but it is for now
    private bool CanSeePlayer()
    {
        PlayerActor pa = PlayerActor.Instance;
        return CanSeeTarget180 (pa);
    }

    /// <summary>
    /// Requires the actor's hex to be player-visible. It then tests the dot product of its facing
    /// with the direction to the player's hex object: a player directly behind gives -1 and fails,
    /// and one exactly to the side passes only because the origin is pushed back.
    /// </summary>
    private bool CanSeePlayer180PlayerVision()
    {
        if (!GridRenderer.Instance.GetHexGrid().GetHex (GetLocation()).GetPlayerVisible())
        {
            return false;
        }

        Vector3 look_position = transform.position - transform.forward*0.1f; // bump the origin back a bit so the dot product calc is more accurate
        // yaaay legacy structure code, it IS the truth damnit
        Vector3 check_vector = (GridRenderer.Instance.GetHexGrid().GetHexObject (PlayerActor.Instance.GetLocation()).transform.position - look_position).normalized;
        if (Vector3.Dot (transform.forward, check_vector) >= 0)
        {
            return true;
        }

        return false;
    }

    public bool PlayerForcingInteraction()
    {
        if (CanSeePlayer())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Dead or unalerted actors report false even if m_InteractingWithPlayer is still set.
    /// </summary>
    public bool IsInteractingWithPlayer()
    {
        // if dead automatically no lmao
        if (!m_Alert || IsDead())
        {
            return false;
        }

        if (m_InteractingWithPlayer)
        {
            return true;
        }

        return false;
    }

    public int GetCacheDistToPlayer()
    {
        return m_CachePathDistanceToPlayer;
    }

    /// <summary>
    /// True at or below half of maximum health; with a maximum of 10, that is 5 or less.
    /// </summary>
    public bool InSquadDanger()
    {
        if (m_Health <= m_ActorDefinition.m_MaxHealth * 0.5f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks each definition whose focus window contains the current focus. Thresholds rise with
    /// num_interacting from 0 to 3: health from 25% to 50% of max, focus from 1 to 4, and ammo from
    /// 10% to 25% of a clip. A healing definition triggers at 2 health or less whatever the
    /// fraction.
    /// </summary>
    public bool ShouldRetreat (int num_interacting)
    {
        foreach (ActionDefinition action_def in m_ActionDefs)
        {
            if (m_Focus >= action_def.m_FocusSelfMin &&
                m_Focus <= action_def.m_FocusSelfMax)
                {
                    float health_percent = MathN.Map (num_interacting, 0, 3, 0.25f, 0.5f);
                    if (action_def.m_HealthSelfAdjust > 0)
                    {
                        if (m_Health <= 2 || (float)m_Health / (float)m_ActorDefinition.m_MaxHealth <= health_percent)
                        {
                            UnityEngine.Debug.Log (GetName() + " retreating for health.");
                            return true;
                        }
                    }
                    
                    float focus_threshold = MathN.Map (num_interacting, 0, 3, 1, 4);
                    if (action_def.m_FocusSelfAdjust > 0 && m_Focus <= focus_threshold)
                    {
                        UnityEngine.Debug.Log (GetName() + " retreating for focus.");
                        return true;
                    }

                    float ammo_fraction = MathN.Map(num_interacting, 0, 3, 0.1f, 0.25f);
                    if (action_def.m_ReloadGun && HasWeapon() && m_Weapon.m_Clips > 0 &&  (float)m_Weapon.m_Ammunition / 
                        (float)m_Weapon.GetWeaponData().m_ShotsPerClip <= ammo_fraction)
                    {
                        UnityEngine.Debug.Log (GetName() + " retreating to reload.");
                        return true;
                    }
                }
        }

        return false;
    }

    /// <summary>
    /// Counts the previous action as well as the current one, so an actor stays counted for one
    /// action after shooting or throwing its gun.
    /// </summary>
    public bool IsShooting()
    {
        if (m_PreviousSpecificActionType == SpecificActionType.Shoot || m_PreviousSpecificActionType == SpecificActionType.ThrowGun ||
            m_CurrentSpecificActionType == SpecificActionType.Shoot || m_CurrentSpecificActionType == SpecificActionType.ThrowGun)
        {
            return true;
        }

        return false;        
    }

    /// <summary>
    /// True when the previous or current action is any of judo throw, strike, shoot, push or gun
    /// throw.
    /// </summary>
    public bool IsAttacking ()
    {
        if (m_PreviousSpecificActionType == SpecificActionType.JudoThrow || m_PreviousSpecificActionType == SpecificActionType.Strike ||
            m_PreviousSpecificActionType == SpecificActionType.Shoot || m_PreviousSpecificActionType == SpecificActionType.Push
            || m_PreviousSpecificActionType == SpecificActionType.ThrowGun
            || m_CurrentSpecificActionType == SpecificActionType.JudoThrow || m_CurrentSpecificActionType == SpecificActionType.Strike ||
            m_CurrentSpecificActionType == SpecificActionType.Shoot || m_CurrentSpecificActionType == SpecificActionType.Push
            || m_CurrentSpecificActionType == SpecificActionType.ThrowGun)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The melee subset of IsAttacking: judo throw, strike or push, previous or current.
    /// </summary>
    public bool IsMeleeAttacking()
    {
        if (m_PreviousSpecificActionType == SpecificActionType.JudoThrow || m_PreviousSpecificActionType == SpecificActionType.Strike ||
            m_PreviousSpecificActionType == SpecificActionType.Push ||
            m_CurrentSpecificActionType == SpecificActionType.JudoThrow || m_CurrentSpecificActionType == SpecificActionType.Strike ||
            m_CurrentSpecificActionType == SpecificActionType.Push)
        {
            return true;
        }

        return false;
    }

    private int GetIdealRangeFromWeapon()
    {
        ActionDefinition[] action_defs = m_Weapon.GetWeaponData().GetActionDefinitionAsArray();
        int num_atts = 0;
        int add_min = 0;
        int add_max = 0;

        for (int i = 0; i < action_defs.Length; i++)
        {
            ActionDefinition action_def = action_defs[i];
            if (action_def.m_ActionType == ActionType.Attack)
            {
                num_atts ++;
                add_min += action_def.m_MinimumRange;
                add_max += action_def.m_MaximumRange;
            }
        }

        return ((add_min / num_atts + add_max / num_atts) / 2);
    }

    /// <summary>
    /// The timeline block and hover marker always follow value. The stat display and path line are
    /// only changed for living actors.
    /// </summary>
    public void ShowActorHoverStats (bool value)
    {
        TimelineHandler.Instance.SetMaximizeBlock (GetName(), value);
        SetInterfaceTargetHovered (value);
        if (!IsDead())
        {
            SetStatVisiblity (value);
            SetMovePathVisibility (value);
        }
    }

    public void ShowActorHovered (bool value)
    {
        SetInterfaceTargetHovered (value);
    }

    /// <summary>
    /// Extended stats are switched on whatever value is passed; value only toggles the stat display
    /// object. The floater timer is reset and the attack stats refreshed each time.
    /// </summary>
    public void SetStatVisiblity (bool value)
    {
        SetExtendedStatVisibility (true);
        m_StatDisplay.gameObject.SetActive (value);
        m_AttackFloaterTimer = 0;
        UpdateAttackStats();
    }

    public void SetExtendedStatVisibility (bool value)
    {
        m_StatDisplay.SetExtendedStatsVisible (value);
    }

    public void SetMovePathVisibility (bool value)
    {
        m_PathLine.gameObject.SetActive (value);
    }

    /// <summary>
    /// Adds the patrol fields and alert state that Spawn(SaveActor) reads back. Interaction and
    /// just-spawned state are not written.
    /// </summary>
    public override SaveActor GetSaveActor()
    {
        SaveActor sa = base.GetSaveActor();

        sa.m_PatrolMode = m_PatrolMode;
        sa.m_StartingRoom = m_StartingRoom;
        sa.m_PatrolDestination = m_MoveDestination;
        
        sa.m_Alert = m_Alert;

        return sa;
    }

    /// <summary>
    /// The base is always called with false. Only the first sighting that does not come from
    /// initialization marks the actor as seen, alerts the player to a new enemy and shows its
    /// interface target.
    /// </summary>
    public override void ShowVisibleToPlayer(bool from_initialize = false)
    {
        base.ShowVisibleToPlayer(false);
        if (!m_SeenByPlayer && !from_initialize)
        {
            m_SeenByPlayer = true;
            PlayerActor.Instance.AlertOnNewEnemy (this);
            m_InterfaceTarget.gameObject.SetActive (true);
        }
    }

    /// <summary>
    /// The interface target is hidden only for actors the player has never seen. Once seen, it
    /// stays visible when the actor goes out of view.
    /// </summary>
    public override void HideVisibleToPlayer()
    {
        base.HideVisibleToPlayer();
        if (!m_SeenByPlayer)
        {
            m_InterfaceTarget.gameObject.SetActive (false);
        }
    }
}
