/*
 * Scene controller that spawns the local player, wires it into the mission and upgrade handlers,
 * and runs the pause menu, saving and save deletion from keyboard input. Start must run before
 * Update, which reads the player script.
 */
using Photon.Pun;
using UnityEngine;

public class GameManagerScript : MonoBehaviourPunCallbacks
{
    private GameData _gameData;
    private GameObject _player;
    private Player _playerScript;
    
    public GameObject playerPrefab;
    public GameObject pauseMenu;
    public MissionUI missionUi;
    public UpgradesUI upgradeUi;
    public MissionHandler missionHandler;
    public UpgradeHandler upgradeHandler;
    public GameObject notificationPanel;

    // Start is called before the first frame update
    void Start()
    {
        InstantiatePlayer();
        NotificationManager.SetNotifPanel(notificationPanel);
    }

    // Update is called once per frame
    void Update()
    {
        // Escape flips the paused flag on the player script. The menu state below follows that
        // flag.
        if (Input.GetKeyDown(KeyCode.Escape))
            _playerScript.paused = !_playerScript.paused;
        // The pause menu appears only while paused with neither the mission UI nor the upgrade UI
        // open.
        if (!missionUi.isVisible && !upgradeUi.isVisible && _playerScript.paused && !pauseMenu.activeInHierarchy)
            pauseMenu.SetActive(true);
        if (!_playerScript.paused && pauseMenu.activeInHierarchy)
            pauseMenu.SetActive(false);
        // Opening the mission or upgrade UI while paused hides the menu, and the game stays
        // paused.
        if (pauseMenu.activeInHierarchy && (missionUi.isVisible || upgradeUi.isVisible))
            pauseMenu.SetActive(false);
        // Both button names must be defined in the Input Manager.
        if (Input.GetButtonDown("Save"))
            SaveGame();
        
        if (Input.GetButtonDown("Delete save"))
            GameSaver.Clear();
    }

    public void Resume() {
        if (_playerScript.paused) { _playerScript.paused = false; }
    }

    /// <summary>
    /// Saving from the menu also unpauses.
    /// </summary>
    public void SaveGame() {
        GameSaver.Save(_playerScript);
        Resume();
    }

    public void Quit() {
        Application.Quit();
    }

    private void InstantiatePlayer() {
        // Each call creates a new player and points the handlers at it. Respawn reuses this, so
        // the handlers follow the new ship.
        _player = Player.InstantiatePlayer(playerPrefab);
        _playerScript = _player.GetComponent<Player>();
        _playerScript.GameManager = this;
        missionHandler.player = _player;
        upgradeHandler.playerObj = _player;
    }

    public void Respawn() {
        InstantiatePlayer();
    }
}
