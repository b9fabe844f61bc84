using System;
using System.Collections.Generic;

namespace BuildPublisher
{
    /// <summary>
    /// 按评分难度分组的赛道列表，对应 SceneInfo.json 中
    /// 每个场景下的 easy / medium / hard 三组分组。
    /// </summary>
    [Serializable]
    public class SceneTrackInfo
    {
        public List<string> easy = new List<string>();
        public List<string> medium = new List<string>();
        public List<string> hard = new List<string>();

        /// <summary>
        /// 取所有难度分组的并集，兼容旧代码中 tracks 是平铺 List 的用法。
        /// </summary>
        public List<string> GetAll()
        {
            var all = new List<string>();
            all.AddRange(easy);
            all.AddRange(medium);
            all.AddRange(hard);
            return all;
        }
    }

    [Serializable]
    public class SceneInfo
    {
        public string name;
        public string description;
        public string type;
        /// <summary>
        /// 比赛类型，如 "Stunt"。
        /// </summary>
        public string raceType;
        public bool IsRacing => type == "Racing";
        /// <summary>是否为特技场景。</summary>
        public bool IsStunt => raceType == "Stunt";
        /// <summary>
        /// 按评分难度分组的赛道列表。
        /// JSON 中该字段由 { "easy": [...], "medium": [...], "hard": [...] } 组成。
        /// </summary>
        public SceneTrackInfo tracks = new SceneTrackInfo();
    }

    /// <summary>
    /// 比赛组定义 —— 定义编组的飞次顺序、每次飞行引用哪些赛道候选池。
    /// 对应 SceneInfo.json 的 "groups" 数组。
    /// </summary>
    [Serializable]
    public class RaceGroupInfo
    {
        public int id;
        public string name;
        /// <summary>比赛一般描述</summary>
        public string description;
        /// <summary>模式："杯赛"（多轮积分赛）或"飞次"（单飞行赛）</summary>
        public string mode;
        /// <summary>飞行总时长（秒）</summary>
        public int time;
        /// <summary>第一次飞行类型（滞空/定点小方块/特技/计时赛等）</summary>
        public string flyMode;
        /// <summary>第一次飞行任务描述</summary>
        public string task;
        /// <summary>第一次飞行随机选取的赛道列表</summary>
        public System.Collections.Generic.List<string> trackCandidates;
        /// <summary>是否允许二飞</summary>
        public bool enableSecondFlight;
        /// <summary>第二次飞行类型</summary>
        public string flyMode2;
        /// <summary>第二次飞行任务描述</summary>
        public string task2;
        /// <summary>第二次飞行随机选取的赛道列表</summary>
        public System.Collections.Generic.List<string> trackCandidates2;
        /// <summary>DLC 代码；为空表示不需要</summary>
        public string dlcCode;
        /// <summary>一个舱次一飞/二飞
        /// 0：无一飞
        /// 1：1飞
        /// 2：1二飞
        ///</summary>
        public int trackFlyTwice;

        public List<string> GetTrackCandidates()
        {
            if (!HasFlight || trackCandidates == null)
                return new List<string>();
            return trackCandidates;
        }

        public List<string> GetTrackCandidates2()
        {
            if (!HasSecondFlight || trackCandidates2 == null)
                return new List<string>();
            return trackCandidates2;
        }

        /// <summary>是否存在第一次飞行（task 非空且不为 "-"）</summary>
        public bool HasFlight => !string.IsNullOrEmpty(task) && task != "-";
        /// <summary>是否存在第二次飞行（enableSecondFlight + task2 非空合法）</summary>
        public bool HasSecondFlight => enableSecondFlight && !string.IsNullOrEmpty(task2) && task2 != "-";
    }

    [Serializable]
    public class SceneInfoData
    {
        public string versionName; // 版本标签，可为空
        public List<SceneInfo> scenes = new List<SceneInfo>();
        /// <summary>比赛组定义列表，对应 JSON 中 "groups" 数组</summary>
        public List<RaceGroupInfo> groups = new List<RaceGroupInfo>();

        /// <summary>获取所有比赛分组（groups），groups 为空时返回空列表</summary>
        public List<RaceGroupInfo> GetGroups()
        {
            return groups ?? new List<RaceGroupInfo>();
        }
    }
}
