/*
 * Mission progress bar for the destruction target. It fades in when a trigger is assigned and
 * shows the trigger's HP as a fraction of 1000. When HP reaches zero it shows a completion
 * message, waits three seconds and fades out, then resets itself for the next mission.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MissionInfoBar : MonoBehaviour
{
    public Scrollbar healthbar;
    public destructionTrigger destructionTriggerObj;
    public GameObject completedTxtObj;
    public CanvasGroup canvasGroup;

    private bool _finished;
    
    private bool _fadingIn;
    private bool _fadingOut;
    /// <summary>
    /// Alpha change per frame. Going from 0 to 1 takes 20 frames.
    /// </summary>
    private readonly float _step = 0.05f;

    void Start() {
        gameObject.SetActive(false);
        completedTxtObj.SetActive(false);
        canvasGroup.alpha = 0;

        _fadingIn = true;
    }

    // Update is called once per frame
    void Update()
    {
        // The fade-out runs before the null check because destructionTriggerObj is already cleared
        // by then.
        if (_fadingOut) {
            canvasGroup.alpha -= _step;
            if (canvasGroup.alpha <= 0) {
                _fadingOut = false;
                gameObject.SetActive(false);
                // Resets the fade-in and the child states so the next assigned trigger starts
                // fresh.
                _fadingIn = true;
                completedTxtObj.SetActive(false);
                healthbar.gameObject.SetActive(true);
            }
        }
        if (!destructionTriggerObj) {
            return;
        }

        if (_fadingIn) {
            canvasGroup.alpha += _step;
            if (canvasGroup.alpha >= 1) _fadingIn = false;
        }

        if (!gameObject.activeInHierarchy) {
            gameObject.SetActive(true);
        }

        // HP is divided by 1000, the value destructionTrigger starts with. For example, 250 HP
        // gives a bar size of 0.25.
        if (destructionTriggerObj.HP > 0) {
            healthbar.size = destructionTriggerObj.HP / 1000f;
        }

        // Completion runs once. Clearing destructionTriggerObj makes later frames return early.
        if (destructionTriggerObj.HP > 0 || !healthbar.gameObject.activeInHierarchy) return;
        healthbar.gameObject.SetActive(false);
        destructionTriggerObj = null;
        completedTxtObj.SetActive(true);
        StartCoroutine(LateRemove());
    }

    /// <summary>
    /// Keeps the completed message on screen for 3 seconds before fading.
    /// </summary>
    IEnumerator LateRemove() {
        yield return new WaitForSeconds(3);
        _fadingOut = true;
    }
}
