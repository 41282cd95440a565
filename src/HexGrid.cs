/*
 * Holds a square grid of HexObject cells and answers spatial queries over it: lookups by axial
 * coordinates, range and ring scans, flood fills limited by movement, sight or room, A*
 * pathfinding, line-of-sight tests and gathering of save state. InitializeGrid must run first,
 * because it copies the 2D input into serializable rows and then gives each cell its six neighbor
 * coordinates, which the flood fills and the pathfinder read back through GetHexList. Most queries
 * scan all m_Size by m_Size cells and expect every slot to hold a HexObject. UpdateVisibleCells
 * caches its result in m_VisibleCellList for GetVisibleCells, and several methods read
 * standing-actor positions from TimelineHandler at the moment they are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HexGrid {

    /// <summary>
    /// Filter that GetCellsWithinRangeWrap applies to each candidate neighbor: MoveOnly needs
    /// CanMoveInto, SeeAndMove needs only CanSeePast, and MoveAndPlayerVis needs both CanMoveInto
    /// and GetPlayerVisible.
    /// </summary>
    public enum WrapMode
    {
        MoveOnly,
        SeeAndMove,
        MoveAndPlayerVis
    }

    /// <summary>
    /// One HexArray per x column, each holding m_Size cells indexed by z. The columns are wrapped
    /// in a class because Unity's serializer does not store multidimensional or nested arrays
    /// directly.
    /// </summary>
    [SerializeField] private HexArray[] m_HexArray;
    /// <summary>
    /// Side length of the square grid. Every bounds check compares both coordinates against it, and
    /// InitializeGrid overwrites it from the input array.
    /// </summary>
    [SerializeField] private int m_Size = 24;
    /// <summary>
    /// Not serialized; it is filled only by UpdateVisibleCells.
    /// </summary>
    private List<Hex> m_VisibleCellList = new List<Hex>();

	/// <summary>
	/// Records only the size. m_HexArray stays unset until InitializeGrid runs, so a lookup made
	/// before then has no columns to read.
	/// </summary>
	public HexGrid(int size = 24)
    {
        m_Size = size;
    }

    public int GetSize()
    {
        return m_Size;
    }

    /// <summary>
    /// The size comes from the first dimension only, so the input is treated as square. Neighbors
    /// are computed after the copy because InitializeNeighbors reads cells through GetHexObject.
    /// </summary>
    public void InitializeGrid(HexObject[,] value)
    {
        m_Size = value.GetLength(0);
        m_HexArray = Convert2DArray(value);
        InitializeNeighbors();
    }

    /// <summary>
    /// Copies value[x, z] into column x, slot z. Each inner array is also sized by the first
    /// dimension.
    /// </summary>
    private HexArray[] Convert2DArray(HexObject[,] value)
    {
        int width = value.GetLength(0);
        HexArray[] result = new HexArray[width];

        for(int x = 0; x < result.Length; x++)
        {
            result[x] = new HexArray(width);
            HexObject[] tmp_array = result[x].m_HexArray;

            for (int z = 0; z < tmp_array.Length; z++)
            {
                tmp_array[z] = value[x, z];
            }
        }

        return result;
    }

    /// <summary>
    /// Gives each cell its six axial neighbor coordinates. Edge cells get coordinates outside
    /// 0..m_Size-1 (for example x = -1 in column 0). These are kept here and dropped later:
    /// GetHexObject returns null for them, and GetHexList skips nulls.
    /// </summary>
    public void InitializeNeighbors()
    {
        for(int x = 0; x < m_Size; x++)
        {
            for(int z = 0; z < m_Size; z++)
            {
                int neg_x = x - 1;
                int pos_x = x + 1;
                int neg_z = z - 1;
                int pos_z = z + 1;

                HexCoordinates upper_left = new HexCoordinates(neg_x, z);
                HexCoordinates upper_right = new HexCoordinates(neg_x, pos_z);
                HexCoordinates bottom_top = new HexCoordinates(x, pos_z);
                HexCoordinates bottom_right = new HexCoordinates(pos_x, z);
                HexCoordinates bottom_left = new HexCoordinates(pos_x, neg_z);
                HexCoordinates top = new HexCoordinates(x, neg_z);

                GetHexObject(x, z).GetHex().SetNeighbors(upper_left, upper_right,
                    bottom_top, bottom_right, bottom_left, top);
            }
        }
    }

    /// <summary>
    /// Returns null for any coordinate outside the grid, so callers can probe neighbor coordinates
    /// without checking bounds first.
    /// </summary>
    public HexObject GetHexObject(HexCoordinates _coords)
    {
        if (_coords.X >= m_Size || _coords.X < 0 ||
            _coords.Z >= m_Size || _coords.Z < 0)
            return null;

        return m_HexArray[_coords.X].m_HexArray[_coords.Z];
    }

    /// <summary>
    /// Applies the same bounds rule as GetHexObject, but calls GetHex on an in-range slot straight
    /// away.
    /// </summary>
    public Hex GetHex(HexCoordinates _coords)
    {
        if (InvalidCoord(_coords.X, _coords.Z))
            return null;

        return m_HexArray[_coords.X].m_HexArray[_coords.Z].GetHex();
    }

    public bool InvalidCoord(int x, int z)
    {
        return (x >= m_Size || x < 0 || z >= m_Size || z < 0);
    }

    public HexObject GetHexObject(int x, int z)
    {
        if (x >= m_Size || x < 0 || z >= m_Size || z < 0)
            return null;

        return m_HexArray[x].m_HexArray[z];
    }

    /// <summary>
    /// Skips out-of-grid coordinates without notice, so the result can be shorter than the input;
    /// for example, the six neighbor coordinates of a corner cell yield fewer hexes.
    /// </summary>
    public List<Hex> GetHexList(List<HexCoordinates> coords)
    {
        List<Hex> hex_list = new List<Hex>();

        foreach (HexCoordinates coord in coords)
        {
            HexObject hex_obj = GetHexObject(coord);

            if (hex_obj != null)
                hex_list.Add(hex_obj.GetHex());
        }

        return hex_list;
    }

    /// <summary>
    /// Collects every cell with at least one trigger string. It scans x then z, so results come
    /// back in that order.
    /// </summary>
    public List<Hex> GetTriggerHexList()
    {
        List<Hex> result = new List<Hex>();

        for (int x = 0; x < m_Size; x++)
        {
            for (int z = 0; z < m_Size; z++)
            {
                HexObject hex_item = GetHexObject(x, z);

                if (hex_item.GetHex().GetTriggerStrings().Length > 0)
                {
                    result.Add(hex_item.GetHex());
                }
            }
        }

        return result;
    }

    /// <summary>
    /// A cell qualifies only if its environment flags include NamedDoor and it also has a non-empty
    /// door name; the flag alone is not enough.
    /// </summary>
    public List<Hex> GetNamedDoorList()
    {
        List<Hex> result = new List<Hex>();

        for (int x = 0; x < m_Size; x++)
        {
            for (int z = 0; z < m_Size; z++)
            {
                Hex hex_item = GetHexObject(x, z).GetHex();

                if (UtilN.HasAnyFlag((int)hex_item.GetEnvironmentType(), (int)Hex.EnvironmentType.NamedDoor) &&
                    !string.IsNullOrEmpty(hex_item.GetDoorName()))
                {
                    result.Add(hex_item);
                }
            }
        }

        return result;
    }

    public List<Hex> GetDoorSwitchList()
    {
        List<Hex> result = new List<Hex>();

        for (int x = 0; x < m_Size; x++)
        {
            for (int z = 0; z < m_Size; z++)
            {
                Hex hex_item = GetHexObject(x, z).GetHex();

                if (UtilN.HasAnyFlag((int)hex_item.GetEnvironmentType(), (int)Hex.EnvironmentType.DoorSwitch))
                {
                    result.Add(hex_item);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Uses a strict less-than, so range 3 returns the cells at distance 0, 1 and 2, origin
    /// included, and range 0 returns nothing. Distance here is pure grid distance and ignores
    /// walls.
    /// </summary>
    public List<Hex> GetCellsWithinRange(HexCoordinates origin, int range)
    {
        List<Hex> result = new List<Hex>();

        for(int x = 0; x < m_Size; x++)
        {
            for(int z = 0; z < m_Size; z++)
            {
                HexObject next_neighbor = GetHexObject(x,z);

                if (HexHelper.Distance(next_neighbor.GetHex().GetCoords(), origin) < range)
                {
                    result.Add(next_neighbor.GetHex());
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the ring at exactly the given distance. Range 0 gives only the origin cell, and
    /// range 1 gives those of its six neighbors that lie inside the grid.
    /// </summary>
    public List<Hex> GetCellsAtRange(HexCoordinates origin, int range)
    {
        List<Hex> result = new List<Hex>();

        for (int x = 0; x < m_Size; x++)
        {
            for (int z = 0; z < m_Size; z++)
            {
                HexObject next_neighbor = GetHexObject(x, z);

                if (HexHelper.Distance(next_neighbor.GetHex().GetCoords(), origin) == range)
                {
                    result.Add(next_neighbor.GetHex());
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Works in two passes. The first pass marks each non-Invisible cell that passes the default
    /// sight test (spread 0.05) as visible and ambient-visible. The second pass re-tests only those
    /// cells with the goon flag, whose negative spread needs both side rays clear, and calls
    /// SetPlayerVisibleGoon on the ones that pass. So a cell can be in the list without passing the
    /// second test.
    /// </summary>
    public void UpdateVisibleCells(HexCoordinates origin_coords, bool exclude_standing_actors, bool crouched)
    {
        // Clean up and recreate visible cell list
        if (m_VisibleCellList != null)
        {
            // Clears in place, so a list handed out earlier by GetVisibleCells changes too; it is
            // the same object.
            m_VisibleCellList.Clear();
        }
        else
        {
            m_VisibleCellList = new List<Hex>();
        }

        for (int x = 0; x < m_Size; x++)
        {
            for (int z = 0; z < m_Size; z++)
            {
                Hex next_hex = GetHexObject(x, z).GetHex();

                // If this is a rafter or a wall, it can never be visible.
                if (next_hex.GetVisibility() != Hex.Visibility.Invisible &&
                    CellVisibleFromCell(origin_coords, new HexCoordinates(x, z), crouched, false, false))
                {
                    m_VisibleCellList.Add(next_hex);
                    next_hex.GetHexObject().SetAmbientVisible(true);
                }
            }
        }

        foreach (Hex next in m_VisibleCellList)
        {
            if (CellVisibleFromCell(origin_coords, next.GetCoords(), crouched, true, false))
            {
                next.SetPlayerVisibleGoon(true);
            }
        }
    }

    /// <summary>
    /// Returns the cached list itself, not a copy.
    /// </summary>
    public List<Hex> GetVisibleCells()
    {
        return m_VisibleCellList;
    }

    /// <summary>
    /// Expands breadth-first in rings. Each step expands only the cells added in the step before,
    /// so after step k every result cell is at most k steps from the origin through cells accepted
    /// by wrap_mode. Range 0 returns only the origin. The origin itself is never tested against
    /// wrap_mode or the exclusion list.
    /// </summary>
    public List<Hex> GetCellsWithinRangeWrap(HexCoordinates origin_coords, int range, bool exclude_standing_actors, WrapMode wrap_mode)
    {
        List<Hex> total_hex_list = new List<Hex>();
        List<Hex> last_hex_list = new List<Hex>();
        // Fetched even when exclude_standing_actors is false, but it is only consulted when that
        // flag is true.
        List<HexCoordinates> exclusion_list = TimelineHandler.Instance.GetHexExclusionListFromStandingActors();

        Hex origin_hex = GetHexObject(origin_coords).GetHex();

        total_hex_list.Add(origin_hex);
        last_hex_list.Add(origin_hex);

        // We build the valid cell list out in steps, to avoid overlap.
        for (int step = 0; step < range; step++)
        {
            List<Hex> next_hex_list = new List<Hex>();
            
            for (int hex = 0; hex < last_hex_list.Count; hex++)
            {
                List<Hex> neighbor_list = GetHexList(last_hex_list[hex].GetNeighborCoordsAsList());

                for (int neighbor = 0; neighbor < neighbor_list.Count; neighbor++)
                {
                    Hex next_neighbor = neighbor_list[neighbor];
                    if (exclude_standing_actors && exclusion_list.Contains(next_neighbor.GetCoords()))
                        continue;

                    // Skips cells already taken in this ring or an earlier one, so no cell appears
                    // twice.
                    if (total_hex_list.Contains(next_neighbor))
                        continue;

                    // A neighbor that the mode rejects is not added to total_hex_list, so a later
                    // ring may test it again; with unchanged state it is rejected again.
                    if (wrap_mode == WrapMode.MoveOnly && next_neighbor.CanMoveInto())
                    {
                        next_hex_list.Add(next_neighbor);
                        total_hex_list.Add(next_neighbor);
                    }
                    else if (wrap_mode == WrapMode.SeeAndMove && next_neighbor.CanSeePast())
                    {
                        next_hex_list.Add(next_neighbor);
                        total_hex_list.Add(next_neighbor);
                    }
                    else if (wrap_mode == WrapMode.MoveAndPlayerVis && next_neighbor.CanMoveInto() && next_neighbor.GetPlayerVisible())
                    {
                        next_hex_list.Add(next_neighbor);
                        total_hex_list.Add(next_neighbor);
                    }
                }
            }

            // The new ring replaces the frontier. If it is empty, the remaining steps do nothing.
            last_hex_list.Clear();
            last_hex_list.AddRange(next_hex_list);
        }

        return total_hex_list;
    }

    /// <summary>
    /// Flood fill from the origin through movable cells whose room id is in room_list. open_list
    /// works as a FIFO queue and closed_list prevents revisits. The origin is never added to the
    /// result, and its own room is not checked. The grid is read through GridRenderer's instance,
    /// not this object.
    /// </summary>
    public List<Hex> GetCellsInRoomsWrap(HexCoordinates origin_coords, List<int> room_list)
    {
        List<Hex> result = new List<Hex>();
        HexGrid tmp_ref = GridRenderer.Instance.GetHexGrid();
        List<HexCoordinates> open_list = new List<HexCoordinates>();
        List<HexCoordinates> closed_list = new List<HexCoordinates>();

        open_list.Add(origin_coords);
        closed_list.Add(origin_coords);

        // Repeat until open list is empty.
        while (open_list.Count>0)
        {
            // Pop from Open to Closed.
            HexCoordinates current_cell = open_list[0];
            closed_list.Add(current_cell);
            open_list.RemoveAt(0);
            // Expects current_cell to lie inside the grid. Only in-grid neighbors come back from
            // GetHexList.
            List <HexCoordinates> current_neighbor_list = tmp_ref.GetHexObject(current_cell).GetHex().GetNeighborCoordsAsList();
            List <Hex> current_neighbor_hex_list = tmp_ref.GetHexList(current_neighbor_list);

            foreach (Hex current_neighbor in current_neighbor_hex_list)
            {
                HexCoordinates current_coord = current_neighbor.GetCoords();

                // Neighbor not in room -> skip
                if (!room_list.Contains(current_neighbor.GetRoom()))
                {
                    continue;
                }
                
                // Already in closed
                if (closed_list.Contains(current_coord))
                    continue;

                // Already in open
                if (open_list.Contains(current_coord))
                    continue;

                if (current_neighbor.CanMoveInto())
                {
                    open_list.Add(current_coord);
                    closed_list.Add(origin_coords);
                    result.Add(current_neighbor);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Full-grid scan that returns matches in x-then-z order.
    /// </summary>
    public List<Hex> GetCellsInRoom(int room_id)
    {
        List<Hex> result = new List<Hex>();

        for (int x = 0; x < m_Size; x++)
        {
            for (int z = 0; z < m_Size; z++)
            {
                Hex next = GetHexObject(x, z).GetHex();

                if (next.GetRoom() == room_id)
                {
                    result.Add(next);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Same scan as the single-id overload, but it matches any id in the list; a repeated id does
    /// not add a cell twice.
    /// </summary>
    public List<Hex> GetCellsInRoom(List<int> room_id_list)
    {
        List<Hex> result = new List<Hex>();

        for (int x = 0; x < m_Size; x++)
        {
            for (int z = 0; z < m_Size; z++)
            {
                Hex next = GetHexObject(x, z).GetHex();

                if (room_id_list.Contains(next.GetRoom()))
                {
                    result.Add(next);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first cell at the smallest grid distance. For example, with center (0,0) and
    /// cells at distances 3, 1 and 1, it returns index 1. An empty list throws, because cells[0] is
    /// still indexed.
    /// </summary>
    public Hex GetClosestCell(HexCoordinates center, List<Hex> cells)
    {
        int minimum_distance = 10000;
        int best_index = 0;

        for (int i = 0; i < cells.Count; i++)
        {
            HexCoordinates next = cells[i].GetCoords();
            int current_distance = HexHelper.Distance(center, next);

            if (current_distance < minimum_distance)
            {
                best_index = i;
                minimum_distance = current_distance;
            }
        }

        return cells[best_index];
    }

    /// <summary>
    /// Keeps one entry per input coordinate. Unlike GetHexList, an out-of-grid coordinate appears
    /// as a null entry instead of being dropped.
    /// </summary>
    public List<Hex> GetCellsFromCoordList(List<HexCoordinates> coord_list)
    {
        List<Hex> result = new List<Hex>(coord_list.Count);

        foreach(HexCoordinates next in coord_list)
        {
            result.Add(GetHex(next));
        }

        return result;
    }

    /// <summary>
    /// A* search from _start to _end over movable in-grid cells. Each step costs the neighbor's
    /// pathfind cost plus its nearby-actor cost, an optional player-proximity penalty and any
    /// weight_map entry; the heuristic is plain grid distance. It returns the hexes from start to
    /// goal, trimmed by ReconstructPath, or null if the open set runs out before the goal.
    /// cull_visible limits expansion to cells the player can see.
    /// </summary>
    public List<Hex> GetPath(HexCoordinates _start, HexCoordinates _end, bool cull_visible, bool exclude_standing, Dictionary<HexCoordinates,float> weight_map = null, int avoid_player_range = -1)
    {
        if (weight_map == null)
        {
            weight_map = new Dictionary<HexCoordinates, float>();
        }

        // Following the pseudo code from WikiPedia's A* Pathfinding Article! :D
        // Initialization
        List<HexCoordinates> exclusion_list = TimelineHandler.Instance.GetHexExclusionListFromStandingActors();
        HexCoordinates player_coords = PlayerActor.Instance.GetLocation();
        Hex start_hex = GetHexObject(_start).GetHex();
        Hex goal_hex = GetHexObject(_end).GetHex();

        // If the target coords are occupied by an exclusion we search for an unoccupied neighbor closest to the starting coords to path to.
        if (exclusion_list.Contains(_end))
        {
            // When the goal itself is occupied, the target becomes the free movable neighbor of
            // _end that is nearest to _start. The heuristic still measures toward _end, one step
            // away.
            goal_hex = GetHex(GetNearestNeighborForPath(_start, _end, exclusion_list));
        }

        HashSet<Hex> closed_set = new HashSet<Hex>();

        HashSet<Hex> open_set = new HashSet<Hex>(); open_set.Add(start_hex);
        Dictionary<Hex, Hex> came_from = new Dictionary<Hex, Hex>();

        Dictionary<Hex, float> g_score = new Dictionary<Hex, float>(); g_score[start_hex] = 0;
        // f = g + h. The start has g 0, so its f is just its distance to _end.
        Dictionary<Hex, float> f_score = new Dictionary<Hex, float>(); f_score[start_hex] = g_score[start_hex] + HeuristicEstimate(_start, _end);

        // The neighbours of the hex being expanded.
        List<Hex> hexes_to_check = new List<Hex>();

        // While the open set is not empty
        while (open_set.Count != 0)
        {
            // Scans the whole open set on every iteration instead of using a priority queue. Ties
            // go to whichever hex the HashSet enumerates first.
            Hex current_hex = HexWithLowestScore(open_set, f_score);
            
            // Reference comparison. The goal counts as reached only when this exact Hex is
            // expanded, not when it is first discovered, so its g score is final by then.
            if (current_hex == goal_hex)
            {
                return ReconstructPath(came_from, goal_hex);
            }

            open_set.Remove(current_hex);
            closed_set.Add(current_hex);

            List<Hex> all_neighbor_hexes = GetHexList(current_hex.GetNeighborCoordsAsList());
            hexes_to_check.Clear();
            
            // The requirement for visibility ignores the target coords and desired start coords.
            if (cull_visible)
            {
                // This filter has no exemption for _start or _end; the exemption below covers only
                // the standing-actor check.
                hexes_to_check.AddRange(this.GetMovableVisibleHexList(all_neighbor_hexes));
            }
            else
            {
                hexes_to_check.AddRange(this.GetMovableHexList(all_neighbor_hexes));
            }

            float tmp_weight;

            for (int i=0; i<hexes_to_check.Count; i++)
            {
                Hex neighbor_hex = hexes_to_check[i];

                // Start and end are exempt, so a path may begin on an occupied cell and end on an
                // occupied target. Other occupied cells are skipped only when exclude_standing is
                // set.
                if (!neighbor_hex.GetCoords().Equals(_start) && !neighbor_hex.GetCoords().Equals(_end) 
                    && exclude_standing && exclusion_list.Contains(neighbor_hex.GetCoords()))
                    continue;

                // Reserved for melee
                if (neighbor_hex.GetMeleeReserved())
                    continue;

                // avoid_goon
                tmp_weight = 0;
                // A missing key leaves tmp_weight at 0 via TryGetValue.
                weight_map.TryGetValue(neighbor_hex.GetCoords(), out tmp_weight);

                // The penalty is added only when avoid_player_range is positive; the default of -1
                // turns it off.
                float tmp_player_vis_offset = 0;
                if (avoid_player_range > 0)
                {
                    // MathN.Map receives the distance with source range 0..avoid_player_range and
                    // target range 1..0, so cells closer to the player get the larger value.
                    tmp_player_vis_offset = MathN.Map(HexHelper.Distance(neighbor_hex.GetCoords(), player_coords), 0, avoid_player_range, 1, 0);
                }

                // Example: current g 2, pathfind cost 1, actor cost 0, player offset 0.5 and
                // weight 0 give 3.5.
                float tentative_g_score = g_score[current_hex] + neighbor_hex.GetPathfindCost() + neighbor_hex.GetNearbyActorCost() + tmp_player_vis_offset + tmp_weight;

                // An open node takes a cheaper route found later.
                if (!closed_set.Contains(neighbor_hex) && (!open_set.Contains(neighbor_hex) || tentative_g_score < g_score[neighbor_hex]))
                {
                    // Records the best known parent; ReconstructPath follows these links back from
                    // the goal.
                    came_from[neighbor_hex] = current_hex;
                    g_score[neighbor_hex] = tentative_g_score;
                    f_score[neighbor_hex] = g_score[neighbor_hex] + HeuristicEstimate(neighbor_hex.GetCoords(), _end);
                    open_set.Add(neighbor_hex);
                }
            }
        }

        // Reached when every reachable cell has been closed without popping the goal. Callers get
        // null, not an empty list.
        return null;
    }

    /// <summary>
    /// Builds the start-to-goal list, then cuts it at the first later hex held by a standing actor,
    /// dropping that hex and everything after it. Index 0, the start, is never checked. Example: a
    /// 5-hex path with an actor on index 3 returns indices 0 to 2.
    /// </summary>
    private List<Hex> ReconstructPath(Dictionary<Hex,Hex> cameFrom, Hex currentHex)
    {
        List<Hex> total_path = new List<Hex>();
        GetPathHex(cameFrom, currentHex, total_path);

        // Cull path at standing actors.
        List<HexCoordinates> exclusion_list = TimelineHandler.Instance.GetHexExclusionListFromStandingActors();
        int truncate_index = 0;
        bool truncate = false;

        for (int i = 1; i < total_path.Count; i++)
        {
            if (exclusion_list.Contains(total_path[i].GetCoords()))
            {
                truncate = true;
                truncate_index = i;
                break;
            }
        }

        if (truncate)
        {
            total_path.RemoveRange(truncate_index, total_path.Count - truncate_index);
        }

        return total_path;
    }

    /// <summary>
    /// Recurses back through cameFrom before adding, so the start, which has no entry, is added
    /// first and the path comes out in forward order. Recursion depth equals path length.
    /// </summary>
    private void GetPathHex(Dictionary<Hex, Hex> cameFrom, Hex currentHex, List<Hex> path)
    {
        if (cameFrom.ContainsKey(currentHex))
        {
            GetPathHex(cameFrom, cameFrom[currentHex], path);
        }

        path.Add(currentHex);
    }

    /// <summary>
    /// Grid step count between the two coordinates as a float. It ignores walls and cell costs.
    /// </summary>
    private float HeuristicEstimate(HexCoordinates a, HexCoordinates b)
    {
        return HexHelper.Distance(a, b);
    }

    /// <summary>
    /// Returns null for an empty sequence. Otherwise it returns the first item with the strictly
    /// lowest score, since a later equal score does not replace it. Every item needs a score entry,
    /// or the dictionary lookup throws.
    /// </summary>
    private Hex HexWithLowestScore(IEnumerable<Hex> list, Dictionary<Hex,float> score_table)
    {
        bool first_run = true;
        Hex lowestHex = null;
        float lowestValue = 0;

        foreach (Hex item in list)
        {
            if (!first_run)
            {
                if (score_table[item] < lowestValue)
                {
                    lowestValue = score_table[item];
                    lowestHex = item;
                }
            }
            else
            {
                lowestHex = item;
                lowestValue = score_table[lowestHex];
                first_run = false;
            }
        }

        return lowestHex;
    }

    /// <summary>
    /// Mirror of HexWithLowestScore: returns the first item with the strictly highest score, or
    /// null when the sequence is empty.
    /// </summary>
    private Hex HexWithHighestScore(IEnumerable<Hex> list, Dictionary<Hex, float> score_table)
    {
        bool first_run = true;
        Hex highestHex = null;
        float highestValue = 0;

        foreach (Hex item in list)
        {
            if (!first_run)
            {
                if (score_table[item] > highestValue)
                {
                    highestValue = score_table[item];
                    highestHex = item;
                }
            }
            else
            {
                highestHex = item;
                highestValue = score_table[highestHex];
                first_run = false;
            }
        }

        return highestHex;
    }

    /// <summary>
    /// Accepts an item only if its f is no higher than the current f record and its g is higher
    /// than the current g record, then updates both records. The starting records of 100000 and
    /// -10000 let the first item through unless its scores fall outside them. The result depends on
    /// enumeration order and can be null.
    /// </summary>
    private Hex HexWithBestScore(IEnumerable<Hex> list, Dictionary<Hex, float> fscore, Dictionary<Hex, float> gscore)
    {
        Hex bestHex = null;
        float bestScoreRecord = -10000;
        float worstScoreRecord = 100000;

        foreach (Hex item in list)
        {
            if (fscore[item] <= worstScoreRecord && gscore[item] > bestScoreRecord)
            {
                worstScoreRecord = fscore[item];
                bestScoreRecord = gscore[item];
                bestHex = item;
            }
        }

        return bestHex;
    }

    /// <summary>
    /// Preserves the order of org_list.
    /// </summary>
    public List<Hex> GetMovableHexList(List<Hex> org_list)
    {
        List<Hex> result = new List<Hex>();

        foreach (Hex next in org_list)
        {
            if (next.CanMoveInto())
            {
                result.Add(next);
            }
        }

        return result;
    }

    /// <summary>
    /// Needs both movable and player-visible. GetPath uses this filter when cull_visible is set.
    /// </summary>
    public List<Hex> GetMovableVisibleHexList(List<Hex> org_list)
    {
        List<Hex> result = new List<Hex>();

        foreach (Hex next in org_list)
        {
            if (next.CanMoveInto() && next.GetPlayerVisible())
            {
                result.Add(next);
            }
        }

        return result;
    }

    /// <summary>
    /// Changes the list passed in. It walks backwards so that RemoveAt does not shift items not yet
    /// checked.
    /// </summary>
    public void CullStandingActors(List<Hex> org_list)
    {
        List<HexCoordinates> freeze_list = TimelineHandler.Instance.GetHexExclusionListFromStandingActors();

        for (int i = org_list.Count - 1; i >= 0; i--)
        {
            if (freeze_list.Contains(org_list[i].GetCoords()))
            {
                org_list.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Expands room links breadth-first through LevelHandler. Rooms found in one step are added to
    /// result at the start of the next, so num_steps 0 returns only starting_room and num_steps 1
    /// returns it plus its direct links. The frontier found in the last step is never added.
    /// </summary>
    public List<int> GetRoomsBreadthFirst(int starting_room, int num_steps)
    {
        LevelHandler level ;
        level = LevelHandler.Instance;
        
        List<int> result = new List<int>();
        result.Add(starting_room);

        List<int> links = new List<int>();
        links.AddRange(level.GetRoomLinks(starting_room));

        for (int step = 0; step < num_steps; step++)
        {
            List<int> new_links = new List<int>();

            for (int link = 0; link < links.Count; link++)
            {
                result.Add(links[link]);
                List<int> new_link_candidates = level.GetRoomLinks(links[link]);

                for (int neighbor_link = 0; neighbor_link < new_link_candidates.Count; neighbor_link++)
                {
                    int candidate = new_link_candidates[neighbor_link];

                    // Does not queue a candidate that is already in the current frontier or in
                    // result.
                    if (!links.Contains(candidate) && !result.Contains(candidate))
                    {
                        new_links.Add(candidate);
                    }
                }
            }

            links.Clear();
            links.AddRange(new_links);
        }

        return result;
    }

    /// <summary>
    /// Rejects on height first: the answer is false if the start cell has a positive HeightCull and
    /// sits more than that above the end, or the end cell has one and sits more than that above the
    /// start (HeightCull 2, start y 5, end y 2: 3 &gt; 2, so false). Otherwise it picks the
    /// side-ray spread: replay_cam -0.25 (crouched ignored), goon -0.1, default 0.05.
    /// </summary>
    public bool CellVisibleFromCell(HexCoordinates start, HexCoordinates end,
        bool crouched, bool goon, bool replay_cam = false)
    {
        float height_cull = GetHex(start).HeightCull;
        if (height_cull > 0)
        {
            float start_height = GetHexObject(start).transform.position.y;
            float end_height = GetHexObject(end).transform.position.y;

            if (start_height - end_height > height_cull)
                return false;
        }

        height_cull = GetHex(end).HeightCull;
        if (height_cull > 0)
        {
            float start_height = GetHexObject(start).transform.position.y;
            float end_height = GetHexObject(end).transform.position.y;

            if (end_height - start_height > height_cull)
                return false;
        }

        if (replay_cam)
            return CellVisibleFromCell(start, end, false, -0.25f, replay_cam);

        if (goon)
            return CellVisibleFromCell(start, end, crouched, -0.1f, false);
        else
            return CellVisibleFromCell(start, end, crouched, 0.05f, false);
    }

    /// <summary>
    /// Marches three parallel rays one unit above the floor: the center line and two lines offset
    /// sideways by the absolute spread. It samples distance + 1 points from start to end inclusive
    /// and converts each point to a cell; an off-grid sample counts as blocked. The test fails if
    /// both side rays are blocked at one sample. It also fails if one side is blocked after the
    /// other side was blocked earlier and the center has hit a blocker.
    /// </summary>
    private bool CellVisibleFromCell(HexCoordinates start, HexCoordinates end,
        bool crouched, float spread, bool replay_cam = false)
    {
        // The same cell is always visible. This also keeps distance from being 0 in the divisions
        // below.
        if (start.Equals(end))
            return true;

        int distance = HexHelper.Distance(start, end);
        Vector3 start_pos = HexHelper.GetPositionFromCoords(start) + new Vector3(0, 1, 0);
        Vector3 end_pos = HexHelper.GetPositionFromCoords(end) + new Vector3(0, 1, 0);

        // Horizontal unit vector perpendicular to the sight line, used to offset the two side
        // rays.
        Vector3 cross = Vector3.Cross((end_pos - start_pos).normalized, Vector3.up);
        Vector3 center_modified_start_pos = start_pos + cross * Mathf.Abs(spread);
        Vector3 center_modified_end_pos = end_pos + cross * Mathf.Abs(spread);
        Vector3 minus_center_modified_start_pos = start_pos + -cross * Mathf.Abs(spread);
        Vector3 minus_center_modified_end_pos = end_pos + -cross * Mathf.Abs(spread);

        bool hex_visibility_blocked = false;
        bool minus_hex_visibility_blocked = false;
        bool blocker_impacted_ray = false;

        for (int i = 0; i <= distance; i++)
        {
            Vector3 lerp_center = Vector3.Lerp(start_pos, end_pos, (float)i / (float)distance);
            Vector3 lerp_up = Vector3.Lerp(center_modified_start_pos, center_modified_end_pos, (float)i / (float)distance);
            Vector3 lerp_down = Vector3.Lerp(minus_center_modified_start_pos, minus_center_modified_end_pos, (float)i / (float)distance);

            bool blocked_up = false;
            bool blocked_center = false;
            bool blocked_down = false;

            HexCoordinates hex_coord_up = HexHelper.GetCoordsFromPosition(lerp_up);
            HexCoordinates hex_coord_center = HexHelper.GetCoordsFromPosition(lerp_center);
            HexCoordinates hex_coord_down = HexHelper.GetCoordsFromPosition(lerp_down);

            Hex hex_cell_up = GetHex(hex_coord_up);
            Hex hex_cell_center = GetHex(hex_coord_center);
            Hex hex_cell_down = GetHex(hex_coord_down);

            if (crouched)
            {
                blocked_center = hex_cell_center == null || !hex_cell_center.CanSeePastIfCrouched();
                blocked_up = hex_cell_up == null || !hex_cell_up.CanSeePastIfCrouched();
                blocked_down = hex_cell_down == null || !hex_cell_down.CanSeePastIfCrouched();
            }
            else
            {
                blocked_center = hex_cell_center == null || !hex_cell_center.CanSeePast();
                blocked_up = hex_cell_up == null || !hex_cell_up.CanSeePast();
                blocked_down = hex_cell_down == null || !hex_cell_down.CanSeePast();
            }

            // Ambient light is based on replay cam because shadows.
            if (replay_cam)
            {
                // replay_cam replaces the sight tests entirely with movability, so only cells that
                // block movement block the ray.
                blocked_center = hex_cell_center == null || !hex_cell_center.CanMoveInto();
                blocked_up = hex_cell_up == null || !hex_cell_up.CanMoveInto();
                blocked_down = hex_cell_down == null || !hex_cell_down.CanMoveInto();
            }

            // A blocked center never fails the test on its own; it only arms the mixed side-block
            // rules below.
            if (blocked_center)
            {
                blocker_impacted_ray = true;
            } 

            if (blocked_up && blocked_down)
            {
                return false;
            }

            if (blocked_up && minus_hex_visibility_blocked && blocker_impacted_ray)
            {
                return false;
            }

            if (blocked_down && hex_visibility_blocked && blocker_impacted_ray)
            {
                return false;
            }

            // If negative (down side spread), requires all
            if (spread < 0)
            {
                // A negative spread marks the strict variants, goon and replay cam, where any
                // blocked side ray fails.
                if ((blocked_up || blocked_down))
                    return false;
            }

            if (blocked_up)
            {
                hex_visibility_blocked = true;
            }

            if (blocked_down)
            {
                minus_hex_visibility_blocked = true;
            }
        }

        return true;
    }

    /// <summary>
    /// Casts from origin along dir for up to 1000 units against the bullet collision mask. It
    /// returns the hit point, or Vector3.zero when nothing is hit.
    /// </summary>
    public Vector3 MarchRayToEmptyCell(Vector3 dir, Vector3 origin)
    {
        RaycastHit hit_info;

        if (Physics.Raycast(new Ray(origin, dir), out hit_info, 1000, GridRenderer.Instance.m_BulletCollisionMask))
        {
            return hit_info.point;
        }
        else
        {
            return Vector3.zero;
        }
    }
    /// <summary>
    /// Among the destination's neighbors that are in the grid, movable, not excluded and not
    /// melee-reserved, picks the one nearest to origin, keeping the first on ties. If none
    /// qualifies, it still returns index 0 of the neighbor list, usable or not.
    /// </summary>
    public HexCoordinates GetNearestNeighborForPath(HexCoordinates origin, HexCoordinates destination, List<HexCoordinates> exclusion_list)
    {
        int minimum_distance = 100000;
        int best_index = 0;

        List<HexCoordinates> destination_neighbors = GetHex(destination).GetNeighborCoordsAsList();
        for (int i = 0; i < destination_neighbors.Count; i++)
        {
            HexCoordinates next = destination_neighbors[i];
            Hex tmp = GetHex(next);

            if (tmp != null && tmp.CanMoveInto() && !exclusion_list.Contains(next) && !tmp.GetMeleeReserved())
            {
                int current_distance = HexHelper.Distance(origin, next);

                if (current_distance < minimum_distance)
                {
                    minimum_distance = current_distance;
                    best_index = i;
                }
            }
        }

        return destination_neighbors[best_index];
    }

    /// <summary>
    /// Applies each entry to the cell at its stored coordinates and expects those coordinates to
    /// lie inside the grid.
    /// </summary>
    public void LoadFromSaveHexList(SaveHex[] save_hex_list)
    {
        for (int i = 0; i < save_hex_list.Length; i++)
        {
            SaveHex save_hex = save_hex_list[i];
            GetHexObject(save_hex.m_Coords).GetHex().LoadFromSaveHex(save_hex);
        }
    }

    /// <summary>
    /// Saves only cells whose GetSaveHex is non-null, in x-then-z order. LoadFromSaveHexList finds
    /// cells by stored coordinates, so order does not matter there.
    /// </summary>
    public SaveHex[] GetSaveHexList()
    {
        List<SaveHex> save_hex_list = new List<SaveHex>();

        for (int x = 0; x < m_Size; x++)
        {
            for (int z = 0; z < m_Size; z++)
            {
                HexObject hex_item = GetHexObject(x, z);

                if (hex_item.GetHex().GetSaveHex() != null)
                {
                    save_hex_list.Add(hex_item.GetHex().GetSaveHex());
                }
            }
        }

        return save_hex_list.ToArray();
    }

    [System.Serializable]
    private class HexArray
    {
        [SerializeField]
        public HexObject[] m_HexArray;

        /// <summary>
        /// Slots start as null until Convert2DArray fills them.
        /// </summary>
        public HexArray(int size)
        {
            m_HexArray = new HexObject[size];
        }
    }
}
