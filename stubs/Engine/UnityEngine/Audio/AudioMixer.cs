// Stand-in for Unity's UnityEngine.Audio mixer assets (AudioMixer, AudioMixerGroup, AudioMixerSnapshot):
// placeholders that keep the exposed parameter values set on them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();
        AudioMixer() { }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        public bool ClearFloat(string name) => values.Remove(name);
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (groups.Count == 0) groups.Add(new AudioMixerGroup(this, "Master"));
            var last = subPath?.Split('/').LastOrDefault() ?? "";
            var found = groups.Where(g => g.name.Contains(last)).ToArray();
            if (found.Length == 0 && last != "") { var g = new AudioMixerGroup(this, last); groups.Add(g); found = new[] { g }; }
            return found;
        }
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            var s = snapshots.FirstOrDefault(x => x.name == name);
            if (s == null) snapshots.Add(s = new AudioMixerSnapshot(this, name));
            return s;
        }
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
    }

    public class AudioMixerGroup : Object
    {
        AudioMixerGroup() { }
        internal AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public AudioMixer audioMixer { get; private set; }
    }

    public class AudioMixerSnapshot : Object
    {
        AudioMixerSnapshot() { }
        internal AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public AudioMixer audioMixer { get; private set; }
        public void TransitionTo(float timeToReach) { }
    }
}
