/*
 * Sets up the WPS 2013 writer program, wps.exe, as an exam tool. KSOfficeVersionHelper supplies
 * the executable path for the Word type to both VerifyInstall and Start. UpdateDocPath writes the
 * single document path into the program's settings under the current user's registry. Marking
 * through the base class first ends wps.exe, and the compile step passes by default.
 */
using System.Collections.Generic;
using System.IO;
using SYNETOR.CBT.Core.EnvironmentDetection.Exception;
using SYNETOR.CBT.Core.EnvironmentDetection.Software;
using SYNETOR.Infrastructure.OS;
using SYNETOR.Infrastructure.SupportFunction;

namespace SYNETOR.CBT.Core.EnvironmentDetection.TestTool
{
    /// <summary>
    /// WPS文字 2013
    /// </summary>
    public class CBTTestTool_KSWPSWriter2013 : CBTTestToolBase
    {
        // app_code
        private string _CODE = "kswpswriter2013";
        private string _CAPTION = "WPS文字 2013";
        // process_name
        private string _PROCESS_NAME = "wps.exe";
        public CBTTestTool_KSWPSWriter2013()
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
        /// <summary>
        /// Only wps.exe is listed, so Terminate ends the writer program but leaves et.exe and
        /// wpp.exe running.
        /// </summary>
        public override List<string> GetProcessNames()
        {
            return new List<string>
            {
                _PROCESS_NAME
            };
        }
        public override void Start(CBTTestToolParameter parameter = null)
        {
            string filePath_start = string.Empty;
            KSOfficeVersionHelper.GetOffice(KSOfficeVersionHelper.OfficeAppType.Word, KSOfficeVersionHelper.KSOfficeVersion.WPS2013, out filePath_start);
            if (string.IsNullOrEmpty(filePath_start) || !File.Exists(filePath_start))
            {
                throw new CBTTestToolNotFoundException(filePath_start);
            }

            // Launches the program with no arguments and returns at once without waiting for it.
            System.Diagnostics.Process.Start(filePath_start);
        }

        protected internal override void VerifyInstall(out bool installed, out string filePath_start)
        {
            string filePath = string.Empty;
            KSOfficeVersionHelper.GetOffice(KSOfficeVersionHelper.OfficeAppType.Word, KSOfficeVersionHelper.KSOfficeVersion.WPS2013, out filePath);
            filePath_start = filePath;
            // When false, the base install check fails with this path as the detail, so a
            // maintainer can see which path was tried.
            installed = !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
        }

        public override void UpdateDocPath(CBTTestToolParameter parameter)
        {
            // The writer program uses the DocumentsPath value under the wps key.
            string regPath = @"HKEY_CURRENT_USER\Software\Kingsoft\Office\6.0\wps\Application Settings";
            string regPathKey = "DocumentsPath";
            // The value is written as given; no check is made that the folder exists.
            string path = parameter.GetSingleDocPath();
            WinRegistry.SetStringValue(regPath, regPathKey, path);
        }

        public override void ResetRecentFiles(CBTTestToolParameter parameter)
        {
            // Same reset, for the Word type.
            KSOfficeVersionHelper.ResetRecentFiles(parameter.GetSingleDocPath(), KSOfficeVersionHelper.OfficeAppType.Word);
        }
    }
}
