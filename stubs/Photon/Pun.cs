// Stand-in for Photon PUN 2 and Photon's cloud (a game server that these machines can't reach): one local
// client whose cloud holds every room asked for; callbacks reach the scripts on a later frame, as PUN's do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
    public enum DisconnectCause { None, DisconnectByClientLogic }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class Player
    {
        public string NickName = "";
    }
}

namespace Photon.Pun
{
    using Photon.Realtime;

    public static class PhotonNetwork
    {
        private static readonly Queue<Action<MonoBehaviourPunCallbacks>> Callbacks = new Queue<Action<MonoBehaviourPunCallbacks>>();
        private static bool _offlineMode;
        public static readonly Player LocalPlayer = new Player();

        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static bool IsConnected { get; private set; }
        /// <summary>
        /// This is 1 whenever connected, where PUN reports the count of players on the server.
        /// </summary>
        public static int CountOfPlayers => IsConnected ? 1 : 0;

        public static bool OfflineMode
        {
            get => _offlineMode;
            set
            {
                _offlineMode = value;
                if (value) ConnectUsingSettings();
            }
        }

        public static bool ConnectUsingSettings()
        {
            IsConnected = true;
            Callbacks.Enqueue(c => c.OnConnectedToMaster());
            return true;
        }

        /// <summary>
        /// No OnJoinedLobby callback is queued, unlike PUN, which calls it once the lobby is
        /// joined.
        /// </summary>
        public static bool JoinLobby(TypedLobby typedLobby) => IsConnected;

        public static bool CreateRoom(string roomName)
        {
            Callbacks.Enqueue(c => c.OnCreatedRoom());
            return JoinRoom(roomName);
        }

        public static bool JoinRoom(string roomName)
        {
            // Always succeeds, even for a room nobody created, unlike PUN, which calls
            // OnJoinRoomFailed for a missing room.
            Callbacks.Enqueue(c => c.OnJoinedRoom());
            return true;
        }

        public static void Disconnect()
        {
            IsConnected = false;
            Callbacks.Enqueue(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0)
        {
            // The group argument is ignored.
            var instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation);
            if (instance.GetComponent<PhotonView>() is { } view)
            {
                view.IsMine = true;
                view.Owner = LocalPlayer;
            }
            return instance;
        }

        // Called by the player loop once a frame: delivers what was queued before this frame.
        internal static void Dispatch()
        {
            for (var n = Callbacks.Count; n > 0; n--)
            {
                var callback = Callbacks.Dequeue();
                foreach (var target in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>().Where(t => t.enabled)) callback(target);
            }
        }
    }

    public class PhotonView : Behaviour
    {
        public bool IsMine;
        public Player Owner;
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
    }
}
