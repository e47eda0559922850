/*
 * Options handed to a grader's Mark call, here one integer setting.
 */
namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 评分选项
    /// </summary>
    public class FileOperationMarkOption
    {
        public int IgnoreErrors { get; set; }
    }
}
