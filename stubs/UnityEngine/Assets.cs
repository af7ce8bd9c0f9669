// Stand-in for the Unity engine: assets, sound, saved settings. Sprites and clips are blank; the sound device only records what plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;
        public AudioClip lastOneShot;

        public void Play() {
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot) {
            lastOneShot = oneShot;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) {
            int value;
            return ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) {
            ints[key] = value;
        }

        /// <summary>
        /// Values live only in memory here, so Save does nothing and nothing outlasts the process,
        /// unlike Unity, which stores PlayerPrefs on disk.
        /// </summary>
        public static void Save() {
        }

        public static void DeleteAll() {
            ints.Clear();
        }
    }
}
