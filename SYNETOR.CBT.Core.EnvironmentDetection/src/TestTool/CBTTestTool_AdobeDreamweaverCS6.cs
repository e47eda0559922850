/*
 * Integrates one desktop application as a test tool. Its install folder is read from a
 * machine-wide App Paths registry value, and the executable path is that folder plus the process
 * name. Start and VerifyInstall repeat the same two-step lookup: Start throws
 * CBTTestToolNotFoundException when a step fails, while VerifyInstall reports false along with the
 * value that failed. Document paths are ignored.
 */
using System.Collections.Generic;
using System.IO;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.Infrastructure.OS;
using SYNETOR.Infrastructure.SupportFunction;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// Dreamweaver CS6
    /// </summary>
    public class CBTTestTool_AdobeDreamweaverCS6 : CBTTestToolBase
    {
        /// <summary>
        /// The InstallPath value under this key must hold a folder, not the full executable path,
        /// because the process name is appended to it.
        /// </summary>
        private string _regPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\dreamweaver.exe\";
        private string _regPathKey = "InstallPath";
        // app_code
        private string _CODE = "adpbedreamweavermx";
        private string _CAPTION = "Dreamweaver CS6";
        // process_name
        private string _PROCESS_NAME = "Dreamweaver.exe";
        public CBTTestTool_AdobeDreamweaverCS6()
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
            // A whitespace-only value counts as missing, and the exception then carries the empty
            // or null value that was read.
            if (string.IsNullOrWhiteSpace(installPath))
            {
                throw new CBTTestToolNotFoundException(installPath);
            }

            // The process name doubles as the file name, so an install folder of D:\Apps\Tool
            // gives D:\Apps\Tool\ followed by that name.
            string filePath_start = Path.Combine(installPath, _PROCESS_NAME);
            if (string.IsNullOrEmpty(filePath_start) || !File.Exists(filePath_start))
            {
                throw new CBTTestToolNotFoundException(filePath_start);
            }
            // The tool is launched without waiting, so Start returns while the tool is still
            // running.
            ProcessHelper.ExecuteWithNotWait(filePath_start);
        }

        protected internal override void VerifyInstall(out bool installed, out string filePath_start)
        {
            string installPath = WinRegistryHive.GetStringValue(_regPath, _regPathKey);
            if (string.IsNullOrWhiteSpace(installPath))
            {
                installed = false;
                // The failing value goes back as filePath_start so that DetectEnvironment_Install
                // can put it in its fault.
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

            installed = true;
            filePath_start = filePath;
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // do nothing
        }
    }
}
