/*
 * Finds the client's public IP and province/city by querying three HTTP sources in order, moving
 * to the next whenever one fails or cannot be parsed. Successful results are kept in memory and in
 * iploc.json beside the tool folder, so GetLocation answers from the cache without network
 * traffic. Concurrent callers join a shared pending list guarded by a lock; only the first starts
 * a request, and CompletePending hands the single outcome to all of them. IpLocationInfo also
 * builds a normalized region string from province and city.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 客户端 IP 定位信息
    /// </summary>
    [Serializable]
    public class IpLocationInfo
    {
        public string ip;
        public string province;
        public string city;
        public string region;
        public string isp;

        /// <summary>
        /// 地区字段：规范化的省级 + 城市
        /// </summary>
        public string RegionName
        {
            // Province "广东" with city "深圳" gives "广东省,深圳市". Province "北京" with city "北京"
            // normalizes both to "北京市", and since they are equal the result is just "北京市". When
            // only one name is present, that one is returned.
            get
            {
                var provinceName = NormalizeRegionName(province, true);
                var cityName = NormalizeRegionName(city, false);
                if (string.IsNullOrEmpty(provinceName) && string.IsNullOrEmpty(cityName))
                    return "";
                if (!string.IsNullOrEmpty(provinceName) && !string.IsNullOrEmpty(cityName))
                {
                    return string.Equals(provinceName, cityName, StringComparison.Ordinal)
                        ? provinceName
                        : provinceName + "," + cityName;
                }
                return string.IsNullOrEmpty(provinceName) ? cityName : provinceName;
            }
        }

        /// <summary>
        /// Province names keep a known administrative suffix, map listed short forms to full names,
        /// or otherwise gain "省". City names keep a listed suffix or otherwise gain "市".
        /// </summary>
        private static string NormalizeRegionName(string name, bool isProvince)
        {
            if (string.IsNullOrEmpty(name))
                return "";

            var normalized = name.Trim();
            if (normalized.Length == 0)
                return "";

            if (isProvince)
            {
                // Checked before the switch, so an already suffixed name such as "北京市" is returned
                // unchanged and never gets a second suffix.
                if (normalized.EndsWith("省", StringComparison.Ordinal)
                    || normalized.EndsWith("市", StringComparison.Ordinal)
                    || normalized.EndsWith("自治区", StringComparison.Ordinal)
                    || normalized.EndsWith("特别行政区", StringComparison.Ordinal)
                    || normalized.EndsWith("地区", StringComparison.Ordinal))
                {
                    return normalized;
                }

                switch (normalized)
                {
                    case "北京":
                    case "上海":
                    case "天津":
                    case "重庆":
                        return normalized + "市";
                    case "内蒙古":
                        return "内蒙古自治区";
                    case "广西":
                        return "广西壮族自治区";
                    case "西藏":
                        return "西藏自治区";
                    case "宁夏":
                        return "宁夏回族自治区";
                    case "新疆":
                        return "新疆维吾尔自治区";
                    case "香港":
                        return "香港特别行政区";
                    case "澳门":
                        return "澳门特别行政区";
                    default:
                        return normalized + "省";
                }
            }

            // Names ending in any listed suffix, including district-level ones, are kept as is.
            if (normalized.EndsWith("市", StringComparison.Ordinal)
                || normalized.EndsWith("州", StringComparison.Ordinal)
                || normalized.EndsWith("盟", StringComparison.Ordinal)
                || normalized.EndsWith("县", StringComparison.Ordinal)
                || normalized.EndsWith("区", StringComparison.Ordinal))
            {
                return normalized;
            }

            return normalized + "市";
        }
    }

    /// <summary>
    /// 定位缓存文件（写入 dataPath/../iploc.json）
    /// </summary>
    [Serializable]
    public class IpLocationCacheFile
    {
        public string ip;
        public string province;
        public string city;
        public string region;
        public string isp;
        /// <summary>
        /// UTC Unix seconds at write time; LoadFromDiskCache rejects files older than TtlSeconds.
        /// </summary>
        public long cachedAtUnix;
    }

    /// <summary>
    /// 通过 IP 数据源获取客户端省市信息（缓存 24 小时）。
    /// 优先主源 ip9，主源解析失败时再使用备用数据源。
    /// </summary>
    public static class IpGeoLocation
    {
        private const string CacheFileName = "iploc.json";
        /// <summary>
        /// 86400 seconds, i.e. one day.
        /// </summary>
        private const long TtlSeconds = 24L * 3600L;
        /// <summary>
        /// Passed as the timeout argument to each NetworkManager.Get call, one per source tried.
        /// </summary>
        private const int RequestTimeoutSeconds = 5;

        /// <summary>IP 定位数据源（按顺序依次尝试）</summary>
        private static readonly string[] SourceUrls = new string[]
        {
            "https://ip9.com.cn/get",
            "https://myip.ipip.net/json",
            "http://ip-api.com/json/?lang=zh-CN"
        };

        /// <summary>
        /// Once set, TryGetCached returns it with no age check, so an in-memory result lasts for
        /// the rest of the process.
        /// </summary>
        private static IpLocationInfo cached;
        private static readonly object PendingLock = new object();
        private static readonly List<PendingCallback> Pending = new List<PendingCallback>();
        /// <summary>
        /// True while a request chain runs; cleared in CompletePending under the same lock that
        /// drains Pending.
        /// </summary>
        private static bool inRequest;

        /// <summary>
        /// 异步获取定位，命中缓存则立即返回
        /// </summary>
        public static void GetLocation(Action<IpLocationInfo> onSuccess, Action<string> onError)
        {
            // The cache check runs outside the lock, so a fresh cache answers without touching the
            // pending list.
            var immediate = TryGetCached();
            if (immediate != null)
            {
                onSuccess?.Invoke(immediate);
                return;
            }

            lock (PendingLock)
            {
                // The callback is queued before the inRequest test, so a caller arriving
                // mid-request is answered by that request's outcome rather than starting another.
                Pending.Add(new PendingCallback { onSuccess = onSuccess, onError = onError });
                if (inRequest)
                    return;
                inRequest = true;
            }

            // Called outside the lock, so the callbacks it eventually triggers can take
            // PendingLock without deadlocking.
            RequestFromInternet();
        }

        /// <summary>
        /// 同步读取缓存（内存 + 磁盘），无网络请求。
        /// </summary>
        public static IpLocationInfo TryGetCached()
        {
            if (cached != null)
                return cached;
            return LoadFromDiskCache();
        }

        /// <summary>
        /// Walks sources by recursing from the success and error callbacks with the next index. If
        /// source 0 times out and source 1 parses, callers receive source 1's result; when the
        /// index reaches 3, every queued caller gets the error.
        /// </summary>
        private static void RequestFromInternet(int sourceIndex = 0)
        {
            // Checked at every step, so losing the NetworkManager mid-chain also fails all pending
            // callers.
            if (NetworkManager.Instance == null)
            {
                Debug.LogWarning("[SingleDLC IpGeoLocation] NetworkManager 未初始化");
                HandleError("NetworkManager 不可用");
                return;
            }

            if (sourceIndex >= SourceUrls.Length)
            {
                HandleError("IP 定位请求失败（所有数据源均不可用）");
                return;
            }

            string url = SourceUrls[sourceIndex];
            int nextIndex = sourceIndex + 1;
            NetworkManager.Instance.Get(url,
                (json) =>
                {
                    var info = ParseBySource(json, sourceIndex);
                    if (info != null)
                    {
                        HandleSuccess(info);
                        return;
                    }

                    Debug.LogWarning($"[SingleDLC IpGeoLocation] 数据源[{sourceIndex}] 解析失败，尝试下一个: {url}");
                    RequestFromInternet(nextIndex);
                },
                (error) =>
                {
                    Debug.LogWarning($"[SingleDLC IpGeoLocation] 数据源[{sourceIndex}] 请求失败: {error} -> {url}");
                    RequestFromInternet(nextIndex);
                },
                RequestTimeoutSeconds);
        }

        /// <summary>
        /// Maps an array index to its parser; an unknown index returns null, which moves the chain
        /// to the next source.
        /// </summary>
        private static IpLocationInfo ParseBySource(string json, int sourceIndex)
        {
            switch (sourceIndex)
            {
                case 0:
                    return ParseIp9(json);
                case 1:
                    return ParseIpip(json);
                case 2:
                    return ParseIpApi(json);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The cache is written before callbacks run, so a callback calling TryGetCached sees the
        /// new value.
        /// </summary>
        private static void HandleSuccess(IpLocationInfo info)
        {
            SaveToCache(info);
            CompletePending(info, null);
        }

        private static void HandleError(string error)
        {
            CompletePending(null, error);
        }

        /// <summary>
        /// Copies and clears the queue and resets inRequest under the lock, then invokes callbacks
        /// outside it, so a callback may call GetLocation again and start a fresh request.
        /// </summary>
        private static void CompletePending(IpLocationInfo info, string error)
        {
            List<PendingCallback> callbacks;
            lock (PendingLock)
            {
                callbacks = new List<PendingCallback>(Pending);
                Pending.Clear();
                inRequest = false;
            }

            foreach (var cb in callbacks)
            {
                if (info != null)
                    cb.onSuccess?.Invoke(info);
                else
                    cb.onError?.Invoke(error);
            }
        }

        /// <summary>
        /// 主源 ip9：{ ret, data: { ip, prov, city } }
        /// </summary>
        private static IpLocationInfo ParseIp9(string json)
        {
            // Cheap text checks reject bodies without the expected keys before deserialization is
            // attempted.
            if (string.IsNullOrEmpty(json) || !json.Contains("\"ret\"") || !json.Contains("\"data\""))
                return null;

            try
            {
                var wrapper = JsonUtility.FromJson<Ip9Response>(json);
                // Only ret 200 with a data object counts as success.
                if (wrapper == null || wrapper.ret != 200 || wrapper.data == null)
                    return null;

                if (string.IsNullOrEmpty(wrapper.data.prov) && string.IsNullOrEmpty(wrapper.data.city))
                    return null;

                return new IpLocationInfo
                {
                    ip = wrapper.data.ip ?? "",
                    province = wrapper.data.prov ?? "",
                    city = wrapper.data.city ?? "",
                    region = JoinRegion(wrapper.data.prov, wrapper.data.city)
                };
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SingleDLC IpGeoLocation] 解析主源失败: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// 备用源1 ipip：{ ret, data: { ip, location: [国家, 省份, 城市, ...] } }
        /// </summary>
        private static IpLocationInfo ParseIpip(string json)
        {
            if (string.IsNullOrEmpty(json) || !json.Contains("\"location\""))
                return null;

            try
            {
                var wrapper = JsonUtility.FromJson<IpipResponse>(json);
                if (wrapper == null || wrapper.data == null)
                    return null;

                var location = wrapper.data.location;
                // At least country, province and city entries are required.
                if (location == null || location.Length < 3)
                    return null;

                var province = (location[1] ?? "").Trim();
                var city = (location[2] ?? "").Trim();
                if (province.Length == 0 && city.Length == 0)
                    return null;

                // 城市为空时取第4段
                var extraCity = location.Length > 3 ? (location[3] ?? "").Trim() : "";
                // The ISP is taken from the fifth entry when present.
                var isp = location.Length > 4 ? (location[4] ?? "").Trim() : "";
                // For example, location ["中国","北京","","海淀"] has an empty city, so city becomes
                // "海淀".
                if (city.Length == 0)
                    city = extraCity;

                return new IpLocationInfo
                {
                    ip = wrapper.data.ip ?? "",
                    province = province,
                    city = city,
                    region = JoinRegion(province, city),
                    isp = isp
                };
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SingleDLC IpGeoLocation] 解析备用源1失败: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// 备用源2 ip-api.com：{ status: "success", city, regionName, query }
        /// </summary>
        private static IpLocationInfo ParseIpApi(string json)
        {
            if (string.IsNullOrEmpty(json) || !json.Contains("\"status\"") || !json.Contains("\"city\""))
                return null;

            try
            {
                var wrapper = JsonUtility.FromJson<IpApiData>(json);
                // Any status other than exactly "success" rejects the response.
                if (wrapper == null || wrapper.status != "success")
                    return null;

                if (string.IsNullOrEmpty(wrapper.regionName) && string.IsNullOrEmpty(wrapper.city))
                    return null;

                return new IpLocationInfo
                {
                    ip = wrapper.query ?? "",
                    province = wrapper.regionName ?? "",
                    city = wrapper.city ?? "",
                    region = string.IsNullOrEmpty(wrapper.regionName) ? "" : wrapper.regionName,
                    isp = wrapper.isp ?? ""
                };
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SingleDLC IpGeoLocation] 解析备用源2失败: {ex.Message}");
                return null;
            }
        }

        [Serializable]
        private class Ip9Response
        {
            public int ret;
            public Ip9Data data;
        }

        [Serializable]
        private class Ip9Data
        {
            public string ip;
            public string prov;
            public string city;
        }

        [Serializable]
        private class IpipResponse
        {
            /// <summary>
            /// Declared as a string, whereas Ip9Response uses an int; ParseIpip never reads it.
            /// </summary>
            public string ret;
            public IpipData data;
        }

        [Serializable]
        private class IpipData
        {
            public string ip;
            public string[] location;
        }

        [Serializable]
        private class IpApiData
        {
            public string status;
            public string query;
            public string regionName;
            public string city;
            public string isp;
        }

        /// <summary>
        /// ("浙江","杭州") gives "浙江,杭州"; equal names give one copy; an empty province gives the city,
        /// or "" when the city is null.
        /// </summary>
        private static string JoinRegion(string province, string city)
        {
            if (string.IsNullOrEmpty(province))
                return city ?? "";
            if (string.IsNullOrEmpty(city))
                return province;
            return string.Equals(province, city, StringComparison.Ordinal)
                ? city
                : province + "," + city;
        }

        private static void SaveToCache(IpLocationInfo info)
        {
            // The memory cache is set before the file write, so a failed write still leaves the
            // value for this process.
            cached = info;

            try
            {
                var file = new IpLocationCacheFile
                {
                    ip = info.ip,
                    province = info.province,
                    city = info.city,
                    region = info.region,
                    isp = info.isp,
                    cachedAtUnix = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                };
                var json = JsonUtility.ToJson(file, true);
                File.WriteAllText(GetCachePath(), json, new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SingleDLC IpGeoLocation] 写入缓存失败: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns null when the file is missing, unparsable, older than 24 hours or lacks both
        /// names; on success it also fills the memory cache.
        /// </summary>
        private static IpLocationInfo LoadFromDiskCache()
        {
            var path = GetCachePath();
            try
            {
                if (!File.Exists(path))
                    return null;

                var json = File.ReadAllText(path);
                var file = JsonUtility.FromJson<IpLocationCacheFile>(json);
                if (file == null)
                    return null;

                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // Cached at 1000 with now at 87401 gives a difference of 86401, which exceeds
                // 86400, so the file counts as stale. A future timestamp gives a negative
                // difference and passes.
                if (now - file.cachedAtUnix > TtlSeconds)
                    return null;

                if (string.IsNullOrEmpty(file.province) && string.IsNullOrEmpty(file.city))
                    return null;

                cached = new IpLocationInfo
                {
                    ip = file.ip ?? "",
                    province = file.province ?? "",
                    city = file.city ?? "",
                    region = file.region ?? "",
                    isp = file.isp ?? ""
                };
                return cached;
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"[SingleDLC IpGeoLocation] 读取缓存失败: {ex.Message}");
                return null;
            }
        }

        private static string GetCachePath()
        {
            // 固定为工具所在目录（Application.dataPath/..）
            return Path.Combine(Application.dataPath, "..", CacheFileName);
        }

        /// <summary>
        /// Pairs the two callbacks of one GetLocation caller; either may be null, and the
        /// null-conditional invokes skip it.
        /// </summary>
        private class PendingCallback
        {
            public Action<IpLocationInfo> onSuccess;
            public Action<string> onError;
        }
    }
}
