/*
 * Finds a folder's scoring file by extension and throws ScoringFileErrorException when the folder
 * or a match is missing.
 */
using System.IO;
using System.Linq;
using SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData;

namespace TALVEVEX.NCRE12Scoring.CommonUtils
{
    /// <summary>
    /// 查找评分文件
    /// </summary>
    public static class ScoringXmlFileUtils
    {
        /// <summary>
        /// directory 中评分文件的全路径：PS 为 .ini，其余为 .xml
        /// </summary>
        public static string GetScoringXml(string directory, FileOperationType fileOperationType)
        {
            var pattern = fileOperationType == FileOperationType.PS ? "*.ini" : "*.xml";
            // Sorting by path makes the pick stable when several match: a.xml wins over b.xml.
            var file = Directory.Exists(directory) ? Directory.GetFiles(directory, pattern).OrderBy(f => f).FirstOrDefault() : null;
            if (file == null)
            {
                throw new ScoringFileErrorException($"评分文件不存在：{Path.Combine(directory ?? string.Empty, pattern)}");
            }

            return file;
        }
    }
}
