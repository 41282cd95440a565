/// <summary>
/// Integer wrapping and remapping helpers for mesh generation.
/// </summary>
public static class MathUtil
{
    /// <summary>
    /// Wraps value into 0..length-1, also for negatives: Wrap(6, 6) is 0, Wrap(-1, 6) is 5.
    /// </summary>
    public static int Wrap(int value, int length)
    {
        return Wrap(value, 0, length);
    }

    /// <summary>
    /// Wraps value into min..max-1: Wrap(50, 1, 50) is 1.
    /// </summary>
    public static int Wrap(int value, int min, int max)
    {
        int range = max - min;
        if (range <= 0)
        {
            return min;
        }
        int offset = (value - min) % range;
        if (offset < 0)
        {
            offset += range;
        }
        return min + offset;
    }

    /// <summary>
    /// The straight line through (inLow, outLow) and (inHigh, outHigh) taken at value, not clamped:
    /// Remap(v, low, 0, high, 1) is 0 at low and 1 at high.
    /// </summary>
    public static float Remap(float value, float inLow, float outLow, float inHigh, float outHigh)
    {
        if (inHigh == inLow)
        {
            return outLow;
        }
        return outLow + (value - inLow) / (inHigh - inLow) * (outHigh - outLow);
    }
}
