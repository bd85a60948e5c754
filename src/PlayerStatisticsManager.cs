/*
 * Keeps a running total per statistic in a dictionary that is loaded lazily from the SaveManager
 * on first use and written back after every AddStat. Both AddStat and GetStat go through
 * EnsureStats first, so saved totals are read before any change is made, and a statistic never
 * added reads as zero.
 */
using System.Collections.Generic;

/// <summary>
/// Counts what the player does (jumps, deaths, salt spent), saved under "PlayerStatisticsManager.Stats".
/// </summary>
public class PlayerStatisticsManager : PersistentSingleton<PlayerStatisticsManager>
{
    public const string SAVE_ID_STATS = "PlayerStatisticsManager.Stats";

    public enum StatisticType
    {
        CountJumps,
        CountDeaths,
        AmmountSaltSpent
    }

    private Dictionary<StatisticType, float> _stats;

    /// <summary>
    /// Adds amount to the statistic (one by default).
    /// </summary>
    public void AddStat(StatisticType type, float amount = 1f)
    {
        EnsureStats();
        float current;
        // TryGetValue leaves current at zero for a missing key, so the first AddStat(CountJumps)
        // stores 1.
        _stats.TryGetValue(type, out current);
        _stats[type] = current + amount;
        if (PersistentSingleton<SaveManager>.instance != null)
        {
            PersistentSingleton<SaveManager>.instance.Set(SAVE_ID_STATS, _stats, false);
        }
    }

    public float GetStat(StatisticType type)
    {
        EnsureStats();
        float current;
        _stats.TryGetValue(type, out current);
        return current;
    }

    private void EnsureStats()
    {
        if (_stats != null)
        {
            return;
        }
        SaveManager save = PersistentSingleton<SaveManager>.instance;
        if (save != null && save.Has(SAVE_ID_STATS))
        {
            _stats = (Dictionary<StatisticType, float>)save.Get(SAVE_ID_STATS);
        }
        else
        {
            // Without a SaveManager nothing is loaded here and AddStat saves nothing, so the
            // totals then live in memory only.
            _stats = new Dictionary<StatisticType, float>();
        }
    }
}
