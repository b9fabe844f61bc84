/*
 * Reads SceneInfo.json from the streaming assets folder and deserializes it with JsonUtility into
 * SceneInfoData. Every helper calls Load again, so each query rereads and reparses the file, and
 * nothing is cached. Scene queries go through FindScene, which matches names ignoring case. Group
 * queries go through GetGroups. A missing file or entry yields null, an empty list or false, never
 * an exception from the lookup itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace BuildPublisher
{
    /// <summary>
    /// 读取 StreamingAssets/SceneInfo.json，将构建打包阶段安排的元数据
    /// 以结构化形式反序列化，供构建后的逻辑使用。
    /// </summary>
    public static class SceneInfoLoader
    {
        public const string FileName = "SceneInfo.json";

        /// <summary>
        /// 解析 SceneInfo.json，文件不存在返回 null。
        /// </summary>
        public static SceneInfoData Load()
        {
            string path = Path.Combine(Application.streamingAssetsPath, FileName);
            if (!File.Exists(path))
            {
                Debug.LogWarning($"[BuildPublisher] 未找到 {path}");
                // Null means "no data"; FindScene and GetGroups turn it into null or an empty
                // list.
                return null;
            }

            string json = File.ReadAllText(path);
            return JsonUtility.FromJson<SceneInfoData>(json);
        }

        /// <summary>按场景名查找 SceneInfo，未找到返回 null。</summary>
        public static SceneInfo FindScene(string sceneName)
        {
            if (string.IsNullOrEmpty(sceneName)) return null;
            var data = Load();
            if (data == null) return null;
            for (int i = 0; i < data.scenes.Count; i++)
            {
                // Returns the first match in list order, so with duplicate names the first wins;
                // "Arena" matches "arena".
                if (string.Equals(data.scenes[i].name, sceneName, StringComparison.OrdinalIgnoreCase))
                    return data.scenes[i];
            }
            return null;
        }

        /// <summary>预取场景下的赛道列表（取所有难度分组的并集，兼容旧调用）。</summary>
        public static List<string> GetTracks(string sceneName)
        {
            var s = FindScene(sceneName);
            // GetAll builds a new list each call, e.g. easy [A], medium [], hard [B] gives [A, B].
            return s?.tracks?.GetAll() ?? new List<string>();
        }

        /// <summary>按难度获取该场景下的赛道列表（easy / medium / hard）。</summary>
        public static List<string> GetTracksByDifficulty(string sceneName, string difficulty)
        {
            var s = FindScene(sceneName);
            if (s == null || s.tracks == null) return new List<string>();
            // Unlike the scene name, difficulty is matched case-sensitively, so "Easy" falls to
            // the empty default.
            switch (difficulty)
            {
                case "easy":   return s.tracks.easy;
                case "medium": return s.tracks.medium;
                case "hard":   return s.tracks.hard;
                default:       return new List<string>();
            }
        }

        /// <summary>是否为 type 为 Racing 的对战场景。</summary>
        public static bool IsRacingScene(string sceneName)
        {
            var s = FindScene(sceneName);
            return s != null && s.IsRacing;
        }

        /// <summary>读取 SceneInfo.json 中的比赛分组。</summary>
        public static List<RaceGroupInfo> GetGroups()
        {
            var data = Load();
            return data?.GetGroups() ?? new List<RaceGroupInfo>();
        }

        /// <summary>按 ID 查找比赛分组</summary>
        public static RaceGroupInfo FindGroup(int groupId)
        {
            var list = GetGroups();
            for (int i = 0; i < list.Count; i++)
            {
                // The first group with a matching id wins; null also covers a missing file.
                if (list[i].id == groupId) return list[i];
            }
            return null;
        }
    }
}
