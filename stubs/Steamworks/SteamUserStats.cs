// Stand-in for Steamworks.SteamUserStats (Steamworks.NET): Steam is not running, so every call fails quietly —
// setters and queries return false and the out values are 0 / false.
namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName) => false;

        public static bool ClearAchievement(string pchName) => false;

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetStat(string pchName, int nData) => false;

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool StoreStats() => false;

        public static bool ResetAllStats(bool bAchievementsToo) => false;
    }
}
