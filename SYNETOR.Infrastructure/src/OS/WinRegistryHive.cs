/*
 * Turns a full path that starts with a hive name into a root RegistryKey plus a subkey path, and
 * reads string values by such paths.
 */
using System;
using Microsoft.Win32;

namespace SYNETOR.Infrastructure.OS
{
    /// <summary>
    /// 按根键名开头的完整路径读注册表
    /// </summary>
    public static class WinRegistryHive
    {
        /// <summary>
        /// 值，或 null；路径可以 '\' 结尾
        /// </summary>
        public static string GetStringValue(string keyPath, string name)
        {
            var subKey = SplitKeyPath(keyPath, out var root);
            var key = root.OpenSubKey(subKey, false);
            // Null when the key is missing or the value is not a string, e.g. a DWORD.
            return key?.GetValue(name) as string;
        }

        /// <summary>
        /// 拆出根键，返回其下的子键路径
        /// </summary>
        internal static string SplitKeyPath(string keyPath, out RegistryKey root)
        {
            // Trimming both ends lets a trailing '\' pass: HKEY_CURRENT_USER\Software\X\ gives
            // hive HKEY_CURRENT_USER and subkey Software\X.
            var path = keyPath.Trim('\\');
            var idx = path.IndexOf('\\');
            var hive = idx < 0 ? path : path.Substring(0, idx);
            // Matched case-insensitively, and only these four long names are accepted; HKCU falls
            // to the exception.
            switch (hive.ToUpperInvariant())
            {
                case "HKEY_CURRENT_USER":
                    root = Registry.CurrentUser;
                    break;
                case "HKEY_LOCAL_MACHINE":
                    root = Registry.LocalMachine;
                    break;
                case "HKEY_CLASSES_ROOT":
                    root = Registry.ClassesRoot;
                    break;
                case "HKEY_USERS":
                    root = Registry.Users;
                    break;
                default:
                    throw new ArgumentException("未知的注册表根键：" + hive, nameof(keyPath));
            }

            // A bare hive name yields an empty subkey, which opens the root itself.
            return idx < 0 ? string.Empty : path.Substring(idx + 1);
        }
    }
}
