using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Runtime-collected statistics on an individual level that can be added with other level stats to form your current player stats.
/// </summary>
[System.Serializable]
public class LevelStats
{
	/// <summary>
	/// Indexed by (int)IntStat, so the array length must stay equal to IntStat.Count; adding an
	/// enum member before Count grows it automatically.
	/// </summary>
	public int[] m_IntStatList = new int[(int)IntStat.Count];
	public float[] m_FloatStatList = new float[(int)FloatStat.Count];
	/// <summary>
	/// Holds each weapon name at most once; AddWeaponUsed and AddLevelStats both skip names already
	/// present.
	/// </summary>
	public List<string> m_UsedWeaponList = new List<string>();
    /// <summary>
    /// Cached across all instances after the first successful lookup in GetCurrentLevelStats.
    /// </summary>
    private static MetagameManager manager;
    
	public enum IntStat
	{
		/// <summary>
		/// None is -1 and would index out of range if passed to the add or get methods.
		/// </summary>
		None = -1,
		EnemyKilled = 0, // Kills can also be subdivided into ranged and melee
		ShotsTaken,
		ShotsHit,
		DamageTaken,
		ChallengesAvailable,
		ChallengesComplete,
		BandagesUsed,
		RangedKills,
		MeleeKills,
		MeleeAssists,			// Used when assisting with other kill types, such as when damaging an enemy before melee killing
		DistanceTravelled,		// Uses for dash calculations (assumes linear distance calculations)
		TargetTimeTakenBest,	// Used as a reference to the in-game target time taken (the author of the level sets this, e.g. as their own personal best)
		TargetTimeTakenWorst,	// Record based on the previous stat
		Count
	}

	public enum FloatStat
	{
		None = -1,
		TimeTakenSeconds = 0,
		RealtimeTakenSeconds,
		Count
	}

	/// <summary>
	/// Adds an amount to one of the integer stats.
	/// </summary>
	/// <param name="_stat">Stat.</param>
	/// <param name="_amount">Amount.</param>
	public void AddIntStat(LevelStats.IntStat _stat, int _amount)
	{
		// No bounds check: None or Count throws IndexOutOfRangeException.
		this.m_IntStatList[(int) _stat] += _amount;
	}

	public void AddFloatStat(LevelStats.FloatStat _stat, float _amount)
	{
		this.m_FloatStatList[(int) _stat] += _amount;
	}

	public void AddWeaponUsed(Weapon _weapon)
	{
		// Duplicates are skipped, so GetNumUsedWeapons counts distinct names, not uses.
		if(!this.m_UsedWeaponList.Contains(_weapon.m_Name))
		{
			this.m_UsedWeaponList.Add(_weapon.m_Name);
		}
	}

	/// <summary>
	/// Adds the level stats from another block - used when ending a level.
	/// </summary>
	/// <param name="_stats">Stats.</param>
	public void AddLevelStats(LevelStats _stats)
	{
		// Add level counters
		int numCounters = (int) IntStat.Count;
		// Assumes both blocks were built with the same IntStat.Count, which holds for arrays
		// created by the field initialiser.
		for(int i = 0; i < numCounters;  i++)
		{
            this.m_IntStatList[i] += _stats.m_IntStatList[i];
            
		}
		
		// Add level realtime counters
		int numRealCounters = (int) FloatStat.Count;
		for(int i = 0; i < numRealCounters; i++)
		{
            this.m_FloatStatList[i] += _stats.m_FloatStatList[i];
		}

		// Add weapons used
		foreach(string weaponName in _stats.m_UsedWeaponList)
		{
			if(!this.m_UsedWeaponList.Contains(weaponName))
			{
				this.m_UsedWeaponList.Add(weaponName);
			}
		}
	}

	/// <summary>
	/// Equivalent to player's elapsed realtime per level.
	/// </summary>
	public void AddRealtimeSeconds(LevelStats _stats)
	{
		// Copies only the realtime stat, leaving kills, shots and TimeTakenSeconds untouched.
		this.AddFloatStat(FloatStat.RealtimeTakenSeconds, _stats.m_FloatStatList[(int) FloatStat.RealtimeTakenSeconds]);
	}

	public int GetIntStat(IntStat _stat)
	{
		return this.m_IntStatList[(int) _stat];
	}
	public float GetFloatStat(FloatStat _stat)
	{
		return this.m_FloatStatList[(int) _stat];
	}

	public int GetNumUsedWeapons()
	{
		return this.m_UsedWeaponList.Count;
	}

	/// <summary>
	/// Returns a fresh, unlinked block when no MetagameManager exists, so stats added to it are
	/// lost.
	/// </summary>
	public static LevelStats GetCurrentLevelStats()
	{
		//if the manager doesn't already exist
		if (manager == null)
        {
			//find it
            MetagameManager m = GameObject.FindObjectOfType<MetagameManager>();
			//if it exists
            if(m)
            {
				//assign it, then return the current level stats
                manager = m;
                // The manager is cached only when found; a failed lookup is retried on the next
                // call.
                return manager.GameData.CurrentLevelStats;
            }
        }
		else
		{
			return manager.GameData.CurrentLevelStats;
		}

        // return an empty stat block so it doesn't throw a null exception and break extra badly.
        return new LevelStats();
	}


}
