// Stand-in for Unity's UnityEngine.XR and XR Plug-in Management (UnityEngine.XR.Management): no headset is here,
// so XR is off, no device is valid and a loader fails to initialize (activeLoader stays null).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye = 0, RightEye = 1, CenterEye = 2, Head = 3, LeftHand = 4, RightHand = 5, GameController = 6, TrackingReference = 7, HardwareTracker = 8 }

    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static bool isDeviceActive => false;
        public static string loadedDeviceName => "";
        public static string[] supportedDevices => new string[0];
        public static int eyeTextureWidth => 0;
        public static int eyeTextureHeight => 0;
        public static float renderViewportScale { get; set; } = 1f;
        public static float eyeTextureResolutionScale { get; set; } = 1f;
        public static void LoadDeviceByName(string deviceName) { }
        public static void LoadDeviceByName(string[] prioritizedDeviceNameList) { }
    }

    public struct InputDevice
    {
        public bool isValid => false;
        public string name => null;
        public string manufacturer => null;
        public string serialNumber => null;
    }

    public static class InputDevices
    {
        public static InputDevice GetDeviceAtXRNode(XRNode node) => default;
        public static void GetDevices(List<InputDevice> inputDevices) => inputDevices.Clear();
        public static void GetDevicesAtXRNode(XRNode node, List<InputDevice> inputDevices) => inputDevices.Clear();
    }
}

namespace UnityEngine.XR.Management
{
    public abstract class XRLoader : ScriptableObject
    {
        public virtual bool Initialize() => false;
        public virtual bool Start() => false;
        public virtual bool Stop() => false;
        public virtual bool Deinitialize() => true;
    }

    public abstract class XRLoaderHelper : XRLoader { }

    public sealed class XRManagerSettings : ScriptableObject
    {
        readonly List<XRLoader> loaders = new List<XRLoader>();
        public XRLoader activeLoader { get; private set; }
        public bool isInitializationComplete { get; private set; }
        public bool automaticLoading { get; set; }
        public bool automaticRunning { get; set; }
        public IReadOnlyList<XRLoader> activeLoaders => loaders;

        public IEnumerator InitializeLoader()
        {
            InitializeLoaderSync();
            yield break;
        }
        public void InitializeLoaderSync()
        {
            if (activeLoader != null) return;
            foreach (var l in loaders)
                if (l != null && l.Initialize()) { activeLoader = l; break; }
            isInitializationComplete = activeLoader != null;
        }
        public void StartSubsystems() => activeLoader?.Start();
        public void StopSubsystems() => activeLoader?.Stop();
        public void DeinitializeLoader()
        {
            activeLoader?.Deinitialize();
            activeLoader = null;
            isInitializationComplete = false;
        }
        public bool TryAddLoader(XRLoader loader, int index = -1)
        {
            if (loader == null || loaders.Contains(loader) || activeLoader != null) return false;
            if (index < 0 || index >= loaders.Count) loaders.Add(loader); else loaders.Insert(index, loader);
            return true;
        }
        public bool TryRemoveLoader(XRLoader loader)
        {
            if (loader == null || !loaders.Contains(loader)) return loader != null;
            if (loader == activeLoader) DeinitializeLoader();
            loaders.Remove(loader);
            return true;
        }
        public bool TrySetLoaders(List<XRLoader> reorderedLoaders)
        {
            if (activeLoader != null) return false;
            loaders.Clear(); loaders.AddRange(reorderedLoaders);
            return true;
        }
    }

    public sealed class XRGeneralSettings : ScriptableObject
    {
        static XRGeneralSettings instance;
        public static XRGeneralSettings Instance => instance ??= MakeInstance();
        static XRGeneralSettings MakeInstance()
        {
            var s = CreateInstance<XRGeneralSettings>();
            s.Manager = CreateInstance<XRManagerSettings>();
            return s;
        }
        public XRManagerSettings Manager { get; set; }
        public XRManagerSettings AssignedSettings => Manager;
        public bool InitManagerOnStart { get; set; }
    }
}
