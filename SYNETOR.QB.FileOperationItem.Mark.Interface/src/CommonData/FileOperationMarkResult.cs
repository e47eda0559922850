/*
 * A grader's overall outcome: the total score, a return code and a text summary.
 */
namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 评分结果
    /// </summary>
    public class FileOperationMarkResult
    {
        public double Score { get; set; }

        public ReturnCodeEnum RcEnu { get; set; }

        public string MarkDetails { get; set; }
    }
}
