using System;
using System.Text;
using UnityEngine;

/// <summary>
/// The build's version, shared by the version label and the build watermark.
/// </summary>
[CreateAssetMenu(menuName = "GameData/Game Version")]
public class GameVersion : ScriptableObject
{
    public enum ReleaseType
    {
        Test,
        Alpha,
        Beta,
        Release
    }

    [SerializeField]
    private int m_Major;
    [SerializeField]
    private int m_Minor;
    [SerializeField]
    private int m_Patch;

    /// <summary>
    /// Counts rebuilds of the same version; 1 is shown as "a", 2 as "b" and so on, 0 shows nothing.
    /// </summary>
    [SerializeField]
    private int m_Revision;

    [SerializeField]
    private string m_Hash = "";

    [SerializeField]
    private string m_BuildDate = "";

    [SerializeField]
    private ReleaseType m_Type = ReleaseType.Test;

    [SerializeField]
    private bool m_IsWatermarked = true;

    public ReleaseType Type
    {
        get { return m_Type; }
    }

    public bool IsWatermarked
    {
        get { return m_IsWatermarked; }
    }

    /// <summary>
    /// E.g. "0.4.2b (1a2b3c4) 2019-05-01" with everything included, "0.4.2" with nothing.
    /// </summary>
    public string ToString(bool includeHash, bool includeDate, bool includeAlpabeticalRevisions)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("{0}.{1}.{2}", m_Major, m_Minor, m_Patch);
        if (includeAlpabeticalRevisions && m_Revision > 0)
        {
            builder.Append(RevisionToLetters(m_Revision));
        }
        if (includeHash && !string.IsNullOrEmpty(m_Hash))
        {
            builder.AppendFormat(" ({0})", m_Hash);
        }
        if (includeDate && !string.IsNullOrEmpty(m_BuildDate))
        {
            builder.Append(' ').Append(m_BuildDate);
        }
        return builder.ToString();
    }

    /// <summary>
    /// 1 gives "a", 26 "z", 27 "aa", like spreadsheet columns.
    /// </summary>
    private static string RevisionToLetters(int revision)
    {
        string letters = "";
        while (revision > 0)
        {
            revision--;
            letters = (char)('a' + revision % 26) + letters;
            revision /= 26;
        }
        return letters;
    }
}
