// Stand-in for SteamManager (the Steamworks.NET component that starts the Steam API): Steam is not running here,
// so it never initializes and every store call is skipped by its callers.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
