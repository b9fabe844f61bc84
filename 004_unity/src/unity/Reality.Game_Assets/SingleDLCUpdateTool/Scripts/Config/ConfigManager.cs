/*
 * Holds the tool's configuration, loaded from games.json one folder above Application.dataPath,
 * and serves endpoint URLs, paths and the game list with built-in defaults for empty fields.
 * Instance creates a persistent GameObject on first use, and adding the component runs Awake,
 * which sets the instance, resolves the path and loads the file. AddGame and UpdateGameInfo each
 * rewrite the whole file at once.
 */
using System.IO;
using UnityEngine;

namespace SingleDLCUpdateTool
{
    public class ConfigManager : MonoBehaviour
    {
        private static ConfigManager instance;
        private GamesData gamesData;
        private string configPath;

        public static ConfigManager Instance
        {
            get
            {
                // AddComponent runs Awake before it returns, so the instance handed back already
                // has gamesData loaded.
                if (instance == null)
                {
                    GameObject go = new GameObject("[SingleDLC]ConfigManager");
                    instance = go.AddComponent<ConfigManager>();
                    // The object survives scene loads, so the loaded configuration persists for
                    // the whole run.
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        void Awake()
        {
            instance = this;
            configPath = Path.Combine(Application.dataPath, "..", "games.json");
            LoadConfig();
        }

        public void LoadConfig()
        {
            if (File.Exists(configPath))
            {
                string json = File.ReadAllText(configPath);
                gamesData = JsonUtility.FromJson<GamesData>(json);
            }
            else
            {
                gamesData = new GamesData();
            }

            // FromJson can yield null, and replacing it with defaults lets the getters below
            // dereference gamesData without checks.
            if (gamesData == null)
            {
                gamesData = new GamesData();
            }
        }

        public void SaveConfig()
        {
            string json = JsonUtility.ToJson(gamesData, true);
            // The whole configuration is rewritten each time; edits made to the file since the
            // last LoadConfig are overwritten.
            File.WriteAllText(configPath, json);
        }

        public GamesData GetGamesData()
        {
            return gamesData;
        }

        public string GetServerUrl()
        {
            return gamesData.serverUrl;
        }

        public string GetRebelApiUrl()
        {
            return !string.IsNullOrEmpty(gamesData.rebelApiUrl)
                ? gamesData.rebelApiUrl
                : GamesData.DefaultRebelApiUrl;
        }

        public string GetReportApiUrl()
        {
            return !string.IsNullOrEmpty(gamesData.reportApiUrl)
                ? gamesData.reportApiUrl
                : GamesData.DefaultReportApiUrl;
        }

        public string GetVersionApiUrl()
        {
            return !string.IsNullOrEmpty(gamesData.versionApiUrl)
                ? gamesData.versionApiUrl
                : GamesData.DefaultVersionApiUrl;
        }

        public string GetInstallRoot()
        {
            return !string.IsNullOrEmpty(gamesData.installRoot)
                ? gamesData.installRoot
                : Path.Combine(Application.dataPath, "..", "GameInstallRoot");
        }

        /// <summary>
        /// With modulesRoot "D:\Modules" and id "A" the result is "D:\Modules\A". Without it, the
        /// result is two folders above dataPath, i.e. the parent of the tool folder, joined with
        /// the id.
        /// </summary>
        public string GetDefaultGamePath(string gameId)
        {
            // 优先使用配置的 Modules 根目录
            if (!string.IsNullOrEmpty(gamesData?.modulesRoot))
                return Path.Combine(gamesData.modulesRoot, gameId);
            // 兜底：工具目录的上一级
            return Path.Combine(Path.GetFullPath(Path.Combine(Path.GetFullPath(Path.Combine(Application.dataPath, "..")), "..")), gameId);
        }

        public GameInfo GetGame(string gameId)
        {
            // Returns null when no game has the id; with duplicate ids the first entry wins.
            return gamesData.games.Find(g => g.id == gameId);
        }

        public void AddGame(GameInfo game)
        {
            gamesData.games.Add(game);
            SaveConfig();
        }

        /// <summary>
        /// Copies only version, timestamp and update flag, keeping the stored name, path and icon;
        /// unknown ids are ignored and nothing is saved.
        /// </summary>
        public void UpdateGameInfo(GameInfo game)
        {
            var existing = GetGame(game.id);
            if (existing != null)
            {
                existing.localVersion = game.localVersion;
                existing.lastUpdated = game.lastUpdated;
                existing.hasUpdate = game.hasUpdate;
                SaveConfig();
            }
        }
    }
}
