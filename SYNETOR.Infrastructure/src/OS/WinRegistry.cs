/*
 * Writes and deletes keys and values addressed by full paths. Each call splits the path into a
 * root key and a subkey with WinRegistryHive.SplitKeyPath, then acts on that. The short overloads
 * create the key when writing and remove subkeys when deleting.
 */
using Microsoft.Win32;

namespace SYNETOR.Infrastructure.OS
{
    /// <summary>
    /// 注册表读写；keyPath 以根键名开头，如 HKEY_CURRENT_USER\Software\...
    /// 键不在此关闭：Mono 下关闭一个句柄会使同一键的其他句柄（如 RegistryMonitor 所持）失效。
    /// </summary>
    public static class WinRegistry
    {
        public static void SetStringValue(string keyPath, string name, string value)
        {
            SetStringValue(keyPath, name, value, true);
        }

        /// <summary>
        /// createKey 为 false 时，键不存在则不写
        /// </summary>
        public static void SetStringValue(string keyPath, string name, string value, bool createKey)
        {
            var subKey = WinRegistryHive.SplitKeyPath(keyPath, out var root);
            // CreateSubKey opens or creates the key writable; OpenSubKey returns null for a
            // missing key, and the null-conditional call then writes nothing.
            var key = createKey ? root.CreateSubKey(subKey) : root.OpenSubKey(subKey, true);
            key?.SetValue(name, value, RegistryValueKind.String);
        }

        public static RegistryKey OpenSubKey(RegistryKey root, string subKey, bool writable)
        {
            return root.OpenSubKey(subKey, writable);
        }

        public static void DeleteRegistryKey(string keyPath)
        {
            DeleteRegistryKey(keyPath, true);
        }

        /// <summary>
        /// 删除键；withSubKeys 为 true 时连同子键。键不存在不算错误
        /// </summary>
        public static void DeleteRegistryKey(string keyPath, bool withSubKeys)
        {
            var subKey = WinRegistryHive.SplitKeyPath(keyPath, out var root);
            if (withSubKeys)
            {
                // The false argument makes a missing key a no-op instead of an exception; plain
                // DeleteSubKey still throws when the key has subkeys.
                root.DeleteSubKeyTree(subKey, false);
            }
            else
            {
                root.DeleteSubKey(subKey, false);
            }
        }

        public static void DeleteRegistryKeyValue(string keyPath, string name)
        {
            var subKey = WinRegistryHive.SplitKeyPath(keyPath, out var root);
            var key = root.OpenSubKey(subKey, true);
            // A missing key gives null and skips the call, and DeleteValue is told not to throw on
            // a missing value.
            key?.DeleteValue(name, false);
        }
    }
}
