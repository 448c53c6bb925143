/*
 * Relays lobby messages between peers through NetworkView RPCs. Both components send a string to
 * every other peer as a ReceiveData RPC. On arrival, each hands it to
 * MasterServerCommunicator.Receive, which raises the static OnReceiveData event. Listeners
 * therefore subscribe in one place, whichever component carried the message.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Daltara.MS
{
    /// <summary>
    /// The session's communicator, made by the host on every peer: it carries the lobby's messages.
    /// </summary>
    public class MasterServerCommunicator : MonoBehaviour
    {
        public static MasterServerCommunicator Instance;
        public static event System.Action<string> OnReceiveData;

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            // Clears Instance only if it still points here, so a newer communicator registered by
            // its own Awake is not lost.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void Destroy()
        {
            Object.Destroy(gameObject);
        }

        public void SendData(string data)
        {
            GetComponent<NetworkView>().RPC("ReceiveData", RPCMode.Others, data);
        }

        public void StreamData(string data)
        {
            GetComponent<NetworkView>().RPC("ReceiveData", RPCMode.Others, data);
        }

        [RPC]
        void ReceiveData(string data)
        {
            Receive(data);
        }

        internal static void Receive(string data)
        {
            // With no subscribers the message is dropped.
            if (OnReceiveData != null)
            {
                OnReceiveData(data);
            }
        }
    }

    /// <summary>
    /// A client's communicator, made by each client on every peer.
    /// </summary>
    public class MasterServerCommunicatorClient : MonoBehaviour
    {
        /// <summary>
        /// Each client component adds itself in Awake and removes itself when destroyed, so the
        /// list holds the live ones.
        /// </summary>
        public static List<MasterServerCommunicatorClient> Instances = new List<MasterServerCommunicatorClient>();

        void Awake()
        {
            Instances.Add(this);
        }

        void OnDestroy()
        {
            Instances.Remove(this);
        }

        public void StreamData(string data)
        {
            GetComponent<NetworkView>().RPC("ReceiveData", RPCMode.Others, data);
        }

        [RPC]
        void ReceiveData(string data)
        {
            MasterServerCommunicator.Receive(data);
        }
    }
}
