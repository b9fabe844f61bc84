// Stand-in for Unity's UnityEngine.Video (VideoPlayer, VideoClip): no picture is decoded; playback is a clock in
// game time. Play prepares (prepareCompleted), starts (started) and, when the clip's length has passed,
// raises loopPointReached and loops or stops. A clip is a placeholder that keeps its name and length.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public sealed class VideoClip : Object
    {
        VideoClip() { }
        public double length { get; internal set; }
        public double frameRate { get; internal set; } = 30;
        public ulong frameCount => (ulong)(length * frameRate);
        public uint width { get; internal set; } = 1920;
        public uint height { get; internal set; } = 1080;
        public string originalPath => name;
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);

        public event EventHandler prepareCompleted, started, loopPointReached, seekCompleted;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        double position, startedAt;
        int generation;
        bool playing, prepared;

        public VideoSource source { get; set; }
        public VideoClip clip { get; set; }
        public string url { get; set; } = "";
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.CameraFarPlane;
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public Texture texture => targetTexture;

        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy;
        public bool isPaused => !playing && prepared && position > 0;
        public bool isPrepared => prepared;
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0;
        public double frameRate => clip != null ? clip.frameRate : 30;
        public ulong frameCount => (ulong)(length * frameRate);
        public double time
        {
            get => playing ? Math.Min(length, position + (Time.time - startedAt) * playbackSpeed) : position;
            set { position = Math.Max(0, value); if (playing) Schedule(); seekCompleted?.Invoke(this); }
        }
        public long frame { get => (long)(time * frameRate); set => time = value / frameRate; }

        public void Prepare()
        {
            if (prepared) return;
            if (source == VideoSource.VideoClip ? clip == null : string.IsNullOrEmpty(url)) { errorReceived?.Invoke(this, "No video to prepare"); return; }
            int gen = generation;
            EngineLoop.At(Time.time, () => { if (gen != generation || prepared || destroyed) return; prepared = true; prepareCompleted?.Invoke(this); });
        }
        public void Play()
        {
            if (playing) return;
            if (source == VideoSource.VideoClip ? clip == null : string.IsNullOrEmpty(url)) { errorReceived?.Invoke(this, "No video to play"); return; }
            if (!prepared) { prepared = true; prepareCompleted?.Invoke(this); }
            playing = true;
            Schedule();
            started?.Invoke(this);
        }
        public void Pause() { if (!playing) return; position = time; playing = false; generation++; }
        public void Stop() { playing = prepared = false; position = 0; generation++; }
        public void StepForward() { position = Math.Min(length, position + 1 / frameRate); frameReady?.Invoke(this, frame); }

        void Schedule()
        {
            int gen = ++generation;
            startedAt = Time.time;
            if (length <= 0 && isLooping) return;
            double left = Math.Max(0, length - position) / Math.Max(1e-3, playbackSpeed);
            EngineLoop.At(Time.time + (float)left, () =>
            {
                if (gen != generation || !playing || destroyed) return;
                loopPointReached?.Invoke(this);
                if (gen != generation || !playing) return;
                position = 0;
                if (isLooping) Schedule(); else { playing = false; generation++; }
            });
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
    }
}
