/*
 * Integrates the Windows shell file browser as a test tool, launched from a fixed path in the
 * system folder. UpdateDocPath stores the answer folder in a field, and Start passes it as the
 * launch argument. UpdateDocPath must therefore run before Start for the browser to open at that
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.Software;
using SYNETOR.Infrastructure.SupportFunction;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// Explorer
    /// </summary>
    public class CBTTestTool_MSExplorer : CBTTestToolBase
    {
        /// <summary>
        /// Null until UpdateDocPath runs. If Start is called first, it passes null as the argument.
        /// </summary>
        private string appDocPath;
        // app_code
        private string _CODE = "msexplorer";
        private string _CAPTION = "Explorer";
        // process_name
        private string _PROCESS_NAME = "explorer.exe";
        public CBTTestTool_MSExplorer()
        {
        }

        protected string GetExePath()
        {
            return Path.Combine(@"C:\Windows\", "explorer.exe");
        }

        public override string GetCode()
        {
            return _CODE;
        }
        public override string GetCaption()
        {
            return _CAPTION;
        }
        public override List<string> GetProcessNames()
        {
            return new List<string>
            {
                _PROCESS_NAME
            };
        }
        public override void Start(CBTTestToolParameter parameter = null)
        {
            string filePath_start = GetExePath();
            if (string.IsNullOrEmpty(filePath_start) || !File.Exists(filePath_start))
            {
                throw new CBTTestToolNotFoundException(filePath_start);
            }

            ProcessHelper.ExecuteWithNotWait(filePath_start, appDocPath);
        }

        protected internal override void VerifyInstall(out bool installed, out string filePath_start)
        {
            // No registry lookup is involved: installed simply means the fixed path exists.
            filePath_start = GetExePath();
            installed = !string.IsNullOrEmpty(filePath_start) && File.Exists(filePath_start);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // Only the first document path is kept, and each call overwrites the previous one.
            appDocPath = parameter.GetSingleDocPath();
        }
    }
}
