namespace SYNETOR.Infrastructure.SupportFunction
{
    /// <summary>
    /// 进程执行结果
    /// </summary>
    public class ProcessResult
    {
        /// <summary>
        /// 退出码为 0
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 进程的输出
        /// </summary>
        public string Info { get; set; }
    }
}
