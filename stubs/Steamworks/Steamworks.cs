// Stand-in for Steamworks.NET: Steam is never initialised, so the overlay never opens.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static void ActivateGameOverlay(string pchDialog)
        {
        }
    }
}
