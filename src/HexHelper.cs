/*
 * Converts between axial hex coordinates, cube coordinates and world positions for a hex layout
 * with outer radius 0.5 and points along z. It also supplies distance, rotation, edge-direction
 * and angle-snapping helpers. Axial (X, Z) maps to cube (X, -X-Z, Z), so the three cube components
 * always sum to zero. GetCoordsFromPosition goes from world position to fractional axial to cube,
 * then RoundCube rounds back to a whole cell.
 */
using System;
using UnityEngine;

public static class HexHelper
{
    /// <summary>
    /// Six corner offsets from a cell center on the XZ plane, in order around the hex. The points
    /// sit on z at ±0.5, and the x of ±0.4330127 is 0.5 × √3/2, the inner radius.
    /// </summary>
    public static Vector3[] corners =
    {
        new Vector3( -0.4330127f, 0, -0.25f),
        new Vector3( -0.4330127f, 0, 0.25f),
        new Vector3( 0f, 0, 0.5f),
        new Vector3( 0.4330127f, 0, 0.25f),
        new Vector3( 0.4330127f, 0, -0.25f),
        new Vector3( 0f, 0, -0.5f),
    };

    /// <summary>
    /// Midpoint of each edge: entry i lies between corners i and i+1, with 5 wrapping to 0.
    /// </summary>
    public static Vector3[] flat_corners =
    {
        Vector3.Lerp(corners[0], corners[1], 0.5f),
        Vector3.Lerp(corners[(0 + 1) % 6], corners[(2 + 0) % 6], 0.5f),
        Vector3.Lerp(corners[2], corners[3], 0.5f),
        Vector3.Lerp(corners[3], corners[4], 0.5f),
        Vector3.Lerp(corners[(4 + 0) % 6], corners[(5 + 0) % 6], 0.5f),
        Vector3.Lerp(corners[(5 + 0) % 6], corners[(5 + 1) % 6], 0.5f),
    };

    public const float m_OuterRadius = 0.5f;
    public const float m_InnerRadius = 0.4330127f;

    public static int GetFlatCornerFromVector(Vector3 input)
    {
        float best_dot_score = -3.0f;
        int best_index = 0;

        for(int i=0; i<flat_corners.Length; i++)
        {
            // Subtracting 1 shifts every score equally, so the pick is simply the edge midpoint
            // whose direction is closest to input; ties keep the lower index.
            float tmp_dot_score = Vector3.Dot(flat_corners[i].normalized, input.normalized) - 1;
            if (tmp_dot_score > best_dot_score)
            {
                best_dot_score = tmp_dot_score;
                best_index = i;
            }
        }

        return best_index;
    }

    public static Vector3 GetPositionFromCoords(HexCoordinates _coords)
    {
        int x = _coords.X;
        int z = _coords.Z;

        return GetPositionFromCoords(x, z);
    }

    /// <summary>
    /// Axial to world: each z row shifts x by half a cell width. Example: (1,0) gives x 0.866, z 0,
    /// and (0,1) gives x 0.433, z 0.75; y is always 0.
    /// </summary>
    public static Vector3 GetPositionFromCoords(int x, int z)
    {
        return new Vector3
        {
            x = (x + z * 0.5f) * (m_InnerRadius * 2),
            z = z * (m_OuterRadius * 1.5f)
        };
    }

    /// <summary>
    /// Inverts GetPositionFromCoords into fractional axial, then uses cube rounding to reach the
    /// nearest whole cell; y is ignored.
    /// </summary>
    public static HexCoordinates GetCoordsFromPosition(Vector3 _pos)
    {
        float preliminary_x = (_pos.x * Mathf.Sqrt(3) / 3 - _pos.z / 3f) / m_OuterRadius;
        float preliminary_z = _pos.z * (2f / 3f) / m_OuterRadius;
        
        Vector3Int cube_space = RoundCube(GetFloatCube(preliminary_x, preliminary_z));

        return new HexCoordinates(cube_space.x, cube_space.z);
    }

    /// <summary>
    /// Logs an error and returns Vector3.zero when the point falls outside the grid.
    /// </summary>
    public static Vector3 RoundPositionToNearestHex(Vector3 _pos)
    {
        HexCoordinates coords = GetCoordsFromPosition(_pos);

        Hex tmp = GridRenderer.Instance.GetHexGrid().GetHex(coords);

        if (tmp == null)
        {
            Debug.LogError("no hex at "+_pos +", returning 0");
            return Vector3.zero;
        }

        return tmp.GetWorldPosition();
    }

    public static int Distance(Hex start, Hex end)
    {
        int x1 = start.GetCoords().X;
        int z1 = start.GetCoords().Z;
        
        int x2 = end.GetCoords().X;
        int z2 = end.GetCoords().Z;

        // Cube distance computed from axial coordinates: half the sum of the three cube
        // differences. Example: (0,0) to (2,-1) gives (2 + 1 + 1) / 2 = 2.
        return (Mathf.Abs(x1 - x2) + Mathf.Abs(x1 + z1 - x2 - z2) + Mathf.Abs(z1 - z2)) / 2;
    }

    public static int Distance(HexCoordinates start, HexCoordinates end)
    {
        int x1 = start.X;
        int z1 = start.Z;

        int x2 = end.X;
        int  z2 = end.Z;

        return (Mathf.Abs(x1 - x2) + Mathf.Abs(x1 + z1 - x2 - z2) + Mathf.Abs(z1 - z2)) / 2;
    }

    /// <summary>
    /// Rotates point about center by one 60-degree step by cycling and negating the relative cube
    /// components; the left and right branches undo each other.
    /// </summary>
    public static HexCoordinates Rotate(HexCoordinates point, HexCoordinates center, bool left)
    {
        Vector3Int point_cube = GetCube(point);
        Vector3Int center_cube = GetCube(center);

        Vector3Int relative = point_cube - center_cube;
        Vector3Int result = Vector3Int.zero;

        if (left)
        {
            result = new Vector3Int(-relative.z, -relative.x, -relative.y);
        }
        else
        {
            result = new Vector3Int(-relative.y, -relative.z, -relative.x);
        }

        return GetAxial(result + center_cube);
    }

    public static float ClampAngleToGrid(float _angle)
    {
        // Snaps to the nearest multiple of 60; for example, 100 gives 120.
        return Mathf.Round(_angle / 60f) * 60f;
    }

    public static float ClampAngleToGrid30(float _angle)
    {
        // Snaps to 30 plus a multiple of 60; for example, 100 gives 30 + 1 × 60 = 90.
        return 30f + Mathf.Round((_angle - 30f) / 60f) * 60f;
    }

    public static HexCoordinates GetAxial(Vector3Int cube)
    {
        return new HexCoordinates(cube.x, cube.z);
    }

    public static Vector3Int GetCube(HexCoordinates c)
    {
        return new Vector3Int(c.X, -c.X - c.Z, c.Z);
    }
    public static Vector3 GetFloatCube(HexCoordinates c)
    {
        return new Vector3(c.X, -c.X - c.Z, c.Z);
    }

    public static Vector3 GetFloatCube(float x, float z)
    {
        return new Vector3(x, -x - z, z);
    }

    /// <summary>
    /// Rounds each component, then recomputes the one that moved most from the other two so the sum
    /// stays zero. Example: (0.4, -0.7, 0.3) rounds to (0, -1, 0) with differences 0.4, 0.3 and
    /// 0.3, so x becomes 1, giving (1, -1, 0).
    /// </summary>
    public static Vector3Int RoundCube(Vector3 cube)
    {
        int x = (int)Math.Round(cube.x);
        int y = (int)Math.Round(cube.y);
        int z = (int)Math.Round(cube.z);

        float x_diff = HexAbs(x - cube.x);
        float y_diff = HexAbs(y - cube.y);
        float z_diff = HexAbs(z - cube.z);

        if (x_diff > y_diff && x_diff > z_diff)
        {
            x = -y - z;
        }
        else if (y_diff > z_diff)
        {
            y = -x - z;
        }
        else
        {
            z = -x - y;
        }

        return new Vector3Int(x, y, z);
    }

    public static float HexAbs(float value)
    {
        return value < 0 ? -value : value;
    }
}
