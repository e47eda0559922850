/*
 * Names one file or folder path a grader checks, flagged as file or directory.
 */
namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 判定文件项
    /// </summary>
    public class DetermineFileEntry
    {
        public enum EntryType
        {
            File,
            Directory
        }

        public EntryType FileEntryType { get; set; }

        public string FullName { get; set; }
    }
}
