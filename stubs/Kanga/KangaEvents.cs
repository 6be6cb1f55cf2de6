// Stands in for the backend SDK's event hub and its logged-in player.
using System;

namespace Kanga.Utils
{
    public static class KangaEvents
    {
        /// <summary>
        /// Raised when new game settings have been applied.
        /// </summary>
        public static event Action GameSettingsUpdated;

        /// <summary>
        /// Raised when a player has logged in for the session.
        /// </summary>
        public static event Action<Player> NewPlayer;

        public static void SendGameSettingsUpdated()
        {
            if (GameSettingsUpdated != null)
            {
                GameSettingsUpdated();
            }
        }

        public static void SendNewPlayer(Player player)
        {
            if (NewPlayer != null)
            {
                NewPlayer(player);
            }
        }
    }

    public class Player
    {
        public readonly string id;

        public Player(string playerId)
        {
            id = playerId;
        }
    }
}

namespace Kanga.Tracking
{
    /// <summary>
    /// The SDK's tracking module: the game only names its namespace, it uses nothing from it.
    /// </summary>
    internal static class TrackingModule
    {
    }
}
