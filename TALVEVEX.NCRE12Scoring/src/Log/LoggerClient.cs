/*
 * Creates log4net-backed ILogger instances, each named within this assembly's logging repository.
 */
using log4net;

namespace TALVEVEX.NCRE12Scoring.Log
{
    /// <summary>
    /// 按名称取得日志
    /// </summary>
    public static class LoggerClient
    {
        public static ILogger GetLogger(string name)
        {
            return new Log4NetLogger(LogManager.GetLogger(typeof(LoggerClient).Assembly, name));
        }
    }
}
