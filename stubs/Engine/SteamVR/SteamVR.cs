// Stand-in for the SteamVR plugin (Valve.VR) and the OpenVR XR loader (Unity.XR.OpenVR). No headset is here:
// the OpenVR loader fails to initialize (so XR Management keeps no active loader).
using UnityEngine;

namespace Valve.VR
{
    // VRModeSwitcher only names the namespace (a using directive), which a referenced assembly holds only with a type in it.
    internal static class SteamVRNamespace { }
}

namespace Unity.XR.OpenVR
{
    // The OpenVR loader of XR Plug-in Management: with no headset and no SteamVR runtime it cannot start.
    public class OpenVRLoader : UnityEngine.XR.Management.XRLoader
    {
        public override bool Initialize()
        {
            Debug.LogWarning("[OpenVR] Initialize failed: the SteamVR runtime and a headset are not here.");
            return false;
        }
        public override bool Start() => false;
        public override bool Stop() => true;
        public override bool Deinitialize() => true;
    }
}
