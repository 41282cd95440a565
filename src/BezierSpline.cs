/*
 * Holds a cubic Bezier spline as a flat list of control points: every third point (0, 3, 6, …) is
 * an anchor and the two points between anchors are handles, so segment k uses points 3k to 3k+3. A
 * global t in [0,1] is scaled by the curve count to pick a segment and a local t, and GetPoint,
 * GetVelocity and the anchor helpers all repeat that split. Edits go through SetControlPoint,
 * which drags handles with their anchor and then calls EnforceMode to apply the Free, Aligned or
 * Mirrored mode stored once per anchor. When loop is set, the first and last anchors are kept
 * equal and share a mode. Refresh runs in Awake and in Update, even in edit mode, to resample
 * world points and the total length, while the lengthSums table used by the arc-length methods is
 * filled only by BuildLengthSums.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// How EnforceMode treats the handle opposite the one kept fixed: Free leaves it alone, Mirrored
/// sets it to the reflection of the fixed handle through the anchor, and Aligned keeps its own
/// distance but points it straight away from the fixed handle.
/// </summary>
public enum BezierControlPointMode
{
    Free,
    Aligned,
    Mirrored
}

[ExecuteInEditMode()]
public class BezierSpline : MonoBehaviour
{
    /// <summary>
    /// Restores a single segment of four points along the x axis with two modes, one per anchor;
    /// Unity calls this when the component is added or reset in the Inspector. The loop flag is
    /// left as it was.
    /// </summary>
    public void Reset()
    {
        points = new List<Vector3>
        {
            new Vector3(1f, 0, 0),
            new Vector3(2f, 0, 0),
            new Vector3(3f, 0, 0),
            new Vector3(4f, 0, 0)
        };
        modes = new List<BezierControlPointMode>
        {
            BezierControlPointMode.Free,
            BezierControlPointMode.Free
        };
    }

    /// <summary>
    /// Control points in local space; CurveCount assumes 3n+1 points for n curves, with anchors at
    /// multiples of 3.
    /// </summary>
    [SerializeField]
    private List<Vector3> points = new List<Vector3>();
    /// <summary>
    /// World-space samples rebuilt by Refresh, Resolution + 1 of them (201), from t = 0 to t = 1.
    /// </summary>
    [SerializeField]
    public List<Vector3> InterpPoints = new List<Vector3>();
    /// <summary>
    /// One entry per anchor; point index h maps to entry (h + 1) / 3, so points 2, 3 and 4 all
    /// share entry 1.
    /// </summary>
    [SerializeField]
    private List<BezierControlPointMode> modes;
    /// <summary>
    /// Cumulative world length at t = k / Resolution, starting at 0 in entry 0; read by Length,
    /// MapT, ReverseMapT and TfromLength.
    /// </summary>
    [SerializeField]
    public List<float> lengthSums;
    /// <summary>
    /// Total world length from the last Refresh, summed over straight chords between samples.
    /// </summary>
    [SerializeField]
    public float SplineLength;
    /// <summary>
    /// When true, point 0 and the last point are one shared anchor and carry the same mode.
    /// </summary>
    [SerializeField]
    private bool loop;
    /// <summary>
    /// Sampling steps across the whole spline, not per curve.
    /// </summary>
    public float Resolution
    {
        get
        {
            return 200f;
        }
    }    
    public int ControlPointCount
    {
        get
        {
            return points.Count;
        }
    }
    public int LastIndex
    {
        get
        {
            return points.Count - 1;
        }
    }
    /// <summary>
    /// Integer division: 4 points give 1 curve and 7 give 2; points beyond 3n+1 are not counted.
    /// </summary>
    public int CurveCount
    {
        get
        {
            return (points.Count - 1) / 3;
        }
    }
    public int LastAnchor
    {
        get
        {
            return AnchorCount - 1;
        }
    }
    public int AnchorCount
    {
        get
        {
            return CurveCount + 1;
        }
    }
    /// <summary>
    /// Setting true runs EnforceLoop, which snaps the last anchor onto the first; setting false
    /// leaves the points where they are.
    /// </summary>
    public bool Loop
    {
        get
        {
            return loop;
        }
        set
        {
            loop = value;
            if (value == true)
            {
                EnforceLoop();
            }
        }
    }

    public void Awake()
    {
        Refresh();
    }

    public void Start()
    {
    }
    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor, so the samples and length follow edits.
    /// </summary>
    public void Update()
    {        
        Refresh();
    }

    /// <summary>
    /// SplineLength is a polyline approximation: the sum of distances between the 201 consecutive
    /// world samples.
    /// </summary>
    public void Refresh()
    {
        InterpPoints.Clear();
        float tempDist = 0f;
        // Resolution + 1 iterations so that both t = 0 and t = 1 are sampled.
        for (int i = 0; i < (Resolution + 1); i++)
        {
            InterpPoints.Add(GetPoint(i / Resolution, Space.World));
            if(i > 0)
            {
                tempDist += Vector3.Distance(InterpPoints[i], InterpPoints[i - 1]);
            }
        }
        SplineLength = tempDist;
    }

    /// <summary>
    /// Splits global t into a segment and a local t. For example, t = 0.25 on 2 curves gives 0.5,
    /// so segment 0 at local 0.5; t = 0.5 gives segment 1 at local 0. The result is in local space.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        int i;
        // At t = 1 the split would give segment index CurveCount, one past the end, so t is pinned
        // to the last segment at local t = 1.
        if (t >= 1f)
        {
            t = 1f;
            i = points.Count - 4;
        }
        else
        {
            t = Mathf.Clamp01(t) * CurveCount;
            i = (int)t;
            t -= i;
            // A segment index times 3 is the point index of its starting anchor.
            i *= 3;
        }

        
        return Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t);
    }

    /// <summary>
    /// Space.World runs the point through the transform (position, rotation and scale); any other
    /// value returns the local point.
    /// </summary>
    public Vector3 GetPoint(float t, Space space)
    {
        Vector3 point = GetPoint(t);

        if (space == Space.World)
        {
            return transform.TransformPoint(point);
        }
        else
        {
            return point;
        }
        
    }

    /// <summary>
    /// Evaluates the segment that starts at the given anchor and returns the point in world space;
    /// the last anchor starts no segment, so it logs a warning and returns zero.
    /// </summary>
    public Vector3 GetPoint(int anchor, float t)
    {
        if(anchor == LastAnchor)
        {
            Debug.LogWarning("Cannot send last anchor!");
            return Vector3.zero;
        }

        int i = AnchorToPoint(anchor);

        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    /// <summary>
    /// Returns the anchor that starts the segment containing t. For t &gt;= 1 the point index is
    /// Count - 4, which for 3n+1 points is anchor n - 1.
    /// </summary>
    public int GetAnchorFromT(float t)
    {
        int i;
        if (t >= 1f)
        {
            
            i = points.Count - 4;
        }
        else
        {
            t = Mathf.Clamp01(t) * CurveCount;
            int curveIndex = (int)t;
            t -= curveIndex;
            int startPointIndex = curveIndex * 3;
            i = startPointIndex;
        }

        return PointToAnchor(i);
    }

    /// <summary>
    /// Local t inside the segment containing global t, e.g. 0.25 on 2 curves gives 0.5; t &gt;= 1
    /// returns 1.
    /// </summary>
    public float GetAnchorProgressFromT(float t)
    {
        if (t >= 1f)
        {
            return 1f;
        }else
        {
            t = Mathf.Clamp01(t) * CurveCount;
            int i = (int)t;
            t -= i;
            return t;
        }
        
    }

    public float TtoCurveT(float t)
    {
        return t / (AnchorCount - 1);
    }

    /// <summary>
    /// Inverse of the split in GetPoint. For anchor 1 of 2 curves the start is 3/6 = 0.5, and
    /// curveT = 0.5 adds 0.25, giving 0.75.
    /// </summary>
    public float CurveTtoSplineT(int curveIndex, float curveT)
    {
        //find where the curve starts
        float startT = GetTofAnchor(curveIndex);         

        float t = startT + (curveT / CurveCount);
        return t;
    }

    /// <summary>
    /// Derivative of the same segment GetPoint(t) picks, per unit of local t. Subtracting
    /// transform.position after TransformPoint leaves the rotated and scaled vector with no
    /// translation.
    /// </summary>
    public Vector3 GetVelocity(float t)
    {
        int i;
        if(t >= 1f)
        {
            t = 1f;
            i = points.Count - 4;
        }
        else
        {
            t = Mathf.Clamp01(t) * CurveCount;
            i = (int)t;
            t -= i;
            i *= 3;
        }

        
        return transform.TransformPoint(Bezier.GetFirstDerivative(
            points[i], points[i + 1], points[i + 2], points[i + 3], t)
            ) - transform.position;
    }

    public Vector3 GetVelocity(int curve, float t)
    {
        // Curve k starts at point 3k.
        int i = curve * 3;
        return transform.TransformPoint(Bezier.GetFirstDerivative(
            points[i], points[i + 1], points[i + 2], points[i + 3], t) 
            ) - transform.position;
    }

    /// <summary>
    /// Unit tangent; Unity's normalized returns the zero vector when the derivative is too small.
    /// </summary>
    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    public Vector3 GetControlPoint(int index)
    {
        return points[index];
    }
    /// <summary>
    /// Moving an anchor (an index divisible by 3) shifts both neighbouring handles by the same
    /// delta, so the shape around it moves as one; the new position is then written and EnforceMode
    /// adjusts the opposite handle.
    /// </summary>
    public void SetControlPoint(int index, Vector3 point)
    {
        if (index % 3 == 0) //Split point
        {
            Vector3 delta = point - points[index];
            // In a loop, point 0 and the last point are one anchor, so moving either updates both,
            // plus the handles at both ends (1 and Count - 2).
            if (loop)
            {
                if (index == 0)
                {
                    points[1] += delta;
                    points[points.Count - 2] += delta;
                    points[points.Count - 1] = point;
                } else if (index == points.Count - 1)
                {
                    points[0] = point;
                    points[1] += delta;
                    points[index - 1] += delta;
                } else
                {
                    points[index - 1] += delta;
                    points[index + 1] += delta;
                }
            } else
            {
                // On an open spline the end anchors have only one handle each, hence the bounds
                // checks.
                if (index > 0)
                {
                    points[index - 1] += delta;
                }
                if (index + 1 < points.Count)
                {
                    points[index + 1] += delta;
                }
            }
        }
        points[index] = point;
        // For a handle this uses that handle's mode entry and the other handle of the same anchor;
        // for an anchor it re-fits handle index + 1 to handle index - 1.
        EnforceMode(index);
    }

    public Vector3 GetAnchor(int i)
    {
        return GetControlPoint(AnchorToPoint(i));
    }

    public void SetAnchor(int i, Vector3 point)
    {
        SetControlPoint(AnchorToPoint(i), point);
    }

    /// <summary>
    /// Anchor i is point 3i; i &lt; 0, or 3i past the last point, logs a warning and returns -1.
    /// </summary>
    public int AnchorToPoint(int i)
    {
        if (i * 3 >= ControlPointCount || i < 0)
        {
            Debug.LogWarning("Anchor not found.");
            return -1;
        }
        return i * 3;
    }

    /// <summary>
    /// Rounds down to the anchor at or before point i: points 3, 4 and 5 all give anchor 1.
    /// </summary>
    public int PointToAnchor(int i)
    {
        i = i - (i % 3);
        return i / 3;
    }

    /// <summary>
    /// Global t at an anchor, as its point index over the last index; e.g. anchor 1 of 7 points
    /// gives 3/6 = 0.5.
    /// </summary>
    public float GetTofAnchor(int anchor) //gets percentage of spline at anchor point
    {
        int point = AnchorToPoint(anchor);
        if(point == LastIndex)
        {
            return 1;
        }
        return (float)point / (float)LastIndex;
    }

    /// <summary>
    /// (index + 1) / 3 groups each anchor with its two handles: points 2, 3 and 4 read mode 1.
    /// </summary>
    public BezierControlPointMode GetControlPointMode(int index)
    {
        return modes[(index + 1) / 3];
    }

    public void SetControlPointMode(int index, BezierControlPointMode mode)
    {
        int modeIndex = (index + 1) / 3;
        modes[modeIndex] = mode;

        if (loop)
        {
            // Keeps the modes at the joined ends of a loop equal by copying the new mode to the
            // first entry and the last entry.
            if(modeIndex == 0 || modeIndex == modes.Count -1)
            {
                modes[0] = mode;
                modes[modes.Count - 1] = mode;
            }
        }

        // Applies the new constraint right away so the handles match the new mode.
        EnforceMode(index);
    }

    /// <summary>
    /// Keeps the handle opposite a fixed one in step with it. If the edited index is the anchor or
    /// its left handle, the left handle is fixed and the right one changes; for the right handle
    /// the roles swap. Free anchors, and the end anchors of an open spline, are left untouched.
    /// </summary>
    private void EnforceMode(int index)
    {
        int modeIndex = (index + 1) / 3;
        BezierControlPointMode mode = modes[modeIndex];
        if (mode == BezierControlPointMode.Free || (!loop && (modeIndex == 0 || modeIndex == modes.Count - 1)))
        {
            return;
        }

        int middleIndex = modeIndex * 3;
        int fixedIndex,
            enforcedIndex;

        if(index <= middleIndex)
        {
            fixedIndex = middleIndex - 1;
            // Wrap-around only applies to end anchors in a loop: the left handle of anchor 0 is
            // point Count - 2, and the right handle of the last anchor is point 1.
            if (fixedIndex < 0)
            {
                fixedIndex = points.Count - 2;
            }
            enforcedIndex = middleIndex + 1;
            if (enforcedIndex >= points.Count)
            {
                enforcedIndex = 1;
            }
            
        }else
        {
            fixedIndex = middleIndex + 1;
            if (fixedIndex >= points.Count)
            {
                fixedIndex = 1;
            }
            enforcedIndex = middleIndex - 1;
            if (enforcedIndex < 0)
            {
                enforcedIndex = points.Count - 2;
            }
        }

        Vector3 middle = points[middleIndex];
        // Mirrored reflects the fixed handle through the anchor: anchor (0,0,0) with fixed handle
        // (-1,0,0) gives (1,0,0). Aligned keeps the enforced handle's current distance, so if it
        // is 3 units away the result is (3,0,0).
        Vector3 enforcedTangent = middle - points[fixedIndex];
        if (mode == BezierControlPointMode.Aligned)
        {
            enforcedTangent = enforcedTangent.normalized * Vector3.Distance(middle, points[enforcedIndex]);
        }
        points[enforcedIndex] = middle + enforcedTangent;
    }

    /// <summary>
    /// Copies the first mode to the last entry, then sets point 0 to its own position; with loop
    /// on, SetControlPoint moves the last point onto point 0 and enforces the handle pair.
    /// </summary>
    public void EnforceLoop()
    {
        modes[modes.Count - 1] = modes[0];
        SetControlPoint(0, points[0]);
    }

    /// <summary>
    /// Adds three points, each one unit further along the direction from the last handle to the
    /// last anchor, plus a Free mode for the new anchor. EnforceMode(Count - 4) then fits the
    /// handle after the old last anchor. If the last handle sits on the anchor, the direction is
    /// zero and all three new points land on the anchor.
    /// </summary>
    public void AddCurve()
    {
        Vector3 point = points[points.Count - 1];
        Vector3 direction = (points[points.Count - 1] - points[points.Count - 2]).normalized;
        point = direction + point;
        points.Add(point);
        point += direction;
        points.Add(point);
        point += direction;
        points.Add(point);
        modes.Add(BezierControlPointMode.Free);

        EnforceMode(points.Count - 4);

        // In a loop, the new last anchor is snapped onto point 0 and given its mode. The
        // second-to-last anchor then moves to where its segment sat at local t = 0.2, converted
        // back to local space.
        if(loop == true)
        {
            points[points.Count - 1] = points[0];
            modes[modes.Count - 1] = modes[0];
            EnforceMode(0);
            SetAnchor(AnchorCount - 2, transform.InverseTransformPoint(GetPoint(AnchorCount - 2, .2f)));
        }
    }

    /// <summary>
    /// Takes an anchor index, converts it to a point index, and removes that anchor with two
    /// handles; a single-curve spline is refused, and a loop with two or fewer curves is opened
    /// first.
    /// </summary>
    public void RemoveCurve(int anchorPoint)
    {
        anchorPoint *= 3;
        if (CurveCount == 1)
        {
            Debug.LogWarning("Cannot delete curve.");
            return;
        }
        if (loop && CurveCount <= 2)
        {
            Loop = false;
        }

        // Points 0–2 are the first anchor, its handle and the left handle of anchor 1. In a loop
        // the last three points are dropped as well, then AddCurve and EnforceLoop rebuild a
        // closing segment.
        if (anchorPoint == 0)
        {
            
            points.RemoveAt(anchorPoint      );
            points.RemoveAt(anchorPoint      );
            points.RemoveAt(anchorPoint      );
            modes.RemoveAt(0);
            if(loop)
            {
                points.RemoveAt(LastIndex      );
                points.RemoveAt(LastIndex      );
                points.RemoveAt(LastIndex      );
                modes.RemoveAt(modes.Count - 1);
                AddCurve();
                EnforceLoop();
            }
            
        }
        else if (anchorPoint >= LastIndex)
        {
            // Drops the last anchor, its left handle and the right handle of the anchor before it.
            points.RemoveAt(LastIndex  );
            points.RemoveAt(LastIndex  );
            points.RemoveAt(LastIndex  );
            modes.RemoveAt(modes.Count - 1);
            if (loop)
            {
                points.RemoveAt(0      );
                points.RemoveAt(0      );
                points.RemoveAt(0      );
                modes.RemoveAt(0);
                AddCurve();
                EnforceLoop();
            }
            
        }
        else
        {
            // Removes the left handle, the anchor and the right handle by deleting at the same
            // index three times, since each removal shifts the rest down.
            points.RemoveAt(anchorPoint - 1);
            points.RemoveAt(anchorPoint - 1);
            points.RemoveAt(anchorPoint - 1);
            modes.RemoveAt(anchorPoint / 3);
        }
    }

    /// <summary>
    /// Total length from the sampled table, so BuildLengthSums must have run first.
    /// </summary>
    public float Length()
    {
        return lengthSums[lengthSums.Count - 1];
    }

    /// <summary>
    /// Both arguments are anchor point indices. Sums DistanceOfCurve over each segment between
    /// them; when start is after end it wraps around, e.g. with 10 points, start 6 and end 3 add
    /// segments 6–9 and 0–3.
    /// </summary>
    public float Length(int startIndex, int endIndex)
    {
        if (startIndex == endIndex)
        {
            Debug.LogWarning("Can't send same index to Distance()");
            return 0;
        }
        else if(startIndex < endIndex)
        {
            // The two indices must be a whole number of segments apart, so their gap must divide
            // by 3.
            if ((endIndex - startIndex) % 3 != 0)
            {
                Debug.LogWarning("Point args are not anchors!");
                return 0;
            }
            float _distance = 0;
            for (int i = startIndex; i < endIndex; i+= 3)
            {
                _distance += Bezier.DistanceOfCurve(points[i], points[i + 1], points[i + 2], points[i + 3]);
            }
            return _distance;
        }
        else if(startIndex > endIndex)
        {

            float _distance = 0f;

            if((((LastIndex - startIndex) + endIndex) % 3) != 0)
            {
                Debug.LogWarning("Point args are not anchors!");
                return 0;
            }

            for (int i = startIndex; i < LastIndex; i+=3)
            {
                
                _distance += Bezier.DistanceOfCurve(points[i], points[i + 1], points[i + 2], points[i + 3]);
            }

            for (int j = 0; j < endIndex; j+=3)
            {
                _distance += Bezier.DistanceOfCurve(points[j], points[j + 1], points[j + 2], points[j + 3]);
            }

            return _distance;
        }
        return 0f;
    }

    public float Length(float t)
    {
        t = Mathf.Clamp01(t);
        // Entry k is the length at t = k / (Count - 1). For example, t = 0.5 with 201 entries
        // gives entry 100.
        float sumIndex = t * (lengthSums.Count - 1);
        int index = (int)sumIndex;
        float remainder = sumIndex - index;

        // At t = 1 the index is Count - 1, with no next entry to blend with, so the last entry is
        // returned directly.
        if (index >= lengthSums.Count - 1)
        {
            return lengthSums[lengthSums.Count - 1];
        } else
        {
            // Blends linearly between neighbouring samples; sumIndex 100.4 is 40% of the way from
            // entry 100 to 101.
            return Mathf.Lerp(lengthSums[index], lengthSums[index + 1], remainder);
        }
        
    }

    /// <summary>
    /// Going forward, or when forced, this is the table difference, which is negative if forced
    /// with startT &gt; endT. Otherwise it wraps: with total 10, a = 8 and b = 2 it gives (10 - 8)
    /// + 2 = 4.
    /// </summary>
    public float Length(float startT, float endT, bool forceLongerDistance)
    {
        float a = Length(startT);
        float b = Length(endT);
        if (startT < endT || forceLongerDistance)
        {
            return b - a;
        }else
        {
            float c = Length() - a;
            float d = b + c;
            return Mathf.Abs(d);
        }
    }

    /// <summary>
    /// Fills Resolution + 1 cumulative entries: 0, then the running sum of chord lengths between
    /// world samples at i/200 and (i+1)/200.
    /// </summary>
    void BuildLengthSums()
    {
        lengthSums.Clear();
        lengthSums = new List<float>();
        float _currentLength = 0;
        lengthSums.Add(0);
        for (int i = 0; i < Resolution; i++)
        {
            float _dis = Vector3.Distance(GetPoint(i / Resolution, Space.World), GetPoint((i + 1) / Resolution, Space.World));
            _currentLength += _dis;
            lengthSums.Add(_currentLength);
        }
    }
    /// <summary>
    /// Recomputes only the entries covering one curve, starting from the stored value at its first
    /// sample; e.g. curve 1 of 2 covers indices 100 to 200. Entries after endIndex are not touched.
    /// </summary>
    public void BuildLengthSums(int curve)
    {
        float startT = GetTofAnchor(curve);
        float endT = GetTofAnchor(curve + 1);
        int startIndex = (int)(startT * Resolution);
        int endIndex = (int)(endT * Resolution);

        float _currentLength = lengthSums[startIndex];
        for (int i = startIndex; i < endIndex; i++)
        {
            float _dis = Vector3.Distance(GetPoint(i / Resolution, Space.World), GetPoint((i + 1) / Resolution, Space.World));
            _currentLength += _dis;
            lengthSums[i + 1] = _currentLength;
        }
    }

    ///<summary>
    ///MapT : take in a T that is normalized to the distance and map it to the actual distance traveled along the spline
    /// </summary>
    public float MapT(float u)
    {
        //u will be the destination                                                    ratio to the whole distance
        u = Mathf.Clamp01(u);
        float targetArcLength = u * lengthSums[lengthSums.Count - 1];

        // Takes the last sample whose cumulative length does not exceed the target and blends
        // toward the next one; IndexOf returns the first entry with that value, so runs of equal
        // lengths resolve to their earliest index. For example, a target of 5 between entry 40
        // (4.8) and entry 41 (5.2) gives (40 + 0.5) / 200.
        float max = lengthSums.Where(x => x <= targetArcLength).Max();
        int index = lengthSums.IndexOf(max);
        // An exact hit returns without blending; this also covers u = 1, where no entry follows
        // the last.
        if (lengthSums[index] == targetArcLength)
        {
            return (float)index / (float)(lengthSums.Count - 1);
        }
        else
        {
            float before = lengthSums[index];
            float dis = lengthSums[index + 1] - before;
            float ratio = (targetArcLength - before) / dis;
            return (index + ratio) / (lengthSums.Count - 1);
        }
    }

    ///<summary>
    ///ReverseMapT : Sort of like GetPoint(t), but instead of
    ///using t normalized btw[0,1], this uses t normalized to the 
    ///distance along the spline
    /// </summary>
    public float ReverseMapT(float t)
    {
        // Fraction of the total length reached at parameter t.
        return Length(t) / lengthSums[lengthSums.Count - 1];
    }

    /// <summary>
    /// Same lookup as MapT but with an absolute length; it is not clamped, so it expects a value
    /// between 0 and the total.
    /// </summary>
    public float TfromLength(float length)
    {
        float targetArcLength = length;

        float max = lengthSums.Where(x => x <= targetArcLength).Max();
        int index = lengthSums.IndexOf(max);
        if (lengthSums[index] == targetArcLength)
        {
            return (float)index / (float)(lengthSums.Count - 1);
        }
        else
        {
            float before = lengthSums[index];
            float dis = lengthSums[index + 1] - before;
            float ratio = (targetArcLength - before) / dis;
            return (index + ratio) / (lengthSums.Count - 1);
        }
    }
    /// <summary>
    /// Cosine between the tangent at t and the unit vector from the point at otherT to the point at
    /// t; it is positive when otherT lies behind t along the direction of travel, and 0 when the
    /// two points coincide.
    /// </summary>
    public float DirectionDotPosition(float t, float otherT)
    {
        //get the direction
        Vector3 direction = GetPoint(t, Space.World) - GetPoint(otherT, Space.World);
        direction.Normalize();

        return Vector3.Dot(GetDirection(t), direction);
    }
    ///<summary>
    ///Circularize : make the spline into a circle
    /// </summary>
    public void Circularize(float radius)
    {
        int shapes = Loop ? AnchorCount - 1 : AnchorCount;
        float w = radius / (shapes / (2f));
        // The handle length (4/3)·tan(π/(2n))·radius is the standard cubic approximation of an arc
        // of 2π/n; 4 segments give about 0.552·radius.
        w = (4f / 3f) * (Mathf.Tan(Mathf.PI / (2 * shapes))) * (radius);

        for (int i = 0; i < shapes; i++)
        {
            float r = (float)i / (float)shapes * Mathf.PI * 2;
            float x = Mathf.Sin(r) * radius;
            float z = Mathf.Cos(r) * radius;
            Vector3 anch = new Vector3(x, 0, z);
            SetControlPoint(AnchorToPoint(i), anch);
            // Cross(radial, up) gives the tangent, so the handle before an anchor lies along it
            // and the handle after lies against it. Each SetControlPoint also runs EnforceMode, so
            // the order of these calls matters under Aligned or Mirrored.
            Vector3 direction = Vector3.Cross(anch.normalized, Vector3.up) * w;
            int w2 = AnchorToPoint(i) - 1;
            int w3 = AnchorToPoint(i) + 1;
            if (i > 0 && i < shapes - 1)
            {
                SetControlPoint(w2, (direction) + anch);
                SetControlPoint(w3, (-direction) + anch);
            }
            else if (i == 0)
            {
                SetControlPoint(w3, (-direction) + anch);
                if(Loop)
                {
                    SetControlPoint(LastIndex - 1, (direction) + anch);
                }
            }
            else if (i == shapes - 1)
            {
                SetControlPoint(w2, (direction) + anch);
                if (Loop)
                {
                    SetControlPoint(w3, (-direction) + anch);
                }
            }
        }
    }
    ///<summary>
    ///ReverseIndexOrder : Reverse order of points list, so you
    /// wind up with a spline that goes in the opposite direction
    /// </summary>
    public void ReverseIndexOrder()
    {
        points.Reverse();
    }
}
