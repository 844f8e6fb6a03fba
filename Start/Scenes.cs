// The Unity host's scenes and Resources prefabs: the objects that the editor's scene and prefab files hold,
// built from the game's own classes, with blank art (objects with no mesh).
using System;
using System.Reflection;
using Discord;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scenes and prefabs are functions registered by build index or by the name passed to
/// Resources.Load, and each call builds a fresh object tree. Object names matter, since Program's
/// type and show commands find objects by them.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Index 0 is the scene that Program loads first; scene 1 is reached through LoadScene(1),
        // which PhotonNetwork.LoadLevel passes on.
        SceneManager.scenes[0] = MainMenuScene;
        SceneManager.scenes[1] = GameScene;
        Resources.prefabs["Player"] = PlayerPrefab;
        Resources.prefabs["Projectile"] = () =>
        {
            var projectile = Tagged(new GameObject(), "Projectile");
            projectile.AddComponent<Rigidbody>();
            projectile.AddComponent<SphereCollider>();
            projectile.AddComponent<Projectile>();
            return projectile;
        };
        // Each iteration captures its own size, so "Asteroid 1", "Asteroid 2" and "Asteroid 3" get
        // collider radii of 4, 8 and 12.
        foreach (var size in new[] { 1, 2, 3 }) Resources.prefabs["Asteroid " + size] = () => Asteroid(size);
        Resources.prefabs["StartZone"] = () => Zone(true);
        Resources.prefabs["EndZone"] = () => Zone(false);
        Resources.prefabs["MainMissionHandler"] = () =>
        {
            var station = new GameObject();
            Add<MeshRenderer>("hull", Obj("station", station));
            return station;
        };
        Resources.prefabs["MainAsteroid"] = MainAsteroid;
        foreach (var name in new[] { "DeliveryMissionObject", "Circle", "Greenlight" }) Resources.prefabs[name] = () => new GameObject();
        Resources.prefabs["NotificationUI"] = () =>
        {
            // The extra RectTransform type makes the transform a RectTransform, which the cast on
            // the next line relies on; the notification is 300 by 80.
            var notification = Add<Notification>("NotificationUI", null, typeof(RectTransform));
            ((RectTransform)notification.transform).sizeDelta = new Vector2(300, 80);
            notification.titleTxt = Add<Text>("titleTxt", notification.gameObject);
            notification.descTxt = Add<Text>("descTxt", notification.gameObject);
            notification.canvasGroup = notification.gameObject.AddComponent<CanvasGroup>();
            notification.progressBar = Add<Scrollbar>("progressBar", notification.gameObject);
            return notification.gameObject;
        };
        Resources.prefabs["MissionUI_Mission"] = () =>
        {
            var element = Add<MissionUIElement>("MissionUI_Mission");
            element.missionNameUi = Add<TextMeshProUGUI>("missionNameUi", element.gameObject);
            element.missionXpUi = Add<TextMeshProUGUI>("missionXpUi", element.gameObject);
            return element.gameObject;
        };
    }

    /// <summary>
    /// Parents with worldPositionStays false, so the child keeps a zero local position under its
    /// parent; passing active false builds the object hidden, which also hides every child added to
    /// it later.
    /// </summary>
    private static GameObject Obj(string name, GameObject parent = null, bool active = true, params Type[] types)
    {
        var gameObject = new GameObject(name, types);
        if (parent) gameObject.transform.SetParent(parent.transform, false);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Creates a named, active child and adds one component, returning the component so callers can
    /// reach its gameObject.
    /// </summary>
    private static T Add<T>(string name, GameObject parent = null, params Type[] types) where T : Component =>
        Obj(name, parent, true, types).AddComponent<T>();

    private static GameObject Label(string name, GameObject parent, string text)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label.gameObject;
    }

    private static GameObject Tagged(GameObject gameObject, string tag)
    {
        gameObject.tag = tag;
        return gameObject;
    }

    /// <summary>
    /// Fills MainMenu's fields directly with objects under a Canvas; e.g. "type nameInput ace"
    /// reaches the input field built below.
    /// </summary>
    private static void MainMenuScene()
    {
        var canvas = Obj("Canvas");
        var menu = Add<MainMenu>("MainMenu");
        menu.animator = menu.gameObject.AddComponent<Animator>();
        menu.audiosource = Add<AudioSource>("audiosource", menu.gameObject);
        menu.button = Add<AudioSource>("button", menu.gameObject);
        menu.main = Obj("main", canvas);
        menu.backButton = Add<Button>("backButton", canvas);
        menu.nameChooser = Obj("nameChooser", canvas);
        menu.nameInput = Add<InputField>("nameInput", menu.nameChooser);
        menu.incorrectNameText = Label("incorrectNameText", menu.nameChooser, "The name must have 2 to 10 characters");
        menu.connectionInfos = Obj("connectionInfos", canvas);
        menu.connectionInfoTexts = new[]
        {
            Label("connecting", menu.connectionInfos, "Connecting..."), Label("connected", menu.connectionInfos, "Connected"),
            Label("disconnected", menu.connectionInfos, "Disconnected")
        };
        menu.multiplayer = Obj("multiplayer", canvas);
        // RoomJoiner sits on its own root object, while its two input fields live under
        // multiplayer.
        var joiner = Add<RoomJoiner>("RoomJoiner");
        joiner.createInput = Add<InputField>("createInput", menu.multiplayer);
        joiner.joinInput = Add<InputField>("joinInput", menu.multiplayer);
        menu.optionsMenu = Obj("optionsMenu", canvas);
        var settings = menu.optionsMenu.AddComponent<SettingsMenu>();
        settings.resolutionDropdown = Add<Dropdown>("resolutionDropdown", menu.optionsMenu);
        settings.qualityDropdown = Add<Dropdown>("qualityDropdown", menu.optionsMenu);
        settings.fullscreenToggle = Add<Toggle>("fullscreenToggle", menu.optionsMenu);
        settings.mainVolumeSlider = Add<Slider>("mainVolumeSlider", menu.optionsMenu);
        // The mixer is made in code and starts with its "volume" parameter at 0.
        settings.mainMixer = new AudioMixer { name = "mainMixer" };
        settings.mainMixer.SetFloat("volume", 0);
        Add<DiscordController>("DiscordController");
    }

    private static void GameScene()
    {
        var manager = Add<GameManagerScript>("GameManager");
        // Resources.Load runs the Player factory from Register, so Register must run before this
        // scene loads, as it does in Program's Main.
        manager.playerPrefab = (GameObject)Resources.Load("Player");
        var canvas = Obj("Canvas", null, true, typeof(RectTransform));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Add<Image>("Crosshair", canvas, typeof(RectTransform));
        var gameUi = Obj("GameUI", canvas);
        Add<Text>("HealthIndicator", gameUi);
        Add<Text>("SpeedIndicator", gameUi);
        Add<TextMeshProUGUI>("XPVal", gameUi);
        Obj("compassImage", gameUi);
        // Starts inactive, so the pause menu stays hidden until a script activates it.
        manager.pauseMenu = Obj("pauseMenu", canvas, false);
        manager.notificationPanel = Obj("notificationPanel", canvas);
        // 160 px from the right edge and 50 from the top edge: on a 1920 by 1080 screen this is
        // (1760, 1030, 0).
        manager.notificationPanel.transform.position = new Vector3(Screen.width - 160, Screen.height - 50, 0);

        var missionUi = manager.missionUi = Add<MissionUI>("MissionUI", canvas);
        missionUi.missionUiObject = Obj("missionUiObject", missionUi.gameObject, false);
        missionUi.noMissionText = Label("noMissionText", missionUi.missionUiObject, "No mission available");
        missionUi.grid = Obj("grid", missionUi.missionUiObject);
        // The manager and MissionUI hold one and the same MissionHandler, which in turn holds
        // MissionUI and the info bar.
        var handler = manager.missionHandler = missionUi.missionHandler = Add<MissionHandler>("MissionHandler");
        handler.missionHandlerObject = Obj("missionHandlerObject");
        handler.missionUi = missionUi;
        var infoBar = handler.missionInfoBar = Add<MissionInfoBar>("MissionInfoBar", canvas);
        infoBar.healthbar = Add<Scrollbar>("healthbar", infoBar.gameObject);
        infoBar.completedTxtObj = Label("completedTxtObj", infoBar.gameObject, "Mission completed!");
        infoBar.canvasGroup = infoBar.gameObject.AddComponent<CanvasGroup>();

        var upgradesUi = manager.upgradeUi = Add<UpgradesUI>("UpgradesUI", canvas);
        upgradesUi.upgradeUiObject = Obj("upgradeUiObject", upgradesUi.gameObject, false);
        // Three elements in the order Speed, Damage, Health, each with three progress images;
        // progressImgs is indexed, not created, so UpgradeUIElement must already provide at least
        // three slots.
        upgradesUi.upgradeUIElements = new GameObject[3];
        var names = new[] { "Speed", "Damage", "Health" };
        for (var i = 0; i < 3; i++)
        {
            var element = Add<UpgradeUIElement>(names[i], upgradesUi.upgradeUiObject);
            element.costText = Add<Text>("costText", element.gameObject);
            element.upgradeBtn = Add<Button>("upgradeBtn", element.gameObject);
            for (var stage = 0; stage < 3; stage++) element.progressImgs[stage] = Add<Image>("progressImg", element.gameObject);
            upgradesUi.upgradeUIElements[i] = element.gameObject;
        }
        var upgradeHandler = manager.upgradeHandler = upgradesUi.upgradeHandler = Add<UpgradeHandler>("UpgradeHandler");
        upgradeHandler.upgradeUiObj = upgradesUi.gameObject;

        var turret = Add<AutomaticTurret>("AutomaticTurret");
        // The turret stands 600 units along z, with Spawn 5 units along body's local z.
        turret.transform.position = new Vector3(0, 0, 600);
        turret.body = Obj("body", turret.gameObject);
        turret.Spawn = Obj("Spawn", turret.body);
        turret.Spawn.transform.localPosition = new Vector3(0, 0, 5);
        turret.ShootSpeed = 1;
        turret.projectilePrefab = (GameObject)Resources.Load("Projectile");
        Add<DiscordController>("DiscordController");
    }

    /// <summary>
    /// The ship root carries the Player tag, the Rigidbody and the scripts; every collider and
    /// camera is on a child object.
    /// </summary>
    private static GameObject PlayerPrefab()
    {
        var ship = Tagged(new GameObject(), "Player");
        // With a PhotonView present, PhotonNetwork.Instantiate marks the copy as IsMine and owned
        // by the local player.
        ship.AddComponent<Photon.Pun.PhotonView>();
        ship.AddComponent<Rigidbody>();
        var player = ship.AddComponent<Player>();
        var mouseCamera = ship.AddComponent<MouseCamera>();
        mouseCamera.player = player;
        mouseCamera.body = player.body = Obj("body", ship);
        // The hull collider has no Rigidbody of its own; attachedRigidbody finds the ship's, so
        // contact messages reach both the hull object and the ship root.
        Add<SphereCollider>("hull", player.body).radius = 3;
        mouseCamera.camera = player.mainCamera = Add<Camera>("mainCamera", ship);
        // The MainCamera tag lets Camera.main find it; it sits 4 units up and 15 behind the ship.
        Tagged(player.mainCamera.gameObject, "MainCamera").transform.localPosition = new Vector3(0, 4, -15);
        player.mapCamera = Add<Camera>("mapCamera", ship);
        // 500 units above the ship, pitched 90 degrees to look straight down.
        player.mapCamera.transform.localPosition = new Vector3(0, 500, 0);
        player.mapCamera.transform.localRotation = Quaternion.Euler(90, 0, 0);
        player.mapCamera.gameObject.AddComponent<MapCamera>().mapCamera = player.mapCamera;
        player.Thruster = Add<AudioSource>("Thruster", ship);
        player.Shot = Add<AudioSource>("Shot", ship);
        player.leftGun = Obj("leftGun", ship);
        // The guns sit 5 units left and right and 6 forward; their charge objects start inactive.
        player.leftGun.transform.localPosition = new Vector3(-5, 0, 6);
        player.leftGunCharge = Obj("leftGunCharge", player.leftGun, false);
        player.rightGun = Obj("rightGun", ship);
        player.rightGun.transform.localPosition = new Vector3(5, 0, 6);
        player.rightGunCharge = Obj("rightGunCharge", player.rightGun, false);
        player.trailEmitters = new[] { Add<TrailRenderer>("leftTrail", ship).gameObject, Add<TrailRenderer>("rightTrail", ship).gameObject };
        foreach (var emitter in player.trailEmitters) emitter.GetComponent<TrailRenderer>().enabled = false;
        player.nameObject = Add<TextMeshPro>("nameObject", ship);
        player.projectilePrefab = (GameObject)Resources.Load("Projectile");
        // The asteroid field moves with the ship. Its 1000-unit trigger shares the ship's
        // Rigidbody, so it never touches the hull collider, and its trigger messages also reach
        // the ship root.
        var field = Add<AsteroidFieldGenerator>("AsteroidField", ship);
        field.player = ship;
        field.asteroidFieldCollider = field.gameObject.AddComponent<SphereCollider>();
        field.asteroidFieldCollider.isTrigger = true;
        field.asteroidFieldCollider.radius = 1000;
        return ship;
    }

    private static GameObject Asteroid(int size)
    {
        var asteroid = new GameObject();
        asteroid.AddComponent<Asteroid>();
        asteroid.AddComponent<Rigidbody>();
        asteroid.AddComponent<SphereCollider>().radius = 4 * size;
        asteroid.AddComponent<MeshRenderer>();
        var rotator = asteroid.AddComponent<RandomRotator>();
        // tumble is non-public, so it is set by reflection; if RandomRotator has no such instance
        // field, GetField returns null and building the prefab throws.
        typeof(RandomRotator).GetField("tumble", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(rotator, 0.5f);
        return asteroid;
    }

    /// <summary>
    /// Start and end zones share the same 15-unit trigger and differ only in the script, which gets
    /// the zone's renderer.
    /// </summary>
    private static GameObject Zone(bool start)
    {
        var zone = new GameObject();
        var trigger = zone.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 15;
        var renderer = zone.AddComponent<MeshRenderer>();
        if (start) zone.AddComponent<startTriggerZone>().meshRenderer = renderer;
        else zone.AddComponent<endTriggerZone>().meshRenderer = renderer;
        return zone;
    }

    /// <summary>
    /// A 40-unit solid collider with no Rigidbody, so it can touch only colliders that belong to a
    /// Rigidbody; the buildings group holds four buildings at x -15, -5, 5 and 15, 40 units up.
    /// </summary>
    private static GameObject MainAsteroid()
    {
        var asteroid = new GameObject();
        asteroid.AddComponent<SphereCollider>().radius = 40;
        var trigger = asteroid.AddComponent<destructionTrigger>();
        Obj("zone", asteroid);
        trigger.asteroidMeshRenderer = Add<MeshRenderer>("rock", asteroid);
        trigger.buildingMeshRenderer = Add<MeshRenderer>("station", asteroid);
        var model = Obj("model", Obj("buildings", asteroid));
        foreach (var x in new[] { -15, -5, 5, 15 }) Obj("building", model).transform.localPosition = new Vector3(x, 40, 0);
        return asteroid;
    }
}
