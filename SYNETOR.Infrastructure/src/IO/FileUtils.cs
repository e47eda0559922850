/*
 * Moves src to dst; any file already at dst is deleted first, because File.Move refuses an
 * existing destination.
 */
using System.IO;

namespace SYNETOR.Infrastructure.IO
{
    /// <summary>
    /// 文件操作
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// 移动文件，目标已存在时替换
        /// </summary>
        public static void EnsureFileMoved(string src, string dst)
        {
            if (File.Exists(dst))
            {
                File.Delete(dst);
            }

            File.Move(src, dst);
        }
    }
}
