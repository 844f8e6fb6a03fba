/*
 * Plays the game end to end through the Game helpers. Each test starts from Solo, which reloads
 * the main menu, and feeds buttons and axes into Input. It then advances the player loop a counted
 * number of frames of 0.02 s each and asserts on the scripts, UI texts and objects it finds there.
 * The loop, Input, Application and the save file are static and shared, so each test rebuilds its
 * state through Solo and clears any flag it raises. Frame counts are chosen against the 0.02 s
 * step: 50 frames make one second.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;
using Object = UnityEngine.Object;

public class GameTests
{
    /// <summary>
    /// Copies a registered prefab at a world position with no rotation; a name that is not
    /// registered makes Resources.Load give null, and the copy then fails.
    /// </summary>
    private static GameObject Spawn(string prefab, Vector3 position) =>
        (GameObject)Object.Instantiate(Resources.Load(prefab), position, Quaternion.identity);

    [Fact]
    public void ShipSpawnsWithHudAndCompass()
    {
        var player = Solo();
        // After Solo's three frames the ship and HUD exist, and the HUD shows 100 health, speed
        // 0.0 and 0 XP.
        Assert.Equal("Player(Clone)", player.name);
        Assert.Equal(("100", "0.0", "0"), (GameObject.Find("HealthIndicator").GetComponent<Text>().text,
            GameObject.Find("SpeedIndicator").GetComponent<Text>().text, GameObject.Find("XPVal").GetComponent<TMPro.TMP_Text>().text));
        var compass = GameObject.Find("compassImage").transform;
        float heading = compass.position.x;
        player.transform.Rotate(new Vector3(0, 90, 0));
        Frames(1);
        // The compass is expected to slide 14.383333 units per degree of yaw, against the turn, so
        // a 90° turn moves it by about -1294.5, checked to one decimal.
        Assert.Equal(-90 * 14.383333f, compass.position.x - heading, 1);
    }

    [Fact]
    public void EscapePausesAndFreesTheCursor()
    {
        var player = Solo();
        var manager = Find<GameManagerScript>();
        Press("Escape");
        Assert.True(player.paused && manager.pauseMenu.activeSelf && Cursor.visible && Cursor.lockState == CursorLockMode.None);
        // Opening the mission board while paused must hide the pause menu; the board is toggled
        // shut again before Resume.
        manager.missionUi.Toggle();
        Frames(1);
        Assert.False(manager.pauseMenu.activeSelf);
        manager.missionUi.Toggle();
        manager.Resume();
        Frames(1);
        Assert.False(player.paused || manager.pauseMenu.activeSelf || Cursor.visible);
        manager.Quit();
        Assert.True(Application.quitRequested);
        // Application is static and shared by every test, so the quit flag is cleared for the
        // tests that follow.
        Application.quitRequested = false;
    }

    [Fact]
    public void SaveDeleteAndLoad()
    {
        var player = Solo();
        player.transform.position = new Vector3(1, 2, 3);
        player.transform.Rotate(new Vector3(0, 30, 0));
        player.Xp = 40;
        Press("Save");
        var data = JsonUtility.FromJson<GameData>(File.ReadAllText(SavePath));
        Assert.Equal((3f, 40, 100f), (data.playerPosition.z, data.playerXp, data.playerHealth));
        Assert.Contains("The game has saved successfully!", Notifications());
        // Reloading the game scene must pick up the save just written and restore position, yaw
        // and a notification.
        Photon.Pun.PhotonNetwork.LoadLevel(1);
        Frames(3);
        // Vector3 has no == here, so positions are compared through ToString, which rounds each
        // axis to two decimals.
        Assert.Equal(new Vector3(1, 2, 3).ToString(), Find<Player>().transform.position.ToString());
        Assert.Equal(30, Find<Player>().transform.eulerAngles.y, 1);
        Assert.Contains("Game loaded from last save!", Notifications());
        Press("Delete save");
        Assert.False(File.Exists(SavePath));
        Assert.Contains("The game save was successfully deleted", Notifications());
    }

    [Fact]
    public void NoSaveLoadsNothing()
    {
        var player = Solo();
        // Solo's Menu deleted the save file, so loading finds nothing and the ship keeps 100
        // health and 0 XP.
        Assert.Null(GameSaver.Load());
        Assert.Equal((100f, 0), (player.health, player.Xp));
        Assert.Empty(Notifications());
    }

    [Fact]
    public void ThrustBoostStrafeAndTrails()
    {
        var player = Solo();
        var body = player.GetComponent<Rigidbody>();
        var trail = player.trailEmitters[0].GetComponent<TrailRenderer>();
        Input.SetAxis("Vertical", 1);
        // Twenty frames of full forward thrust is 0.4 s; the HUD speed, parsed, must equal
        // velocity.z to the nearest unit.
        Frames(20);
        float speed = body.velocity.z;
        Assert.True(speed > 0 && trail.enabled && player.Thruster.pitch > 0.5f);
        Assert.Equal(speed, float.Parse(GameObject.Find("SpeedIndicator").GetComponent<Text>().text), 0);
        Input.SetButton("Boost", true);
        Frames(1);
        // For one boosted frame the test expects the old speed damped by 0.98, plus 10 × 0.4 ×
        // 0.98 = 3.92, to two decimals.
        Assert.Equal(10 * 0.4f * 0.98f, body.velocity.z - speed * 0.98f, 2);
        Input.ResetInputAxes();
        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Spaceship roll", 1);
        Frames(1);
        Assert.True(body.velocity.x > 0 && body.angularVelocity.z > 0 && body.velocity.z < speed * 10);
        Input.SetAxis("Vertical", -1);
        // 300 frames (6 s) of reverse thrust must end with the engine trail switched off.
        Frames(300);
        Assert.False(trail.enabled);
    }

    [Fact]
    public void MouseTurnsTheShipLooksAroundAndAimsTheCrosshair()
    {
        var player = Solo();
        var camera = player.mainCamera.transform;
        Input.SetAxis("Mouse X", 1);
        Frames(1);
        // One frame of Mouse X at 1 is expected to turn the ship 20 × 0.02 = 0.4° of yaw.
        Assert.Equal(20 * 0.02f, player.transform.eulerAngles.y, 2);
        var ship = player.transform.rotation;
        // Holding Fire3 must leave the ship's heading alone and turn the camera, 5° further right
        // than the ship after one frame.
        Input.SetButton("Fire3", true);
        Frames(1);
        Assert.Equal(ship.eulerAngles.y, player.transform.eulerAngles.y, 3);
        Assert.Equal(player.transform.eulerAngles.y + 5, camera.eulerAngles.y, 1);
        Input.ResetInputAxes();
        // An asteroid 30 units ahead gives the crosshair a target: it must show at the horizontal
        // centre, between the middle and the top of the screen.
        Spawn("Asteroid 1", player.body.transform.position + 30 * player.body.transform.forward);
        Frames(2);
        var crosshair = GameObject.Find("Crosshair");
        var aim = ((RectTransform)crosshair.transform).anchoredPosition;
        Assert.True(crosshair.GetComponent<Image>().enabled);
        Assert.Equal(Screen.width / 2f, aim.x, 0);
        Assert.InRange(aim.y, Screen.height / 2f, Screen.height);
        Spawn("Player", new Vector3(0, 0, -300)); // another player's ship: its PhotonView is not ours
        Frames(2);
        Assert.True(crosshair.GetComponent<Image>().enabled);
    }

    [Fact]
    public void MapSwapsCamerasAndZooms()
    {
        var player = Solo();
        Press("Toggle Map");
        Assert.True(player.mapCamera.gameObject.activeSelf && !player.mainCamera.gameObject.activeSelf && !GameObject.Find("GameUI"));
        float height = player.mapCamera.transform.position.y;
        Input.SetAxis("Mouse ScrollWheel", 1);
        Frames(1);
        // One frame of scroll at 1 is expected to raise the map camera by 100 units.
        Assert.Equal(height + 100, player.mapCamera.transform.position.y, 3);
        Input.ResetInputAxes();
        Press("Toggle Map");
        Assert.True(player.mainCamera.gameObject.activeSelf && GameObject.Find("GameUI"));
    }

    [Fact]
    public void ChargedShotIsFasterAndStrongerAndDies()
    {
        var player = Solo();
        Input.SetButton("Fire1", true);
        Frames(1);
        Assert.True(player.leftGunCharge.activeSelf);
        // The sleep is wall-clock time: the frames between press and release move loop time by
        // only 0.02 s, and the speed and damage ranges below expect that second of charge.
        Thread.Sleep(1000);
        player.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        Input.SetButton("Fire1", false);
        Frames(2);
        var shot = Find<Projectile>();
        var body = shot.GetComponent<Rigidbody>();
        Assert.InRange(shot.speed, 150, 165);
        Assert.InRange(shot.damage, 20 + 20 + 3, 20 + 26 + 3);
        Assert.Equal(3, body.mass);
        // 9.8 is the ship's forward 10 damped once by 0.98, as in the boost test, added to the
        // shot's own speed.
        Assert.Equal(shot.speed + 9.8f, body.velocity.z, 1);
        Assert.False(player.leftGunCharge.activeSelf);
        // 250 frames (5 s) later the shot must have destroyed itself.
        Frames(250);
        Assert.False(shot);
    }

    [Fact]
    public void CollisionsHurtAfterTwoSecondsAndDeathRespawns()
    {
        var player = Solo();
        player.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 30);
        Spawn("Asteroid 1", player.transform.position);
        // Frame four (0.08 s) is inside the first two seconds, so a hit at 30 units a second does
        // no harm yet.
        Frames(1);
        Assert.Equal(100, player.health);
        Frames(110);
        player.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 30);
        Spawn("Asteroid 1", player.transform.position);
        Frames(1);
        // At frame 114 (2.28 s) the same hit is expected to cost 29 health.
        Assert.Equal(71, player.health);
        player.health = 10;
        // Falling at 1000 units a second, the asteroid covers its 20 units in one 0.02 s frame and
        // kills the ship at 10 health.
        Spawn("Asteroid 1", player.transform.position + new Vector3(0, 20, 0)).GetComponent<Rigidbody>().velocity = new Vector3(0, -1000, 0);
        Frames(2);
        Assert.False(player);
        Assert.Null(Find<Player>());
        // 50 frames (1 s) after the death a new ship must exist at full health, while the old
        // reference reads as false.
        Frames(50);
        Assert.Equal(100, Find<Player>().health);
    }

    [Fact]
    public void MissionBoardListsFiveAndTakesOne()
    {
        var player = Solo();
        var handler = Find<MissionHandler>();
        Assert.Equal(5, handler.NumberOfAvailableMissions());
        Assert.All(handler.availableMissions, m => Assert.Contains(m.Xp, new[] { 0, 200, 400 }));
        var board = Find<MissionUI>();
        // The ship is paused first because taking a mission must both close the board and unpause
        // it.
        player.paused = true;
        board.Toggle();
        Frames(1);
        var elements = Object.FindObjectsOfType<MissionUIElement>();
        // The listed elements must match the offered missions in order, compared as name followed
        // by XP.
        Assert.Equal(handler.availableMissions.Select(m => m.Name + m.Xp), elements.Select(e => e.missionNameUi.text + e.missionXpUi.text));
        Assert.False(board.noMissionText.activeSelf);
        elements[0].TakeMission();
        Assert.True(handler.IsInMission() && !board.missionUiObject.activeSelf && !player.paused);
        Assert.Equal(elements[0].mission, handler.GetCurrentMission());
        // Accepting a second mission while one runs must keep the first as the current one.
        handler.AcceptMission(handler.availableMissions[0]);
        Assert.Equal(elements[0].mission, handler.GetCurrentMission());
        handler.maxAvailableMissions = 0;
        handler.availableMissions.Clear();
        board.Toggle();
        Frames(1);
        Assert.True(board.noMissionText.activeSelf);
    }

    private static (Player, MissionHandler, Mission) Accept(MissionTypes type)
    {
        // Solo(110) runs 2.2 s so the ship can meet zones; the 200 matches the XP the mission
        // tests expect on completion.
        var player = Solo(110);
        var handler = Find<MissionHandler>();
        var mission = handler.CreateMission(type, 9, 200);
        handler.AcceptMission(mission);
        return (player, handler, mission);
    }

    /// <summary>
    /// Teleports the ship onto a zone and runs frames (two by default) so the zone's trigger sees
    /// it.
    /// </summary>
    private static void Fly(Player player, GameObject zone, int frames = 2)
    {
        player.transform.position = zone.transform.position;
        Frames(frames);
    }

    [Fact]
    public void DeliveryCarriesThePackageForXp()
    {
        var (player, _, mission) = Accept(MissionTypes.Delivery);
        Assert.Equal(2, Named("MainMissionHandler(Clone)").Length);
        var end = mission.endZone;
        // Reaching the end zone first must neither start nor finish the mission.
        Fly(player, end);
        Assert.False(mission.hasStarted || mission.hasFinished);
        Fly(player, mission.startZone);
        Assert.True(mission.hasStarted && !mission.startZone);
        Assert.Single(Named("DeliveryMissionObject(Clone)"), o => o.transform.parent == player.transform);
        Assert.Contains("The package has been installed on the ship!", Notifications());
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        Fly(player, end);
        // Delivery must destroy the end zone and the package and pay 200 XP.
        Assert.True(mission.hasFinished && !end && !Named("DeliveryMissionObject(Clone)").Any());
        Assert.Equal(200, player.Xp);
        Assert.Contains("The package has been delivered!", Notifications());
        Assert.Single(Named("MainMissionHandler(Clone)"));
        player.transform.rotation = Quaternion.identity;
        Frames(2);
        Assert.Empty(Named("MainMissionHandler(Clone)"));
    }

    [Fact]
    public void DestructionTakesHpFromOlderShotsUntilTheBuildingsAreGreen()
    {
        var (player, handler, mission) = Accept(MissionTypes.Destruction);
        Fly(player, mission.startZone);
        var target = mission.endZone.GetComponent<destructionTrigger>();
        player.transform.position = target.transform.position - new Vector3(0, 0, 200);
        var bar = handler.missionInfoBar;
        Assert.True(bar.gameObject.activeSelf);
        // Each row gives a shot's lifetime and the HP expected after it. Lifetime 5 leaves 1000,
        // the first 4.6 shot takes it to 400, and the second takes it to 0, not -200. The bar
        // shows HP/1000 (1, then 0.4) and keeps 0.4 once HP is 0.
        foreach (var (lifetime, hp) in new[] { (5f, 1000), (4.6f, 400), (4.6f, 0) })
        {
            var shot = Spawn("Projectile", target.transform.position).GetComponent<Projectile>();
            (shot.lifetime, shot.damage) = (lifetime, 600);
            Frames(2);
            Assert.False(shot);
            Assert.Equal(hp, target.HP);
            Assert.Equal(hp > 0 ? hp / 1000f : 0.4f, bar.healthbar.size, 3);
        }
        Assert.Equal(4, Named("Greenlight(Clone)").Length);
        Assert.Equal(200, player.Xp);
        Assert.True(bar.completedTxtObj.activeSelf && mission.hasFinished);
        // 200 frames (4 s) after completion the info bar must hide.
        Frames(200);
        Assert.False(bar.gameObject.activeSelf);
    }

    [Fact]
    public void ScanPlacesACircleTowardsTheZone()
    {
        var (player, _, mission) = Accept(MissionTypes.Delivery);
        foreach (var zone in new[] { mission.startZone, mission.endZone })
        {
            // Each scan must leave a Circle 10 units from the ship, pointing at the current zone;
            // flying there moves the test on to the end zone.
            Press("Scan");
            var circle = Named("Circle(Clone)").Last().transform.position;
            var ship = player.transform.position;
            Assert.Equal(10, Vector3.Distance(circle, ship), 3);
            Assert.Equal(0, Vector3.Angle(circle - ship, zone.transform.position - ship), 1);
            Fly(player, zone);
        }
    }

    [Fact]
    public void UpgradesCostXpAndStopAtTheLastStage()
    {
        var player = Solo();
        Find<UpgradesUI>().Toggle();
        // elements[0] is the speed upgrade because FindObjectsOfType yields components in the
        // order their objects were created.
        var elements = Object.FindObjectsOfType<UpgradeUIElement>();
        var speed = elements[0];
        Assert.Equal("800 EXP", speed.costText.text);
        // 799 XP is one short of the 800 cost, so the stage and XP stay as they were.
        player.Xp = 799;
        speed.Plus();
        Assert.Equal((0, 799), (speed.upgrade.activeStage, player.Xp));
        player.Xp = 800;
        speed.Plus();
        // Stage 1 takes all 800 XP and sets acceleration to 2000. The next cost, 1300, shows in
        // red because 0 XP cannot pay it.
        Assert.Equal((1, 0, 2000), (speed.upgrade.activeStage, player.Xp, player.acceleration));
        Assert.Equal(new Color(1, 1, 1), speed.progressImgs[1].color);
        Assert.Equal(new Color(0.67f, 0.67f, 0.67f), speed.progressImgs[2].color);
        Assert.Equal(("1300 EXP", new Color(0.95f, 0.7f, 0.7f)), (speed.costText.text, speed.costText.color));
        player.Xp = 1300;
        speed.Plus();
        // Stage 2 is the last: acceleration 3000, with the button and cost hidden, so a Plus with
        // 5000 XP changes nothing.
        Assert.Equal((2, 0, 3000), (speed.upgrade.activeStage, player.Xp, player.acceleration));
        Assert.False(speed.upgradeBtn.gameObject.activeSelf || speed.costText.gameObject.activeSelf);
        player.Xp = 5000;
        speed.Plus();
        Assert.Equal((2, 5000), (speed.upgrade.activeStage, player.Xp));
        elements[1].Plus();
        elements[2].Plus();
        Assert.Equal((5, 150f), (player.damage, player.health));
    }

    [Fact]
    public void NotificationFadesInCountsFiveSecondsAndGoes()
    {
        Solo();
        NotificationManager.Create("Title", "Text");
        var notification = Find<Notification>();
        Assert.Equal("Title", notification.titleTxt.text);
        // 20 frames (0.4 s) fade the notification fully in; at 250 frames (5 s) its bar is near
        // full, and 25 frames later it is gone.
        Frames(20);
        Assert.True(notification.isVisible && notification.canvasGroup.alpha == 1);
        Frames(230);
        Assert.True(notification);
        Assert.InRange(notification.progressBar.size, 0.95f, 1.01f);
        Frames(25);
        Assert.False(notification);
    }

    [Fact]
    public void AsteroidLeavingTheFieldComesBackAhead()
    {
        var player = Solo(110);
        var asteroids = Object.FindObjectsOfType<Asteroid>();
        Assert.Equal(256, asteroids.Length);
        Assert.Equal(3, asteroids.Select(a => a.name).Distinct().Count());
        Assert.True(asteroids[0].GetComponent<Rigidbody>().angularVelocity.sqrMagnitude > 0);
        // An asteroid moved 3000 units behind must return within one frame, 500 to 1000 units
        // ahead of the ship.
        asteroids[0].transform.position = new Vector3(0, 0, -3000);
        Frames(1);
        var position = asteroids[0].transform.position - player.transform.position;
        Assert.InRange(position.magnitude, 500, 1000);
        Assert.True(position.z > 0);
        var field = Find<AsteroidFieldGenerator>();
        field.asteroidFieldCollider.radius = 6000; // a wider field, set up as the game starts one
        // Start is private, so it is called through reflection to rebuild the field for the wider
        // radius.
        typeof(AsteroidFieldGenerator).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(field, null);
        asteroids[1].transform.position = new Vector3(0, 0, -10000);
        // If placing the far asteroid never ends, Environment.FailFast stops the whole test
        // process after 5 s of real time instead of letting the run hang.
        using (new Timer(_ => Environment.FailFast("An asteroid that left a wide field was never placed again"), null, 5000, Timeout.Infinite))
            Frames(1);
        position = asteroids[1].transform.position - player.transform.position;
        Assert.InRange(position.magnitude, 5500, 6000);
        Assert.True(position.z > 0);
    }

    [Fact]
    public void TurretLocksOnFiresAndLetsGo()
    {
        var player = Solo();
        var turret = Find<AutomaticTurret>();
        // With the ship 100 units along +x, 60 frames (1.2 s) must let the turret log a lock, face
        // yaw 90° and fire one shot.
        player.transform.position = turret.transform.position + new Vector3(100, 0, 0);
        string log = Log(() => Frames(60));
        Assert.Contains("AutomaticTurret has found a target", log);
        Assert.Equal(90, turret.transform.eulerAngles.y, 1);
        Assert.Single(Named("Projectile(Clone)"));
        // At 400 units the turret must log losing the target, and no second shot may appear.
        player.transform.position = turret.transform.position + new Vector3(400, 0, 0);
        Assert.Contains("AutomaticTurret has lost a target", Log(() => Frames(60)));
        Assert.Single(Named("Projectile(Clone)"));
    }
}
