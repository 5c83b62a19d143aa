/*
 * Starts the Mirror server when this object starts and no server is running.
 */
using UnityEngine;
using Mirror;

public class ServerAutoStart : MonoBehaviour
{
    void Start()
    {
        if (!NetworkServer.active)
        {
            NetworkManager.singleton.StartServer();
        }
    }
}
