using System;

namespace SYNETOR.Infrastructure.SupportFunction
{
    /// <summary>
    /// 进程执行选项
    /// </summary>
    [Flags]
    public enum ProcessOption
    {
        None = 0,

        /// <summary>
        /// 等待进程结束
        /// </summary>
        WaitForExit = 1
    }
}
