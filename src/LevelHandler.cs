using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;
using FrontendFramework.Tasks.UIManagerTasks;

/// <summary>
/// Runs one level. LoadMap starts it: the player is placed and initialized first (so it keeps the
/// top timeline bar), then the start enemies spawn and the timeline, camera, chess clock and exits
/// are readied. It keeps the level's pickups, dropped weapons and room links, ends the level when
/// the player reaches an exit or an end-level enemy dies, and opens the pause menu.
/// </summary>
public class LevelHandler : MonoBehaviour
{
    private static LevelHandler instance = null;
    /// <summary>
    /// Null while no level is loaded, so callers can tell a level from the menus.
    /// </summary>
    public static LevelHandler Instance { get { return instance; } }

    // Exposed Variables
    [Header("Level")]
    [SerializeField]
    private LevelEntryExitPoint m_EntryPoint = null;
    [SerializeField]
    private List<LevelEntryExitPoint> m_ExitPoints = new List<LevelEntryExitPoint>();
    /// <summary>
    /// Indexed by room ID: the rooms each room links to.
    /// </summary>
    [SerializeField]
    private List<RoomLink> m_RoomLinks = new List<RoomLink>();
    [SerializeField]
    private List<WeaponPickup> m_WeaponSpawns = new List<WeaponPickup>();
    [SerializeField]
    [Tooltip("Seconds between an end-level death and the level complete screen.")]
    private float m_ProceedDelay = 2.0f;

    [Header("Interface")]
    [SerializeField]
    private RectTransform m_TargetContainer = null;
    [SerializeField]
    private string m_LevelCompleteScreen = "LevelComplete";
    [SerializeField]
    private string m_LevelFailScreen = "LevelFail";
    [SerializeField]
    private string m_PauseMenuScreen = "IngameMenu";
    public Color m_DangerColor = Color.red;
    public PostProcessProfile m_ReplayPostProcessProfile;

    /// <summary>
    /// Set when the level is about to be unloaded; the level then no longer ends or pauses.
    /// </summary>
    [HideInInspector]
    public bool m_WaitingToDeinitialize = false;
    /// <summary>
    /// True while the pause menu is open.
    /// </summary>
    public bool PauseActive { get; set; }

    // Local Variables
    private List<HealthPickup> m_HealthPickups = new List<HealthPickup>();
    private List<WeaponPickup> m_DroppedWeapons = new List<WeaponPickup>();
    private int m_DroppedWeaponCount = 0;
    private List<int> m_PlayerRooms = new List<int>();
    private bool m_LevelStarted = false;
    private bool m_LevelEnded = false;
    private bool m_ProceedQueued = false;

    // Functions
    //  Unity Functions

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    void Update()
    {
        if (!m_LevelStarted || m_LevelEnded || m_WaitingToDeinitialize)
            return;
        if (!Input.GetKeyDown(KeyCode.Escape))
            return;

        // The open pause menu, or its settings page, handles Escape; the menu clears PauseActive
        // when it closes.
        if (PauseActive)
            return;

        if (TutorialHandler.Instance.IsTutorialBeingDisplayed() || PlayerActor.Instance.IsDead())
            return;

        PauseActive = true;
        TaskManager.EnqueueTask(new MakeScreenActiveTask(m_PauseMenuScreen));
    }

    //  Custom Functions

    /// <summary>
    /// Starts the level, from its start state or, given a save, from the saved state. The player's
    /// loadout, the current node's stash and the level statistics come from the MetagameManager's
    /// GameData when there is one.
    /// Expects every ActorSpawner and pickup to have run Start.
    /// </summary>
    public void LoadMap(SaveGame save_game = null)
    {
        PlayerActor player = PlayerActor.Instance;
        MetagameManager metagame = FindObjectOfType<MetagameManager>();
        MetagameData game_data = metagame ? metagame.GameData : null;

        m_LevelEnded = false;
        m_ProceedQueued = false;
        m_WaitingToDeinitialize = false;
        PauseActive = false;

        if (game_data != null)
        {
            game_data.CurrentLevelStats = (save_game != null && save_game.m_LevelStats != null) ? save_game.m_LevelStats : new LevelStats();
        }

        if (save_game != null && save_game.m_SaveHexList != null)
        {
            GridRenderer.Instance.GetHexGrid().LoadFromSaveHexList(save_game.m_SaveHexList);
        }

        SaveActor save_player = GetSaveActor(save_game, player.GetName());
        if (save_player != null)
        {
            player.InitializeLocation(save_player.m_Coords, save_player.m_Rotation);
        }
        else if (m_EntryPoint)
        {
            player.InitializeLocation(m_EntryPoint.GetLocation(), m_EntryPoint.transform.rotation);
        }
        else
        {
            player.InitializeLocation(player.GetLocation(), player.transform.rotation);
        }
        player.Initialize();
        if (save_game == null)
        {
            player.InitializeLoadout(game_data != null ? game_data.Loadout : null);
        }

        if (save_game == null)
        {
            SquadHandler.Instance.SpawnAllStartSpawners();
        }
        else
        {
            if (save_game.m_SaveActorList != null)
            {
                foreach (SaveActor save_actor in save_game.m_SaveActorList)
                {
                    if (save_actor.m_Name != player.GetName())
                        CompActor.Spawn(save_actor);
                }
            }
            if (save_game.m_SaveSpawnValues != null)
            {
                SquadHandler.Instance.LoadSaveSpawnValues(save_game.m_SaveSpawnValues);
            }
        }

        // The weapons lying in the level are recorded for the replay, so picking one up can be
        // replayed.
        for (int i = 0; i < m_WeaponSpawns.Count; i++)
        {
            m_WeaponSpawns[i].Initialize("spawn " + i);
            RecordWeaponForReplay(m_WeaponSpawns[i], player);
        }
        // A campaign node's stash: its bandages join the loadout's, and its weapons lie by the
        // player at the entry point, recorded for the replay as the spawns are.
        NodeData node = (save_game == null && game_data != null) ? game_data.CurrentNode : null;
        if (node != null)
        {
            player.AddHealthResource(node.GetStashedPainkillerCount());
            List<WeaponData> stashed_weapons = node.GetStashedWeapons();
            if (stashed_weapons != null)
            {
                foreach (WeaponData weapon_data in stashed_weapons)
                {
                    AddDroppedWeapon(weapon_data.GetNewWeapon(true), player.GetLocation(), player);
                }
            }
        }
        if (save_game != null)
        {
            LoadPickupsFromSave(save_game);
        }

        foreach (LevelEntryExitPoint exit_point in m_ExitPoints)
        {
            exit_point.Initialize();
        }

        player.PostInitialize();

        if (save_game == null)
        {
            TimelineHandler.Instance.Initialize();
        }
        else
        {
            TimelineHandler.Instance.Initialize(save_game);
        }

        if (save_game != null)
        {
            CameraHandler.Instance.Initialize(save_game.m_CameraZoom, save_game.m_CameraRotate, Vector3.zero);
        }
        else if (m_EntryPoint)
        {
            CameraHandler.Instance.Initialize(m_EntryPoint.GetCameraZoom(), m_EntryPoint.GetCameraRotate(), m_EntryPoint.PanOffset);
        }
        else
        {
            // Midway zoom at the first hex facing.
            CameraHandler.Instance.Initialize(0.5f, 30.0f, Vector3.zero);
        }

        // The camera pans over the grid's hexes and not beyond them.
        SetCameraBounds();

        // The chess clock runs only in the chess clock difficulty.
        CanvasRoot.Instance.ChessClock.SetEnabled(game_data != null && game_data.Difficulty == GameDifficulty.ChessClock);

        // The save names the scene of this level, so continuing loads it again.
        SaveGameHandler.GetInstance().UpdateLevel(gameObject.scene.name);

        m_LevelStarted = true;
    }

    private SaveActor GetSaveActor(SaveGame save_game, string actor_name)
    {
        if (save_game == null || save_game.m_SaveActorList == null)
            return null;

        foreach (SaveActor save_actor in save_game.m_SaveActorList)
        {
            if (save_actor.m_Name == actor_name)
                return save_actor;
        }
        return null;
    }

    private void LoadPickupsFromSave(SaveGame save_game)
    {
        if (save_game.m_SaveDroppedWeapons != null)
        {
            foreach (SaveWeaponPickup saved in save_game.m_SaveDroppedWeapons)
            {
                if (saved.m_HasWeapon)
                    AddDroppedWeapon(saved.m_Weapon, saved.m_Location, null);
            }
        }

        if (save_game.m_SaveWeaponPickup != null && !save_game.m_SaveWeaponPickup.m_HasWeapon)
        {
            WeaponPickup spawn = GetWeaponSpawn(save_game.m_SaveWeaponPickup.m_Location);
            if (spawn)
                spawn.PickUpWeapon();
        }

        if (save_game.m_SaveHealthPickup != null)
        {
            foreach (HealthPickup health_pickup in m_HealthPickups)
            {
                if (health_pickup.GetLocation().Equals(save_game.m_SaveHealthPickup.m_Location))
                    health_pickup.LoadFromSave(save_game.m_SaveHealthPickup);
            }
        }
    }

    public RectTransform GetTargetContainer()
    {
        return m_TargetContainer;
    }

    //  Saving

    /// <summary>
    /// Saves the level at the end of the player's turn: the grid, the spawners, the camera and the
    /// level statistics go into the current save, then the timeline's actors and effects, which
    /// writes the save to disk.
    /// </summary>
    public void SaveLevel()
    {
        SaveGame save_game = SaveGameHandler.GetInstance().GetCurrentSave();
        save_game.m_SaveHexList = GridRenderer.Instance.GetHexGrid().GetSaveHexList();
        save_game.m_SaveSpawnValues = SquadHandler.Instance.GetSaveSpawnValues();
        save_game.m_CameraZoom = CameraHandler.Instance.GetZoomValue();
        save_game.m_CameraRotate = CameraHandler.Instance.GetRotationValue();
        save_game.m_LevelStats = LevelStats.GetCurrentLevelStats();
        TimelineHandler.Instance.UpdateSave();
    }

    /// <summary>
    /// The pan bounds are the smallest and largest world x and z of the grid's hexes.
    /// </summary>
    private void SetCameraBounds()
    {
        HexGrid hex_grid = GridRenderer.Instance.GetHexGrid();
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);
        for (int x = 0; x < hex_grid.GetSize(); x++)
        {
            for (int z = 0; z < hex_grid.GetSize(); z++)
            {
                Vector3 position = hex_grid.GetHexObject(x, z).transform.position;
                min = new Vector2(Mathf.Min(min.x, position.x), Mathf.Min(min.y, position.z));
                max = new Vector2(Mathf.Max(max.x, position.x), Mathf.Max(max.y, position.z));
            }
        }
        CameraHandler.Instance.SetBounds(min, max);
    }

    //  Rooms and exits

    public List<int> GetRoomLinks(int room)
    {
        if (room < 0 || room >= m_RoomLinks.Count || m_RoomLinks[room] == null)
        {
            return new List<int>();
        }
        return new List<int>(m_RoomLinks[room].m_LinkList);
    }

    /// <summary>
    /// Keeps the rooms the player can see; an exit in one of them explains why it is closed.
    /// </summary>
    public void UpdatePlayerRoom(List<int> rooms)
    {
        m_PlayerRooms = rooms != null ? new List<int>(rooms) : new List<int>();
        UpdateExitIndicators();
    }

    /// <summary>
    /// Exits are closed while an enemy is engaged with the player.
    /// </summary>
    private bool CanUseExits()
    {
        return SquadHandler.Instance.NumInteractingActors() == 0;
    }

    private void UpdateExitIndicators()
    {
        bool usable = CanUseExits();
        foreach (LevelEntryExitPoint exit_point in m_ExitPoints)
        {
            if (exit_point.IsDestination())
            {
                exit_point.SetIndicatorActive(usable, !usable && m_PlayerRooms.Contains(exit_point.GetRoom()));
            }
        }
    }

    //  Ending the level

    /// <summary>
    /// Ends the level once the player, alive and with no action running, stands on an open exit.
    /// </summary>
    public void CheckProceedLevel()
    {
        if (!m_LevelStarted || m_LevelEnded || m_WaitingToDeinitialize)
            return;

        UpdateExitIndicators();

        PlayerActor player = PlayerActor.Instance;
        if (player.IsDead() || TimelineHandler.Instance.GetIsPlaying() || !CanUseExits())
            return;

        foreach (LevelEntryExitPoint exit_point in m_ExitPoints)
        {
            if (exit_point.IsDestination() && exit_point.GetLocation().Equals(player.GetLocation()))
            {
                ProceedLevel();
                return;
            }
        }
    }

    /// <summary>
    /// Ends the level after m_ProceedDelay seconds, so the last death can play out.
    /// </summary>
    public void DelayProceed()
    {
        if (m_LevelEnded || m_ProceedQueued)
            return;

        m_ProceedQueued = true;
        StartCoroutine(DelayProceedTimer());
    }

    private IEnumerator DelayProceedTimer()
    {
        yield return new WaitForSeconds(m_ProceedDelay);
        m_ProceedQueued = false;
        ProceedLevel();
    }

    /// <summary>
    /// Wins the level once: the player leaves with at least 3 health and full focus, that state and
    /// the level statistics go to the metagame, play stops and the complete screen opens.
    /// </summary>
    public void ProceedLevel()
    {
        PlayerActor player = PlayerActor.Instance;
        if (m_LevelEnded || m_WaitingToDeinitialize || player.IsDead())
            return;

        m_LevelEnded = true;
        PauseActive = false;

        player.RefreshStatsOnLevelExit();
        MetagameManager metagame = FindObjectOfType<MetagameManager>();
        if (metagame && metagame.GameData != null)
        {
            metagame.PresistPlayerState(player.HasWeapon() ? player.GetWeapon() : null, player.GetHealth(), player.GetFocus(), player.GetHealthResource(), player.GetSuitPowers());
            metagame.GameData.CombineLevelStats();
        }

        TimelineHandler.Instance.MenuSetPause(true, true, false);
        CanvasRoot.Instance.ChessClock.SetEnabled(false);
        OpenLevelCompleteScreen();
    }

    /// <summary>
    /// Also used again when the replay of the won level ends.
    /// </summary>
    public void OpenLevelCompleteScreen()
    {
        UIManager.GetShellComponent("PauseOverlay").Show();
        TaskManager.EnqueueTask(new MakeScreenActiveTask(m_LevelCompleteScreen));
    }

    /// <summary>
    /// Called once the player's death has played out. Only the real time of the failed run counts
    /// toward the campaign statistics.
    /// </summary>
    public void OpenLevelLostScreen()
    {
        if (m_LevelEnded || m_WaitingToDeinitialize)
            return;

        m_LevelEnded = true;
        PauseActive = false;
        CanvasRoot.Instance.ChessClock.SetEnabled(false);

        MetagameManager metagame = FindObjectOfType<MetagameManager>();
        if (metagame && metagame.GameData != null)
        {
            metagame.GameData.CombineFailedLevelStats();
        }

        TaskManager.EnqueueTask(new MakeScreenActiveTask(m_LevelFailScreen));
    }

    /// <summary>
    /// Closes the pause menu from outside (a tutorial about to show) and resumes the timeline.
    /// </summary>
    public void ExternalUnPause()
    {
        if (!PauseActive)
            return;

        PauseActive = false;
        UIManager.DisableCurrentActiveScreneImmediatly(true);
        TimelineHandler.Instance.MenuSetPause(false);
    }

    //  Pickups

    public void RegisterHealthPickup(HealthPickup health_pickup)
    {
        if (!m_HealthPickups.Contains(health_pickup))
            m_HealthPickups.Add(health_pickup);
    }

    /// <summary>
    /// The unused, filled health pickup on this hex, or null.
    /// </summary>
    public HealthPickup GetHealthPickup(HexCoordinates location)
    {
        foreach (HealthPickup health_pickup in m_HealthPickups)
        {
            if (health_pickup && !health_pickup.HasBeenUsed() && health_pickup.GetNumResources() > 0 && health_pickup.GetLocation().Equals(location))
                return health_pickup;
        }
        return null;
    }

    /// <summary>
    /// The level spawn or dropped weapon still lying on this hex, or null.
    /// </summary>
    public WeaponPickup GetWeaponSpawn(HexCoordinates location)
    {
        foreach (WeaponPickup pickup in GetAllWeaponPickups())
        {
            if (pickup.HasWeapon() && pickup.GetLocation().Equals(location))
                return pickup;
        }
        return null;
    }

    private List<WeaponPickup> GetAllWeaponPickups()
    {
        List<WeaponPickup> result = new List<WeaponPickup>();
        foreach (WeaponPickup pickup in m_WeaponSpawns)
        {
            if (pickup)
                result.Add(pickup);
        }
        foreach (WeaponPickup pickup in m_DroppedWeapons)
        {
            if (pickup)
                result.Add(pickup);
        }
        return result;
    }

    /// <summary>
    /// Lays the weapon on the nearest walkable hex to drop_location that holds no other weapon,
    /// and returns that hex. With an actor, the drop is recorded for the replay under its name.
    /// </summary>
    public HexCoordinates AddDroppedWeapon(Weapon weapon, HexCoordinates drop_location, Actor actor)
    {
        HexCoordinates location = GetFreeDropLocation(drop_location);

        GameObject pickup_object = new GameObject("Dropped " + weapon.m_Name);
        SceneManager.MoveGameObjectToScene(pickup_object, gameObject.scene);
        WeaponPickup pickup = pickup_object.AddComponent<WeaponPickup>();
        pickup.SetLocation(location, true);
        pickup.Initialize(weapon, "dropped " + m_DroppedWeaponCount);
        m_DroppedWeaponCount++;
        m_DroppedWeapons.Add(pickup);

        if (actor != null)
        {
            RecordWeaponForReplay(pickup, actor);
        }
        pickup.UpdateIconVisibility();

        return location;
    }

    private HexCoordinates GetFreeDropLocation(HexCoordinates origin)
    {
        HexGrid hex_grid = GridRenderer.Instance.GetHexGrid();
        // Searches ring by ring outward; ring 0 is the origin itself.
        for (int range = 0; range < hex_grid.GetSize() * 2; range++)
        {
            foreach (Hex hex in hex_grid.GetCellsAtRange(origin, range))
            {
                if (hex.CanMoveInto() && GetWeaponSpawn(hex.GetCoords()) == null)
                    return hex.GetCoords();
            }
        }
        return origin;
    }

    private void RecordWeaponForReplay(WeaponPickup pickup, Actor actor)
    {
        ReplayAddEnvWeapon.AddReplayAddEnvWeapon(actor.GetName(), pickup.GetWeapon().m_WeaponData, pickup.transform.position, pickup.transform.rotation, pickup.ReplayID);
    }

    /// <summary>
    /// Removes every weapon lying in the level, spawns included, before the replay places them
    /// again from its markers.
    /// </summary>
    public void ClearDroppedWeapons()
    {
        foreach (WeaponPickup pickup in GetAllWeaponPickups())
        {
            Destroy(pickup.gameObject);
        }
        m_DroppedWeapons.Clear();
    }

    /// <summary>
    /// Pickup and door buttons are shown for the hexes the player can see and hidden once used.
    /// </summary>
    public void UpdateWorldButtonVisibility()
    {
        foreach (HealthPickup health_pickup in m_HealthPickups)
        {
            if (health_pickup)
                health_pickup.UpdateIconVisibility();
        }
        foreach (WeaponPickup pickup in GetAllWeaponPickups())
        {
            pickup.UpdateIconVisibility();
        }
        foreach (HexObject door_switch in GetDoorSwitchObjects())
        {
            door_switch.UpdateIconVisibility();
        }
    }

    /// <summary>
    /// Closes every pickup and door action button; they open again while the player stands on
    /// their hex.
    /// </summary>
    public void HideAllPickupButtons()
    {
        foreach (HealthPickup health_pickup in m_HealthPickups)
        {
            if (health_pickup)
                health_pickup.SetButtonVisibility(false);
        }
        foreach (WeaponPickup pickup in GetAllWeaponPickups())
        {
            pickup.SetButtonVisibility(false);
        }
        foreach (HexObject door_switch in GetDoorSwitchObjects())
        {
            door_switch.SetButtonVisibility(false);
        }
    }

    /// <summary>
    /// The hex objects that carry a door action button.
    /// </summary>
    private List<HexObject> GetDoorSwitchObjects()
    {
        List<HexObject> result = new List<HexObject>();
        HexGrid hex_grid = GridRenderer.Instance.GetHexGrid();
        for (int x = 0; x < hex_grid.GetSize(); x++)
        {
            for (int z = 0; z < hex_grid.GetSize(); z++)
            {
                HexObject hex_object = hex_grid.GetHexObject(x, z);
                if (hex_object && hex_object.GetActionButton())
                    result.Add(hex_object);
            }
        }
        return result;
    }
}
