/*
 * Finds installed programs' executables in the registry, from an install-directory value under a
 * program's own key or from its App Paths entry. When nothing is found, both overloads return
 * false and leave filePath unchanged.
 */
using System.IO;
using Microsoft.Win32;

namespace SYNETOR.Infrastructure.OS
{
    /// <summary>
    /// 从注册表查找已安装软件的可执行文件
    /// </summary>
    public static class WinSoftware
    {
        private const string AppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";

        private const string AppPathsWow6432 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\";

        /// <summary>
        /// root\subKey 的 valueName 值为安装目录，与 exeName 合成路径
        /// </summary>
        public static bool TryGetSoftwarePath(RegistryKey root, string subKey, string exeName, ref string filePath, string valueName)
        {
            var key = WinRegistry.OpenSubKey(root, subKey, false);
            var dir = key?.GetValue(valueName) as string;
            if (string.IsNullOrEmpty(dir))
            {
                return false;
            }

            // e.g. dir C:\Apps\Editor and exeName Editor.exe give C:\Apps\Editor\Editor.exe.
            filePath = Path.Combine(dir, exeName);
            return true;
        }

        /// <summary>
        /// HKLM 下 App Paths\exeName 的默认值；wow6432Node 为 true 时查 32 位程序的登记
        /// </summary>
        public static bool TryGetSoftwarePath(string exeName, ref string filePath, bool wow6432Node)
        {
            // The App Paths subkey is the executable's name itself, appended to the chosen base
            // path.
            var key = WinRegistry.OpenSubKey(Registry.LocalMachine, (wow6432Node ? AppPathsWow6432 : AppPaths) + exeName, false);
            // The empty name reads the key's default value, taken as the full executable path.
            var path = key?.GetValue("") as string;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            filePath = path;
            return true;
        }
    }
}
