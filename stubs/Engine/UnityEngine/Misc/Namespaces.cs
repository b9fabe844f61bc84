// Stand-ins for names in Unity namespaces that the scripts import without using much from them:
// UnityEngine.Android (Permission; on this desktop player every permission is granted), UnityEngine.UIElements,
// UnityEngine.TextCore.LowLevel, UnityEngine.SocialPlatforms.Impl, UnityEngine.PlayerLoop, UnityEngine.Collections.
namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";
        public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";
        public const string CoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";
        public const string ExternalStorageWrite = "android.permission.WRITE_EXTERNAL_STORAGE";
        public static bool HasUserAuthorizedPermission(string permission) => true;
        public static void RequestUserPermission(string permission) { }
        public static void RequestUserPermissions(string[] permissions) { }
    }
}

namespace UnityEngine.UIElements
{
    public class VisualElement
    {
        public string name { get; set; }
    }
}

namespace UnityEngine.TextCore.LowLevel
{
    public enum GlyphPackingMode { BestShortSideFit = 0, BestLongSideFit = 1, BestAreaFit = 2, BottomLeftRule = 3, ContactPointRule = 4 }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class AchievementDescription
    {
        public string id { get; set; }
        public string title { get; set; }
    }
}

namespace UnityEngine.PlayerLoop
{
    public struct PlayerLoopSystem
    {
        public System.Type type;
        public PlayerLoopSystem[] subSystemList;
    }
}

namespace UnityEngine.Collections
{
    public enum NativeLeakDetectionMode { Disabled = 1, Enabled = 2, EnabledWithStackTrace = 3 }
    public static class NativeLeakDetection
    {
        public static NativeLeakDetectionMode Mode { get; set; } = NativeLeakDetectionMode.Enabled;
    }
}
