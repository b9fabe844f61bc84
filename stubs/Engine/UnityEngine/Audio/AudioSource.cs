// Stand-in for Unity's AudioSource and AudioListener: nothing is heard. A source plays by the game clock:
// isPlaying is true from Play until Stop, or until the clip's length (at its pitch) has passed unless it loops;
// Pause and UnPause keep the position. PlayClipAtPoint makes a "One shot audio" object that goes when the clip ends.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

    public sealed class AudioSource : Behaviour
    {
        float position, startedAt, oneShotUntil = -1f;
        bool playing, paused;

        internal override void ResetRuntimeState() { base.ResetRuntimeState(); playing = paused = false; position = 0; oneShotUntil = -1f; }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float spread { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float reverbZoneMix { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool spatialize { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Rate => Math.Abs(pitch) < 1e-6f ? 0f : Math.Abs(pitch);
        float Elapsed => playing ? position + (Time.time - startedAt) * Rate : position;
        bool Audible => enabled && gameObject != null && gameObject.activeInHierarchy;
        bool ClipOver => clip == null || (!loop && Elapsed >= clip.length);

        public bool isPlaying => Audible && ((playing && !ClipOver) || Time.time < oneShotUntil);
        public float time
        {
            get
            {
                if (clip == null) return 0f;
                float e = Math.Max(0f, Elapsed);
                return loop && clip.length > 0 ? e % clip.length : Math.Min(e, clip.length);
            }
            set { position = Math.Max(0f, value); startedAt = Time.time; }
        }
        public int timeSamples { get => clip == null ? 0 : (int)(time * clip.frequency); set { if (clip != null) time = (float)value / clip.frequency; } }

        public void Play()
        {
            if (!Audible) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            playing = true; paused = false; position = 0f; startedAt = Time.time;
        }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); startedAt = Time.time + delay; }
        public void PlayScheduled(double time) => Play();
        public void Stop() { playing = paused = false; position = 0f; oneShotUntil = -1f; }
        public void Pause() { if (!playing) return; position = Elapsed; playing = false; paused = true; }
        public void UnPause() { if (!paused) return; paused = false; playing = true; startedAt = Time.time; }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!Audible) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            float until = Time.time + (Rate == 0 ? 0 : clip.length / Rate);
            if (until > oneShotUntil) oneShotUntil = until;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var s = go.AddComponent<AudioSource>();
            s.clip = clip; s.spatialBlend = 1f; s.volume = volume;
            s.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        public void GetOutputData(float[] samples, int channel) => Array.Clear(samples);
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples);
        public void SetScheduledStartTime(double time) { }
        public void SetScheduledEndTime(double time) { }
    }

    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public static void GetOutputData(float[] samples, int channel) => Array.Clear(samples);
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples);
    }
}
