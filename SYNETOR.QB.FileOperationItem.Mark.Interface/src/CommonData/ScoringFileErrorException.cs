/*
 * Exception for a missing or unreadable scoring file; ErrMsg repeats the message, and any
 * underlying failure stays as InnerException.
 */
using System;

namespace SYNETOR.QB.FileOperationItem.Mark.Interface.CommonData
{
    /// <summary>
    /// 评分文件缺失或无法读取
    /// </summary>
    public class ScoringFileErrorException : Exception
    {
        public string ErrMsg { get; }

        public ScoringFileErrorException(string errMsg, Exception inner = null)
            : base(errMsg, inner)
        {
            ErrMsg = errMsg;
        }
    }
}
