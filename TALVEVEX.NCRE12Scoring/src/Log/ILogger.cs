/*
 * Declares a logging contract whose only member takes a debug message.
 */
namespace TALVEVEX.NCRE12Scoring.Log
{
    /// <summary>
    /// 评分日志
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
    }
}
