// Stand-in for the Mirror network library: a server-side connection per remote player and the
// active flags of host mode, with no transport behind them. Not the library.
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public uint netId { get; set; }
        // Set on the server only, by NetworkServer.AddPlayerForConnection.
        public NetworkConnectionToClient connectionToClient { get; internal set; }
    }

    public class NetworkConnectionToClient
    {
        internal GameObject _player;

        public NetworkConnectionToClient(int connectionId, string address)
        {
            this.connectionId = connectionId;
            this.address = address;
        }

        public int connectionId { get; }
        public string address { get; }

        /// <summary>The client leaves, so its player object is gone from the scene.</summary>
        public void Disconnect()
        {
            if (_player != null) Object.Destroy(_player);
            _player = null;
        }
    }

    public static class NetworkServer
    {
        public static bool active;

        public static void AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            conn._player = player;
            foreach (Component component in player.GetComponents(typeof(NetworkBehaviour)))
            {
                ((NetworkBehaviour)component).connectionToClient = conn;
            }
        }
    }

    public static class NetworkClient
    {
        public static bool active;
    }
}
