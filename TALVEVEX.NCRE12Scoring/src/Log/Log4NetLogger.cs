/*
 * Adapts a log4net ILog to ILogger, forwarding debug messages unchanged.
 */
using log4net;

namespace TALVEVEX.NCRE12Scoring.Log
{
    /// <summary>
    /// 交给 log4net 记录的日志
    /// </summary>
    internal class Log4NetLogger : ILogger
    {
        private readonly ILog log;

        public Log4NetLogger(ILog log)
        {
            this.log = log;
        }

        public void Debug(string message)
        {
            // Whether anything is written depends on the level configured for this logger.
            log.Debug(message);
        }
    }
}
