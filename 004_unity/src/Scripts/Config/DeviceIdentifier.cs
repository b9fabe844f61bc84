/*
 * Produces a stable per-machine identifier and a snapshot of the hardware values behind it. On
 * first access of any public property, EnsureComputed reads a MAC address from the network
 * interfaces and CPU, board and disk serials from a hidden PowerShell process.
 * CalculateFingerprint then hashes the usable values into a 32-character lowercase MD5 hex string.
 * When fewer than two values survive filtering, a GUID stored in a file beside the tool folder is
 * read or created instead. The result and snapshot stay cached in static fields for the life of
 * the process, and a lock ensures collection runs once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 硬件信息快照
    /// </summary>
    public class DeviceHardwareInfo
    {
        /// <summary>
        /// Serial fields hold the trimmed value as reported, or "" when the source gave nothing
        /// usable; normalization happens only while building the fingerprint.
        /// </summary>
        public string cpuSerial;
        public string motherboardSerial;
        public string diskSerial;
        /// <summary>
        /// Colon-separated uppercase hex such as "0A:1B:2C:3D:4E:5F"; Normalize strips the colons
        /// before hashing.
        /// </summary>
        public string macAddress;
        /// <summary>
        /// Set only on the fallback path, so it stays null when the ID is hardware-based.
        /// </summary>
        public string localUuid;
        /// <summary>
        /// True when DeviceId is the hardware hash, false when it is the stored GUID.
        /// </summary>
        public bool isHardwareBased;
    }

    /// <summary>
    /// 设备指纹识别
    /// 第一优先级：CPU + 主板序列号 + 硬盘序列号 + MAC（Windows）
    /// 兜底：本地持久化 UUID（硬件缺失时）
    /// </summary>
    public static class DeviceIdentifier
    {
        /// <summary>
        /// Prefixed to every fingerprint input, so changing it changes every hardware-based ID.
        /// </summary>
        private const string Salt = "ALVIDOR";
        /// <summary>
        /// Fallback GUID file, placed one folder above Application.dataPath by GetUuidFilePath.
        /// </summary>
        private const string UuidFileName = "deviceid.dat";

        private static readonly object Lock = new object();
        private static DeviceHardwareInfo cachedInfo;
        private static string cachedDeviceId;
        /// <summary>
        /// Set last inside the lock, after cachedDeviceId and cachedInfo, so the unlocked check in
        /// EnsureComputed skips work only once both are filled.
        /// </summary>
        private static bool computed;

        public static string DeviceId
        {
            get
            {
                EnsureComputed();
                return cachedDeviceId;
            }
        }

        public static DeviceHardwareInfo HardwareInfo
        {
            get
            {
                EnsureComputed();
                // EnsureComputed always assigns cachedInfo, so in practice this returns the
                // collected snapshot; the fallback only avoids handing out null.
                return cachedInfo ?? new DeviceHardwareInfo();
            }
        }

        public static bool IsHardwareBased
        {
            get
            {
                EnsureComputed();
                return cachedInfo != null && cachedInfo.isHardwareBased;
            }
        }

        private static void EnsureComputed()
        {
            // Double-checked: the first test avoids taking the lock after the first run, and the
            // second stops a thread that waited on the lock from collecting again.
            if (computed) return;
            lock (Lock)
            {
                if (computed) return;

                var info = new DeviceHardwareInfo();

                // Any exception is logged and swallowed; fields filled before the failure still
                // feed the fingerprint, and an empty info leads to the GUID fallback.
                try
                {
                    CollectWindowsHardware(info);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning($"[SingleDLC DeviceIdentifier] 读取硬件信息失败: {ex.Message}");
                }

                // An empty result means fewer than two valid values, e.g. only a MAC when
                // PowerShell produced nothing.
                var fingerprint = CalculateFingerprint(info);
                if (!string.IsNullOrEmpty(fingerprint))
                {
                    info.isHardwareBased = true;
                    cachedDeviceId = fingerprint;
                }
                else
                {
                    info.isHardwareBased = false;
                    // The GUID is written to disk once, so the same fallback ID survives restarts
                    // as long as the file stays readable.
                    var uuid = LoadOrCreateLocalUuid();
                    info.localUuid = uuid;
                    cachedDeviceId = uuid;
                    Debug.LogWarning($"[SingleDLC DeviceIdentifier] 硬件信息不足，使用持久化 UUID: {uuid}");
                }

                cachedInfo = info;
                computed = true;
            }
        }

        /// <summary>
        /// Tags and normalizes each valid field in the fixed order CPU, MB, DISK, MAC. For example,
        /// CPU "bfebfbff000906ea" plus MAC "0A:1B:2C:3D:4E:5F" gives the salt followed by
        /// "|CPU=BFEBFBFF000906EA|MAC=0A1B2C3D4E5F". Returns "" for null info or when fewer than
        /// two values qualify.
        /// </summary>
        public static string CalculateFingerprint(DeviceHardwareInfo info)
        {
            if (info == null)
                return "";

            // Fixed order and tags make the same set of values always yield the same input, while
            // a value that switches between valid and invalid changes the ID.
            var parts = new List<string>();
            if (IsValidValue(info.cpuSerial))
                parts.Add("CPU=" + Normalize(info.cpuSerial));
            if (IsValidValue(info.motherboardSerial))
                parts.Add("MB=" + Normalize(info.motherboardSerial));
            if (IsValidValue(info.diskSerial))
                parts.Add("DISK=" + Normalize(info.diskSerial));
            if (IsValidValue(info.macAddress))
                parts.Add("MAC=" + Normalize(info.macAddress));

            // 至少需要 2 项硬件信息才视为有效，否则回退持久化 UUID
            if (parts.Count < 2)
                return "";

            var fingerprintInput = Salt + "|" + string.Join("|", parts);

            byte[] hash;
            using (var md5 = MD5.Create())
            {
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(fingerprintInput));
            }
            // BitConverter gives "AB-CD-..."; dropping the dashes and lowering the case turns the
            // 16-byte hash into 32 hex characters.
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }

        private static void CollectWindowsHardware(DeviceHardwareInfo info)
        {
            // Read in-process before PowerShell runs, so the MAC is kept even when the script step
            // yields nothing.
            info.macAddress = GetMacAddress();

            var script = GetPowerShellScript();
            // -EncodedCommand takes Base64 of UTF-16LE text, which Encoding.Unicode produces; this
            // avoids escaping the script's quotes and braces on the command line.
            var bytes = Encoding.Unicode.GetBytes(script);
            var encoded = Convert.ToBase64String(bytes);
            var startInfo = new ProcessStartInfo
            {
                FileName = "powershell",
                Arguments = "-NoProfile -ExecutionPolicy Bypass -EncodedCommand " + encoded,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8
            };

            // Output is "" on start failure or timeout, and parsing then leaves the three serial
            // fields untouched.
            var output = ReadPowerShellOutput(startInfo);
            ParsePowerShellOutput(output, info);
        }

        /// <summary>
        /// Collects stdout lines through the async event, waits up to 5000 ms, and returns "" when
        /// the process cannot start or overruns, discarding any partial output.
        /// </summary>
        private static string ReadPowerShellOutput(ProcessStartInfo startInfo)
        {
            var lines = new StringBuilder();
            try
            {
                using (var process = Process.Start(startInfo))
                {
                    // 异步读 stdout/stderr 行，避免大输出导致 ReadToEnd 阻塞
                    process.OutputDataReceived += (s, e) =>
                    {
                        if (e.Data != null) lines.AppendLine(e.Data);
                    };
                    process.BeginOutputReadLine();
                    // Stderr is drained as well so a full error pipe cannot stall the process;
                    // with no handler attached, its lines are dropped.
                    process.BeginErrorReadLine();

                    // On timeout the process is killed and "" returned, so the fingerprint rests
                    // on the MAC alone, which is one value and forces the GUID fallback.
                    if (!process.WaitForExit(5000))
                    {
                        try
                        {
                            process.Kill();
                        }
                        catch (Exception killEx)
                        {
                            Debug.LogWarning($"[SingleDLC DeviceIdentifier] 终止 PowerShell 失败: {killEx.Message}");
                        }
                        return "";
                    }
                    // 流已 EOF 后再等一次确保缓冲区清空
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SingleDLC DeviceIdentifier] 启动 PowerShell 失败: {ex.Message}");
                return "";
            }
            return lines.ToString();
        }

        /// <summary>
        /// Prints three lines tagged CPU::, MB:: and DISK::, taking the first processor, the first
        /// baseboard and the lowest-index non-USB disk. With errors silenced, a missing property
        /// prints the bare tag, which parses to "".
        /// </summary>
        private static string GetPowerShellScript()
        {
            return
                "[Console]::OutputEncoding=[Text.Encoding]::UTF8;\r\n" +
                "$ErrorActionPreference='SilentlyContinue';\r\n" +
                "$WarningPreference='SilentlyContinue';\r\n" +
                "Write-Output ('CPU::' + @(Get-CimInstance Win32_Processor)[0].ProcessorId);\r\n" +
                "Write-Output ('MB::' + @(Get-CimInstance Win32_BaseBoard)[0].SerialNumber);\r\n" +
                "$disk=@(Get-CimInstance Win32_DiskDrive | Where-Object { $_.InterfaceType -ne 'USB' } | Sort-Object Index | Select-Object -First 1);\r\n" +
                "Write-Output ('DISK::' + $disk.SerialNumber);";
        }

        /// <summary>
        /// Lines are matched by tag after trimming; untagged lines are ignored and a repeated tag
        /// keeps the last value seen.
        /// </summary>
        private static void ParsePowerShellOutput(string output, DeviceHardwareInfo info)
        {
            if (string.IsNullOrEmpty(output))
                return;

            // Splitting on both CR and LF with empty entries removed handles CRLF and LF endings
            // alike.
            foreach (var rawLine in output.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("CPU::", StringComparison.Ordinal))
                {
                    info.cpuSerial = ExtractValue(line, "CPU::");
                }
                else if (line.StartsWith("MB::", StringComparison.Ordinal))
                {
                    info.motherboardSerial = ExtractValue(line, "MB::");
                }
                else if (line.StartsWith("DISK::", StringComparison.Ordinal))
                {
                    info.diskSerial = ExtractValue(line, "DISK::");
                }
            }
        }

        private static string ExtractValue(string line, string prefix)
        {
            // For example, "MB::  Default string" becomes "Default string", normalizes to
            // "DEFAULTSTRING" and is rejected, so "" is stored.
            var value = line.Substring(prefix.Length).Trim();
            return IsValidValue(value) ? value : "";
        }

        /// <summary>
        /// Picks one MAC deterministically by keying each qualifying adapter as "Id|MAC", sorting
        /// ordinally and returning the first one's MAC. Returns "" when none qualify or enumeration
        /// throws.
        /// </summary>
        private static string GetMacAddress()
        {
            var macs = new List<string>();
            try
            {
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;
                    if (ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                        continue;
                    // Only adapters that are currently up count, so the chosen MAC can change when
                    // adapters are enabled or disabled.
                    if (ni.OperationalStatus != OperationalStatus.Up)
                        continue;

                    var bytes = ni.GetPhysicalAddress().GetAddressBytes();
                    if (bytes == null || bytes.Length == 0)
                        continue;

                    // All-zero addresses are skipped because they identify no real adapter.
                    var allZero = true;
                    foreach (var b in bytes)
                    {
                        if (b != 0) { allZero = false; break; }
                    }
                    if (allZero) continue;

                    // Name checks are plain substrings, so any adapter whose name merely contains
                    // "tap", "tun" or "wg" is skipped too.
                    var desc = (ni.Description ?? "").ToLowerInvariant();
                    var name = (ni.Name ?? "").ToLowerInvariant();
                    if (desc.Contains("virtual") || desc.Contains("hyper-v")
                        || desc.Contains("vmware") || desc.Contains("virtualbox")
                        || desc.Contains("bluetooth") || desc.Contains("wi-fi direct")
                        || desc.Contains("wireless direct") || desc.Contains("isatap")
                        || desc.Contains("loopback") || name.Contains("tap")
                        || name.Contains("tun") || name.Contains("wg"))
                        continue;

                    // The Id prefix makes the sort follow adapter Id rather than MAC value, so the
                    // same adapter is picked across runs while it qualifies.
                    macs.Add(ni.Id + "|" + FormatMac(bytes));
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SingleDLC DeviceIdentifier] 读取 MAC 地址失败: {ex.Message}");
                return "";
            }

            if (macs.Count == 0)
                return "";

            macs.Sort(StringComparer.Ordinal);
            var pick = macs[0];
            int idx = pick.IndexOf('|');
            return idx >= 0 ? pick.Substring(idx + 1) : pick;
        }

        /// <summary>
        /// Callers must pass a non-empty array; GetMacAddress skips empty ones. Six bytes give 17
        /// characters, matching the capacity 6*3-1.
        /// </summary>
        private static string FormatMac(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 3 - 1);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i > 0) sb.Append(':');
                sb.Append(bytes[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reuses the file's GUID if it parses; otherwise, or when the read throws, it makes a new
        /// GUID and writes it. If that write fails, the new GUID lasts only for this process and
        /// the next run gets a different ID.
        /// </summary>
        private static string LoadOrCreateLocalUuid()
        {
            var uuidPath = GetUuidFilePath();
            try
            {
                if (File.Exists(uuidPath))
                {
                    // Trim tolerates a trailing newline added by hand editing.
                    var existing = File.ReadAllText(uuidPath).Trim();
                    if (IsValidUuid(existing))
                        return existing;
                    Debug.LogWarning("[SingleDLC DeviceIdentifier] 本地 UUID 文件内容非法，重新生成");
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SingleDLC DeviceIdentifier] 读取本地 UUID 失败: {ex.Message}");
            }

            // Format "D" gives 36 characters: 32 hex digits in hyphenated groups.
            var newUuid = Guid.NewGuid().ToString("D");
            try
            {
                // UTF8Encoding(false) writes no byte order mark, so the file holds only the GUID
                // text.
                File.WriteAllText(uuidPath, newUuid, new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                Debug.LogError($"[SingleDLC DeviceIdentifier] 写入本地 UUID 失败: {ex.Message}");
            }
            return newUuid;
        }

        private static string GetUuidFilePath()
        {
            // 工具根目录：固定为 Application.dataPath/..
            return Path.Combine(Application.dataPath, "..", UuidFileName);
        }

        private static bool IsValidUuid(string value)
        {
            return !string.IsNullOrEmpty(value) && Guid.TryParse(value, out _);
        }

        /// <summary>
        /// 过滤 OEM 占位、全零、空值等非真实硬件序列号
        /// </summary>
        private static bool IsValidValue(string value)
        {
            // Callers rely on a false result both to drop a field from the fingerprint and, in
            // ExtractValue, to store "".
            if (string.IsNullOrEmpty(value))
                return false;

            var normalized = Normalize(value);
            if (string.IsNullOrEmpty(normalized))
                return false;

            // Compared after normalization, so "To be filled by O.E.M." becomes "TOBEFILLEDBYOEM"
            // and "N/A" becomes "NA", and both are rejected.
            switch (normalized)
            {
                case "NONE":
                case "NA":
                case "DEFAULTSTRING":
                case "SYSTEMSERIALNUMBER":
                case "TOBEFILLEDBYOEM":
                case "OEM":
                case "00000000":
                case "NOTSPECIFIED":
                case "0":
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Upper-cases and keeps only letters and digits, e.g. " ab-12:cd " gives "AB12CD"; a value
        /// of only punctuation gives "".
        /// </summary>
        private static string Normalize(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            var upper = value.Trim().ToUpperInvariant();
            var sb = new StringBuilder(upper.Length);
            foreach (var c in upper)
            {
                if (char.IsLetterOrDigit(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
