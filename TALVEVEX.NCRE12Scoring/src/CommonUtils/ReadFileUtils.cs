/*
 * Reads a whole text file and keeps, in order, each line with a non-whitespace character; kept
 * lines are not trimmed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TALVEVEX.NCRE12Scoring.CommonUtils
{
    /// <summary>
    /// 读文件工具
    /// </summary>
    public static class ReadFileUtils
    {
        /// <summary>
        /// 文件的各行，空行除外
        /// </summary>
        public static List<string> ReadFileStringList(string path)
        {
            return File.ReadAllLines(path).Where(line => line.Trim().Length > 0).ToList();
        }
    }
}
