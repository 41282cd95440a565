/*
 * Holds one hex cell's state: its coordinates, its linked scene object, visibility and environment
 * bit flags, door and trigger settings, and runtime bookkeeping for pathfinding and melee. Sight,
 * selection and push queries all build on CanMoveInto, which treats Inactive cells as closed and
 * reads the walkable flag only for door and breakable-wall cells. SetNeighbors stores six neighbor
 * coordinates, and GetNeighborCoordsAsList packs them into a lazily cached list. Only doors,
 * breakable walls and cells with a trigger array produce save records; loading restores the
 * walkable, spawn and melee flags, and reopens the doors of a walkable door cell.
 */
using AK.Wwise;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable lets Unity store instances inside other serialized objects; the SerializeField
/// members are saved and shown in the inspector, while the plain private fields are not saved.
/// </summary>
[System.Serializable]
public class Hex
{
    /// <summary>
    /// Only the coordinates are set here, so m_HexObject stays null until SetHexObject;
    /// GetWorldPosition, CanSelectForMove, TriggerOpenDoors and LoadFromSaveHex dereference it.
    /// </summary>
    public Hex(HexCoordinates _coords)
    {
        m_Coordinates = _coords;
    }

    [SerializeField] private HexObject m_HexObject = null;
    [SerializeField] private HexCoordinates m_Coordinates;

    [Header("Environment Flags")]
    [SerializeField] private Visibility m_Visibility = Visibility.Inactive;
    [SerializeField] private Noise m_StartingNoise = Noise.Silent;
    /// <summary>
    /// Bit flags combined with OR; a value of exactly 0 means a plain cell, which CanMoveInto and
    /// IsValidForCameraReplay test for.
    /// </summary>
    [SerializeField, BitMask(typeof(EnvironmentType))] private EnvironmentType m_EnvironmentType;
    [SerializeField] private int m_RoomID = 0;
    public float HeightCull = 0f;

    [Header("Doors")]
    [SerializeField] private float m_SwitchDuration = 0.5f;
    [SerializeField] private List<DoorProp> m_DoorPropList = new List<DoorProp>();

    [Header("Environment Values")]
    [SerializeField] private int m_Damage;
    [SerializeField] private float m_Duration;
    [SerializeField] private float m_TargetDoorDuration;
    [SerializeField] private bool m_Walkable;
    [SerializeField] private List<HexObject> m_DoorList = null;
    [SerializeField] private string m_DoorName = null;
    [SerializeField] private bool m_ElevatorStyle;
    public AK.Wwise.Event m_OpenSoundEvent = null;

    [Header("Triggers")]
    [SerializeField] private string[] m_TriggerStrings;
    [SerializeField] private int m_PlayerTriggerRange = 0;
    [HideInInspector, SerializeField] private int m_NumSpawn = 0;
    [SerializeField] private float m_TriggerDelay;
    [HideInInspector, SerializeField] private string m_SpawnGroup = null;
    /// <summary>
    /// Exposed through HasTriggered and SetTriggered, and written to and read from SaveHex.
    /// </summary>
    private bool m_HasSpawned = false;
    /// <summary>
    /// Added to the base cost of 1 in GetPathfindCost.
    /// </summary>
    private float m_PathfindAdjust = 0;
    private bool m_PlayerVisible = false;
    private bool m_PlayerVisibleGoon = false;
    private bool m_MeleeReserved = false;

    /// <summary>
    /// Holds distinct strings, because AddNearbyActor skips duplicates; its count drives
    /// GetNearbyActorCost.
    /// </summary>
    private List<string> m_NearbyActors = new List<string>();

    [HideInInspector, SerializeField] private HexCoordinates m_HexLeft;
    [HideInInspector, SerializeField] private HexCoordinates m_HexTopLeft;
    [HideInInspector, SerializeField] private HexCoordinates m_HexTopRight;
    [HideInInspector, SerializeField] private HexCoordinates m_HexRight;
    [HideInInspector, SerializeField] private HexCoordinates m_HexBotRight;
    [HideInInspector, SerializeField] private HexCoordinates m_HexBotleft;

    /// <summary>
    /// Filled lazily by GetNeighborCoordsAsList from the six neighbor fields.
    /// </summary>
    private List<HexCoordinates> m_NeighborList = new List<HexCoordinates>();

    /// <summary>
    /// Vector3.zero marks "not computed yet".
    /// </summary>
    private Vector3 m_CachedWorldPosition = Vector3.zero;

    public HexCoordinates GetCoords()
    {
        return m_Coordinates;
    }

    public Visibility GetVisibility()
    {
        return m_Visibility;
    }

    public Noise GetStartingNoise()
    {
        return m_StartingNoise;
    }

    public EnvironmentType GetEnvironmentType()
    {
        return m_EnvironmentType;

    }

    public void SetVisibility(Visibility value)
    {
        m_Visibility = value;
    }

    public void SetPlayerVisibility(bool value)
    {
        m_PlayerVisible = value;
    }
    public bool GetPlayerVisible()
    {
        return m_PlayerVisible;
    }

    public void SetPlayerVisibleGoon(bool value)
    {
        m_PlayerVisibleGoon = value;
    }
    public bool GetPlayerVisibleGoon()
    {
        return m_PlayerVisibleGoon;
    }

    /// <summary>
    /// The position is the coordinate-derived position with its y replaced by the linked object's
    /// height, computed once and then reused. A cell whose result is exactly the origin is
    /// recomputed on every call, and later moves of the object are not picked up.
    /// </summary>
    public Vector3 GetWorldPosition()
    {
        if (m_CachedWorldPosition == Vector3.zero)
        {
            m_CachedWorldPosition = HexHelper.GetPositionFromCoords(m_Coordinates) + new Vector3(0, m_HexObject.transform.position.y, 0);
        }

        return m_CachedWorldPosition;
    }

    public HexObject GetHexObject()
    {
        return m_HexObject;
    }

    public void SetHexObject(HexObject value)
    {
        m_HexObject = value;
    }

    public string[] GetTriggerStrings()
    {
        return m_TriggerStrings;
    }

    public int GetPlayerTriggerRange()
    {
        return m_PlayerTriggerRange;
    }

    public string GetDoorName()
    {
        return m_DoorName;
    }

    public float GetTriggerDelay()
    {
        return m_TriggerDelay;
    }

    public bool GetElevatorStyle()
    {
        return m_ElevatorStyle;
    }

    /// <summary>
    /// The checks run in order: an Inactive cell blocks sight, any enterable cell passes, and
    /// otherwise a SeeOnly or HalfHeightBlock flag lets sight through.
    /// </summary>
    public bool CanSeePast()
    {
        if (m_Visibility == Visibility.Inactive)
        {
            return false;
        }
        
        if(CanMoveInto())
        {
            return true;
        }

        if (UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.SeeOnly))
        {
            return true;
        }

        if (UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.HalfHeightBlock))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same checks as CanSeePast, except that HalfHeightBlock does not let sight through. A
    /// half-height cell that is not enterable therefore returns true there and false here.
    /// </summary>
    public bool CanSeePastIfCrouched()
    {
        if (m_Visibility == Visibility.Inactive)
        {
            return false;
        }

        if (CanMoveInto())
        {
            return true;
        }

        if (UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.SeeOnly))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Requires both an enterable cell and the linked object's consent, so m_HexObject must be set
    /// for any enterable cell.
    /// </summary>
    public bool CanSelectForMove()
    {
        if (CanMoveInto() && m_HexObject.GetSelectableForMove())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Door and breakable-wall cells follow m_Walkable. Other cells are enterable only with no
    /// flags or with DoorSwitch set. Example: Water alone gives false, DoorSwitch|Water gives true,
    /// and Door|Water with m_Walkable false gives false.
    /// </summary>
    public bool CanMoveInto()
    {
        if (m_Visibility == Visibility.Inactive)
        {
            return false;
        }

        if (UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.Door) || UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.BreakableWall))
        {
            return m_Walkable;
        }

        if (m_EnvironmentType == (EnvironmentType)0 || UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.DoorSwitch))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// stop reports whether the pushed actor halts on this cell. An enterable cell returns true
    /// with stop false, even a walkable breakable wall. A non-enterable InstantDeath or
    /// BreakableWall cell returns true with stop true, and anything else returns false.
    /// </summary>
    public bool CanBePushedInto(out bool stop)
    {
        stop = false;

        if (CanMoveInto())
        {
            return true;
        }

        if(UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.InstantDeath) || UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.BreakableWall))
        {
            stop = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Accepts only Visible cells with no environment flags at all.
    /// </summary>
    public bool IsValidForCameraReplay()
    {
        if(m_Visibility == Visibility.Visible && m_EnvironmentType == (EnvironmentType)0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The cost is the base 1 plus the adjustment; for example, an adjustment of 0.5 gives 1.5. The
    /// nearby-actor cost is reported separately.
    /// </summary>
    public float GetPathfindCost()
    {
        return 1f + m_PathfindAdjust;
    }

    public void SetMeleeReserved(bool value)
    {
        m_MeleeReserved = value;
    }

    public bool GetMeleeReserved()
    {
        return m_MeleeReserved;
    }

    /// <summary>
    /// Each recorded actor adds 0.1, so three actors give 0.3, and a null list gives 0.
    /// </summary>
    public float GetNearbyActorCost()
    {
        if(m_NearbyActors == null)
        {
            return 0f;
        }

        return m_NearbyActors.Count * 0.1f;
    }
    public void SetPathfindAdjust(float value)
    {
        m_PathfindAdjust = value;
    }

    /// <summary>
    /// A null list is recreated first, and a value already present is not added again.
    /// </summary>
    public void AddNearbyActor(string value)
    {
        if (m_NearbyActors == null)
        {
            m_NearbyActors = new List<string>();
        }

        if (!m_NearbyActors.Contains(value))
        {
            m_NearbyActors.Add(value);
        }
    }

    public void RemoveNearbyActor(string value)
    {
        if (m_NearbyActors == null)
        {
            m_NearbyActors = new List<string>();
        }

        if (m_NearbyActors.Contains(value))
        {
            m_NearbyActors.Remove(value);
        }
    }

    public bool GetWalkable()
    {
        return m_Walkable;
    }

    public void SetWalkable(bool value)
    {
        m_Walkable = value;
    }

    /// <summary>
    /// The walkable flag is set first, so CanMoveInto reports a door cell as open as soon as this
    /// call is made.
    /// </summary>
    public void TriggerOpenDoors()
    {
        SetWalkable(true);
        m_HexObject.OpenDoors();
    }

    public int GetDamage()
    {
        return m_Damage;
    }

    public float GetDuration()
    {
        return m_Duration;
    }

    public float GetSwitchDuration()
    {
        return m_SwitchDuration;
    }

    public float GetTargetDoorDuration()
    {
        return m_TargetDoorDuration;
    }

    public List<HexObject> GetDoorList()
    {
        return m_DoorList;
    }

    public bool HasTriggered()
    {
        return m_HasSpawned;
    }

    public void SetTriggered(bool value)
    {
        m_HasSpawned = value;
    }

    /// <summary>
    /// If the neighbor list is already populated, GetNeighborCoordsAsList keeps returning its
    /// cached contents, so these values only take effect while that list is null or empty.
    /// </summary>
    public void SetNeighbors(HexCoordinates left_set, HexCoordinates topleft_set, HexCoordinates topright_set, 
        HexCoordinates right_set, HexCoordinates botright_set, HexCoordinates botleft_set)
    {
        m_HexLeft = left_set;
        m_HexTopLeft = topleft_set;
        m_HexTopRight = topright_set;
        m_HexRight = right_set;
        m_HexBotRight = botright_set;
        m_HexBotleft = botleft_set;
    }

    /// <summary>
    /// The order is left, top-left, top-right, right, bottom-right, bottom-left. The same list
    /// instance is returned on every call, so changes a caller makes to it alter the cache.
    /// </summary>
    public List<HexCoordinates> GetNeighborCoordsAsList()
    {
        if (m_NeighborList == null || m_NeighborList.Count == 0)
        {
            m_NeighborList = new List<HexCoordinates>();
            m_NeighborList.Add(m_HexLeft);
            m_NeighborList.Add(m_HexTopLeft);
            m_NeighborList.Add(m_HexTopRight);
            m_NeighborList.Add(m_HexRight);
            m_NeighborList.Add(m_HexBotRight);
            m_NeighborList.Add(m_HexBotleft);
        }

        return m_NeighborList;
    }

    public int GetRoom()
    {
        return m_RoomID;
    }

    /// <summary>
    /// Uses Unity's object-to-bool conversion, so a destroyed object also counts as null.
    /// </summary>
    public bool IsNull()
    {
        if(m_HexObject)
        {
            return false;
        }

        return true;
    }

    public List<DoorProp> GetDoorProps()
    {
        return m_DoorPropList;
    }

    /// <summary>
    /// Any non-null trigger array qualifies, even an empty one. Every other cell returns null.
    /// </summary>
    public SaveHex GetSaveHex()
    {
        if (UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.Door)
            || UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.BreakableWall)
            || m_TriggerStrings != null)
        {
            SaveHex temp = new SaveHex();
            temp.m_Coords = m_Coordinates;
            temp.m_Walkable = m_Walkable;
            temp.m_HasSpawned = m_HasSpawned;
            temp.m_MeleeReserved = m_MeleeReserved;
            return temp;
        }
        return null;
    }

    /// <summary>
    /// sh must not be null. Doors are reopened on the linked object only for Door cells; a walkable
    /// breakable wall just gets its flag back.
    /// </summary>
    public void LoadFromSaveHex(SaveHex sh)
    {
        m_Walkable = sh.m_Walkable;
        m_HasSpawned = sh.m_HasSpawned;
        m_MeleeReserved = sh.m_MeleeReserved;

        if (m_Walkable && UtilN.HasAnyFlag((int)m_EnvironmentType, (int)EnvironmentType.Door))
        {
            m_HexObject.SetDoorsOpen();
        }
    }

    public enum Visibility
    {
        Inactive,
        Visible,
        Invisible,
    }

    public enum Noise
    {
        Silent = 0,
        Noisy = 9,
    }

    /// <summary>
    /// No member uses bit 0 or the value 0; an empty set of flags is written as (EnvironmentType)0.
    /// </summary>
    public enum EnvironmentType
    {
        SeeOnly = (1 << 1),
        Damaging = (1 << 2),
        BreakableWall = (1 << 3),
        InstantDeath = (1 << 4),
        Door = (1 << 5),
        DoorSwitch = (1 << 6),
        HalfHeightBlock = (1 << 7),     
        NamedDoor = (1 << 8),
        Water = (1 << 9),
        SpecialNoShow = (1 << 10),
    }
}
