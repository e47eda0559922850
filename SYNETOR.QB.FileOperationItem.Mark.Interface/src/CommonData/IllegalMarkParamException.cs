/*
 * Exception for invalid grading parameters, carrying a caller-given code string beside the message
 * so callers can tell cases apart.
 */
using System;

namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 评分参数非法
    /// </summary>
    public class IllegalMarkParamException : Exception
    {
        public string Code { get; }

        public IllegalMarkParamException(string code, string message)
            : base(message)
        {
            Code = code;
        }
    }
}
