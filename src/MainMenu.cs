/*
 * Main menu flow from name entry through the Photon connection to joining a room. _activeMenu
 * records the current screen so that Back knows which transition to reverse and OnDisconnected
 * knows whether to show an error. EnterMultiplayer starts the connection. OnConnectedToMaster
 * moves to the room screen and joins the lobby. Creating or joining a room loads scene 1.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen the menu is on. Back and OnDisconnected branch on it.
/// </summary>
enum ActiveMenu {Main, Options, Name, Room}

public class MainMenu : MonoBehaviourPunCallbacks {

    private ActiveMenu _activeMenu;

    public Animator animator;
    public Button backButton;
    public GameObject main;
    public GameObject nameChooser;
    public GameObject multiplayer;
    public GameObject optionsMenu;
    public AudioSource audiosource;
    public AudioSource button;
    
    //GUI
    public GameObject connectionInfos;
    public GameObject[] connectionInfoTexts;
    public GameObject incorrectNameText;
    public InputField nameInput;

    /// <summary>
    /// Leaves only the main panel visible at launch.
    /// </summary>
    private void Start() {
        backButton.gameObject.SetActive(false);
        multiplayer.SetActive(false);
        nameChooser.SetActive(false);
        main.SetActive(true);
        incorrectNameText.SetActive(false);
        optionsMenu.SetActive(false);
        ResetConnectionInfosUi();
    }

    private void ResetConnectionInfosUi() {
        connectionInfos.SetActive(false);
        foreach (var text in connectionInfoTexts) {
            text.SetActive(false);
        }
    }

    public void Quit() {
        Application.Quit();
    }

    public void ChooseName() {
        main.SetActive(false);
        nameChooser.SetActive(true);
        backButton.gameObject.SetActive(true);
        _activeMenu = ActiveMenu.Name;

        // Reading Data loads the save file.
        var gameData = GameSaver.Data;
        // The property pattern matches only non-null data. With a saved name, the field is filled
        // in and the connection starts right away, which skips manual entry.
        if (gameData is {playerName: var s} && s.Length > 0) {
            nameInput.text = s;
            EnterMultiplayer();
        }
    }
    public void EnterMultiplayer() {
        // Accepts names of 2 to 10 characters. For example, "A" is rejected, and so is any
        // 11-character name.
        if (nameInput.text.Length <= 1 || nameInput.text.Length > 10) {
            incorrectNameText.SetActive(true);
            return;
        }
        incorrectNameText.SetActive(false);
        nameChooser.SetActive(false);
        connectionInfos.SetActive(true);
        // connectionInfoTexts is used by index: 0 while connecting starts, 1 once the connect
        // request is accepted, 2 after a disconnect.
        connectionInfoTexts[0].SetActive(true);
        backButton.gameObject.SetActive(false);

        PhotonNetwork.NickName = nameInput.text;

        // ConnectUsingSettings returns true when the connection attempt has started, not when it
        // has connected.
        if (PhotonNetwork.ConnectUsingSettings()) {
            connectionInfoTexts[0].SetActive(false);
            connectionInfoTexts[1].SetActive(true);
        }

        //Join PUN
        Debug.Log("Connecting To Photon");
    }

    public override void OnDisconnected(DisconnectCause cause) {
        base.OnDisconnected(cause);
        // Shows the disconnect message only while on the name screen.
        if (_activeMenu != ActiveMenu.Name) return;
        connectionInfos.SetActive(true);
        connectionInfoTexts[0].SetActive(false);
        connectionInfoTexts[1].SetActive(false);
        connectionInfoTexts[2].SetActive(true);
        backButton.gameObject.SetActive(true);
    }

    public override void OnConnectedToMaster() {
        // In offline mode this callback is ignored and the menu does not move on.
        if (!PhotonNetwork.OfflineMode)
        {
            _activeMenu = ActiveMenu.Room;
            connectionInfos.SetActive(false);
            //Solo movement
            animator.Play("Main_To_Solo");
            multiplayer.SetActive(true);
            backButton.gameObject.SetActive(true);
            // go to third menu
            PhotonNetwork.JoinLobby(TypedLobby.Default);
            audiosource.Play();
        }
    }

    public override void OnCreatedRoom() {
        // Loads scene index 1 for the room's game.
        PhotonNetwork.LoadLevel(1);
        main.SetActive(false);
        Debug.Log("room created");
    }
    public override void OnJoinedRoom() {
        PhotonNetwork.LoadLevel(1);
        main.SetActive(false);
        Debug.Log("room joined");
    }

    public void GotoOptions() {
        _activeMenu = ActiveMenu.Options;
        animator.Play("Main_To_Option");
        main.SetActive(false);
        optionsMenu.SetActive(true);
        backButton.gameObject.SetActive(true);
    }

    public void Back() {
        // We are in the name choosing or server selection
        if (_activeMenu == ActiveMenu.Name) {
            _activeMenu = ActiveMenu.Main;
            backButton.gameObject.SetActive(false);
            incorrectNameText.SetActive(false);
                          
            nameChooser.SetActive(false);
            
            ResetConnectionInfosUi();
                          
            main.SetActive(true);
            return;
        }
        // We are in the primary server selection page
        if (_activeMenu == ActiveMenu.Room) {
            // From the room screen, Back disconnects and returns to name entry.
            animator.Play("Solo_To_Main");
            _activeMenu = ActiveMenu.Name;
            PhotonNetwork.Disconnect();
            multiplayer.SetActive(false);
            nameChooser.SetActive(true);
            return;
        }
        // From options, Back plays the reverse animation and shows the main panel.
        if (_activeMenu == ActiveMenu.Options) { // We are in the settings
            _activeMenu = ActiveMenu.Main;
            animator.Play("Option_To_Main");
            optionsMenu.SetActive(false);
            main.SetActive(true);
            backButton.gameObject.SetActive(false);
        } 
    }
    public void ButtonSound() {
        button.Play();
    }

}
