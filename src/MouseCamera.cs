/*
 * Drives the camera and the on-screen crosshair for the locally controlled ship. Start enables the
 * camera only for the local (or offline) instance, remembers its resting local position and finds
 * the scene's Canvas and Crosshair. Every LateUpdate either orbits the camera around the body
 * while Fire3 is held, or steers this object with the mouse and snaps the camera back. It then
 * projects the point the body is aiming at onto the canvas. The Player component's paused flag and
 * the activeMovement flag, which Player toggles for the map view, gate all of this.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;

public class MouseCamera : MonoBehaviourPunCallbacks
{
    public float rotateSpeed = 20.0f;
    public float lookAroundSpeed = 5.0f;
    public Camera camera;
    public GameObject body;
    public Player player;
    private Vector3 _originalLocalPosition;
    /// <summary>
    /// Set only for the instance whose camera was activated; remote ships never run camera or
    /// crosshair logic.
    /// </summary>
    private bool _activeCamera;

    private RectTransform _canvasRect;
    private Image _crosshair;
    private RectTransform _crosshairRect;
    public bool activeMovement = true;

    void Start()
    {
        if (!PhotonNetwork.IsConnected || photonView.IsMine)
        {
            camera.gameObject.SetActive(true);
            _activeCamera = true;
        }
        // Kept so the camera can return to its resting offset after a free-look orbit.
        _originalLocalPosition = camera.transform.localPosition;

        Cursor.lockState = CursorLockMode.Confined;

        // GameObject.Find returns null when the named object is missing, so Start throws unless
        // "Canvas" and "Crosshair" exist in the scene.
        _canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();
        GameObject CrosshairObj = GameObject.Find("Crosshair");
        _crosshair = CrosshairObj.GetComponent<Image>();
        _crosshairRect = CrosshairObj.GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        if (!_activeCamera || !activeMovement)
        {
            // Hides the crosshair when the local camera is switched off, such as in map view,
            // without touching it on remote instances.
            if (_activeCamera && _crosshair.enabled)
            {
                _crosshair.enabled = false;
            }
            return;
        }

        if (!player.paused && Input.GetButton("Fire3"))
        {
            // Raw mouse deltas times lookAroundSpeed, not scaled by frame time. Yaw turns around
            // world up, then pitch turns around the camera's own right axis.
            float d1 = Input.GetAxis("Mouse X") * lookAroundSpeed;
            float d2 = -Input.GetAxis("Mouse Y") * lookAroundSpeed;

            var cTransform = camera.transform;

            Vector3 bodyPos = body.transform.position;
            cTransform.RotateAround(bodyPos, Vector3.up, d1);
            cTransform.RotateAround(bodyPos, cTransform.right, d2);
        }
        else
        {
            var aTransform = transform;

            if (!player.paused)
            {
                // Mouse movement pitches and yaws this object, the one Player also sits on, at
                // rotateSpeed degrees per second per unit of mouse axis.
                aTransform.Rotate(rotateSpeed *
                                      Time.deltaTime *
                                      new Vector3(
                                          -Input.GetAxis("Mouse Y"),
                                          Input.GetAxis("Mouse X")),
                    Space.Self);
            }

            // Releasing Fire3 ends any orbit by restoring the resting offset and aiming back at
            // this object.
            camera.transform.localPosition = _originalLocalPosition;
            camera.transform.LookAt(aTransform, aTransform.up);
        }

        RaycastHit hit;
        if (Physics.Raycast(body.transform.position, body.transform.forward, out hit))
        {
            _crosshair.enabled = true;
            // Viewport coordinates run from 0 to 1, so scaling by the canvas size gives canvas
            // units. A point at viewport (0.5, 0.5) on a 1920x1080 canvas lands at (960, 540).
            // This matches the screen only if the crosshair is anchored at the canvas's lower-left
            // corner.
            Vector2 ViewportPosition = camera.WorldToViewportPoint(hit.point);
            Vector2 canvasSize = _canvasRect.sizeDelta;
            Vector2 WorldObject_ScreenPosition = new Vector2(
                ViewportPosition.x * canvasSize.x,
                ViewportPosition.y * canvasSize.y);
            _crosshairRect.anchoredPosition = WorldObject_ScreenPosition;
        }
        else
        {
            // With nothing in front of the body, the crosshair is hidden.
            _crosshair.enabled = false;
        }
    }
}
