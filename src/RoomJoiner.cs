/*
 * Lobby button handlers: create or join a Photon room by the typed name, or switch Photon to
 * offline mode and load scene index 1 for single player. Empty names are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;

public class RoomJoiner : MonoBehaviour
{
    public InputField createInput;
    public InputField joinInput;

    public void OnCreateRoomButtonPressed() {
		if (createInput.text.Length > 0) {
            PhotonNetwork.CreateRoom (createInput.text);
		}
    }

    public void GotoSingleplayer()
    {
        PhotonNetwork.OfflineMode = true;
        PhotonNetwork.LoadLevel(1);
    }

    public void OnJoinRoomButtonPressed() {
		if (joinInput.text.Length > 0) {
            PhotonNetwork.JoinRoom (joinInput.text);
		}
    }
}
