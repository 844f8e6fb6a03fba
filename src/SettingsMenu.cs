/*
 * Fills the settings menu from the current screen, quality and mixer state, and applies the
 * player's changes. Start loads the fullscreen flag and volume, fills the resolution dropdown, and
 * fills the quality dropdown with one entry per quality level. The setter methods are called with
 * dropdown indices, which match the order of the arrays read in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{

    public Dropdown resolutionDropdown;
    public Dropdown qualityDropdown;
    public Toggle fullscreenToggle;
    public Slider mainVolumeSlider;
    /// <summary>
    /// Cached so SetResolution can map a dropdown index back to the same resolution listed in
    /// Start.
    /// </summary>
    private Resolution[] _resolutions;
    public AudioMixer mainMixer;

    void Start()
    {
        fullscreenToggle.isOn = Screen.fullScreen;

        // Reads the mixer parameter exposed as "volume", so the slider's range must match that
        // parameter's units.
        mainMixer.GetFloat("volume", out float mainVol);
        mainVolumeSlider.value = mainVol;

        _resolutions = Screen.resolutions;
        resolutionDropdown.options = new List<Dropdown.OptionData>();
        
        int currentResolutionId = 0;
        for (int i = 0; i < _resolutions.Length; i++)
        {
            resolutionDropdown.options.Add(new Dropdown.OptionData(_resolutions[i].width + "x" + _resolutions[i].height));
            // Screen.resolutions can list the same size at several refresh rates, giving duplicate
            // labels; the last match wins. If no entry matches, the first one is selected.
            if (Screen.currentResolution.width == _resolutions[i].width && Screen.currentResolution.height == _resolutions[i].height)
            {
                currentResolutionId = i;
            }
        }

        // Setting the value fires the dropdown's onValueChanged when it changes, so a
        // SetResolution listener runs here.
        resolutionDropdown.value = currentResolutionId;

        qualityDropdown.options = new List<Dropdown.OptionData>();
        string[] qualityNames = QualitySettings.names;
        foreach (var name in qualityNames)
        {
            qualityDropdown.options.Add(new Dropdown.OptionData(name));
        }
        // Quality names come in level order, so the level number is also the dropdown index.
        qualityDropdown.value = QualitySettings.GetQualityLevel();
    }

    public void SetFullscreen(bool fullscreen)
    {
        Screen.fullScreen = fullscreen;
    }

    public void SetResolution(int resolutionIndex)
    {
        Screen.SetResolution(_resolutions[resolutionIndex].width, _resolutions[resolutionIndex].height, Screen.fullScreen);
    }
    
    public void SetQuality(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex);
    }

    public void SetVolume(float volume)
    {
        mainMixer.SetFloat("volume", volume);
    }
}
