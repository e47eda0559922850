/*
 * Finds the PS target file in a PS config supplied either as a file path or as bytes. Both inputs
 * become a list of lines, and GetPsDetFiles scans the lines that start with "/" for the first
 * space-separated token ending in .psd, so the result holds at most one entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;
using TALVEVEX.NCRE12Scoring.CommonUtils;

namespace SYNETOR.QB.FileOperationItem.Mark.Ext.MarkInfImpl
{
    public class MarkImplUtils
    {
        private const string PrefixKey = "/";

        private const string ExtKey = ".psd";

        public static List<DetermineFileEntry> GetPsTargetFile(string psFullPathFile)
        {
            return GetPsDetFiles(ReadFileUtils.ReadFileStringList(psFullPathFile));
        }

        public static List<DetermineFileEntry> GetPsTargetBytes(byte[] psFileBytes)
        {
            var lstFileContent = new List<string>();
            // The bytes are decoded with StreamReader's default handling, which is UTF-8 unless a
            // byte-order mark says otherwise; blank lines are dropped.
            using (var sr = new StreamReader(new MemoryStream(psFileBytes)))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    if (string.IsNullOrEmpty(line) || line.Trim().Length == 0)
                    {
                        continue;
                    }
                    lstFileContent.Add(line);
                }
            }

            return GetPsDetFiles(lstFileContent);
        }

        private static List<DetermineFileEntry> GetPsDetFiles(List<string> lstFileContent)
        {
            var lstSpr = new List<DetermineFileEntry>();
            foreach (var line in lstFileContent)
            {
                if ((string.IsNullOrEmpty(line)) || (string.IsNullOrEmpty(line.Trim())))
                {
                    continue;
                }

                var strTempLine = line.Trim();
                // Only lines whose trimmed text starts with "/" are considered; for example,
                // "/open a.psd" splits into "/open" and "a.psd", and "a.psd" is returned.
                if (strTempLine.IndexOf(PrefixKey) != 0)
                {
                    continue;
                }

                var vals = strTempLine.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (vals == null || vals.Length == 0)
                {
                    continue;
                }

                foreach (var val in vals)
                {
                    if (string.IsNullOrEmpty(val))
                    {
                        continue;
                    }
                    var strFile = val.Trim();

                    // The token must be longer than ".psd" itself, so a bare ".psd" does not
                    // match; the comparison ignores case.
                    if (strFile.Length > ExtKey.Length && ExtKey.Equals(strFile.Substring(strFile.Length - ExtKey.Length), StringComparison.OrdinalIgnoreCase))
                    {
                        lstSpr.Add(new DetermineFileEntry
                        {
                            FileEntryType = DetermineFileEntry.EntryType.File,
                            FullName = val
                        });
                        // Returns at the first match, so later tokens and lines are never
                        // examined.
                        return lstSpr;
                    }
                }
            }

            // Empty list when no line contains a .psd token.
            return lstSpr;
        }
    }
}
