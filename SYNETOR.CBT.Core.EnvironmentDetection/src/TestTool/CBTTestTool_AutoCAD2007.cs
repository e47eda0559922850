/*
 * Integrates one drafting application as a test tool. Its install folder is read from a
 * machine-wide registry value named Location, and the executable path is that folder plus the
 * process name. Start throws CBTTestToolNotFoundException when either step fails, while
 * VerifyInstall reports false along with the path that failed. Document paths are ignored.
 */
using System.Collections.Generic;
using System.IO;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.Infrastructure.OS;
using SYNETOR.Infrastructure.SupportFunction;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// AutoCAD 2007
    /// </summary>
    public class CBTTestTool_AutoCAD2007 : CBTTestToolBase
    {
        // 32位操作系统
        private string _regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk\AutoCAD\R19.0\ACAD-B001:804\";
        private string _exeName = "acad.exe";
        /// <summary>
        /// The name of the value under _regPath that holds the install folder.
        /// </summary>
        private string _regPathKey = "Location";
        // app_code
        private string _CODE = "autocad2007";
        private string _CAPTION = "AutoCAD 2007";
        // process_name
        private string _PROCESS_NAME = "acad.exe";
        public CBTTestTool_AutoCAD2007()
        {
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
            string installPath = WinRegistryHive.GetStringValue(_regPath, _regPathKey);
            // A whitespace-only value is treated the same as a missing one.
            if (string.IsNullOrWhiteSpace(installPath))
            {
                throw new CBTTestToolNotFoundException(installPath);
            }

            // For example, a Location of D:\Apps\Tool\ gives D:\Apps\Tool\acad.exe.
            string filePath_start = Path.Combine(installPath, _PROCESS_NAME);
            if (string.IsNullOrEmpty(filePath_start) || !File.Exists(filePath_start))
            {
                throw new CBTTestToolNotFoundException(filePath_start);
            }
            // Returns at once, and the tool keeps running after Start returns.
            ProcessHelper.ExecuteWithNotWait(filePath_start);
        }

        protected internal override void VerifyInstall(out bool installed, out string filePath_start)
        {
            string installPath = WinRegistryHive.GetStringValue(_regPath, _regPathKey);
            if (string.IsNullOrWhiteSpace(installPath))
            {
                installed = false;
                // Returned so the install fault can show what was read, which may be null.
                filePath_start = installPath;
                return;
            }

            string filePath = Path.Combine(installPath, _PROCESS_NAME);
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                installed = false;
                filePath_start = filePath;
                return;
            }

            // Reached only when the registry value is set and the file exists at the combined
            // path.
            installed = true;
            filePath_start = filePath;
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // do nothing
        }
    }
}
