/*
 * Publishes the game's status to Discord through the DiscordRpc wrapper while this component is
 * enabled. OnEnable registers ready, disconnect and error handlers, initializes the connection
 * with them and pushes one presence update. A repeating invoke then pumps DiscordRpc.RunCallbacks
 * once a second, and queued events reach the handlers from those pumps, which raise the onConnect
 * and onDisconnect UnityEvents. OnDisable stops the pump and shuts the connection down, so enable
 * and disable must stay paired.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Photon.Pun;

namespace Discord
{
    public class DiscordController : MonoBehaviour
    {
        /// <summary>
        /// One presence object is reused and refilled on every UpdatePresence call.
        /// </summary>
        private readonly DiscordRpc.RichPresence _presence = new DiscordRpc.RichPresence();
        private const string ApplicationId = "YOUR_DISCORD_APPLICATION_ID";

        private DiscordRpc.EventHandlers _handlers;
        /// <summary>
        /// Seconds since the Unix epoch, taken once when the type is first used, so the elapsed
        /// time Discord shows does not restart on each enable.
        /// </summary>
        private static readonly long startTimestamp = (long) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        /// <summary>
        /// Read only when Initialize runs in OnEnable, so set it in the Inspector before the
        /// component is enabled.
        /// </summary>
        public string optionalSteamId;

        public UnityEvent onConnect;
        public UnityEvent onDisconnect;

        void OnEnable()
        {
            // run RunCallbacks every second
            InvokeRepeating(nameof(RunCallbacks), 0f, 1f);

            // setup the discord object to be able to call functions periodically
            Debug.Log("Discord: init");
            _handlers = new DiscordRpc.EventHandlers();

            _handlers.readyCallback += ReadyCallback;
            _handlers.disconnectedCallback += DisconnectedCallback;
            _handlers.errorCallback += ErrorCallback;

            DiscordRpc.Initialize(ApplicationId, ref this._handlers, true, optionalSteamId);

            // This is the only call to UpdatePresence, so the presence reflects the Photon state
            // at enable time and is not refreshed afterwards.
            UpdatePresence();
        }

        void OnDisable()
        {
            Debug.Log("Discord: shutdown");
            CancelInvoke(nameof(RunCallbacks));
            DiscordRpc.Shutdown();
        }

        private void ReadyCallback(ref DiscordRpc.DiscordUser connectedUser)
        {
            Debug.Log(string.Format("Discord: connected to {0}#{1}: {2}", connectedUser.username,
                connectedUser.discriminator, connectedUser.userId));
            onConnect.Invoke();
        }

        private void DisconnectedCallback(int errorCode, string message)
        {
            Debug.Log(string.Format("Discord: disconnect {0}: {1}", errorCode, message));
            onDisconnect.Invoke();
        }

        private void ErrorCallback(int errorCode, string message)
        {
            Debug.Log(string.Format("Discord: error {0}: {1}", errorCode, message));
        }

        private void RunCallbacks()
        {
            DiscordRpc.RunCallbacks();
        }

        private void UpdatePresence()
        {
            Debug.Log("Discord: update presence");
            // For example, after GotoSingleplayer (offline mode) this shows "Playing" with
            // "Singleplayer mode"; with no connection it shows "In menu" and empty details.
            if (PhotonNetwork.IsConnected)
            {
                _presence.state = "Playing";
                _presence.details = PhotonNetwork.OfflineMode ? "Singleplayer mode" : "Multiplayer mode";
            }
            else
            {
                _presence.state = "In menu";
                _presence.details = "";
            }

            _presence.startTimestamp = startTimestamp;
            _presence.largeImageKey = "blast-icon";
            _presence.largeImageText = "Blast Project";
            // Player count comes from Photon while the maximum is fixed at 10.
            _presence.partySize = PhotonNetwork.CountOfPlayers;
            _presence.partyMax = 10;
            DiscordRpc.UpdatePresence(_presence);
        }
    }
}
