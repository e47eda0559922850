/*
 * Defines the exceptions of environment detection: a base tool exception with an optional message,
 * a not-found subtype that stores the missing executable's path, and a separate fault exception
 * that carries a title and a detail instead of a message.
 */
using System;
namespace SYNETOR.CBT.Core.EnvironmentDetection.Exception
{
    /// <summary>
    /// CBTTestToolException
    /// </summary>
    public class CBTTestToolException : System.Exception
    {
        public CBTTestToolException():base(){            
        }
        public CBTTestToolException(string message)
            : base(message)
        {
        }
    }

    public class CBTTestToolNotFoundException:CBTTestToolException{
       public string ExePath;
        public CBTTestToolNotFoundException(string exePath)
            : base()
        {
            this.ExePath = exePath;
        }
        /// <summary>
        /// Built on each read, so a later change to the public ExePath field shows up; a null,
        /// empty or whitespace path gives the fixed text alone.
        /// </summary>
        public override string Message
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(this.ExePath))
                {
                    return string.Format("应用程序不存在：{0}",this.ExePath );
                }
                else
                {
                    return "应用程序不存在";
                }
            }
           
        }
    }

    /// <summary>
    /// 环境检测异常
    /// </summary>
    public class DetEnvFaultException : System.Exception
    {
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Detail
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// Message stays the runtime default, so callers read Title and Detail.
        /// </summary>
        public DetEnvFaultException(string title, string detail)
        {
            this.Title = title;
            this.Detail = detail;
        }
    }
}
