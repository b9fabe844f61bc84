// Stand-in for Unity's AudioClip: a placeholder sound that keeps its name, length, channels and frequency;
// its samples (silence unless set) are made on first use. A clip loaded as art lasts one second.
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
        float[] data;

        AudioClip() : this(1, 44100, 44100) { }
        AudioClip(int channels, int frequency, int samples) { this.channels = channels; this.frequency = frequency; this.samples = samples; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) => Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in the clip must be greater than zero.");
            if (frequency <= 0) throw new ArgumentException("Frequency in the clip must be greater than zero.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of the clip must be greater than zero.");
            var clip = new AudioClip(channels, frequency, lengthSamples) { name = name };
            if (pcmreadercallback != null) { clip.data = new float[lengthSamples * channels]; pcmreadercallback(clip.data); }
            return clip;
        }

        public int channels { get; }
        public int frequency { get; }
        public int samples { get; }
        public float length => frequency == 0 ? 0f : (float)samples / frequency;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public bool preloadAudioData => true;
        public bool loadInBackground => false;
        public bool ambisonic => false;
        public bool isReadyToPlay => true;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;

        float[] Data => data ??= new float[samples * channels];
        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (buffer == null) return false;
            var d = Data;
            if (d.Length == 0) return false;
            int start = ((offsetSamples % samples) + samples) % samples * channels;
            for (int i = 0; i < buffer.Length; i++) buffer[i] = d[(start + i) % d.Length];
            return true;
        }
        public bool SetData(float[] buffer, int offsetSamples)
        {
            if (buffer == null || offsetSamples < 0 || offsetSamples >= samples) return false;
            var d = Data;
            int start = offsetSamples * channels;
            for (int i = 0; i < buffer.Length; i++) d[(start + i) % d.Length] = buffer[i];
            return true;
        }
    }
}
