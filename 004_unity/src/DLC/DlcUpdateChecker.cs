/*
 * Decides whether a DLC may be updated and hands the answer to a single bool callback. The first
 * overload reads the local version itself and passes it on to the second, which checks the code
 * and then asks IpGeoLocation for the device location. Both the success and the error path of that
 * lookup continue into CheckVersionThenPermission; the error path passes a null location. That
 * method fetches the remote version and asks UpdatePermission only when the comparison signals a
 * newer one. Every failure path shown ends in onResult(false).
 */
using System;
using UnityEngine;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 判定 DLC 是否满足「可更新」。
    /// A 包不依赖 DLC 业务；本类仅在 DLC 构建时被 SingleDLCUpdateIcon 调用。
    /// 先定位，再比较版本；权限只在「本地版本落后」时才调用，否则直接返回 false。
    /// </summary>
    public static class DlcUpdateChecker
    {
        /// <summary>用本地版本文件路径取本地版本。</summary>
        public static void CheckDlcUpdatable(string dlcCode, Action<bool> onResult)
        {
            // An empty code is rejected before VersionManager or ConfigManager are touched.
            if (string.IsNullOrEmpty(dlcCode))
            {
                Debug.LogError("[DlcUpdateChecker] dlcCode 为空，无法判定");
                onResult?.Invoke(false);
                return;
            }
            // The local version comes from the version file at the default game path for this
            // code. The overload it calls checks dlcCode again.
            string localVersion = VersionManager.Instance.GetLocalVersion(
                ConfigManager.Instance.GetDefaultGamePath(dlcCode));
            CheckDlcUpdatable(dlcCode, localVersion, onResult);
        }

        /// <summary>由调用方直接提供本地版本。</summary>
        public static void CheckDlcUpdatable(string dlcCode, string localVersion, Action<bool> onResult)
        {
            if (string.IsNullOrEmpty(dlcCode))
            {
                Debug.LogError("[DlcUpdateChecker] dlcCode 为空，无法判定");
                onResult?.Invoke(false);
                return;
            }
            // An empty local version is replaced by "0.0.0", so a missing version still gets
            // compared instead of aborting the check.
            if (string.IsNullOrEmpty(localVersion)) localVersion = "0.0.0";

            // The device id is read once here and captured by the async callbacks, so the
            // permission request gets this same value.
            string deviceId = DeviceIdentifier.DeviceId;
            Debug.Log("[DlcUpdateChecker] deviceId=" + deviceId + ", dlcCode=" + dlcCode);

            // 先定位 → 再判定（权限请求体含 region）
            IpGeoLocation.GetLocation(
                info => CheckVersionThenPermission(dlcCode, localVersion, deviceId, info, onResult),
                err => CheckVersionThenPermission(dlcCode, localVersion, deviceId, null, onResult));
        }

        /// <summary>
        /// 仅当本地版本落后于服务器时才调用权限校验；否则立即返回 false。
        /// region 取 IpGeoLocation 定位结果的 RegionName。
        /// </summary>
        private static void CheckVersionThenPermission(string dlcCode, string localVersion, string deviceId,
            IpLocationInfo location, Action<bool> onResult)
        {
            // location is null when geolocation failed. Region and ip then become empty strings
            // rather than null, and the version check still goes ahead.
            string region = (location != null) ? location.RegionName : "";
            string ip = (location != null) ? location.ip : "";
            Debug.Log("[DlcUpdateChecker] 定位 region=" + region + ", ip=" + ip);

            VersionService.Fetch(dlcCode, "remote", dlcCode,
                serverVersion =>
                {
                    // shouldUpdate is true only when CompareVersionNumbers(localVersion,
                    // serverVersion) returns a positive value. A zero or negative result ends in
                    // the false branch below.
                    bool shouldUpdate = VersionManager.Instance.CompareVersionNumbers(localVersion, serverVersion) > 0;
                    Debug.Log("[DlcUpdateChecker] 本地:" + localVersion + ", 服务器:" + serverVersion +
                              ", hasNewVersion=" + shouldUpdate);
                    if (!shouldUpdate)
                    {
                        // 无新版本直接 false，不做权限请求
                        Debug.Log("[DlcUpdateChecker] 无新版本，直接返回 false");
                        onResult?.Invoke(false);
                        return;
                    }

                    // The permission request carries the device id, region, ip and code. Its
                    // reason and updateContent arguments are not used here.
                    UpdatePermission.Check(deviceId, region, ip, dlcCode,
                        (state, reason, updateContent) =>
                        {
                            // Any state other than Eligible counts as not updatable.
                            bool canUpdate = (state == EligibilityState.Eligible);
                            Debug.Log("[DlcUpdateChecker] 权限=" + state + ", 可更新=" + canUpdate);
                            onResult?.Invoke(canUpdate);
                        });
                },
                err =>
                {
                    // If the remote version cannot be fetched, the answer is false and no
                    // permission request is made.
                    Debug.LogError("[DlcUpdateChecker] 获取服务器版本失败: " + err);
                    onResult?.Invoke(false);
                });
        }
    }
}
