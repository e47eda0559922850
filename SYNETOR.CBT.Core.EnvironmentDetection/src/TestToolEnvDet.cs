/*
 * Pairs one test tool with its configured options, runs the tool's environment check and remembers
 * the last failure. Both TestTool and EnvDetOptions must be set before DetectEnvironment or
 * GetCaption is called.
 */
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.TestTool;

namespace SYNETOR.CBT.Core.EnvironmentDetection
{
    /// <summary>
    /// 测试工具环境检测类
    /// </summary>
    public class TestToolEnvDet
    {
        /// <summary>
        /// 测试工具基类
        /// </summary>
        public CBTTestToolBase TestTool { get; set; }
        /// <summary>
        /// 环境检测参数
        /// </summary>
        public EnvDetOptions EnvDetOptions { get; set; }
        /// <summary>
        /// 环境检测失败异常
        /// </summary>
        public DetEnvFaultException LastError { get; set; }

        /// <summary>
        /// 获得工具标题
        /// </summary>
        /// <returns></returns>
        public string GetCaption() { return TestTool.GetCaption(); }

        /// <summary>
        /// 检测工具环境
        /// </summary>
        public void DetectEnvironment()
        {
            try
            {
                TestTool.DetectEnvironment(EnvDetOptions);
            }
            catch (DetEnvFaultException e)
            {
                // Only DetEnvFaultException is recorded here. Other exceptions pass through
                // without touching LastError, and a later successful run does not clear it.
                LastError = e;
                throw e;
            }
        }
    }
}
