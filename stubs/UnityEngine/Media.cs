// Stand-in for the Unity engine: sprites, lights, particles, sound and UI elements, kept as state
// that the host reads back. Nothing is drawn or played.
namespace UnityEngine
{
    public class Sprite : Object { }

    public sealed class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
        public bool enabled = true;
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        public bool isStopped { get; private set; } = true;
        public void Play() { isStopped = false; }
        public void Stop() { isStopped = true; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        bool paused;
        /// <summary>
        /// isPlaying stays true until Pause; in Unity it turns false once a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
    }
}

namespace UnityEngine.UI
{
    public sealed class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public sealed class Slider : Behaviour
    {
        public float value;
    }

    public sealed class Text : Behaviour
    {
        public string text = string.Empty;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Left }

    public abstract class TMP_Text : UnityEngine.Behaviour
    {
        public string text = string.Empty;
        public TextAlignmentOptions alignment;
    }

    public sealed class TextMeshProUGUI : TMP_Text { }
}
