/*
 * A MonoBehaviour that, in DLC builds only, reads the dlcCode and the current version from
 * StreamingAssets and asks DlcUpdateChecker whether an update is allowed. The update button is
 * hidden at Start and shown only when the answer is true; a read failure leaves it hidden and
 * records the reason in statusMessage. Clicking the button starts an external updater found
 * relative to the parent of the program folder, passing --program and --dlccode, and then quits
 * the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 更新图标触发器（DLC 构建挂在游戏「更新图标」按钮上）。
    /// 检测通过才显示（禁用态 GameObject 不会执行 Start，逻辑不会跑）。
    /// 点击后直接拉起 A 包的 SingleDLCUpdateTool.exe，
    /// 由 A 包自己做全量核验 + 更新。
    /// </summary>
    public class SingleDLCUpdateIcon : MonoBehaviour
    {
        [Header("UI（可选，不拖则用 OnGUI 兜底）")]
        [SerializeField] private Button updateButton;

        [Header("要启动的更新程序（相对「本程序父级文件夹」）")]
        [Tooltip("当前程序父级文件夹下的子路径，指向更新工具可执行程序。")]
        [SerializeField] private string updaterRelativePath = "SingleDLCUpdateTool/SingleDLCUpdateTool.exe";

        [Tooltip("传给更新工具的 --program 参数（模块安装目录名 / games.json 的 id）。留空则自动用当前程序所在文件夹名，无需手填。仅在需要更新「非当前程序」的模块时才显式覆盖。")]
        [SerializeField] private string targetProgramId = "";

        private string statusMessage = "初始化...";
        private string dlcCode;
        private string localVersion;

        private bool checking;
        private bool updatable;

        void Start()
        {
            // The button is hidden first, so it stays hidden on non-DLC builds, after a failed
            // read, or after a false answer.
            if (updateButton != null) updateButton.gameObject.SetActive(false);

            if (StaticHolder.projectEnum != ProjectEnum.DLC)
            {
                Debug.Log("[SingleDLCUpdateIcon] 当前非 DLC 版本（projectEnum=" + StaticHolder.projectEnum + "），跳过更新检测");
                return;
            }

            // ReadStreamingAssets fills dlcCode and localVersion, and it returns true only when
            // both are non-empty.
            if (!ReadStreamingAssets(out string error))
            {
                statusMessage = "读取更新信息失败: " + error;
                Debug.LogError("[SingleDLCUpdateIcon] " + statusMessage);
                return;
            }

            checking = true;
            statusMessage = "检查更新...";
            Debug.Log("[SingleDLCUpdateIcon] dlcCode=" + dlcCode + ", localVersion=" + localVersion);
            // This uses the overload with an explicit version, so the version read here is the one
            // compared.
            DlcUpdateChecker.CheckDlcUpdatable(dlcCode, localVersion, OnCheckResult);
        }

        /// <summary>检测通过才创建/显示更新图标。</summary>
        void OnCheckResult(bool result)
        {
            checking = false;
            updatable = result;
            // Only a true result shows the button. The other fields just record the outcome.
            if (result) { statusMessage = "有可用更新"; ShowUpdateIcon(); Debug.Log("[SingleDLCUpdateIcon] 检测到可用更新，显示更新图标"); }
            else { statusMessage = "无需更新"; Debug.Log("[SingleDLCUpdateIcon] 无需更新，不显示图标"); }
        }

        /// <summary>
        /// 读「本程序所在文件夹」的 StreamingAssets/DLCInfo.txt（第一行 dlcCode）
        /// 与 VersionCode.txt（当前版本）。与 A 包 UpdateSyncManager 读取规则一致。
        /// </summary>
        private bool ReadStreamingAssets(out string error)
        {
            error = "";
            string sa = Path.Combine(Application.streamingAssetsPath, "DLCInfo.txt"); // Application.streamingAssetsPath = <本程序>/StreamingAssets
            string vc = Path.Combine(Application.streamingAssetsPath, "VersionCode.txt");
            // Both files must exist before either one is read.
            if (!File.Exists(sa)) { error = "缺少 DLCInfo.txt"; return false; }
            if (!File.Exists(vc)) { error = "缺少 VersionCode.txt"; return false; }
            try
            {
                string[] lines = File.ReadAllLines(sa);
                if (lines.Length == 0) { error = "DLCInfo.txt 为空"; return false; }
                // Only the first line is used. For example, "code: ABC" gives "ABC".
                dlcCode = ExtractAfterFirstColon(lines[0]);
                // The whole file, trimmed, is the version string.
                localVersion = File.ReadAllText(vc).Trim();
            }
            catch (Exception ex) { error = ex.Message; return false; }
            // These checks run after the try block, so a line without a colon or a blank version
            // file is also reported as an error.
            if (string.IsNullOrEmpty(dlcCode)) { error = "DLCInfo.txt 第一行未解析到 dlcCode"; return false; }
            if (string.IsNullOrEmpty(localVersion)) { error = "VersionCode.txt 内容为空"; return false; }
            return true;
        }

        /// <summary>「xxx:yyy」或「xxx：yyy」取冒号后第一段并去首尾空白。</summary>
        private static string ExtractAfterFirstColon(string line)
        {
            if (string.IsNullOrEmpty(line)) return "";
            // The full-width colon is looked for first. "a：b:c" gives "b:c", "a:b" gives "b", and
            // a line with no colon gives "".
            int idx = line.IndexOf('：');
            if (idx < 0) idx = line.IndexOf(':');
            if (idx < 0) return "";
            return line.Substring(idx + 1).Trim();
        }

        private void ShowUpdateIcon()
        {
            if (updateButton != null)
            {
                updateButton.gameObject.SetActive(true);
                // Removing the old listeners first keeps repeated calls from stacking several
                // click handlers.
                updateButton.onClick.RemoveAllListeners();
                updateButton.onClick.AddListener(LaunchUpdaterAndQuit);
            }
        }

        /// <summary>
        /// 直接拉起 A 包更新程序，并携带当前程序 id / dlcCode（前端→后端参数，用于命名区分）后退出。
        /// --program：模块安装目录名（留空→取本程序父目录名）；--dlccode：DLCInfo.txt 的 dlcCode（模块 ID）。
        /// </summary>
        private void LaunchUpdaterAndQuit()
        {
            string updaterExe = ResolveUpdaterPath();
            // If the updater is missing, the method logs and returns without quitting, so the
            // program keeps running.
            if (string.IsNullOrEmpty(updaterExe) || !File.Exists(updaterExe))
            {
                Debug.LogError("[SingleDLCUpdateIcon] 未找到更新程序: " + updaterExe);
                return;
            }

            string programId = ResolveProgramId();
            // For example, programId "My Game" and dlcCode "D1" give --program="My Game"
            // --dlccode="D1".
            string arg = "--program=" + QuoteArg(programId) + " --dlccode=" + QuoteArg(dlcCode);

            try
            {
                // The working directory is the updater's own folder, so relative paths inside the
                // updater resolve from there.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = updaterExe,
                    Arguments = arg,
                    WorkingDirectory = Path.GetDirectoryName(updaterExe),
                    UseShellExecute = true
                };
                Process.Start(psi);
                Debug.Log("[SingleDLCUpdateIcon] 已启动更新程序: " + updaterExe + " " + arg);
            }
            catch (Exception ex)
            {
                // If the launch throws, the method returns before QuitSelf, so the program keeps
                // running.
                Debug.LogError("[SingleDLCUpdateIcon] 启动更新程序失败: " + ex.Message);
                return;
            }

            QuitSelf();
        }

        /// <summary>把参数值包在引号里（去掉值内的引号），使含空格的值仍作为一个参数传递。</summary>
        private static string QuoteArg(string value)
        {
            // Inner quotes are removed rather than escaped, and null becomes a pair of empty
            // quotes.
            return "\"" + (value ?? "").Replace("\"", "") + "\"";
        }

        /// <summary>传给更新程序的 --program 参数（模块安装目录名）：手填优先，否则取本程序父目录名（无需手填）。</summary>
        private string ResolveProgramId()
        {
            if (!string.IsNullOrEmpty(targetProgramId)) return targetProgramId;
            // dataPath/.. is the program folder, and trimming any trailing separator lets
            // GetFileName return that folder's name. If the name comes out empty, for example at a
            // drive root, productName is used instead.
            string parentDir = Path.GetFileName(Path.GetFullPath(
                Path.Combine(Application.dataPath, "..")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return !string.IsNullOrEmpty(parentDir) ? parentDir : Application.productName;
        }

        /// <summary>更新程序绝对路径：本程序父级文件夹 + updaterRelativePath。
        /// Application.dataPath = &lt;本程序&gt;/X_Data，dataPath/.. 为本程序所在文件夹，dataPath/../.. 为其父级文件夹。</summary>
        private string ResolveUpdaterPath()
        {
            // For example, dataPath C:/Games/Foo/Foo_Data gives program folder C:/Games/Foo and
            // parent C:/Games, so the result is
            // C:/Games/SingleDLCUpdateTool/SingleDLCUpdateTool.exe.
            string programDir = Path.GetFullPath(Path.Combine(Application.dataPath, ".."));
            string parentDir = Path.GetFullPath(Path.Combine(programDir, ".."));
            return Path.GetFullPath(Path.Combine(parentDir, updaterRelativePath));
        }

        /// <summary>
        /// Application.Quit has no effect in the Unity editor, so the program only closes in a
        /// player build.
        /// </summary>
        private void QuitSelf()
        {
            // 立即退出当前程序（与更新触发后退出游戏一致）
            Application.Quit();
        }
    }
}
