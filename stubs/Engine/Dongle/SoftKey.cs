// Stand-in for the vendor's USB-dongle SDK (namespace WindowsApplication1: ISoftKey, SoftKey, SoftKey_Personal,
// SoftKey_CreativePlane). This is a device and no dongle is plugged in here: every check answers -92, the
// vendor's "no key found" code, and returns no data. Nothing can make it answer otherwise.
namespace WindowsApplication1
{
    public interface ISoftKey
    {
        int CheckKeyByEncstring(ref string decString);
        int GetChipID(ref string chipId, string devicePath);
    }

    internal static class NoDongle
    {
        // The vendor's return code when no dongle is found on the USB bus.
        internal const int NoKeyFound = -92;
        internal static int Check(ref string decString) { decString = ""; return NoKeyFound; }
        internal static int ChipID(ref string chipId) { chipId = ""; return NoKeyFound; }
    }

    public sealed class SoftKey : ISoftKey
    {
        public int CheckKeyByEncstring(ref string decString) => NoDongle.Check(ref decString);
        public int GetChipID(ref string chipId, string devicePath) => NoDongle.ChipID(ref chipId);
    }

    public sealed class SoftKey_Personal : ISoftKey
    {
        public int CheckKeyByEncstring(ref string decString) => NoDongle.Check(ref decString);
        public int GetChipID(ref string chipId, string devicePath) => NoDongle.ChipID(ref chipId);
    }

    public sealed class SoftKey_CreativePlane : ISoftKey
    {
        public int CheckKeyByEncstring(ref string decString) => NoDongle.Check(ref decString);
        public int GetChipID(ref string chipId, string devicePath) => NoDongle.ChipID(ref chipId);
    }
}
