/*
 * Grading return codes: normal completion, or rejected grading parameters.
 */
namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 评分返回码
    /// </summary>
    public enum ReturnCodeEnum
    {
        Normal = 0,
        IllegalMarkParam = 1
    }
}
