/*
 * Animates one pop-up notification: it fades in, counts its age, shows that age on a progress bar
 * and fades out and destroys itself after lifeTime seconds. Start begins the fade-in, and
 * isVisible becomes true only when alpha reaches 1, so the lifetime check and the progress bar
 * wait until then. FadeOut can also be called to end it early.
 */
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
    public Text titleTxt;
    public Text descTxt;
    public CanvasGroup canvasGroup;
    public Scrollbar progressBar;

    /// <summary>
    /// Alpha change per frame, so a fade lasts 20 frames whatever the frame rate.
    /// </summary>
    private readonly float _step = 0.05f;
    private int lifeTime = 5;
    private RectTransform _rectTransform;
    private bool _fadingIn;
    private bool _fadingOut;

    public bool isVisible;

    private float _ageTimer;

    void Start()
    {
        canvasGroup.alpha = 0;
        isVisible = false;
        _fadingIn = true;
        _rectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        // Age only advances while the pivot's world height exceeds the panel's own height;
        // otherwise the timer pauses.
        if (_rectTransform.TransformPoint(Vector3.zero).y - _rectTransform.sizeDelta.y > 0) _ageTimer += Time.deltaTime;

        if (!_fadingOut && isVisible && _ageTimer > lifeTime) FadeOut();

        // For example, 2.5 seconds of age against a lifeTime of 5 gives a bar size of 0.5.
        if (isVisible) progressBar.size = _ageTimer / lifeTime;

        if (_fadingIn)
        {
            canvasGroup.alpha = canvasGroup.alpha + _step;
            if (canvasGroup.alpha >= 1)
            {
                _fadingIn = false;
                isVisible = true;
            }
        }

        if (_fadingOut)
        {
            canvasGroup.alpha = canvasGroup.alpha - _step;
            if (canvasGroup.alpha <= 0)
            {
                _fadingOut = false;
                isVisible = false;
                Destroy(gameObject);
            }
        }
    }

    public void FadeOut()
    {
        _fadingOut = true;
    }

    public void SetParams(string title, string text)
    {
        titleTxt.text = title;
        descTxt.text = text;
    }
}
