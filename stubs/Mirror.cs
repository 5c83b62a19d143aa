// A plain stand-in for the Mirror networking library: no transport and no clients.
using UnityEngine;

namespace Mirror;

public class NetworkBehaviour : MonoBehaviour
{
    // Set by the host's part on the copy that this client owns.
    public bool isLocalPlayer;
}

public static class NetworkServer
{
    public static bool active;
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager singleton;

    public NetworkManager()
    {
        singleton = this;
    }

    public void StartServer()
    {
        NetworkServer.active = true;
        Debug.Log("Server started");
    }
}
