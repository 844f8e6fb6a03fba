// Stand-in for what is Unity's screen, sound card and UI (UnityEngine.UI, UnityEngine.Audio, TextMeshPro):
// plain components and settings that keep the values the scripts give them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class CanvasGroup : Component
    {
        private float _alpha = 1;
        public float alpha { get => _alpha; set => _alpha = Mathf.Clamp01(value); }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public int plays;

        /// <summary>
        /// Only counts calls and plays no sound, unlike Unity.
        /// </summary>
        public void Play() => plays++;
    }

    public class Animator : Behaviour
    {
        public string state;

        public void Play(string stateName) => state = stateName;
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list here, where Unity reports the modes the display supports.
        /// </summary>
        public static Resolution[] resolutions =
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 }
        };
        public static Resolution currentResolution = resolutions[1];
        public static bool fullScreen = true;
        public static int width => currentResolution.width;
        public static int height => currentResolution.height;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once, while Unity applies a resolution change when the frame ends.
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        private static int _level = 2;
        public static string[] names = { "Low", "Medium", "High" };

        public static int GetQualityLevel() => _level;
        public static void SetQualityLevel(int index) => _level = index;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour { }

    public class Text : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1);
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Scrollbar : Behaviour
    {
        public float size;
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Slider : Behaviour
    {
        public float value;
    }

    public class Dropdown : Behaviour
    {
        public List<OptionData> options = new List<OptionData>();
        public int value;

        public class OptionData
        {
            public string text;

            public OptionData(string text) => this.text = text;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public bool GetFloat(string name, out float value) => _parameters.TryGetValue(name, out value);

        /// <summary>
        /// Accepts any name and always returns true, whereas Unity returns false for a parameter
        /// the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
