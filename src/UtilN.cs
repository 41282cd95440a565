/// <summary>
/// Small general helpers.
/// </summary>
public static class UtilN
{
    /// <summary>
    /// True when value and mask share at least one set bit, e.g. an environment type that has the
    /// Door flag among others, or a rig type that is one of a data asset's rigs.
    /// </summary>
    public static bool HasAnyFlag(int value, int mask)
    {
        return (value & mask) != 0;
    }
}
