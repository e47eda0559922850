/*
 * Builds, once per process, the set of absolute folders that the detection code resolves its
 * resource files against, all rooted at the running application's startup folder. The detection
 * checks read EnvDetFilesPath through Instance to find their sample answer, standard and source
 * files.
 */
using System.IO;
using System.Windows.Forms;

namespace SYNETOR.CBT.Core.EnvironmentDetection
{
    /// <summary>
    /// Client最新绝对路径获得
    /// </summary>
    public class ClientPathDefine
    {
        /// <summary>
        /// 单实例对象变量
        /// </summary>
        private static ClientPathDefine clientPathDefine;

        /// <summary>
        /// 单实例对象
        /// </summary>
        public static ClientPathDefine Instance
        {
            get
            {
                // The object is created on first access and every later read returns the same one,
                // so a path changed through a setter is seen by all later callers.
                if (clientPathDefine == null)
                {
                    clientPathDefine = new ClientPathDefine();
                }
                return clientPathDefine;
            }
        }

        /// <summary>
        /// 应用程序目录绝对路径
        /// </summary>
        public string AppDirPath { get; set; }

        /// <summary>
        /// 环境检查文件目录绝对路径
        /// </summary>
        public string EnvDetFilesPath { get; set; }

        /// <summary>
        /// TestTools目录绝对路径
        /// </summary>
        public string TestToolsPath { get; set; }

        /// <summary>
        /// WinOs测试大类工具目录绝对路径
        /// </summary>
        public string TestTool_WinOsPath { get; set; }

        private ClientPathDefine()
        {
            AppDirPath = Application.StartupPath;
            // For example, a startup folder of D:\App gives D:\App\Resources\EnvDets.
            EnvDetFilesPath = Path.Combine(AppDirPath, "Resources", "EnvDets");
            TestToolsPath = Path.Combine(AppDirPath, "TestTools");

            TestTool_WinOsPath = AppDirPath;
        }
    }
}
