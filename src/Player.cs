/*
 * Controls a networked spaceship: physics movement, charged shooting, collision damage, HUD,
 * compass, map toggle and mission scanning. Update and FixedUpdate return early for ships owned by
 * another client, so input, UI and physics run only on the owner. Name tags are still turned
 * toward the camera and collisions are still enabled on every copy. Health drops through Hit, and
 * Kill destroys the ship and asks the GameManager to respawn one second later. Upgrade writes the
 * acceleration, damage and health fields and spends Xp.
 */
using System.Diagnostics;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Contract for anything that takes damage; Player reduces health in Hit and calls Kill once health
/// reaches zero or below.
/// </summary>
public interface ILivingEntity {bool IsDead(); void Hit(int damage); void Kill();}

public class Player : MonoBehaviourPunCallbacks, ILivingEntity
{
    /// <summary>
    /// Thrust multiplier, recomputed each physics step: 10 while "Boost" is held, otherwise 1.
    /// </summary>
    private int _boost = 1;

    /// <summary>
    /// Stays empty in offline mode, where Start skips reading the owner's nickname.
    /// </summary>
    public string PlayerName { get; private set; } = "";

    private Rigidbody _rb;

    /// <summary>
    /// Start time used to keep collisions off for the first 2 seconds after spawning.
    /// </summary>
    private float _joinTime;

    /// <summary>
    /// One stopwatch per gun measures how long its fire button has been held, which sets the shot's
    /// charge.
    /// </summary>
    private readonly Stopwatch _fire1Stopwatch = new Stopwatch();
    private readonly Stopwatch _fire2Stopwatch = new Stopwatch();
    private Text _healthText;
    private Text _speedText;
    private TMPro.TextMeshProUGUI _xpVal;
    private GameObject _gameUi;
    private GameObject _compassImage;

    /*Prefabs*/
    public GameObject body;
    public Camera mainCamera;
    public Camera mapCamera;
    public AudioSource Thruster;
    public AudioSource Shot;
    public GameObject projectilePrefab;
    public GameObject leftGun;
    public GameObject leftGunCharge;
    public GameObject rightGun;
    public GameObject rightGunCharge;
    public GameObject[] trailEmitters;
    /// <summary>
    /// Public pause flag; MouseCamera also reads it to stop steering.
    /// </summary>
    public bool paused;
    private MouseCamera _mouseCamera;
    private System.Collections.Generic.List<TrailRenderer> _trailRenderers;
    /// <summary>
    /// Floating name tag for other players; the owner destroys its own.
    /// </summary>
    public TMPro.TextMeshPro nameObject;

    /*Stats*/
    public float health = 100;

    /// <summary>
    /// Roll torque per second; acceleration and damage are overwritten by the Speed and Damage
    /// upgrades.
    /// </summary>
    public float rollSpeed = 1000;
    public int acceleration = 1000;
    public int damage = 3;

    public GameManagerScript GameManager { get; set; }

    /// <summary>
    /// Experience points, shown on the HUD and spent by Upgrade.Apply.
    /// </summary>
    public int Xp { get; set; }

    private void Start()
    {
        _rb = GetComponent<Rigidbody>();
        if (!PhotonNetwork.OfflineMode)
        {
            PlayerName = photonView.Owner.NickName;
            nameObject.text = PlayerName;
        }

        if (photonView.IsMine)
        {
            Destroy(nameObject.gameObject);
            _mouseCamera = GetComponent<MouseCamera>();
            mainCamera.gameObject.SetActive(true);
            mapCamera.gameObject.SetActive(false);
            _gameUi = GameObject.Find("GameUI");
            _healthText = GameObject.Find("HealthIndicator").GetComponent<Text>();
            _speedText = GameObject.Find("SpeedIndicator").GetComponent<Text>();
            _xpVal = GameObject.Find("XPVal").GetComponent<TMPro.TextMeshProUGUI>();
            _compassImage = GameObject.Find("compassImage");
            GameData gameData = GameSaver.Data;
            if (gameData != null)
            {
                // Position and rotation are restored only offline, while health and XP are
                // restored online too.
                if (PhotonNetwork.OfflineMode)
                {
                    transform.position = gameData.playerPosition;
                    // SetRotation rotates relative to the current orientation, which equals the
                    // saved angles when the ship spawned with identity rotation.
                    SetRotation(gameData.playerRotation);
                }
                health = gameData.playerHealth;
                Xp = gameData.playerXp;

                NotificationManager.Create("Game manager", "Game loaded from last save!");
            }
        }

        // Collisions, and with them the collision damage in OnCollisionEnter, stay off until
        // FixedUpdate sees 2 seconds have passed.
        _rb.detectCollisions = false;
        _joinTime = Time.time;
        _trailRenderers = new System.Collections.Generic.List<TrailRenderer>();
        foreach (var emitter in trailEmitters)
        {
            _trailRenderers.Add(emitter.GetComponent<TrailRenderer>());
        }
    }

    private void Update()
    {
        if (nameObject && Camera.main)
            nameObject.transform.LookAt(2 * nameObject.transform.position - Camera.main.transform.position);
        if (!photonView.IsMine && PhotonNetwork.IsConnected)
        {
            return;
        }

        if (paused)
        {
            if (_gameUi.activeInHierarchy)
            {
                _gameUi.SetActive(false);
            }

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Confined;
            // The HUD comes back only when the main camera is active, so unpausing in map view
            // keeps it hidden.
            if (!_gameUi.activeInHierarchy && mainCamera.gameObject.activeInHierarchy)
            {
                _gameUi.SetActive(true);
            }

            if (Input.GetButtonDown("Toggle Map"))
            {
                // Both cameras are flipped on their own, and mouse steering is turned off while
                // the map camera shows.
                bool isMainCameraActive = !mainCamera.gameObject.activeInHierarchy;
                bool isMapCameraActive = !mapCamera.gameObject.activeInHierarchy;
                mainCamera.gameObject.SetActive(isMainCameraActive);
                _mouseCamera.activeMovement = isMainCameraActive;
                mapCamera.gameObject.SetActive(isMapCameraActive);
                _gameUi.SetActive(isMainCameraActive);
            }

            if (Input.GetButtonDown("Scan") && GameManager.missionHandler.IsInMission())
            {
                Mission mission = GameManager.missionHandler.GetCurrentMission();

                GameObject zone = null;
                // Before the mission starts the scan points to its start zone, afterwards to its
                // end zone.
                if (!mission.hasStarted)
                {
                    zone = mission.startZone;
                }
                else
                {
                    zone = mission.endZone;
                }
                if (zone)
                {
                    var circleObj = Resources.Load("Circle");
                    Ray dir = new Ray(gameObject.transform.position, zone.transform.position - gameObject.transform.position);
                    dir.direction.Normalize();
                    // The Ray constructor normalizes the direction, so the circle sits 10 units
                    // from the ship toward the zone. A ship at the origin with its zone at (0, 0,
                    // 50) gets a circle at (0, 0, 10).
                    Vector3 pos = new Vector3(gameObject.transform.position.x + 10.0f * dir.direction.x, gameObject.transform.position.y + 10.0f * dir.direction.y, gameObject.transform.position.z + 10.0f * dir.direction.z);
                    GameObject circle = Instantiate(circleObj, pos, Quaternion.identity) as GameObject;
                    circle.transform.LookAt(gameObject.transform);
                }
            }

            // Shooting is skipped while the main camera component is disabled.
            if (!mainCamera.enabled)
            {
                return;
            }

            ManageShoot("Fire1", leftGun, leftGunCharge, _fire1Stopwatch);
            ManageShoot("Fire2", rightGun, rightGunCharge, _fire2Stopwatch);
        }

        // The pitch rises with speed: 140 units per second gives 0.5 + 0.5 = 1.0. This also runs
        // while paused.
        Thruster.pitch = 0.5f + GetLocalVelocity().magnitude / 280;
    }

    void FixedUpdate()
    {
        if (Time.time - _joinTime > 2f)
        {
            _rb.detectCollisions = true;
        }

        if (!photonView.IsMine && PhotonNetwork.IsConnected)
        {
            return;
        }

        if (!mainCamera.enabled)
        {
            return;
        }

        /*Rigidbody Movement*/
        if (!paused)
        {
            _boost = Input.GetButton("Boost") ? 10 : 1;
            // Force scales with boost and the fixed time step. With acceleration 1000, boost held
            // and a 0.02 s step, each axis at full tilt adds 200 units of force.
            float acceleration = this.acceleration * _boost * Time.deltaTime;
            _rb.AddForce(Input.GetAxis("Vertical") * acceleration * transform.forward);
            _rb.AddForce(Input.GetAxis("Horizontal") * acceleration * transform.right);
            _rb.AddRelativeTorque(
                0f, 0f, Input.GetAxis("Spaceship roll") * rollSpeed * Time.deltaTime);
        }

        // Drag values are set again every step, overriding the Rigidbody's Inspector settings.
        _rb.drag = 1f;
        _rb.angularDrag = 2f;

        Compass();

        var velocity = GetLocalVelocity();
        _healthText.text = health.ToString("0");
        // Signed speed, so flying backwards shows a negative number.
        _speedText.text = GetSpeed(velocity).ToString("0.0");
        _xpVal.text = Xp.ToString("0");

        // _movingForward tracks the last state, so trail renderers are switched only when forward
        // speed crosses zero.
        if (!_movingForward)
        {
            if (velocity.z > 0)
            {
                foreach (TrailRenderer renderer in _trailRenderers)
                {
                    renderer.enabled = true;
                }
                _movingForward = true;
            }
        } else {
            if (velocity.z <= 0)
            {
                foreach (TrailRenderer renderer in _trailRenderers)
                {
                    renderer.enabled = false;
                }
                _movingForward = false;
            }
        }
    }

    private bool _movingForward = false;

    /// <summary>
    /// Collision damage equals the speed magnitude truncated; a hit at 37.8 deals 37. The IsDead
    /// check stops a dead ship from being hit again.
    /// </summary>
    void OnCollisionEnter()
    {
        if (!IsDead())
        {
            Hit((int) GetSpeed(true));
        }
    }

    public static GameObject InstantiatePlayer(GameObject playerPrefab)
    {
        // Spawns at the origin with identity rotation through Photon, which looks the prefab up by
        // name, so its name must be loadable by Photon.
        return PhotonNetwork.Instantiate(playerPrefab.name, new Vector3(0f, 0f, 0f), Quaternion.identity, 0);
    }

    /// <summary>
    /// The dot product works out to forward.x, so its sign says whether the nose points right or
    /// left of world +Z. The angle then runs from 0 down to -360 as the ship turns clockwise.
    /// Heading along +X gives -90, which moves the image to x = 3031.12 - 1294.5 = 1736.62.
    /// Mathf.Sign(0) is 1, so heading straight ahead gives 0.
    /// </summary>
    void Compass()
    {
        Vector3 forward = this.transform.forward;
        float dir = Vector3.Dot(Vector3.Cross(Vector3.forward, forward), Vector3.up);
        float angle;
        if (dir < 0f)
        {
            angle = Mathf.Sign(dir) * (360f -
                                       Vector3.Angle(new Vector3(forward.x, 0f, forward.z), Vector3.forward) *
                                       -Mathf.Sign(dir));
        }
        else
        {
            angle = Vector3.Angle(new Vector3(forward.x, 0f, forward.z), Vector3.forward) * -Mathf.Sign(dir);
        }

        _compassImage.transform.position =
            new Vector3(3031.12f + angle * 14.383333f, _compassImage.transform.position.y, 0f);
    }

    private Vector3 GetLocalVelocity()
    {
        // In local space, z is forward speed, used for the sign of GetSpeed and for the trails.
        return transform.InverseTransformDirection(_rb.velocity);
    }

    /// <summary>
    /// Returns the velocity's magnitude, negated when moving backwards unless absolute is set. A
    /// local velocity of (0, 0, -5) gives -5, or 5 when absolute is set.
    /// </summary>
    private float GetSpeed(Vector3? velocity = null, bool absolute = false)
    {
        if (velocity == null)
        {
            velocity = GetLocalVelocity();
        }

        Vector3 unWrappedVelocity = (Vector3) velocity;
        if (!absolute && unWrappedVelocity.z < 0)
        {
            return -unWrappedVelocity.magnitude;
        }

        return unWrappedVelocity.magnitude;
    }

    private float GetSpeed(bool absolute)
    {
        return GetSpeed(null, absolute);
    }

    public void SetRotation(Vector3 eulerAngles)
    {
        transform.Rotate(eulerAngles);
    }

    public bool IsDead()
    {
        return health <= 0;
    }

    /// <summary>
    /// Health is not clamped and may go negative; Kill runs when health first drops to zero or
    /// below.
    /// </summary>
    public void Hit(int damage)
    {
        health -= damage;
        if (IsDead())
        {
            Kill();
        }
    }

    public void Kill()
    {
        // Destroy takes effect at the end of the frame. Scheduling the respawn on GameManager, not
        // on this object, keeps it from being cancelled by the destruction.
        Destroy(gameObject);
        GameManager.Invoke(nameof(GameManagerScript.Respawn), 1);
    }

    /// <summary>
    /// Pressing restarts the stopwatch and shows the charge orb. Holding grows the orb with the
    /// charge factor. Releasing hides and resets the orb and fires with the charge read at that
    /// moment.
    /// </summary>
    private void ManageShoot(string fireButton, GameObject gun, GameObject gunCharge, Stopwatch stopwatch)
    {
        if (Input.GetButtonDown(fireButton))
        {
            stopwatch.Restart();
            gunCharge.SetActive(true);
        }

        if (Input.GetButton(fireButton))
        {
            float chargeFactor = GetChargeFactor(stopwatch);
            gunCharge.transform.localScale = new Vector3(chargeFactor, chargeFactor, chargeFactor);
        }

        if (Input.GetButtonUp(fireButton))
        {
            gunCharge.SetActive(false);
            gunCharge.transform.localScale = Vector3.zero;
            Shot.Play();

            Shoot(gun.transform.position, stopwatch);
        }
    }

    private GameObject Shoot(Vector3 position, float chargeFactor)
    {
        GameObject bulletInst =
            PhotonNetwork.Instantiate(projectilePrefab.name, position, body.transform.rotation, 0);

        Projectile script = bulletInst.GetComponent<Projectile>();
        Rigidbody rig = bulletInst.GetComponent<Rigidbody>();

        // These changes land before the projectile's Start sets its velocity, so they take effect.
        // At charge 0.5 with prefab values speed 100 and damage 20, the shot gets speed 150 and
        // damage 20 + 20 + 3 = 43, using the Player's damage of 3. The mass increase is truncated
        // to whole units.
        script.speed += (int) (script.speed * chargeFactor);
        script.damage += (int) (script.damage * (chargeFactor * 2)) + damage;
        rig.mass += (int)(rig.mass * (chargeFactor * 4));

        // The shooter's velocity is inherited so shots keep pace with the moving ship.
        script.AddVelocity(_rb.velocity);
        return bulletInst;
    }

    private GameObject Shoot(Vector3 position, Stopwatch stopwatch)
    {
        return Shoot(position, GetChargeFactor(stopwatch));
    }

    private static float GetChargeFactor(long elapsedMilliseconds)
    {
        // Linear ramp capped at 1: 500 ms held gives 0.25, and 2000 ms or more gives 1.
        return (float) (elapsedMilliseconds < 2000 ? elapsedMilliseconds / 2000.0 : 1);
    }

    private static float GetChargeFactor(Stopwatch stopwatch)
    {
        return GetChargeFactor(
            stopwatch.ElapsedMilliseconds
        );
    }
}
