using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace SYNETOR.CBT.Core.EnvironmentDetection.Software
{
    /// <summary>
    /// Writes one entry of the common dialog's last-visited MRU under HKEY_CURRENT_USER, so that
    /// a program's open and save dialogs start in the given folder.
    /// </summary>
    public class ChangeDefaultDir
    {
        /// <summary>
        /// The program's name as the MRU stores it: UTF-16LE with its terminating null.
        /// </summary>
        public static readonly byte[] _origdata_notepad = Encoding.Unicode.GetBytes("notepad.exe\0");

        public const int _keypos_notepad = 0;

        public static readonly byte[] _origdata_vc6 = Encoding.Unicode.GetBytes("MSDEV.EXE\0");

        public const int _keypos_vc6 = 0;

        private const string MRUListEx = "MRUListEx";

        /// <summary>
        /// The value named keyPos becomes origData followed by dirPath as an item-id list, and
        /// MRUListEx lists keyPos first.
        /// </summary>
        public static void Execute(string dirPath, string subKey, byte[] origData, int keyPos)
        {
            var data = new List<byte>(origData);
            foreach (var part in dirPath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var name = Encoding.Unicode.GetBytes(part + "\0");
                data.AddRange(BitConverter.GetBytes((ushort)(name.Length + 2)));
                data.AddRange(name);
            }
            data.AddRange(new byte[2]);

            RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey);
            key.SetValue(keyPos.ToString(), data.ToArray(), RegistryValueKind.Binary);

            // Keeps the other slots after keyPos; the list ends with 0xFFFFFFFF.
            var oldList = key.GetValue(MRUListEx) as byte[] ?? new byte[0];
            var slots = new List<int> { keyPos };
            for (int i = 0; i + 4 <= oldList.Length; i += 4)
            {
                int slot = BitConverter.ToInt32(oldList, i);
                if (slot != -1 && slot != keyPos)
                {
                    slots.Add(slot);
                }
            }
            slots.Add(-1);
            key.SetValue(MRUListEx, slots.SelectMany(BitConverter.GetBytes).ToArray(), RegistryValueKind.Binary);
        }
    }
}
