/*
 * Static wrappers over Steamworks SteamUserStats for achievements and stats. Each returns early
 * when SteamManager is not initialized, and the getters then return false or 0. Achievement and
 * reset failures are logged as warnings, while stat calls ignore the result. Set calls change only
 * local values until StoreStats uploads them.
 */
using UnityEngine;
using Steamworks;

public class StoreService : Singleton<StoreService>
{

    #region Achievements
    public static void UnlockAchievement(string id)
    {
        if (!SteamManager.Initialized)
            return;

        if (!SteamUserStats.SetAchievement(id))
            Debug.LogWarning($"Failed to set Steam achievement '{id}'.");
    }

    public static void ClearAchievement(string id)
    {
        if (!SteamManager.Initialized)
            return;

        if (!SteamUserStats.ClearAchievement(id))
            Debug.LogWarning($"Failed to set Steam achievement '{id}'.");
    }

    public static void ResetAllStats()
    {
        if (!SteamManager.Initialized)
            return;

        // Passing true also clears all achievements along with the stats.
        if (!SteamUserStats.ResetAllStats(true))
            Debug.LogWarning("Failed to reset Steam achievements");
    }

    public static void SetStat(string id, int value)
    {
        if (!SteamManager.Initialized)
            return;

        SteamUserStats.SetStat(id, value);
    }

    public static void StoreStats()
    {
        if (!SteamManager.Initialized)
            return;

        SteamUserStats.StoreStats();
    }

    public static bool GetAchievement(string id)
    {
        if (!SteamManager.Initialized)
            return false;

        // The call's success result is not checked; the out value is returned as is.
        SteamUserStats.GetAchievement(id, out bool value);
        return value;
    }

    public static int GetStat(string id)
    {
        if (!SteamManager.Initialized)
            return 0;

        SteamUserStats.GetStat(id, out int value);
        return value;
    }
    #endregion

}
