// Stand-in for Steamworks.NET: sign-in/platform service, plain: SteamAPI.Init answers false (no Steam client here), the overlay only logs.
using UnityEngine;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }

    public enum EActivateGameOverlayToWebPageMode
    {
        k_EActivateGameOverlayToWebPageMode_Default = 0,
    }

    public static class SteamAPI
    {
        public static bool Init() => false;
        /// <summary>
        /// Fixed at false, while Steamworks can answer true to ask for a relaunch through Steam.
        /// </summary>
        public static bool RestartAppIfNecessary(AppId_t appId) => false;
        public static void Shutdown() { }
    }

    public static class SteamFriends
    {
        public static void ActivateGameOverlayToWebPage(string url, EActivateGameOverlayToWebPageMode mode = EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default)
        {
            Debug.Log($"[Steam] overlay web page (no Steam client): {url}");
        }
    }
}
