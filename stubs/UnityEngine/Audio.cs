// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener, AudioMixerGroup): no sound, only play state and time.
using System;

namespace UnityEngine
{
    // A clip is only a name and a length in seconds.
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var c = new AudioClip();
            c.name = name ?? "";
            c.samples = Math.Max(0, lengthSamples);
            c.channels = Math.Max(1, channels);
            c.frequency = Math.Max(1, frequency);
            return c;
        }
    }

    // Play needs a clip. A played clip runs in real (unscaled) time times |pitch|: a looping one plays until Stop,
    // any other one stops by itself after clip.length seconds (SoundControl's pool reuses copies once they end).
    // Disabling or deactivating stops it; with playOnAwake it starts when enabled, if it has a clip.
    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        float vol = 1f;
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float time;
        // Stand-in only: how many one-shot clips were started.
        public int oneShotCount { get; private set; }
        bool playing, paused;
        float delay;

        public bool isPlaying => playing && !paused && delay <= 0f;

        public void Play()
        {
            if (clip == null) { playing = false; return; }
            playing = true; paused = false; delay = 0f; time = 0f;
        }
        public void PlayDelayed(float seconds) { Play(); if (playing) delay = Math.Max(0f, seconds); }
        public void Stop() { playing = false; paused = false; delay = 0f; time = 0f; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) oneShotCount++; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { PlayOneShot(oneShot); }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { Stop(); }

        void Update()
        {
            if (!playing || paused) return;
            float dt = Time.unscaledDeltaTime;
            if (delay > 0f) { delay -= dt; if (delay > 0f) return; dt = -delay; delay = 0f; }
            if (clip == null) { Stop(); return; }
            time += dt * Math.Abs(pitch);
            float length = clip.length;
            if (time < length) return;
            if (loop && length > 0f) time %= length;
            else Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
